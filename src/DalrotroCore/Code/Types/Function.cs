/*
 * Base for parsed C functions. The name and full return type are fixed when the object is built;
 * the parameters start empty and, like the extern flag, are set later by the parser.
 */
namespace DalrotroCore.Code.Types
{
    public abstract class Function
    {
        protected Function(string return_type, string name)
        {
            ReturnFullType = return_type;
            Name = name;
            Parameters = new FunctionParameter[0];
        }

        public string Name { get; private set; }
        public string ReturnFullType { get; private set; }
        public FunctionParameter[] Parameters { get; set; }
        public bool IsExterned { get; set; }
    }
}

/*
 * A function parameter, held as a Variable with its type and name.
 */
namespace DalrotroCore.Code.Types
{
    public class FunctionParameter : Variable
    {
        public FunctionParameter(string type, string name)
            : base(type, name)
        {
        }
    }
}

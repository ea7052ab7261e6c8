/*
 * The concrete function type that the parser creates for each prototype.
 */
namespace DalrotroCore.Code.Types
{
    public class FunctionPrototype : Function
    {
        public FunctionPrototype(string return_type, string name)
            : base(return_type, name)
        {
        }
    }
}

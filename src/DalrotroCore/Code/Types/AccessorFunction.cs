namespace DalrotroCore.Code.Types
{
    /// <summary>
    /// One side of a getter/setter pair: the function and the variable it carries (a getter's
    /// return type, a setter's parameter).
    /// </summary>
    public class AccessorFunction
    {
        public AccessorFunction(Function function, Variable variable)
        {
            Function = function;
            Variable = variable;
        }

        public Function Function { get; private set; }
        public Variable Variable { get; private set; }
    }
}

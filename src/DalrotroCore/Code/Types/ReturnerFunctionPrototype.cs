/*
 * Holds a value-returning function together with the stub parts built for it. GenerateVariable
 * must run before either Create method, because Variable and ReturnsFunction stay null until it
 * does. Both Create methods render through the static CodeRenderer, which must be set beforehand.
 */
namespace DalrotroCore.Code.Types
{
    /// <summary>
    /// A function that returns a value: its stub returns the variable "&lt;name&gt;_ReturnValue",
    /// which "&lt;name&gt;_Returns(value)" sets.
    /// </summary>
    public class ReturnerFunctionPrototype : FunctionPrototype
    {
        public static ICodeRenderer CodeRenderer { get; set; }

        public ReturnerFunctionPrototype(string return_type, string name)
            : base(return_type, name)
        {
        }

        public Variable Variable { get; private set; }
        public FunctionPrototype ReturnsFunction { get; private set; }

        public void GenerateVariable()
        {
            // The variable keeps the full return type; for "u8 read(void)" it is "u8
            // read_ReturnValue", and the setter is "void read_Returns(u8 value)".
            Variable = new Variable(ReturnFullType, Name + "_ReturnValue");
            ReturnsFunction = new FunctionPrototype("void", Name + "_Returns")
            {
                Parameters = new FunctionParameter[] { new FunctionParameter(ReturnFullType, "value") }
            };
        }

        public string CreateDeclaration()
        {
            // Appends the body to the rendered head, for example " { return read_ReturnValue; }".
            return CodeRenderer.CreateFunctionDeclaration(this, false) + " { return " + Variable.Name + "; }";
        }

        public string CreateReturnsFunctionDeclaration()
        {
            return CodeRenderer.CreateFunctionDeclaration(ReturnsFunction, false) + " { " + Variable.Name + " = value; }";
        }
    }
}

/*
 * A constant #define, held as its name and replacement text; only the value can be changed
 * afterwards.
 */
namespace DalrotroCore.Code.Types
{
    public class MacroConstant
    {
        public MacroConstant(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; set; }
    }
}

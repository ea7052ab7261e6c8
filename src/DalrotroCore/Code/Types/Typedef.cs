/*
 * A type declaration, held as its name and the raw statement, which the parser stores with its
 * semicolon.
 */
namespace DalrotroCore.Code.Types
{
    public class Typedef
    {
        public Typedef(string name, string raw_declaration)
        {
            Name = name;
            RawDeclaration = raw_declaration;
        }

        public string Name { get; private set; }
        public string RawDeclaration { get; private set; }
    }
}

using System.Linq;
using System.Text.RegularExpressions;

namespace DalrotroCore.Parsers.Utils
{
    /// <summary>
    /// Helpers shared by the C parsers.
    /// </summary>
    public class CParserUtils
    {
        static string[] _storage_words = new string[] { "extern", "static", "inline" };
        static string[] _qualifiers = new string[] { "const", "volatile" };
        static string[] _c_type_words = new string[] { "char", "short", "int", "long", "signed", "unsigned", "float",
            "double", "void", "_Bool" };
        static string[] _tag_words = new string[] { "struct", "union", "enum" };

        internal bool IsVoid(string type)
        {
            return type.Trim() == "void";
        }

        internal string[] Words(string text)
        {
            return Regex.Split(text.Trim(), @"\s+").Where(w => w.Length > 0).ToArray();
        }

        /// <summary>
        /// Splits a declaration such as "extern const char *label[4]" into its type ("const char*",
        /// storage words dropped) and its name ("label[4]"). False when it names nothing, as
        /// "unsigned int", "struct tag" or "u8 *" do.
        /// </summary>
        internal bool TrySplitDeclaration(string declaration, out string type, out string name)
        {
            Match match = Regex.Match(declaration.Trim(), @"^(.*?[\s\*])(\w+)\s*(\[.*\])?$", RegexOptions.Singleline);
            string[] type_words = Words(match.Groups[1].Value).Where(w => !_storage_words.Contains(w)).ToArray();
            string[] base_words = Words(string.Join(" ", type_words).Replace("*", " "));

            type = Regex.Replace(string.Join(" ", type_words), @"\s*\*", "*");
            name = match.Groups[2].Value + match.Groups[3].Value;

            return base_words.Any(w => !_qualifiers.Contains(w))
                && !_c_type_words.Contains(match.Groups[2].Value)
                && !_tag_words.Contains(base_words.Last());
        }
    }
}

/*
 * Normalises a C type and declarator once, in the constructor. Any '*' before the name moves into
 * the type, an array suffix is split off and kept so it can be written again, and qualifiers are
 * separated out so that Type holds only the base type words. The size table and the C type words
 * decide both IsTypeKnown and KnownSize. KnownSize drives the getter/setter pairing, and
 * IsTypeKnown chooses how the variable is zeroed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalrotroCore.Code.Types
{
    /// <summary>
    /// A C variable: the type may hold qualifiers and '*', the name may end in "[N]", "[MACRO]"
    /// or "[]". A '*' written against the name belongs to the type.
    /// </summary>
    public class Variable
    {
        /// <summary>
        /// These words are left out of Type but kept in TypeWithQualifiers.
        /// </summary>
        static string[] _qualifiers = new string[] { "const", "volatile" };
        /// <summary>
        /// A type made only of these words counts as known.
        /// </summary>
        static string[] _c_type_words = new string[] { "char", "short", "int", "long", "signed", "unsigned", "float", "double", "_Bool" };
        /// <summary>
        /// Sizes in bytes for the named types; KnownSize checks this table before the word-based
        /// rules.
        /// </summary>
        static Dictionary<string, int> _known_type_sizes = new Dictionary<string, int>()
        {
            { "u8", 1 }, { "u16", 2 }, { "u32", 4 }, { "i8", 1 }, { "i16", 2 }, { "i32", 4 }, { "f32", 4 },
            { "nuint", 4 }, { "nint", 4 }, { "bool", 1 }, { "Byte", 1 },
            { "int8_t", 1 }, { "int16_t", 2 }, { "int32_t", 4 }, { "int64_t", 8 },
            { "uint8_t", 1 }, { "uint16_t", 2 }, { "uint32_t", 4 }, { "uint64_t", 8 }
        };

        /// <summary>
        /// The array part as it is written back, such as "[16]", "[SIZE]" or "[]"; empty when the
        /// variable is not an array.
        /// </summary>
        string _array_suffix = string.Empty;

        public Variable(string type, string name)
        {
            name = name.Trim();
            // For example, type "u8" with name "**p" becomes type "u8**" with name "p".
            while(name.StartsWith("*"))
            {
                type += "*";
                name = name.Substring(1).Trim();
            }

            int bracket = name.IndexOf('[');
            if(bracket >= 0)
            {
                // For "buf[ 16 ]" this gives the length "16" and the suffix "[16]".
                string length = name.Substring(bracket + 1).TrimEnd(']', ' ').Trim();
                _array_suffix = "[" + length + "]";
                name = name.Substring(0, bracket).Trim();
                isArray = true;
                int number;
                // Empty brackets give 0 and a number gives its value. Any other text gives -1 and
                // is kept as the macro length; for example, "buf[SIZE]" gives -1 and "SIZE".
                if(length.Length == 0)
                    ArrayLength = 0;
                else if(int.TryParse(length, out number))
                    ArrayLength = number;
                else
                {
                    ArrayLength = -1;
                    isArrayLengthDefinedByMacro = true;
                    ArrayMacroLength = length;
                }
            }

            Name = name;
            // Stars are counted anywhere in the type and put back at the end; "const u8 *
            // volatile" gives "const u8 volatile*" and a Type of "u8".
            int pointers = type.Count(c => c == '*');
            List<string> words = type.Replace("*", " ").Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            Type = string.Join(" ", words.Where(w => !_qualifiers.Contains(w)));
            TypeWithQualifiers = string.Join(" ", words);
            TypeWithQualifiersAndPointers = TypeWithQualifiers + new string('*', pointers);
        }

        public string Name { get; private set; }
        public string Type { get; private set; }
        public string TypeWithQualifiers { get; private set; }
        public string TypeWithQualifiersAndPointers { get; private set; }

        /// <summary>
        /// Stars are only ever added at the end, so this is true exactly when the type contains a
        /// '*'.
        /// </summary>
        public bool isPointer { get { return TypeWithQualifiersAndPointers.EndsWith("*"); } }
        public bool isArray { get; private set; }
        public int ArrayLength { get; private set; }
        public bool isArrayLengthDefinedByMacro { get; private set; }
        public string ArrayMacroLength { get; private set; }
        /// <summary>
        /// This checks the base type, so a pointer to a known type also counts as known.
        /// </summary>
        public bool isKnownType { get { return IsTypeKnown(Type); } }

        /// <summary>
        /// The size in bytes of a known type, else 0.
        /// </summary>
        internal int KnownSize
        {
            get
            {
                // For example, "unsigned short" is not in the table but is built only from C type
                // words, so it reaches the "short" rule and gives 2; "long double" gives 8, and
                // "long" gives 4.
                if(_known_type_sizes.ContainsKey(Type))
                    return _known_type_sizes[Type];
                // Unknown types, such as struct typedefs, give 0.
                if(!IsTypeKnown(Type))
                    return 0;
                if(Type.Contains("char") || Type == "_Bool")
                    return 1;
                if(Type.Contains("short"))
                    return 2;
                if(Type.Contains("double") || Type.Contains("long long"))
                    return 8;
                return 4;
            }
        }

        /// <summary>
        /// The types the stub source typedefs, C's arithmetic types and stdint's exact-width types.
        /// </summary>
        public static bool IsTypeKnown(string type)
        {
            // A type is known if the whole string is a table key or every word is a C type word; a
            // blank type has no words and is unknown.
            string[] words = type.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return _known_type_sizes.ContainsKey(type)
                || (words.Length > 0 && words.All(w => _c_type_words.Contains(w)));
        }

        public string GenerateInstantiationCode(int width)
        {
            // Pads the type to the given width so that a block of declarations lines up; a longer
            // type is not cut.
            return TypeWithQualifiersAndPointers.PadRight(width) + " " + Name + _array_suffix + ";";
        }

        public string GenerateInitializationCode()
        {
            // The order of checks matters. Arrays get memset even when their element type is
            // known; pointers get NULL, known scalars get 0, and anything else is cleared through
            // its address.
            if(isArray)
                return string.Format("memset({0}, 0, sizeof({0}));", Name);
            if(isPointer)
                return Name + " = NULL;";
            if(isKnownType)
                return Name + " = 0;";
            return string.Format("memset(&{0}, 0, sizeof({0}));", Name);
        }

        public override string ToString()
        {
            // Trim removes the leading space when the type is empty.
            return (TypeWithQualifiersAndPointers + " " + Name + _array_suffix).Trim();
        }
    }
}

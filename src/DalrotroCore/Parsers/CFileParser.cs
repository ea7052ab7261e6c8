/*
 * Reads a header in two passes. First, comments are removed and continued lines are joined; each
 * line starting with '#' is then handled on its own, and the remaining text is collected and split
 * into statements at top-level semicolons. Each statement is then sorted as a typedef or tag
 * definition, a function prototype, or an extern variable, and added to the header passed in.
 * Prototypes are returned separately so the caller can classify them. The OptionParser is used
 * only for its parenthesis-aware comma split of parameter lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using DalrotroCore.Code.Types;
using DalrotroCore.Parsers.Utils;

namespace DalrotroCore.Parsers
{
    /// <summary>
    /// Reads the declarations of a C header: includes, constant macros, typedefs and tag
    /// definitions, extern variables and function prototypes. Conditionals are ignored, so every
    /// branch is read; function bodies and function-like macros are skipped.
    /// </summary>
    public class CFileParser
    {
        OptionParser _option_parser;
        CParserUtils _utils = new CParserUtils();

        public CFileParser(OptionParser option_parser)
        {
            _option_parser = option_parser;
        }

        /// <summary>
        /// Fills the header's includes, constants, types and variables, and returns the function
        /// prototypes in the order they were declared.
        /// </summary>
        internal List<FunctionPrototype> ReadDeclarations(string contents, LogicalCHeader header)
        {
            string text = Regex.Replace(contents, @"/\*.*?\*/", " ", RegexOptions.Singleline);
            text = Regex.Replace(text, @"//[^\n]*", string.Empty);
            // A backslash-newline and the blanks around it become one space, so a multi-line
            // #define reads as one line.
            text = Regex.Replace(text, @"\s*\\\s*\n\s*", " ");

            StringBuilder code = new StringBuilder();
            foreach(string line in text.Split('\n'))
            {
                // Directives never reach the statement split, so a #define's text cannot be read
                // as a declaration.
                if(line.Trim().StartsWith("#"))
                    read_directive(line.Trim(), header);
                else
                    code.Append(line).Append('\n');
            }

            List<FunctionPrototype> functions = new List<FunctionPrototype>();
            // Removes the opening of an extern "C" block; split_statements then skips its
            // unmatched closing brace.
            foreach(string statement in split_statements(Regex.Replace(code.ToString(), "extern\\s*\"C\"\\s*\\{", " ")))
                read_statement(statement, header, functions);

            return functions;
        }

        static void read_directive(string line, LogicalCHeader header)
        {
            Match include = Regex.Match(line, "^#\\s*include\\s*[<\"]([^>\"]+)[>\"]");
            if(include.Success)
                header.IncludedHeaderFiles.Add(include.Groups[1].Value.Trim());

            Match define = Regex.Match(line, @"^#\s*define\s+(\w+)(\(?)\s*(.*)$");
            // Group 2 holds '(' only when it follows the name directly, which marks a
            // function-like macro. Such macros and empty #defines are skipped. So "#define MAX
            // (10)" adds MAX with the value "(10)", while "#define SQ(x) x*x" and "#define
            // GUARD_H" add nothing.
            if(define.Success && define.Groups[2].Value.Length == 0 && define.Groups[3].Value.Trim().Length > 0)
                header.DeclaredConstants.Add(new MacroConstant(define.Groups[1].Value, define.Groups[3].Value.Trim()));
        }

        /// <summary>
        /// Splits the code at the semicolons outside braces. A body that follows a parameter list
        /// is dropped with its head, and a closing brace that opened nothing here (the end of an
        /// extern "C" block) is skipped.
        /// </summary>
        static List<string> split_statements(string code)
        {
            List<string> statements = new List<string>();
            StringBuilder current = new StringBuilder();
            int depth = 0;
            foreach(char c in code)
            {
                if(c == '}' && depth == 0)
                    continue;

                // Only top-level semicolons end a statement, so the fields of a struct body stay
                // inside its statement; text after the last top-level semicolon is not returned.
                if(c == ';' && depth == 0)
                {
                    statements.Add(current.ToString().Trim());
                    current.Clear();
                    continue;
                }

                current.Append(c);
                if(c == '{')
                    depth++;
                else if(c == '}' && --depth == 0)
                {
                    // If the text before the '{' ends in ')', the body belongs to a function
                    // definition and the whole definition is dropped. "int f(void) { return 0; }"
                    // leaves nothing, while "struct s { int a; } S" carries on to its ';'.
                    string head = current.ToString();
                    if(head.Substring(0, head.IndexOf('{')).Trim().EndsWith(")"))
                        current.Clear();
                }
            }
            return statements;
        }

        void read_statement(string statement, LogicalCHeader header, List<FunctionPrototype> functions)
        {
            string[] words = _utils.Words(statement);
            if(words.Length == 0)
                return;

            string type, name;
            // Checks run in order: typedef, then a tag with a body, then anything containing '('
            // as a function, then an extern variable. A plain variable that is not extern adds
            // nothing.
            if(words[0] == "typedef")
                header.DeclaredTypes.Add(new Typedef(typedef_name(statement), statement + ";"));
            else if(new string[] { "struct", "union", "enum" }.Contains(words[0]) && statement.Contains('{'))
                header.DeclaredTypes.Add(new Typedef(words[1].TrimEnd('{'), statement + ";"));
            else if(statement.Contains('('))
            {
                // The first '(' ends the name and the last ')' ends the parameter list, so nested
                // parentheses such as "u8 (*cb)(void)" stay inside the list.
                int open = statement.IndexOf('(');
                if(_utils.TrySplitDeclaration(statement.Substring(0, open), out type, out name))
                {
                    FunctionPrototype function = new FunctionPrototype(type, name);
                    // Only a leading extern sets the flag; TrySplitDeclaration drops the word
                    // itself from the return type.
                    function.IsExterned = words[0] == "extern";
                    function.Parameters = read_parameters(statement.Substring(open + 1, statement.LastIndexOf(')') - open - 1));
                    functions.Add(function);
                }
            }
            else if(words[0] == "extern" && _utils.TrySplitDeclaration(statement, out type, out name))
                header.ExternedVariables.Add(new Variable(type, name));
        }

        static string typedef_name(string statement)
        {
            // "typedef void (*cb_t)(u8)" gives "cb_t".
            Match function_pointer = Regex.Match(statement, @"\(\s*\*\s*(\w+)\s*\)");
            if(function_pointer.Success)
                return function_pointer.Groups[1].Value;

            // Otherwise the name is the last word after the last '}', with array brackets removed:
            // "typedef struct { u8 a; } pair_t" gives "pair_t", and "typedef u8 buf_t[4]" gives
            // "buf_t".
            string declarator = Regex.Replace(statement.Substring(statement.LastIndexOf('}') + 1), @"\[[^\]]*\]", string.Empty);
            return Regex.Match(declarator, @"(\w+)\W*$").Groups[1].Value;
        }

        FunctionParameter[] read_parameters(string parameter_list)
        {
            string[] parameters = _option_parser.SplitAtCommas(parameter_list);
            // Both "()" and "(void)" give no parameters.
            if(parameters.Length == 1 && (parameters[0].Length == 0 || _utils.IsVoid(parameters[0])))
                return new FunctionParameter[0];

            List<FunctionParameter> list = new List<FunctionParameter>();
            for(int p = 0; p < parameters.Length; p++)
            {
                string type, name;
                // A parameter without a name, as in "void f(u8, u8)", keeps its text as the type
                // and is named by its 1-based position: param1, param2.
                if(_utils.TrySplitDeclaration(parameters[p], out type, out name))
                    list.Add(new FunctionParameter(type, name));
                else
                    list.Add(new FunctionParameter(parameters[p], "param" + (p + 1)));
            }
            return list.ToArray();
        }
    }
}

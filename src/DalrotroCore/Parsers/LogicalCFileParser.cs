using System.Collections.Generic;

using DalrotroCore.Code.Types;
using DalrotroCore.Parsers.Utils;

namespace DalrotroCore.Parsers
{
    /// <summary>
    /// Sorts a header's functions: a getter (no parameters, returns a value) and a setter (returns
    /// void, takes one parameter) whose names differ only in "_get"/"_set" form a pair; other
    /// void functions are services and the rest returners.
    /// </summary>
    public class LogicalCFileParser : ILogicalCFileParser
    {
        CFileParser _file_parser;
        CParserUtils _utils;

        public LogicalCFileParser(CFileParser file_parser, CParserUtils utils)
        {
            _file_parser = file_parser;
            _utils = utils;
        }

        public LogicalCHeader ParseHeaderFileContents(string contents)
        {
            LogicalCHeader header = new LogicalCHeader();
            List<FunctionPrototype> functions = _file_parser.ReadDeclarations(contents, header);

            List<FunctionPrototype> paired = new List<FunctionPrototype>();
            foreach(FunctionPrototype getter in functions)
            {
                if(_utils.IsVoid(getter.ReturnFullType) || getter.Parameters.Length != 0)
                    continue;

                foreach(FunctionPrototype setter in functions)
                {
                    int key = find_key(getter.Name, setter.Name);
                    if(key < 0 || !_utils.IsVoid(setter.ReturnFullType) || setter.Parameters.Length != 1 || paired.Contains(setter))
                        continue;

                    header.GetterSetterPairs.Add(new GetterSetterPair(getter, setter, getter.Name.Remove(key, 4)));
                    header.GetterSetterFunctions.Add(getter);
                    header.GetterSetterFunctions.Add(setter);
                    paired.Add(getter);
                    paired.Add(setter);
                    break;
                }
            }

            foreach(FunctionPrototype function in functions)
            {
                if(paired.Contains(function))
                    continue;
                if(_utils.IsVoid(function.ReturnFullType))
                    header.Services.Add(function);
                else
                    header.ReturningFunctions.Add(new ReturnerFunctionPrototype(function.ReturnFullType, function.Name)
                    {
                        Parameters = function.Parameters,
                        IsExterned = function.IsExterned
                    });
            }
            return header;
        }

        /// <summary>
        /// The place where the getter's name holds "_get" and the setter's "_set" (in any case),
        /// the rest of the two names being the same; -1 when there is none.
        /// </summary>
        static int find_key(string getter, string setter)
        {
            if(getter.Length != setter.Length)
                return -1;

            for(int k = 0; k + 4 <= getter.Length; k++)
            {
                if(getter.Substring(k, 4).ToLower() == "_get" && setter.Substring(k, 4).ToLower() == "_set"
                && getter.Remove(k, 4) == setter.Remove(k, 4))
                    return k;
            }
            return -1;
        }
    }
}

/*
 * Builds a LogicalStub from a C header file through a fixed pipeline: read the text with IFile,
 * apply the text-level code transformations, parse, let the stub helper transpose empty-array
 * variables, then apply the logical transformations. Text transforms must run before parsing,
 * because they rewrite the source the parser sees. Separately, the values of the "inject" option
 * are parsed into a second stub built with empty options.
 */
using System;
using System.Linq;
using System.Text;
using DalrotroCore.Code.Types;
using DalrotroCore.Parsers;
using DalrotroCore.Parsers.Utils;
using SystemInterface.IO;
using cstub.Transformers;


namespace cstub
{
    public class StubParser
    {
        #region Construction

        public StubParser( IFile file
                         , ILogicalCFileParser parser
                         , ICodeTransformer code_transformer
                         , ILogicalTransformer logical_transformer
                         , IStubHelper stub_helper )
            {
            _file = file;
            _parser = parser;
            _code_transformer = code_transformer;
            _logical_transformer = logical_transformer;
            _stub_helper = stub_helper;
            }

        #endregion

        #region Methods

        /// <summary>
        /// The out stub is always assigned: parsed from the inject values when that option exists,
        /// otherwise an empty LogicalStub.
        /// </summary>
        public LogicalStub GenerateLogicalStubFromHeaderFile( string file_name
                                                            , string stub_name
                                                            , AllOptions options
                                                            , out LogicalStub injected_logical_stub )
            {
            if (string.IsNullOrEmpty(file_name)) throw new ArgumentNullException("file_name");
            if (string.IsNullOrEmpty(stub_name)) throw new ArgumentNullException("stub_name");

            var raw_code = read_file(file_name);

            raw_code = _code_transformer.ApplyAllTransformations( raw_code, options );

            var logical_stub = generate_stub(raw_code, stub_name, options);

            _stub_helper.TransposeEmptyArrayVariables(logical_stub.ExternedVariables);

            _logical_transformer.ApplyAllTransformations( logical_stub, options );

            var inject_option = options.FindOption("inject");
            if (inject_option != null)
            {
                var raw_definitions = new StringBuilder();
                // A value containing '#' is taken as a preprocessor line and kept verbatim; any
                // other value is treated as a declaration and gets a ';', so "int x" becomes "int
                // x;" while "#define N 4" stays unchanged.
                foreach (var value in inject_option.Values)
                {
                    if (value.Contains('#'))
                        raw_definitions.Append(value + Environment.NewLine);
                    else
                        raw_definitions.Append(value + ";" + Environment.NewLine);
                }
                // Passing fresh options means an "empty" option on the main run does not blank the
                // injected text; the injected stub's Settings start empty, and the code and
                // logical transformations are not applied to it.
                injected_logical_stub = generate_stub(raw_definitions.ToString(),stub_name,new AllOptions());
            }
            else
                injected_logical_stub = new LogicalStub();
    
            return logical_stub;
            }

        LogicalStub generate_stub( string source_code, string stub_name, AllOptions settings )
            {
            // With the "empty" option the parser gets an empty string, giving a stub that has a
            // name and settings but no declarations.
            var code = settings.Contains("empty") ? string.Empty : source_code;
            
            var logical_stub = new LogicalStub( _parser.ParseHeaderFileContents(code), stub_name )
            {
                Settings = settings
            };
            // Returner variables are generated right after parsing, so ReturnerVariables and
            // AllVariables are filled before any transformation or generator reads them.
            logical_stub.CreateReturnerVariableList();

            return logical_stub;
            }
    
        string read_file(string file_name)
            {
            return _file.ReadAllText(file_name);
            }

        #endregion

        #region Fields

        IFile _file;
        ILogicalCFileParser _parser;
        ICodeTransformer _code_transformer;
        ILogicalTransformer _logical_transformer;
        IStubHelper _stub_helper;

        #endregion
        }
}

/*
 * Drives one command-line run of the stub generator. Run parses the arguments and validates them.
 * It then renames alias option keys and symbol-class values to their canonical forms, rejects any
 * key outside the known list and defaults the types header. After that it wires the parser,
 * filter, transformer and renderers together and builds an original stub and an injected stub from
 * the input header. It writes a header file and then a source file, each from its own
 * ShallowCopyFrom results. Invalid input, including a bare call with no arguments, always leaves
 * Run as an InvalidOperationException.
 */
using System;
using System.IO;

using DalrotroCore;
using DalrotroCore.Code;
using DalrotroCore.Code.Types;
using DalrotroCore.Code.Transoformations;
using DalrotroCore.Parsers;
using DalrotroCore.Parsers.Utils;

using cstub.Transformers;

namespace cstub
{
    public class CStubBoot
    {
    	/// <summary>
    	/// Canonical option keys. check_all_options rejects any key not listed here. It runs after
    	/// resolve_all_aliases, so spellings such as "keep_header" or "random!" never need to
    	/// appear here. Only "preserve_in_header" is listed out of its alias group, because that
    	/// group is renamed to it.
    	/// </summary>
    	static System.Collections.Generic.List<string> _known_commands = new System.Collections.Generic.List<string>()
    	{
    		"output", "name", "randomize", "empty", "ignore", "only", "strip", "no_includes", "remove_includes",
    		"preserve_in_header", "morph", "morph_all", "inject", "from", "assign", "assign_all", "assign_from",
    		"relative_path", "include", "c_types_header"
    	};
    	
    	/// <summary>
    	/// Option names renamed to "preserve_in_header". The canonical name is itself in the list,
    	/// so renaming it changes nothing.
    	/// </summary>
    	static string[] _preserve_header_aliases = new string[] 
    	{ 
    		"preserve_header", "preserve_in_header", "keep_in_header", "keep_header", "preserve_declarations",
    		"keep_header_declarations"
    	};

        /// <summary>
        /// Option names renamed to "randomize" by resolve_all_aliases. The bare "randomize" key is
        /// not listed and is accepted as it stands.
        /// </summary>
        static string[] _randomize_aliases = new string[] { "randomize!", "random", "random!" };
        /// <summary>
        /// Option names renamed to "empty". Any other spelling of that switch is rejected later as
        /// an unknown option.
        /// </summary>
        static string[] _empty_aliases = new string[] { "empty!", "ignore_everything", "ignore_all", "nothing" };

        /// <summary>
        /// Value aliases for the symbol classes in --ignore and --only. They are matched against
        /// lowercased values. Each alias list also holds the canonical value it resolves to, so an
        /// already canonical value maps to itself.
        /// </summary>
        static System.Collections.Generic.List<string> _constant_aliases = new System.Collections.Generic.List<string>()
        { ".constants", ".defines", ".preprocessor_defines", ".preprocessor_constants" };
        
        static System.Collections.Generic.List<string> _var_aliases = new System.Collections.Generic.List<string>()
        { ".variables", ".vars" };
        
        /// <summary>
        /// Every entry becomes ".getter_setters". For example, --only=.get and --only=.set both
        /// select the whole getter/setter class rather than one side of it.
        /// </summary>
        static System.Collections.Generic.List<string> _getset_aliases = new System.Collections.Generic.List<string>()
        { ".getters", ".setters", ".getter_setters", ".getters_setter", ".getters_setters", ".getter_setter", ".get",
            ".set", ".get_set" };
        
        static System.Collections.Generic.List<string> _returners_aliases = new System.Collections.Generic.List<string>()
        { ".returning_functions", ".returners", ".returner" };
        
        static System.Collections.Generic.List<string> _services_aliases = new System.Collections.Generic.List<string>()
        { ".services", ".service" };
        
        static System.Collections.Generic.List<string> _function_aliases = new System.Collections.Generic.List<string>()
        { ".functions", ".funcs", ".function", ".func" };
        
        static System.Collections.Generic.List<string> _typedef_aliases = new System.Collections.Generic.List<string>()
        { ".types", ".typedefs" };
        
        /// <summary>
        /// The order of steps matters here. The sanity checks, which also rename aliases in place,
        /// must run before add_defaults and before any setting is read by canonical key. The static
        /// LogicalFilter, Globber and CodeRenderer must be assigned before stub generation and
        /// before the StubFilter instances in create_header_file and create_source_file use them.
        /// </summary>
        public void Run(string[] args)
        {
            OptionParser parser = new OptionParser();
            AllOptions cli_options = parser.ParseAllOptions(args, false);
            
            // Throws before anything is read from disk. Besides checking, this call mutates
            // cli_options: alias keys and alias values come back renamed, and an empty --ignore
            // gains an "empty" option.
            perform_sanity_checks(cli_options);
            // Runs after the checks, so the default value it adds never goes through the
            // c_types_header validation.
            add_defaults(cli_options);

            // get settings
            string name = string.Empty, @in = cli_options.Arg0, @out = cli_options["output"][0];
            // Without --name, the stub name is taken from the output path. For example,
            // "--output=out/uart_stub.c" gives "uart_stub". That name then feeds the header guard
            // macro and routine names such as uart_stub_Reset.
            if(cli_options.Contains("name"))
                name = cli_options["name"][0];
            else 
                name = Path.GetFileNameWithoutExtension(@out);
            
            // One renderer instance is shared by the header and source generators, so both format
            // function declarations the same way.
            ICodeRenderer code_renderer = new StubHelper();

            // impl LogicalCFilter
            LogicalCFilter logical_code_filter = new LogicalCFilter();
            // These static assignments are process-wide state. Every StubFilter created afterwards
            // reads StubFilter.LogicalFilter, so these lines must stay ahead of create_header_file
            // and create_source_file.
            LogicalCFilter.Globber = new FileGlobber();
            StubFilter.LogicalFilter = logical_code_filter;  // all instances of StubFilter class outside
                                                            // this class can inherit this filter
            
            // Impl ReturnerPrototype
            ReturnerFunctionPrototype.CodeRenderer = new StubHelper();
            
            LogicalCFileParser logical_parser = new LogicalCFileParser(new CFileParser(new OptionParser()),
                new CParserUtils() );
            LogicalTransformer logical_transformer = new LogicalTransformer(new StubMorpher(new FileGlobber()), new FileGlobber());

            // The parser reads the input through FileWrap and runs the logical parsing, code
            // transformation and logical transformation steps it is given.
            StubParser stub_parser = new StubParser(new SystemWrapper.IO.FileWrap(), logical_parser,
                new CodeTransformer(), logical_transformer, new StubHelper());
            
            LogicalStub injected_stub;
            // Returns the stub built from the input header and, through the out parameter, a
            // second stub of injected content. Both create methods merge the injected stub only
            // after filtering, so --ignore and --only never remove injected content.
            LogicalStub original_stub = stub_parser.
                GenerateLogicalStubFromHeaderFile(@in, name, cli_options, out injected_stub);
            
            StubGenerator stub_generator = new StubGenerator(new SystemWrapper.IO.FileWrap(),
                new StubHeaderGenerator(code_renderer), new StubSourceGenerator(code_renderer));
            
            // Each output step gets fresh ShallowCopyFrom results instead of original_stub and
            // injected_stub themselves. Filtering and merging for the header therefore run on
            // different objects from those used for the source. The header is written first.
            create_header_file(@out, LogicalStub.ShallowCopyFrom(original_stub), LogicalStub.ShallowCopyFrom(injected_stub), stub_generator);
            create_source_file(@out, LogicalStub.ShallowCopyFrom(original_stub), LogicalStub.ShallowCopyFrom(injected_stub), stub_generator);
        }
        
        /// <summary>
        /// Adds default options to relevant option classes that come into
        /// play if certain command line arguments are not explicitly passed.
        /// </summary>
        /// <param name="cli_options">
        /// A <see cref="AllOptions"/>
        /// </param>
        static void add_defaults(AllOptions cli_options)
        {
            // Only an absent option is defaulted here. A bare --c_types_header flag, or one with
            // an empty or blank value, has already been rejected.
            // StubHeaderGenerator.GenerateHeaderList reads the first value of this setting
            // directly.
            if(!cli_options.Contains("c_types_header"))
                cli_options.Add("c_types_header", new string[] { "stdint.h" });
        }

        /// <summary>
        /// Without preserve_in_header, the header gets the same ignore/only filtering as the
        /// source. With it, keep_stub is taken before filtering, cut down by ApplyOnlyFilter to the
        /// preserved classes, and merged back into the filtered stub. Declarations of those classes
        /// then stay in the header even when the filters drop them from the source.
        /// </summary>
        static void create_header_file(string output_file, LogicalStub stub, LogicalStub injected_stub, StubGenerator stub_generator)
        {
            StubFilter filter = new StubFilter();
            
            Option preserve_option = stub.Settings.FindOption("preserve_in_header");
            if(preserve_option != null)
            {
                // The copy is taken before ApplyAllFilters runs on stub, so it still holds the
                // unfiltered content that the only-filter then narrows down.
                LogicalStub keep_stub = LogicalStub.ShallowCopyFrom(stub);
                filter.ApplyAllFilters(stub);
                
                // A bare flag preserves whatever filter.Classes reports after ApplyAllFilters has
                // run on stub. Given values are used as the class list instead. AddOrReplace
                // overrides any user --only on the copy.
                if(preserve_option.IsFlag)
                    keep_stub.Settings.AddOrReplace("only", filter.Classes);
                else
                    keep_stub.Settings.AddOrReplace("only", preserve_option.Values);
                
                filter.ApplyOnlyFilter(keep_stub);
                
                stub.Merge(keep_stub);
            }
            else
            {
                filter.ApplyAllFilters(stub);
            }
            
            // Injected content is merged after all filtering and preserving, so it reaches the
            // header whatever the filters select.
            stub.Merge(injected_stub);
            
            stub_generator.CreateHeaderFile(output_file, stub);
        }
        
        /// <summary>
        /// The source gets plain ignore/only filtering with no preservation step, then the injected
        /// content.
        /// </summary>
        static void create_source_file(string output_file, LogicalStub stub, LogicalStub injected_stub, StubGenerator stub_generator)
        {
            new StubFilter().ApplyAllFilters(stub);
            
            stub.Merge(injected_stub);

            stub_generator.CreateSourceFile(output_file, stub);
        }
        
        

        /// <summary>
        /// The value checks look up raw keys before aliases are renamed at the end of this method.
        /// For example, only "output", "only", "c_types_header", "assign_from" and "from" are
        /// inspected here. The unknown-key check runs last, once every alias has its canonical
        /// name.
        /// </summary>
        static void perform_sanity_checks(AllOptions cli_options)
        {
            // An empty option set produces the usage text, thrown as an exception message. Main
            // prints it and sets exit code 1.
            if(cli_options.Count == 0)
                throw_usage_message();

            // The positional argument, the header to stub, is required.
            if(!cli_options.HasArg0)
                throw new InvalidOperationException("Nothing to stub.. pointless.");

            // Run reads ["output"][0], so a bare --output flag without a value is rejected here.
            if(!cli_options.Contains("output") || cli_options["output"].IsFlag)
                throw new InvalidOperationException("No output file specified!");

            // --only with an empty value list is rejected. An empty --ignore is accepted instead
            // and becomes --empty in resolve_all_aliases.
            if(cli_options.Contains("only") && cli_options["only"].Values.Length == 0)
                throw new InvalidOperationException("Cannot keep everything. Instead dont specify --only.");
            
            // Rejects a bare flag and an empty or whitespace-only first value, so the header
            // generator can rely on a usable file name.
            if(cli_options.Contains("c_types_header")
            && (cli_options["c_types_header"].IsFlag || string.IsNullOrEmpty(cli_options["c_types_header"][0]) || string.IsNullOrWhiteSpace(cli_options["c_types_header"][0])))
                throw new InvalidOperationException("No c_types_header provided.");
            
            // we can only accept int agruments for assign_from.
            string[] assign_strings = null;
            // assign_from takes precedence. If both assign_from and from are given, only the
            // assign_from values are checked.
            bool assign_string_found = false;
            
            if(assign_string_found = cli_options.Contains("assign_from"))
                assign_strings = cli_options["assign_from"].Values;
            else if(assign_string_found = cli_options.Contains("from"))
                assign_strings = cli_options["from"].Values;
            
            if(assign_string_found)
            {
                // Exactly one value is allowed. For example, --from=1,2 fails here, while
                // --assign_from=10 passes.
                if(assign_strings.Length != 1)
                    throw new InvalidOperationException("assign_from can only have a single value.");
                
                int v;
                // The parsed number is discarded. The check only ensures the text parses as an
                // int: "-3" passes, while "3.5" and "x" throw.
                if(!int.TryParse(assign_strings[0], out v))
                    throw new InvalidOperationException("Invalid value provided for assign_from (" + assign_strings[0] +
                        "). A valid value can only be an integer.");
            }
            
            // convert all aliases to the 'real' options
            resolve_all_aliases(cli_options);
            
            // check for all known options
            check_all_options(cli_options);
        }
        
        /// <summary>
        /// A misspelled option such as "ramdomize" fails here with its key quoted in the message.
        /// Keys already renamed from an alias pass.
        /// </summary>
        static void check_all_options(AllOptions cli_options)
        {
        	foreach(Option o in cli_options.Options)
        	{
        		if(!_known_commands.Contains(o.Key))
        			throw new InvalidOperationException("Unknown option/flag '" + o.Key + "'.");
        	}
        }
        
        /// <summary>
        /// Only the values of --ignore and --only are rewritten. Values of every other option stay
        /// exactly as typed. Option-name aliases are handled first.
        /// </summary>
        static void resolve_all_aliases(AllOptions cli_options)
        {
        	// RESOLVE option name aliases
            resolve_option_name_alias(cli_options, _randomize_aliases, "randomize");
            resolve_option_name_alias(cli_options, _preserve_header_aliases, "preserve_in_header");
            resolve_option_name_alias(cli_options, _empty_aliases, "empty");
            
            // RESOLVE Class options
            // .. for --ignore
            resolve_option_value_alias(cli_options, "ignore", _constant_aliases, ".constants");
            resolve_option_value_alias(cli_options, "ignore", _var_aliases, ".vars");
            resolve_option_value_alias(cli_options, "ignore", _getset_aliases, ".getter_setters");
            resolve_option_value_alias(cli_options, "ignore", _returners_aliases, ".returners");
            resolve_option_value_alias(cli_options, "ignore", _services_aliases, ".services");
            resolve_option_value_alias(cli_options, "ignore", _function_aliases, ".functions");
            resolve_option_value_alias(cli_options, "ignore", _typedef_aliases, ".typedefs");
            
            // .. for --only
            resolve_option_value_alias(cli_options, "only", _constant_aliases, ".constants");
            resolve_option_value_alias(cli_options, "only", _var_aliases, ".vars");
            resolve_option_value_alias(cli_options, "only", _getset_aliases, ".getter_setters");
            resolve_option_value_alias(cli_options, "only", _returners_aliases, ".returners");
            resolve_option_value_alias(cli_options, "only", _services_aliases, ".services");
            resolve_option_value_alias(cli_options, "only", _function_aliases, ".functions");
            resolve_option_value_alias(cli_options, "only", _typedef_aliases, ".typedefs");
            
            
            string[] ignore_values;
            // An --ignore with no values is turned into --empty by adding an empty-valued "empty"
            // option. The "ignore" option itself is left in place.
            if(cli_options.TryGetValues("ignore", out ignore_values))
            {
                if(ignore_values.Length == 0)
                    cli_options.Add("empty", new string[0]);
            }
        }
        
        static void resolve_option_name_alias(AllOptions cli_options, string[] aliases, string resolved_option_name)
        {
            // Renames the found option's key in place and keeps its values. Later lookups by the
            // canonical name then find it. When no alias is present, nothing changes.
            Option found_option = cli_options.FindOption(aliases);
            if(found_option != null)
                found_option.Key = resolved_option_name;
        }
        /// <summary>
        /// Matching is case-insensitive. For example, --ignore=.Funcs,my_func becomes
        /// .functions,my_func. A missing option is a no-op, and Values is reassigned only when at
        /// least one entry changed.
        /// </summary>
        static void resolve_option_value_alias(AllOptions cli_options, string option_name,
            System.Collections.Generic.List<string> value_aliases, string resolved_value)
        {
            Option option = cli_options.FindOption(option_name);
            if(option != null)
            {
                var raw_values_list = new System.Collections.Generic.List<string>(option.Values);
                bool found = false;
                for(int rv = 0; rv < raw_values_list.Count; rv++)
                {
                    string raw_value = raw_values_list[rv];
                    // Lowercasing is used only for the comparison. Unmatched values, such as
                    // symbol names, keep their original case.
                    if(value_aliases.Contains(raw_value.ToLower()))
                    {
                        raw_values_list[rv] = resolved_value;   // overwrite
                        found = true;
                    }
                }
                
                if(found)
                    option.Values = raw_values_list.ToArray();
            }
        }
        static string[] resolve_value_alias(string[] raw_values, string[] aliases, string resolved_name)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            
            return list.ToArray();
        }

        /// <summary>
        /// Never returns normally. The help text travels as the InvalidOperationException message,
        /// which Main prints after "Error:".
        /// </summary>
        static void throw_usage_message()
        {
            throw new InvalidOperationException("Usage: cstub" + Environment.NewLine + Environment.NewLine +
                                            
                                            "<file_name>  : file to stub" + Environment.NewLine +
                                            "--output     : output file" + Environment.NewLine +
                                            "--name       : .. x_x" + Environment.NewLine + Environment.NewLine +

                                            "--randomize  : sets the interogators, stubed variables, returning functions" + Environment.NewLine +
                                            "               with a random value everytime the <stub_name>_Reset is called" + Environment.NewLine +
                                            "               (requires rand() support at runtime)." + Environment.NewLine +
                                            "               Aliases: randomize!, random!, random." + Environment.NewLine + Environment.NewLine +

                                            "--empty      : ignores everything (creates an empty stub)" + Environment.NewLine +
                                            "               Aliases: empty!, ignore_all, ignore_everything, nothing, ignore" + Environment.NewLine + Environment.NewLine +
                                            
                                            "--ignore     : ignores all passed symbols. Passing one or more symbol" + Environment.NewLine +
                                            "               class(es) would result in ignoring ALL the symbols of the" + Environment.NewLine +
                                            "               specified class." + Environment.NewLine +
                                            "               If nothing is specified, everything is ignored (same as" + Environment.NewLine +
                                            "               --empty)" + Environment.NewLine + Environment.NewLine +
                                            
                                            "--only       : stubs only the passed symbols. Passing one or more symbol" + Environment.NewLine +
                                            "               class(es) would result in stubing ALL the symbols of the" + Environment.NewLine +
                                            "               specified class." + Environment.NewLine + Environment.NewLine +

                                            "--strip=<words> : removes all occourances of <words> from the read c source" + Environment.NewLine +
                                            "                  code before parsing." + Environment.NewLine + Environment.NewLine +

                                            "--no_includes: removes all included files from the generated stub" + Environment.NewLine + Environment.NewLine +
                                            
                                            "--remove_includes=<f> : removes the specified included files from the" + Environment.NewLine +
                                            "                         generated stub. If nothing is specified, all files" + Environment.NewLine +
                                            "                         are removed." + Environment.NewLine + Environment.NewLine +

                                            "--keep_in_header: keeps the declarations for filter content in header (by " + Environment.NewLine +
                                            "                  default, filtered identifiers are also removed from header" + Environment.NewLine +
                                            "                  files)" + Environment.NewLine +
                                            "                  Aliases: preserve_header, preserve_in_header, keep_header" + Environment.NewLine +
                                            "                           preserve_declarations, keep_header_declarations" + Environment.NewLine + Environment.NewLine +
                                            
                                            "--morph=<g>  : converts specified constants to variables. where <g> is one" + Environment.NewLine +
                                            "               or more globs. If <g> is unspecified, every constant is " + Environment.NewLine +
                                            "               converted." + Environment.NewLine +
                                            "               Aliases: morph_all" + Environment.NewLine + Environment.NewLine +

                                            "--assign=<g> : re-assigns values of constants matching passed glob <g> from" + Environment.NewLine +
                                            "               1 onwards or from <v> onwards if --assign_from is specified." + Environment.NewLine +
                                            "               If <g> is unspecified, every constant is assigned a value." + Environment.NewLine +
                                            "               Aliases: assign_all" + Environment.NewLine + Environment.NewLine +

                                            "--assign_from=<v> : the re-assigned constants are assigned value from <v>." + Environment.NewLine +
                                            "                    alias: --from=<v>" + Environment.NewLine + Environment.NewLine +

                                            "--relative_path : in case the generated 'stub.c' should look for the" + Environment.NewLine +
                                            "                  corresponding 'stub.h' in some relative path" + Environment.NewLine + Environment.NewLine +

                                            "--include=<f>   : generated stub header #include's the passed <f>s" + Environment.NewLine + Environment.NewLine +
                                            
                                            "--c_types_header=<f> : a header file that declares platform independent types" + Environment.NewLine +
                                            "                       that cstub can leverage while generating code. It" + Environment.NewLine +
                                            "                       should include u8/u16 types as bare minimum." + Environment.NewLine + Environment.NewLine +
                                            
                                            
                                            Environment.NewLine +
                                            "Symbol Classes: " + Environment.NewLine +
                                            "  .constants     : Preprocessor Macro constants specified in passed header." + Environment.NewLine +
                                            "  .vars          : 'extern'ed variables specified in passed header." + Environment.NewLine +
                                            "  .typedefs" + Environment.NewLine +
                                            "  .funcs         : All functions. " + Environment.NewLine +
                                            "  .getter_setter : Function prototypes having similar names but having" + Environment.NewLine +
                                            "                   unique '_get'/'_set' key within their name." + Environment.NewLine +
                                            "                   Aliases: getter, setter, getter_setter, getter_setters" + Environment.NewLine +
                                            "  .services      : Functions returning void" + Environment.NewLine +
                                            "  .returners     : Functions which return a value (but are not a getter/" + Environment.NewLine +
                                            "                   setter pair)" + Environment.NewLine);
        }
    }
}

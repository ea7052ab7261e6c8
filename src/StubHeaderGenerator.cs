/*
 * Builds the header-side text of a stub as line arrays, one method per section. StubGenerator
 * joins them in a fixed order between include guards. A section with nothing to show returns an
 * empty array, which StubGenerator skips without adding blank lines. The stub management section
 * always has its heading and a _Reset declaration. Function declarations are formatted by the
 * injected ICodeRenderer.
 */
using System;
using System.Collections.Generic;

using DalrotroCore.Code;
using DalrotroCore.Code.Types;

namespace cstub
{
    public class StubHeaderGenerator : IStubHeaderGenerator
    {
        ICodeRenderer _renderer;
        public StubHeaderGenerator(ICodeRenderer helper)
        {
        	_renderer = helper;   
        }
        
        
        /// <summary>
        /// Emits #include lines for the stub's own headers, then for the --include values, then the
        /// types header if no earlier line already names it, compared case-insensitively. For
        /// example, with c_types_header "stdint.h" and --include=STDINT.H, only one include
        /// results. The setting is indexed directly, so it must be present; CStubBoot.add_defaults
        /// ensures that.
        /// </summary>
        public string[] GenerateHeaderList(LogicalStub stub)
        {
            List<string> content = new List<string>();
            
            // read c_types_header setting
            string c_types_header = stub.Settings["c_types_header"][0];
            
            inject_header_files(content, stub.HeaderFiles);
            bool hf_has_c_types_header = false;
            foreach(string file in stub.HeaderFiles)
            {
            	if(file.ToLower() == c_types_header.ToLower())
            	{
            		hf_has_c_types_header = true;
            		break;
            	}
            }
            
            if(stub.HeaderFiles.Contains(c_types_header))
            	hf_has_c_types_header = true;
            
            if(stub.Settings.Contains("include"))
            {
                string[] include_files = stub.Settings["include"].Values;
                inject_header_files(content, include_files);
                
                // only add if unspecified
                foreach(string include_file in include_files)
                {
            		if(include_file.ToLower() == c_types_header.ToLower())
            		{
            			hf_has_c_types_header = true;
            			break;
            		}
                }
            }
            
            // inject c_types_header if unspecified
            if(!hf_has_c_types_header)
            	inject_header_file(content, c_types_header);
            
            return content.ToArray();
        }
        
        
        /// <summary>
        /// Every header uses the angle-bracket form, including the stub's own headers.
        /// </summary>
        static void inject_header_file(List<string> content, string header_file)
        {
        	content.Add(string.Format("#include <{0}>", header_file));
        }
        
        static void inject_header_files(List<string> content, IEnumerable<string> header_files_list)
        {
            foreach(string hf in header_files_list)
                inject_header_file(content, hf);
        }
        
        public string[] GenerateTypedefList(LogicalStub stub)
        {
            List<string> content = new List<string>();
            // Each raw typedef declaration is followed by a blank line.
            if(stub.TypeDefs.Count > 0)
                content.Add("// Typedefs");
            foreach(Typedef t in stub.TypeDefs)
			{
				content.Add(t.RawDeclaration);
				content.Add("");
			}
            
            return content.ToArray();
        }
        
        /// <summary>
        /// Names are padded to 30 columns so the values line up. A longer name is not truncated and
        /// just pushes its value further right.
        /// </summary>
        public string[] GenerateConstantsList(LogicalStub stub)
        {
            List<string> content = new List<string>();
            if(stub.Constants.Count > 0)
            {
                content.Add("// Constants");
                foreach(MacroConstant c in stub.Constants)
                    content.Add(string.Format("#define {0,-30} {1}", c.Name, c.Value));
            }

            return content.ToArray();
        }
        
        public string[] GenerateExternedVariableList(LogicalStub stub)
        {
            List<string> content = new List<string>();
            
            if(stub.ExternedVariables.Count > 0)
            {
                // The widest qualified type is found first so GenerateInstantiationCode can pad
                // every declaration to the same width. The starting value of -1 is replaced on the
                // first variable, since this branch runs only for a non-empty list.
                int longest_type_name = -1;
                foreach(Variable var in stub.ExternedVariables)
                {
                    if(var.TypeWithQualifiers.Length > longest_type_name)
                        longest_type_name = var.TypeWithQualifiers.Length;
                }
                
                content.Add("// Externed Variables");
                foreach(Variable var in stub.ExternedVariables)
                    content.Add("extern " + var.GenerateInstantiationCode(longest_type_name) );
            }
            
            return content.ToArray();
        }
        
        

        public string[] GenerateStubManagementRoutines(LogicalStub stub)
        {
            List<string> content = new List<string>()
            {
                "// Stub Management",
                _renderer.CreateFunctionDeclaration( new FunctionPrototype("void", stub.Name + "_Reset") ) + ";"
            };

            // The _Randomize declaration appears only with --randomize. Both names derive from
            // stub.Name: "uart" gives uart_Reset and uart_Randomize.
            if(stub.Settings.Contains("randomize"))
            {
                content.Add( 
				    _renderer.CreateFunctionDeclaration( new FunctionPrototype("void", stub.Name + "_Randomize") ) + ";"
                );
            }

            return content.ToArray();
        }

		/// <summary>
		/// Declares one void &lt;name&gt;_Randomize for each non-pointer externed variable, each
		/// getter/setter pair's common variable and each returning function. The heading is
		/// inserted only when at least one declaration was added, so nothing eligible means an
		/// empty section.
		/// </summary>
		public string[] GenerateRandomizationRoutines(LogicalStub stub)
		{
			List<string> content = new List<string>();

            if(stub.Settings.Contains("randomize"))
            {
                foreach(Variable var in stub.ExternedVariables)
                	if(!var.isPointer)	// treat array or variable
                        content.Add( 
				            _renderer.CreateFunctionDeclaration( new FunctionPrototype("void", var.Name + "_Randomize") ) + ";"
                        );
                
                foreach(GetterSetterPair pair in stub.GetterSetterPairs)
                    content.Add( 
					    _renderer.CreateFunctionDeclaration( new FunctionPrototype("void", pair.CommonVariable.Name + "_Randomize") ) + ";"
                    );
                
                foreach(ReturnerFunctionPrototype returner in stub.ReturningFunctions)
                    content.Add( 
				        _renderer.CreateFunctionDeclaration( new FunctionPrototype("void", returner.Name + "_Randomize") ) + ";"
                    );
            }

            if(content.Count != 0)
                content.Insert(0, "// Randomization");
            
            return content.ToArray();
		}
		
		public string[] GenerateGetterSetterPairs(LogicalStub stub)
		{
            List<string> content = new List<string>();
                
            if(stub.GetterSetterFunctions.Count > 0)
            	content.AddRange(
		            write_functions(stub.GetterSetterFunctions, 
		                "// Getter/Setter")
            	);
            
            return content.ToArray();
		}
		
		public string[] GenerateServices(LogicalStub stub)
		{
            List<string> content = new List<string>();
                
            if(stub.Services.Count > 0)
            	content.AddRange(
	            	write_functions(stub.Services, 
	            	    "// Services")
            	);
            
            return content.ToArray();
		}
		
		
		public string[] GenerateReturningFunctions(LogicalStub stub)
		{
            List<string> content = new List<string>();

            if(stub.ReturningFunctions.Count > 0)
            {
            	content.AddRange(
	                write_returner_functions(stub.ReturningFunctions, "// Returning Functions")
            	);
                
                // A blank line separates the returner declarations from the expectation prototypes
                // below. Those prototypes are rendered without the extern flag.
                content.Add("");
                
                // setter functions
                foreach(FunctionPrototype p in stub.ReturningFunctionsExpectationsPrototypes)
                    content.Add( _renderer.CreateFunctionDeclaration(p) + ";" );
            }
            
            return content.ToArray();
		}
		
		
		/// <summary>
		/// Passing print_extern as true gives functions marked IsExterned an "extern " prefix on
		/// their return type.
		/// </summary>
		List<string> write_returner_functions(
		    IEnumerable<FunctionPrototype> functions, string header)
		{
            List<string> content = new List<string>() { header };
            foreach(var f in functions)
                content.Add( _renderer.CreateFunctionDeclaration(f, true) + ";" );
            return content;
		}
		
		/// <summary>
		/// Same output as write_returner_functions, but over Function rather than
		/// FunctionPrototype.
		/// </summary>
		List<string> write_functions(IEnumerable<Function> functions, string header)
		{
		    List<string> content = new List<string>() { header };
		    foreach(var f in functions)
		        content.Add( _renderer.CreateFunctionDeclaration(f, true) + ";" );
		    return content;
		}
		
		
    }
}

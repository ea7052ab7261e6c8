/*
 * Renders a LogicalStub as lines of C source, one section per public method: includes, variable
 * definitions, the reset routine (plus a randomize routine), per-variable randomizers,
 * getter/setter bodies, empty service bodies and returning functions. Each method returns a string
 * array and adds its "// ..." heading only when it emits content. Variables come from three
 * groups, always walked in the same order: externed variables, getter/setter common variables,
 * returner variables. The "randomize" option switches reset code to rand()-based values and adds
 * stdlib.h. A c_types_header value of stdint.h appends typedefs for the short type names the
 * generated code relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DalrotroCore.Code;
using DalrotroCore.Code.Types;
using DalrotroCore.Parsers;

namespace cstub
{
    public class StubSourceGenerator : IStubSourceGenerator
    {
        #region Construction

        public StubSourceGenerator( ICodeRenderer helper )
            {
            _renderer = helper;
            }

        #endregion

        #region Implements IStubSourceGenerator

        /// <summary>
        /// Include order is stdlib.h (randomize only), stdio.h, the stub's own headers, then
        /// string.h, which is always included because generated bodies can call memset and memcpy.
        /// </summary>
        public string[] GenerateHeaderList( LogicalStub stub )
            {
            var contents = new List< string >();

            if ( stub.Settings.Contains( "randomize" ) )
                declare_header_file( contents, "stdlib.h" );

            // The pointer check covers externed and returner variables only; break keeps stdio.h
            // to a single include once any pointer is found.
            foreach ( var variable in stub.AllVariables )
                if ( variable.isPointer )
                { declare_header_file( contents, "stdio.h" ); break; }

            if ( stub.HeaderFiles.Count != 0 )
                {
                foreach ( var raw_header_file in stub.HeaderFiles )
                    declare_header_file( contents, raw_header_file );
                }

            //  accumulate extra headers

            declare_header_file(contents, "string.h");

            // Only the first value of c_types_header is used; for stdint.h a blank line and the
            // typedef block follow the includes.
            var desired_c_types_header = stub.Settings["c_types_header"][ 0 ];
            if (desired_c_types_header == "stdint.h")
            {
                contents.Add( "" );
                declare_platform_independent_types( contents );
            }
            return contents.ToArray();
            }

        static void declare_header_file( List< string > contents, string header_file )
            {
            contents.Add( "#include <"+ header_file +">" );
            }

        /// <summary>
        /// The typedefs are built on the stdint.h names, giving the u8, u16 and other short names
        /// used by the morphed variables and the randomizer loop counters.
        /// </summary>
        static void declare_platform_independent_types( List< string > contents )
            {
            contents.Add( "typedef uint8_t    u8;"  );
            contents.Add( "typedef uint16_t   u16;" );
            contents.Add( "typedef uint32_t   u32;" );
            contents.Add( "" );
            contents.Add( "typedef int8_t     i8;"  );
            contents.Add( "typedef int16_t    i16;" );
            contents.Add( "typedef int32_t    i32;" );
            contents.Add( "" );
            contents.Add( "typedef float      f32;" );
            contents.Add( "" );
            contents.Add( "typedef u32        nuint;" );
            contents.Add( "typedef i32        nint;"  );
            contents.Add( "typedef u8         bool;"  );
            contents.Add( "typedef u8         Byte;"  );
            contents.Add( "" );
            contents.Add( "#define true       1"  );
            contents.Add( "#define false      0"  );
            contents.Add( "#define _FOREVER_  1" );
            }

        /// <summary>
        /// The longest type text across all three groups is found first and passed to every
        /// instantiation as a shared width: if the longest is 7 characters, each variable gets 7.
        /// The value stays at -1 only when no variables exist, and then nothing is emitted.
        /// </summary>
        public string[] GenerateVariableList( LogicalStub stub )
            {
            var contents = new List< string >();

            var longest_type_name_length = -1;

            foreach ( var variable in stub.ExternedVariables )
                if ( variable.TypeWithQualifiersAndPointers.Length > longest_type_name_length )
                    longest_type_name_length = variable.TypeWithQualifiersAndPointers.Length;

            foreach ( var pair in stub.GetterSetterPairs )
                if ( pair.CommonVariable.TypeWithQualifiersAndPointers.Length > longest_type_name_length )
                    longest_type_name_length = pair.CommonVariable.TypeWithQualifiersAndPointers.Length;

            foreach ( var variable in stub.ReturnerVariables )
                if ( variable.TypeWithQualifiersAndPointers.Length > longest_type_name_length )
                    longest_type_name_length = variable.TypeWithQualifiersAndPointers.Length;
            
            foreach (var variable in stub.ExternedVariables)
                contents.Add(variable.GenerateInstantiationCode(longest_type_name_length));
            foreach ( var pair in stub.GetterSetterPairs )
                contents.Add( pair.CommonVariable.GenerateInstantiationCode(longest_type_name_length));
            foreach ( var variable in stub.ReturnerVariables )
                contents.Add( variable.GenerateInstantiationCode(longest_type_name_length));

            if ( contents.Count != 0 )
                contents.Insert( 0, "// Variables" );

            return contents.ToArray();
            }

        /// <summary>
        /// The list starts with heading, declaration and "{", so index 3 is the first line inside
        /// the Reset body; the randomize path inserts srand there.
        /// </summary>
        public string[] GenerateStubManagementRoutines( LogicalStub stub )
            {
            var contents = new List< string > { "// Stub Management"
                                              , _renderer.CreateFunctionDeclaration
                                                    ( new FunctionPrototype("void", stub.Name+"_Reset"), false
                                                    )
                                              , "{" };

            var do_randomize = stub.Settings.Contains("randomize");

            var var_setups = new List< string >();
            
            if (do_randomize) 
                create_setup_from_randomization(stub, contents, var_setups);
            else
                create_setup_normal(stub, contents, var_setups);
            
            return contents.ToArray();
            }

        /// <summary>
        /// Each variable's own initialization code is emitted tab-indented in the three-group
        /// order, then the Reset body is closed.
        /// </summary>
        static void create_setup_normal( LogicalStub stub
                                       , List<string> contents
                                       , List< string > var_setups)
            {
            foreach (var variable in stub.ExternedVariables)
                var_setups.Add("\t" + variable.GenerateInitializationCode());

            foreach (var pair in stub.GetterSetterPairs)
                var_setups.Add( "\t" + pair.CommonVariable.GenerateInitializationCode() );

            foreach (var variable in stub.ReturnerVariables)
                var_setups.Add( "\t" + variable.GenerateInitializationCode());

            contents.AddRange(var_setups);

            contents.Add("}");
            }
        
        /// <summary>
        /// Pointer externed variables get their normal initialization in Reset, while every other
        /// entry gets a call to its own _Randomize function. These calls go into a separate
        /// &lt;Name&gt;_Randomize routine, which Reset calls last. Returning functions are
        /// randomized under the function's name, not their variable's.
        /// </summary>
        void create_setup_from_randomization(LogicalStub stub
                                            , List<string> contents
                                            , List<string> var_setups)
            {
            const string randomize_function = "_Randomize();";

            var pointer_variables = new List< Variable >();

            foreach ( var variable in stub.ExternedVariables )
                if ( !variable.isPointer )
                    var_setups.Add( "\t" + variable.Name + randomize_function );
                else
                    pointer_variables.Add( variable );

            foreach ( var pair in stub.GetterSetterPairs )
                var_setups.Add ( "\t" + pair.CommonVariable.Name + randomize_function );

            foreach ( var function in stub.ReturningFunctions )
                var_setups.Add( "\t" + function.Name + randomize_function );

            if ( var_setups.Count != 0 )
                {
                // The seed is picked once when the code is generated and written into the C source
                // as a literal, so one generated stub always starts rand() from the same seed.
                var seed = new Random( (Int32) DateTime.Now.Ticks ).Next();
                // srand goes in only when at least one randomize call exists.
                contents.Insert( 3, "\tsrand(" + seed + ");");
                }

            foreach ( var pointer_variable in pointer_variables )
                contents.Add( "\t" + pointer_variable.GenerateInitializationCode() );
            
            contents.Add("\t"+ stub.Name+"_Randomize();");

            contents.Add("}");

            contents.AddRange( new List< string > { ""
                                                  , _renderer.CreateFunctionDeclaration
                                                         ( new FunctionPrototype ( "void"
                                                                                 , stub.Name +"_Randomize" )
                                                         , false )
                                                  , "{" } );
            contents.AddRange(var_setups);
            contents.Add("}");
            }

        /// <summary>
        /// Known types get the name followed by the given body text; any other type is zeroed with
        /// memset over its whole size.
        /// </summary>
        static string create_initialize_variable_code( Variable v, string body )
            {
            return  v.isKnownType 
                         ? string.Format("\t{0}{1}", v.Name, body ) 
                         : string.Format("\tmemset(&{0}, 0, sizeof({0}));", v.Name );
            }

        /// <summary>
        /// The functions emitted here must carry the same names that the stub's _Randomize routine
        /// calls: one per non-pointer externed variable, per pair's common variable and per
        /// returning function. A function's randomizer fills that function's returner variable.
        /// </summary>
        public string[] GenerateRandomizationRoutines( LogicalStub stub )
            {
            var contents = new List< string >();

            if ( stub.Settings.Contains( "randomize" ) )
                {
                foreach ( var variable in stub.ExternedVariables )
                    if ( !variable.isPointer )
                        contents.Add( create_randomizer_function( variable ) );

                foreach ( var pair in stub.GetterSetterPairs )
                    contents.Add( create_randomizer_function( pair.CommonVariable ) );

                foreach ( var function in stub.ReturningFunctions )
                    {
                    var returner_output = _renderer.CreateFunctionDeclaration
                        ( new FunctionPrototype ( "void", function.Name + "_Randomize" ), false );
                    contents.Add( create_randomizer_function_body( function.Variable, returner_output ) );
                    }
                }

            if ( contents.Count != 0 )
                contents.Insert(0, "// Randomizers" );

            return contents.ToArray();
            }

        string create_randomizer_function( Variable v )
            {
            var output = _renderer.CreateFunctionDeclaration
                ( new FunctionPrototype ( "void", v.Name + "_Randomize" ), false );

            return create_randomizer_function_body(v, output);
            }
        
        /// <summary>
        /// Pointers and unknown types get an empty body, and known scalars get a cast rand().
        /// Arrays loop, with a u8 index for lengths up to 254 and u16 for longer ones, since a u8
        /// counter cannot pass 255. An array of 300 gives "u16 i; for ( i = 0; i &lt; 300; i++ )".
        /// A length set by a macro uses the macro name and u16, because its value is not known
        /// here.
        /// </summary>
        static string create_randomizer_function_body( Variable v, string output )
            {
            if ( v.isPointer )
                output += " { }";
            else if ( Variable.IsTypeKnown( v.Type ) )
                {
                if (v.isArray)
                    {
                    var word_size = v.ArrayLength > 254 ? "u16" : "u8";
                    var array_length  = v.ArrayLength.ToString();
                    if ( v.isArrayLengthDefinedByMacro )
                        {
                        array_length = v.ArrayMacroLength;
                        word_size = "u16";
                        }
                    
                    output += " { " + word_size + " i; for ( i = 0; i < "+ array_length +"; i++ ) { " 
                                   + v.Name + "[i] = (" + v.Type + ")rand(); } }";
                    }
                else
                    output += " { " + v.Name + " = (" + v.Type + ")rand(); }";
                }
            else
                output += " { }";

            return output;
            }

        /// <summary>
        /// Returning early keeps the RemoveAt below from deleting the heading; each pair adds
        /// getter, setter and a blank line, and the last blank line is removed.
        /// </summary>
        public string[] GenerateGetterSetterPairs( LogicalStub stub )
            {
            if ( stub.GetterSetterPairs.Count == 0 )
                return new string[ 0 ];

            var contents = new List< string > ();

            contents.Add( "// Getter/Setters" );
            foreach ( var pair in stub.GetterSetterPairs )
                {
                var getter = _renderer.CreateFunctionDeclaration
                    ( pair.Getter.Function, false )
                      + " "
                      + create_getter_body( pair )
                      ;

                var setter = _renderer.CreateFunctionDeclaration
                    ( pair.Setter.Function, false )
                      + " "
                      + create_setter_body( pair )
                      ;

                contents.Add( getter );
                contents.Add( setter );
                contents.Add( "" );
                }

            contents.RemoveAt( contents.Count - 1 );
            return contents.ToArray();
            }

        /// <summary>
        /// A pointer getter that is not an exact match returns the common variable's address; a
        /// non-pointer one returns its value. Either is cast to the getter's type when the getter
        /// variable is smaller, and an exact match is returned unchanged.
        /// </summary>
        static string create_getter_body( GetterSetterPair pair )
            {
            var vg = pair.Getter.Variable;
            
            if ( vg.isPointer && !pair.isExactMatch )
                if ( pair.isGetterVariableSmaller )
                    return "{ return (" + vg.TypeWithQualifiersAndPointers + ")&" + pair.CommonVariable.Name + "; }";
                else
                    return "{ return &" + pair.CommonVariable.Name + "; }";
            else
                if ( pair.isExactMatch )
                    return "{ return " + pair.CommonVariable.Name + "; }";
                else if ( pair.isGetterVariableSmaller )
                    return "{ return (" + vg.TypeWithQualifiersAndPointers + ")" 
                            + pair.CommonVariable.Name + "; }";
                else
                    return "{ return " + pair.CommonVariable.Name + "; }";
            }

        static string create_setter_body( GetterSetterPair pair )
            {
            var vs = pair.Setter.Variable;
            var v  = pair.CommonVariable;

            // Leading and trailing underscores are trimmed from the setter variable's name to get
            // the parameter name, so "__value_" becomes "value".
            var setter_parameter_name = pair.Setter.Variable.Name.Trim( new[]{ '_' } );
            
            // A pointer parameter is assigned directly on an exact match, dereferenced for a known
            // type, and otherwise memcpy'd for the common variable's size. A value parameter is
            // assigned for a known type, and otherwise copied from its address.
            if ( vs.isPointer )
                if (pair.isExactMatch)
                    return "{ "+ v.Name +" = " + setter_parameter_name + "; }";
                else if ( vs.isKnownType )
                    return "{ " + v.Name + " = *"+ setter_parameter_name + "; }";
                else
                    return "{ memcpy( &" + v.Name + ", "+ setter_parameter_name +", sizeof( "+ v.Name +" ) ); }";
            else
                if ( v.isKnownType )
                    return "{ " + v.Name + " = " + setter_parameter_name + "; }";
                else
                    return "{ memcpy( &" + v.Name + ", &" + setter_parameter_name + ", sizeof( "+ v.Name +" ) ); }";
            }

        /// <summary>
        /// Services are rendered as definitions with empty bodies.
        /// </summary>
        public string[] GenerateServices( LogicalStub stub )
            {
            var contents = new List< string > ();

            if (stub.Services.Count != 0)
                contents.Add("// Services");

            foreach ( var service in stub.Services )
                contents.Add( _renderer.CreateFunctionDeclaration( service, isHeader: false) + " { }" );

            return contents.ToArray();
            }

        /// <summary>
        /// All declarations come first and then, after one blank line, all returns-function
        /// declarations in the same order.
        /// </summary>
        public string[] GenerateReturningFunctions( LogicalStub stub )
            {
            var contents = new List< string > ();

            if (stub.ReturningFunctions.Count != 0)
                contents.Add("// Returning Functions");

            foreach ( var returner in stub.ReturningFunctions )
                contents.Add( returner.CreateDeclaration() );
            
            if (stub.ReturningFunctions.Count != 0)
                contents.Add( "" );

            foreach ( var returner in stub.ReturningFunctions )
                contents.Add( returner.CreateReturnsFunctionDeclaration() );

            return contents.ToArray();
            }

        #endregion

        #region Fields

        ICodeRenderer _renderer;

        #endregion
        }
}

/*
 * Takes macro constants chosen by name globs out of a stub's constant list and re-adds them as
 * externed variables. Names are matched through the injected IFileGlobber, which is given the
 * constant names in place of file paths; an empty glob array selects every constant. Constants and
 * ExternedVariables are replaced with new lists instead of being edited in place, so lists that
 * other stubs share, for example after ShallowCopyFrom, keep their contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalrotroCore;
using DalrotroCore.Code.Types;

namespace cstub
{
    /// <summary>
    /// Turns selected macro constants of a parsed stub into u8 (uint8_t with stdint.h) extern
    /// variables so a test can change them at run time.
    /// </summary>
    public class StubMorpher : IStubMorpher
    {
        #region Construction

        public StubMorpher(IFileGlobber globber)
        {
            _globber = globber;
        }

        #endregion

        #region Implements IStubMorpher

        /// <summary>
        /// A stub without constants returns at once whatever the globs are, and the stub changes
        /// only when at least one name matched.
        /// </summary>
        public void MorphConstantsToVariables(LogicalStub stub, string[] globs)
        {
            if (globs == null) throw new ArgumentNullException("globs");
            if (stub == null) throw new ArgumentNullException("stub");

            if (stub.Constants.Count == 0)
                return;

            var constant_names = create_a_list_of_all_constant_names(stub);

            var constants_to_morph = find_constants_to_morph( globs, constant_names.ToArray() );

            if ( constants_to_morph.Count > 0 )
                {
                var constants = new List< MacroConstant >();
                // Working on a copy keeps the list object that the stub held before unchanged.
                constants.AddRange( stub.Constants );

                filter_out_constants_which_are_to_be_morphed( constants_to_morph, constants );

                stub.Constants = constants;

                var new_variables = convert_constants_to_variables( stub, constants_to_morph );
                stub.ExternedVariables = new_variables;
                }
            }

        /// <summary>
        /// Existing externed variables keep their order and the morphed ones are appended, each
        /// typed "u8" whatever the macro's value, or "uint8_t" when the types header is stdint.h,
        /// whose typedef of u8 is only in the source file.
        /// </summary>
        static List< Variable > convert_constants_to_variables( LogicalStub stub
                                                              , List< String > constants_to_morph )
            {
            var new_variables = new List< Variable >();
            new_variables.AddRange( stub.ExternedVariables );

            // Only the first value of the c_types_header option is checked; morphing MAX_LEN with
            // stdint.h yields Variable("uint8_t", "MAX_LEN"), and otherwise Variable("u8",
            // "MAX_LEN").
            var type = stub.Settings["c_types_header"][ 0 ] == "stdint.h" ? "uint8_t" : "u8";
            foreach ( var constant in constants_to_morph )
                new_variables.Add( new Variable( type, constant ) )
                              ;

            return new_variables;
            }

        void filter_out_constants_which_are_to_be_morphed( List< String > constants_to_morph
                                                         , List< MacroConstant > source_list )
            {
            // Each name came from the stub's constants, so find_constant normally finds it; when
            // two constants share a name, only the first one is removed, because the names were
            // made distinct.
            foreach ( var filterable_name in constants_to_morph )
                source_list.Remove( find_constant( source_list, filterable_name ) );
            }

        MacroConstant find_constant( List< MacroConstant > source, String name )
            {
            foreach ( var c in source )
                if ( c.Name == name )
                    return c;

            return null;
            }

        /// <summary>
        /// Matches from all globs are pooled and Distinct removes overlaps: if both "MAX_*" and
        /// "*_LEN" match MAX_LEN, it is morphed once.
        /// </summary>
        List< String > find_constants_to_morph( String[] globs, String[] constant_names_array )
            {
            var ret = new List< String >();

            if ( globs.Length == 0 )
                ret.AddRange( constant_names_array );
            else
                foreach ( var glob in globs )
                    ret.AddRange( _globber.ResolveFiles( constant_names_array
                                                       , glob
                                                       , string.Empty
                                                       , true ) )
                                   ;

            return ret.Distinct().ToList();
            }

        static List< string > create_a_list_of_all_constant_names( LogicalStub stub )
            {
            var ret = new List< string >();

            foreach ( var constant in stub.Constants )
                ret.Add( constant.Name );

            return ret;
            }

        #endregion

        #region Fields

        IFileGlobber _globber;

        #endregion
        }
}

/*
 * Renumbers macro constants. AssignValues selects the constants matched by the given globs, or
 * every constant when no glob is given. It then sets each selected constant's Value to consecutive
 * decimal integers starting from the given value.
 */
using System;
using System.Collections.Generic;

using DalrotroCore;
using DalrotroCore.Code.Types;

namespace cstub
{
    public class StubConstantAssigner
    {
        IFileGlobber _globber;
        public StubConstantAssigner(IFileGlobber globber)
        {
            _globber = globber;    
        }
        
        /// <summary>
        /// For example, with value 10, no globs and constants A, B, C, the values become "10",
        /// "11", "12" in stub.Constants order. With globs, the order follows the globber's results,
        /// glob by glob. A null stub or globs throws, and a stub with no constants is left
        /// untouched.
        /// </summary>
        public void AssignValues(LogicalStub stub, string[] globs, int value)
        {
            if(stub == null)
                throw new ArgumentNullException("stub");
            if(globs == null)
                throw new ArgumentNullException("globs");
            
            if(stub.Constants.Count == 0)
                return;
            
            List<string> all_const_names = new List<string>();
            foreach(MacroConstant c in stub.Constants)
                all_const_names.Add(c.Name);
            
            // glob for all names
            List<string> filtered_const_names = filter_constants_to_assign(globs, all_const_names.ToArray());
            
            if(filtered_const_names.Count > 0)
            {
                foreach(string name in filtered_const_names)
                {
                    MacroConstant target_const = find_constant(stub, name);
                    target_const.Value = value.ToString();
                    value++;
                }
            }
        }
        
        /// <summary>
        /// An empty globs array selects every name. Otherwise the matches for each glob are
        /// appended in the order the globs are given.
        /// </summary>
        List<string> filter_constants_to_assign(string[] globs, string[] constant_names_array)
        {
            List<string> list = new List<string>();
            if(globs.Length == 0)
                list.AddRange(constant_names_array);
            else
            {
                foreach(string g in globs)
                    list.AddRange( _globber.ResolveFiles(constant_names_array, g, string.Empty, true) );
            }
            
            return list;
        }
        
        /// <summary>
        /// Returns the first constant whose name matches exactly, case-sensitively, or null.
        /// </summary>
        static MacroConstant find_constant(LogicalStub stub, string name)
        {
            foreach(MacroConstant c in stub.Constants)
                if(c.Name == name)
                    return c;
            
            return null;
        }
    }
}

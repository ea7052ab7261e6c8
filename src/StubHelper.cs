/*
 * Renders C declarations as column-aligned text and rewrites zero-length array variables as
 * pointers.
 */
using System;
using System.Collections.Generic;

using DalrotroCore.Code;
using DalrotroCore.Code.Types;

namespace cstub
{
    public class StubHelper : IStubHelper, ICodeRenderer
    {

        /// <summary>
        /// With no parameters, "int foo" renders as "int" padded to 15 columns, then "foo" padded
        /// to 30, then "(void)". Parameters are joined with ", " and the trailing separator is
        /// trimmed. "extern " is added only when print_extern is set and the function IsExterned.
        /// </summary>
        public string CreateFunctionDeclaration(Function function, bool print_extern = false)
        {
            if(function == null)
                throw new ArgumentNullException("function");

            string param_string = (function.Parameters.Length == 0) ? "void" : "";
            foreach(FunctionParameter p in function.Parameters)
                param_string = string.Concat(param_string, p.ToString(), ", ");
            
            param_string = param_string.Trim(new char[] {',', ' '});
            
            string return_type = ((print_extern == true) && (function.IsExterned))
                ?   "extern " + function.ReturnFullType
                :   function.ReturnFullType;
            
            return string.Format("{0,-15} {1,-30} ({2})", 
                return_type,
                function.Name,
                param_string);
        }

		public string CreateVariableDeclaration(Variable variable)
		{
			if(variable == null)
				throw new ArgumentNullException("variable");
			
			return string.Format("{0,-15} {1}",
			    variable.Type,
			    variable.Name);
		}
		
		public void TransposeEmptyArrayVariables(List<Variable> list)
		{
			if(list == null)
				throw new ArgumentNullException("list");
			
			for(int v = 0; v < list.Count; v++)
			{
				var variable = list[v];
				// An array with ArrayLength 0 and Type "u8" is replaced by a plain variable of
				// type "u8*" with the same name. It replaces the entry in the caller's list.
				if(variable.isArray && variable.ArrayLength == 0)
					list[v] = new Variable(variable.Type + "*", variable.Name);
			}
		}
    }
}

/*
 * Every list starts empty and is filled by the parsers. The filter replaces the symbol lists with
 * new ones instead of editing them. GetterSetterFunctions repeats the functions of
 * GetterSetterPairs, getter then setter, and must be kept in step whenever the pairs change.
 */
using System.Collections.Generic;

using DalrotroCore.Code.Types;

namespace DalrotroCore.Parsers
{
    /// <summary>
    /// The declarations of one C header, sorted by kind.
    /// </summary>
    public class LogicalCHeader
    {
        public List<string> IncludedHeaderFiles { get; set; } = new List<string>();
        public List<MacroConstant> DeclaredConstants { get; set; } = new List<MacroConstant>();
        public List<Typedef> DeclaredTypes { get; set; } = new List<Typedef>();
        public List<Variable> ExternedVariables { get; set; } = new List<Variable>();
        public List<FunctionPrototype> Services { get; set; } = new List<FunctionPrototype>();
        public List<GetterSetterPair> GetterSetterPairs { get; set; } = new List<GetterSetterPair>();
        public List<FunctionPrototype> GetterSetterFunctions { get; set; } = new List<FunctionPrototype>();
        public List<ReturnerFunctionPrototype> ReturningFunctions { get; set; } = new List<ReturnerFunctionPrototype>();
    }
}

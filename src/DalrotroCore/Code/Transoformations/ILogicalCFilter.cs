/*
 * Narrows a parsed header's symbols by class name or by a glob on their names, and lists the class
 * names it accepts.
 */
using DalrotroCore.Code.Types;
using DalrotroCore.Parsers;

namespace DalrotroCore.Code.Transoformations
{
    public interface ILogicalCFilter
    {
        string[] Classes { get; }
        void ApplyAllFilters<T>(LogicalCHeader header, string[] ignore, string[] only) where T : Function;
        void ApplyOnlyFilter<T>(LogicalCHeader header, string[] only) where T : Function;
    }
}

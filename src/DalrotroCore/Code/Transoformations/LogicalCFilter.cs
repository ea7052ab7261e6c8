using DalrotroCore.Code.Types;
using DalrotroCore.Parsers;

namespace DalrotroCore.Code.Transoformations
{
    public class LogicalCFilter : ILogicalCFilter
    {
        public static IFileGlobber Globber { get; set; }

        public string[] Classes
        {
            get { return new string[] { ".constants", ".vars", ".typedefs", ".services", ".returners", ".getter_setters", ".functions" }; }
        }

        public void ApplyAllFilters<T>(LogicalCHeader header, string[] ignore, string[] only) where T : Function
        {
        }

        public void ApplyOnlyFilter<T>(LogicalCHeader header, string[] only) where T : Function
        {
        }
    }
}

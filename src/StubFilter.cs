/*
 * Applies a stub's own --ignore and --only settings to its LogicalHeader through one static
 * ILogicalCFilter shared by all instances. That filter must be assigned, as CStubBoot.Run does,
 * before either method is called.
 */
using System;
using DalrotroCore.Code.Transoformations;
using DalrotroCore.Code.Types;

namespace cstub
{
    public class StubFilter
    {
        static public ILogicalCFilter LogicalFilter { get; set; }
        public string[] Classes { get { return LogicalFilter.Classes; } }

        public void ApplyAllFilters(LogicalStub stub)
        {
            if(stub == null)
                throw new ArgumentNullException("stub");
            
            string[] only_classes;
            // A missing setting is passed to the filter as null, not as an empty array.
            if( stub.Settings.TryGetValues("only", out only_classes) == false)
                only_classes = null;
            
            string[] ignore_classes;
            if( stub.Settings.TryGetValues("ignore", out ignore_classes) == false)
                ignore_classes = null;
            
            LogicalFilter.ApplyAllFilters<FunctionPrototype>(stub.LogicalHeader, ignore_classes, only_classes);    
        }
        
        /// <summary>
        /// Only the "only" setting is applied and "ignore" is skipped. create_header_file relies on
        /// this to narrow its preserved copy.
        /// </summary>
        public void ApplyOnlyFilter(LogicalStub stub)
        {
            if(stub == null)
                throw new ArgumentNullException("stub");
            
            string[] only_classes;
            if( stub.Settings.TryGetValues("only", out only_classes) == false)
                only_classes = null;
            
            LogicalFilter.ApplyOnlyFilter<FunctionPrototype>(stub.LogicalHeader, only_classes);   
        }
    }
}

/*
 * Filters change the header passed in by rebuilding each symbol list from the entries whose names
 * pass a test against the given values. The "only" values are applied first to keep entries, then
 * the "ignore" values to drop them. Glob values are matched through the static Globber, which must
 * be set before a glob is tested. After the getter/setter pairs are filtered, the flat list of
 * their functions is rebuilt from the pairs that remain, so the two lists stay in step.
 */
using System.Collections.Generic;
using System.Linq;

using DalrotroCore.Code.Types;
using DalrotroCore.Parsers;

namespace DalrotroCore.Code.Transoformations
{
    /// <summary>
    /// Keeps or drops a header's symbols by class (".vars", ".functions", ...) or by a glob on
    /// their names. Includes are no symbol class. Every list is replaced by a new one, so a copy
    /// that shares the header's lists keeps them.
    /// </summary>
    public class LogicalCFilter : ILogicalCFilter
    {
        /// <summary>
        /// Any value that is not one of these class names is treated as a glob on symbol names.
        /// </summary>
        static string[] _classes = new string[] { ".constants", ".vars", ".typedefs", ".services", ".returners", ".getter_setters", ".functions" };
        /// <summary>
        /// The function classes that the umbrella value ".functions" also selects.
        /// </summary>
        static string[] _function_classes = new string[] { ".services", ".returners", ".getter_setters" };

        public static IFileGlobber Globber { get; set; }

        public string[] Classes
        {
            // Returns a copy, so a caller that changes the array leaves the filter's own list as
            // it was.
            get { return (string[])_classes.Clone(); }
        }

        /// <summary>
        /// Keeps just what "only" names, then drops what "ignore" names; null means not given.
        /// </summary>
        public void ApplyAllFilters<T>(LogicalCHeader header, string[] ignore, string[] only) where T : Function
        {
            // With both lists given, a symbol survives only if "only" names it and "ignore" does
            // not; for example, only ".vars" with ignore "dbg*" keeps the extern variables whose
            // names don't match dbg*.
            ApplyOnlyFilter<T>(header, only);
            if(ignore != null)
                filter(header, ignore, false);
        }

        public void ApplyOnlyFilter<T>(LogicalCHeader header, string[] only) where T : Function
        {
            if(only != null)
                filter(header, only, true);
        }

        static void filter(LogicalCHeader header, string[] values, bool keep)
        {
            header.DeclaredConstants = header.DeclaredConstants.Where(c => is_named(values, ".constants", c.Name) == keep).ToList();
            header.DeclaredTypes = header.DeclaredTypes.Where(t => is_named(values, ".typedefs", t.Name) == keep).ToList();
            header.ExternedVariables = header.ExternedVariables.Where(v => is_named(values, ".vars", v.Name) == keep).ToList();
            header.Services = header.Services.Where(s => is_named(values, ".services", s.Name) == keep).ToList();
            header.ReturningFunctions = header.ReturningFunctions.Where(r => is_named(values, ".returners", r.Name) == keep).ToList();
            // A pair is tested on both of its names, so a glob that matches just the getter's name
            // keeps or drops the whole pair.
            header.GetterSetterPairs = header.GetterSetterPairs.Where(p =>
                is_named(values, ".getter_setters", p.Getter.Function.Name, p.Setter.Function.Name) == keep).ToList();

            // The flat function list is not filtered on its own; it is rebuilt from the surviving
            // pairs, getter before setter.
            List<FunctionPrototype> functions = new List<FunctionPrototype>();
            foreach(GetterSetterPair pair in header.GetterSetterPairs)
            {
                functions.Add(pair.Getter.Function as FunctionPrototype);
                functions.Add(pair.Setter.Function as FunctionPrototype);
            }
            header.GetterSetterFunctions = functions;
        }

        /// <summary>
        /// An empty values array names nothing, so an empty "only" list drops every symbol.
        /// </summary>
        static bool is_named(string[] values, string symbol_class, params string[] names)
        {
            foreach(string value in values)
            {
                if(value == symbol_class || (value == ".functions" && _function_classes.Contains(symbol_class)))
                    return true;
                // A class name is never used as a glob, and glob matching is case-sensitive.
                if(!_classes.Contains(value) && Globber.ResolveFiles(names, value, string.Empty, true).Length > 0)
                    return true;
            }
            return false;
        }
    }
}

/*
 * Exercises the filter directly on a parsed stub: only and ignore lists of class aliases and
 * globs, whether filtering reaches a shallow copy, and the globber's rules for star, question
 * mark, case and directory.
 */
using System.Linq;

using DalrotroCore;
using DalrotroCore.Code.Transoformations;
using DalrotroCore.Code.Types;
using DalrotroCore.Parsers;
using DalrotroCore.Parsers.Utils;
using Xunit;

namespace cstub.Tests
{
    public class LogicalCFilterTests
    {
        /// <summary>
        /// Nine declarations: one constant, one extern, two services, one returner and two
        /// getter-setter pairs.
        /// </summary>
        const string Code = @"
#define A_ONE 1
extern u8 a_var;
void a_run(void);
void b_run(void);
u8 a_read(void);
u8 mode_get(void);
void mode_set(u8 v);
u8 a_level_get(void);
void a_level_set(u8 v);
";

        static LogicalStub stub()
        {
            // The filter's globber is a static property, set here before each stub is built.
            LogicalCFilter.Globber = new FileGlobber();
            return new LogicalStub(new LogicalCFileParser(new CFileParser(new OptionParser()), new CParserUtils()).ParseHeaderFileContents(Code), "s");
        }

        /// <summary>
        /// Lists names class by class, so the expected arrays follow this order, not source order.
        /// </summary>
        static string[] names(LogicalStub stub)
        {
            return stub.Constants.Select(c => c.Name).Concat(stub.ExternedVariables.Select(v => v.Name))
                .Concat(stub.Services.Select(s => s.Name)).Concat(stub.ReturningFunctions.Select(r => r.Name))
                .Concat(stub.GetterSetterFunctions.Select(f => f.Name)).ToArray();
        }

        [Fact]
        public void OnlyKeepsClassesAndGlobsThenIgnoreDropsFromWhatIsLeft()
        {
            LogicalStub only = stub(), both = stub();

            new LogicalCFilter().ApplyOnlyFilter<FunctionPrototype>(only.LogicalHeader, new[] { ".services", "a_*" });
            new LogicalCFilter().ApplyAllFilters<FunctionPrototype>(both.LogicalHeader, new[] { "*_set", ".services" }, new[] { ".functions" });

            // A_ONE fails a_* on case, and mode_get and mode_set match neither entry, so these
            // three are dropped.
            Assert.Equal(new[] { "a_var", "a_run", "b_run", "a_read", "a_level_get", "a_level_set" }, names(only));
            Assert.Equal(new[] { "a_read" }, names(both));
        }

        [Fact]
        public void FilteringReplacesTheListsThatACopyShares()
        {
            LogicalStub original = stub();
            // The copy shares the original's lists. Filtering swaps in new lists rather than
            // emptying the old ones, so the copy still shows all nine names.
            LogicalStub copy = LogicalStub.ShallowCopyFrom(original);

            new LogicalCFilter().ApplyAllFilters<FunctionPrototype>(original.LogicalHeader, new[] { ".constants", ".vars", ".functions" }, null);

            Assert.Empty(names(original));
            Assert.Equal(9, names(copy).Length);
        }

        [Fact]
        public void GlobberMatchesStarQuestionMarkAndCase()
        {
            string[] files = { "board.h", "Board.h", "boards.h", "b.c" };

            // Passing true as the last argument makes case matter, so Board.h misses b*.h; with
            // false, ?oard.h matches both spellings.
            Assert.Equal(new[] { "board.h", "boards.h" }, new FileGlobber().ResolveFiles(files, "b*.h", string.Empty, true));
            Assert.Equal(new[] { "board.h", "Board.h" }, new FileGlobber().ResolveFiles(files, "?oard.h", string.Empty, false));
            // The directory argument keeps only paths under inc.
            Assert.Equal(new[] { "inc/a.h" }, new FileGlobber().ResolveFiles(new[] { "inc/a.h", "a.h" }, "*.h", "inc", true));
        }
    }
}

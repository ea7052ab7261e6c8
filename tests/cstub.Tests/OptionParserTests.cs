/*
 * Checks how command-line arguments become options: key case, merged repeats, comma splitting and
 * the single bare argument.
 */
using System;
using System.Linq;

using DalrotroCore.Parsers;
using Xunit;

namespace cstub.Tests
{
    public class OptionParserTests
    {
        [Fact]
        public void ReadsFlagsValuesAndTheBareArgument()
        {
            // With false, keys are lowercased, so --LIST=c merges into list. The comma inside the
            // parentheses does not split inject, --empty= gives one empty value, and the Count of
            // 4 leaves out x.h.
            AllOptions options = new OptionParser().ParseAllOptions(new[] { "--Flag", "--list=a,b", "x.h",
                "--inject=u8 f(u8 a, u8 b),x", "--empty=", "--LIST=c" }, false);

            Assert.Equal("x.h", options.Arg0);
            Assert.Equal(4, options.Count);
            Assert.True(options["flag"].IsFlag);
            Assert.Equal(new[] { "a", "b", "c" }, options["list"].Values);
            Assert.Equal(new[] { "u8 f(u8 a, u8 b)", "x" }, options["inject"].Values);
            Assert.Equal(new[] { "" }, options["empty"].Values);
        }

        [Fact]
        public void KeepsTheCaseOfKeysWhenAskedAndRefusesASecondBareArgument()
        {
            Assert.Equal(new[] { "Flag" }, new OptionParser().ParseAllOptions(new[] { "--Flag" }, true).Options.Select(o => o.Key));

            // A second bare argument throws, and the message quotes that argument.
            Exception error = Assert.Throws<InvalidOperationException>(
                () => new OptionParser().ParseAllOptions(new[] { "a.h", "b.h" }, false));
            Assert.Contains("'b.h'", error.Message);
        }
    }
}

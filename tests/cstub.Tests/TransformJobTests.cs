/*
 * Checks the header transformations end to end through StubRun, and once directly through
 * LogicalTransformer. The input is a header of three includes and five constants whose ERR_ and
 * SENSOR_ names interleave.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using DalrotroCore;
using DalrotroCore.Parsers;
using DalrotroCore.Parsers.Utils;
using cstub.Transformers;
using Xunit;

namespace cstub.Tests
{
    public class TransformJobTests
    {
        const string ErrorHeader = @"#include ""board.h""
#include ""bus.h""
#include ""cfg.h""
#define ERR_NONE     0
#define SENSOR_COUNT 4
#define ERR_BUSY     7
#define SENSOR_RATE  100
#define ERR_FAULT    9
";

        [Fact]
        public void NoIncludesKeepsOnlyTheTypesHeader()
        {
            // stdint.h stays even though the input never includes it, while all three input
            // includes go.
            StubRun run = new StubRun(ErrorHeader, "--no_includes");

            Assert.Equal(new[] { "#include <stdint.h>" }, Regex.Matches(run.Header, "#include.*").Select(m => m.Value));
        }

        [Fact]
        public void RemoveIncludesDropsByGlobOrAll()
        {
            // b*.h drops board.h and bus.h and keeps cfg.h; the bare option drops all three.
            StubRun glob = new StubRun(ErrorHeader, "--remove_includes=b*.h");
            StubRun all = new StubRun(ErrorHeader, "--remove_includes");

            Assert.Contains("#include <cfg.h>", glob.Header);
            Assert.DoesNotContain("#include <b", glob.Header);
            Assert.DoesNotContain("#include <cfg.h>", all.Header);
        }

        [Fact]
        public void MorphTurnsEachMatchedConstantIntoOneVariable()
        {
            // SENSOR_COUNT matches both globs yet becomes one uint8_t variable, zeroed in reset,
            // while the ERR_ constants stay macros.
            StubRun run = new StubRun(ErrorHeader, "--morph=SENSOR_*,*_COUNT");

            Assert.Contains("#define ERR_NONE 0", run.SqueezedHeader);
            Assert.DoesNotContain("#define SENSOR", run.Header);
            Assert.Contains("extern uint8_t SENSOR_COUNT; extern uint8_t SENSOR_RATE;", run.SqueezedHeader);
            Assert.Single(Regex.Matches(run.Source, @"uint8_t\s+SENSOR_COUNT;"));
            Assert.Contains("SENSOR_COUNT = 0; SENSOR_RATE = 0;", run.SqueezedSource);
        }

        [Fact]
        public void AssignRenumbersMatchedConstantsInHeaderOrder()
        {
            // Numbering follows header order over matches only: ERR_NONE gets 10, ERR_BUSY 11 and
            // ERR_FAULT 12, while SENSOR_COUNT and SENSOR_RATE keep 4 and 100.
            StubRun run = new StubRun(ErrorHeader, "--assign=ERR_*", "--from=10");

            Assert.Contains("#define ERR_NONE 10 #define SENSOR_COUNT 4 #define ERR_BUSY 11 #define SENSOR_RATE 100 #define ERR_FAULT 12", run.SqueezedHeader);
        }

        [Fact]
        public void RandomizedMorphedConstantsCompileWithATypesHeader()
        {
            // With a types header, the morphed variables use its u8 instead of uint8_t.
            StubRun run = new StubRun(ErrorHeader, "--morph=SENSOR_*", "--randomize", "--c_types_header=types.h");

            Assert.Contains("void SENSOR_RATE_Randomize (void) { SENSOR_RATE = (u8)rand(); }", run.SqueezedSource);
            // Every include must exist for gcc, and types.h must define u8 and u16 for the source
            // to compile.
            foreach(string header in new[] { "board.h", "bus.h", "cfg.h" })
                File.WriteAllText(Path.Combine(run.Directory, header), "");
            File.WriteAllText(Path.Combine(run.Directory, "types.h"), "#include <stdint.h>\ntypedef uint8_t u8;\ntypedef uint16_t u16;\n");
            Assert.Equal("", StubJobTests.Compile(run.Directory, "sensor_stub.c"));
        }

        [Fact]
        public void BareOptionsTakeEveryConstantAndMorphRunsBeforeAssign()
        {
            // SENSOR_RATE is morphed before numbering, so the four remaining constants take 20 to
            // 23, because assign_from outranks from.
            LogicalStub some = transform("--morph=SENSOR_RATE", "--assign", "--from=10", "--assign_from=20");
            // Bare morph_all turns all five constants into variables, leaving none for assign_all.
            LogicalStub all = transform("--morph_all", "--assign_all");

            Assert.Equal(new[] { "ERR_NONE=20", "SENSOR_COUNT=21", "ERR_BUSY=22", "ERR_FAULT=23" }, some.Constants.Select(c => c.Name + "=" + c.Value));
            Assert.Equal(new[] { "SENSOR_RATE" }, some.ExternedVariables.Select(v => v.Name));
            Assert.Empty(all.Constants);
            Assert.Equal(5, all.ExternedVariables.Count);
        }

        /// <summary>
        /// Parses ErrorHeader and runs only the transformer, without generating files, so the
        /// stub's lists can be inspected directly.
        /// </summary>
        static LogicalStub transform(params string[] args)
        {
            LogicalStub stub = new LogicalStub(new LogicalCFileParser(new CFileParser(new OptionParser()), new CParserUtils())
                .ParseHeaderFileContents(ErrorHeader), "s");
            // The parsed options become the stub's Settings, and the transformer reads the same
            // object.
            stub.Settings = new OptionParser().ParseAllOptions(args.Append("--c_types_header=stdint.h").ToArray(), false);
            new LogicalTransformer(new StubMorpher(new FileGlobber()), new FileGlobber())
                .ApplyAllTransformations(stub, stub.Settings);
            return stub;
        }
    }
}

/*
 * Runs whole stub jobs through StubRun with --only, --ignore and the keep options, and checks
 * which declarations reach the written header and source.
 */
using Xunit;

namespace cstub.Tests
{
    public class FilterJobTests
    {
        [Fact]
        public void IgnoreDropsAClassByItsAliasAndASymbolByName()
        {
            // Class aliases match whatever their case, so .VARIABLES drops the externs, while the
            // plain name drops just the one returner.
            StubRun run = new StubRun(StubJobTests.SensorHeader, "--ignore=.VARIABLES,sensor_read");

            Assert.DoesNotContain("sensor_errors", run.Header + run.Source);
            // Spaces are stripped because generated prototypes put a space before the parenthesis.
            Assert.DoesNotContain("sensor_read(", (run.Header + run.Source).Replace(" ", ""));
            Assert.Contains("#define SENSOR_COUNT", run.SqueezedHeader);
            Assert.Contains("void sensor_init (void) { }", run.SqueezedSource);
            Assert.Contains("sensor_mode_get", run.Source);
        }

        [Fact]
        public void OnlyKeepsTheNamedClassesAndSymbolsButTheIncludes()
        {
            // Includes survive --only even though no include class is named.
            StubRun run = new StubRun(StubJobTests.SensorHeader, "--only=.services,sensor_mode_*");
            string both = run.Header + run.Source;

            Assert.Contains("#include <board.h>", run.Header);
            Assert.Contains("void sensor_init (void) { }", run.SqueezedSource);
            Assert.Contains("void sensor_mode_set (uint16_t mode) { sensor_mode = mode; }", run.SqueezedSource);
            Assert.DoesNotContain("SENSOR_COUNT", both);
            Assert.DoesNotContain("sensor_id_t", both);
            Assert.DoesNotContain("sensor_errors", both);
            Assert.DoesNotContain("sensor_read(", both.Replace(" ", ""));
        }

        [Fact]
        public void OnlyFunctionsWithIgnoredReturnersLeavesServicesAndPairs()
        {
            // --only keeps all function classes, then --ignore takes the returners back out,
            // leaving services and the mode pair; externs were never kept.
            StubRun run = new StubRun(StubJobTests.SensorHeader, "--only=.funcs", "--ignore=.returners");

            Assert.Contains("sensor_init", run.Source);
            Assert.Contains("sensor_mode_get", run.Source);
            Assert.DoesNotContain("sensor_read(", (run.Header + run.Source).Replace(" ", ""));
            Assert.DoesNotContain("sensor_errors", run.Header + run.Source);
        }

        [Theory]
        [InlineData("--nothing")]
        [InlineData("--ignore")]
        public void EmptyWritesOnlyTheResetRoutine(string option)
        {
            // Both the flag --nothing and a bare --ignore empty every class, so only the reset
            // routine is generated and sensor_ appears only inside sensor_stub.
            StubRun run = new StubRun(StubJobTests.SensorHeader, option);

            Assert.DoesNotContain("sensor_", run.Header.Replace("sensor_stub", "") + run.Source.Replace("sensor_stub", ""));
            Assert.Contains("void sensor_stub_Reset (void) { }", run.SqueezedSource);
        }

        [Fact]
        public void KeepInHeaderDeclaresWhatTheSourceLeavesOut()
        {
            // --keep_header keeps every ignored declaration in the header, while --keep_in_header
            // keeps only the named classes, so the ignored services vanish from both files.
            StubRun all = new StubRun(StubJobTests.SensorHeader, "--ignore=.vars", "--keep_header");
            StubRun vars = new StubRun(StubJobTests.SensorHeader, "--ignore=.vars,.services", "--keep_in_header=.vars");

            Assert.Contains("extern uint8_t sensor_errors;", all.SqueezedHeader);
            Assert.DoesNotContain("sensor_errors", all.Source);
            Assert.Contains("extern uint8_t sensor_errors;", vars.SqueezedHeader);
            Assert.DoesNotContain("sensor_errors", vars.Source);
            Assert.DoesNotContain("sensor_init", vars.Header + vars.Source);
        }

        [Fact]
        public void AGlobThatMatchesNothingChangesNothing()
        {
            // A glob that matches nothing must leave output identical to a run with no options.
            StubRun plain = new StubRun(StubJobTests.SensorHeader);
            StubRun run = new StubRun(StubJobTests.SensorHeader, "--ignore=nomatch*");

            Assert.Equal(plain.Header, run.Header);
            Assert.Equal(plain.Source, run.Source);
        }
    }
}

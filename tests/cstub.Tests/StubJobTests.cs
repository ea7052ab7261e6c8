/*
 * Runs complete stub jobs over one sensor header and checks several things: the generated header
 * and source text, that the source compiles with gcc, and how options affect names, randomizers,
 * stripping, injection and includes. It also checks the argument errors CStubBoot.Run throws and
 * the entry point's refusal path.
 */
using System;
using System.Diagnostics;
using System.IO;

using Xunit;

namespace cstub.Tests
{
    public class StubJobTests
    {
        /// <summary>
        /// Mixes forms the generator must handle: an include guard, an extern "C" block, a
        /// backslash-continued macro, a function-like macro, externs with volatile, array and
        /// pointer types, a getter-setter pair, and a static inline function with a body.
        /// </summary>
        public const string SensorHeader = @"#ifndef SENSOR_H
#define SENSOR_H
#include <stdint.h>
#include ""board.h""
#ifdef __cplusplus
extern ""C"" {
#endif
#define SENSOR_COUNT  4
#define SENSOR_MASK   (1u << \
                       3)
#define SQUARE(x)     ((x) * (x))
typedef uint8_t sensor_id_t;
typedef struct { uint16_t raw; uint8_t flags; } sensor_reading_t;
extern uint8_t sensor_errors;
extern volatile uint16_t sensor_buffer[SENSOR_COUNT];
extern const char *sensor_label;
void sensor_init(void);
uint8_t sensor_mode_get(void);
void sensor_mode_set(uint16_t mode);
uint16_t sensor_read(uint8_t id);
static inline uint8_t sensor_twice(uint8_t v) { return v * 2; }
#ifdef __cplusplus
}
#endif
#endif
";

        [Fact]
        public void StubsEveryDeclarationIntoAPairThatCompiles()
        {
            // Without --name, the guard and the reset routine take sensor_stub, the stem of the
            // output file.
            StubRun run = new StubRun(SensorHeader);
            string h = run.SqueezedHeader, c = run.SqueezedSource;

            Assert.Contains("#ifndef __SENSOR_STUB_H__", h);
            Assert.Contains("#include <stdint.h> #include <board.h>", h);
            Assert.Contains("#define SENSOR_COUNT 4 #define SENSOR_MASK (1u << 3)", h);
            Assert.Contains("typedef uint8_t sensor_id_t;", h);
            Assert.Contains("extern volatile uint16_t sensor_buffer[SENSOR_COUNT];", h);
            Assert.Contains("extern const char* sensor_label;", h);
            Assert.Contains("void sensor_stub_Reset (void);", h);
            Assert.Contains("uint8_t sensor_mode_get (void); void sensor_mode_set (uint16_t mode);", h);
            Assert.Contains("// Services void sensor_init (void);", h);
            // Each returning function also gets a _Returns setter for its canned value.
            Assert.Contains("uint16_t sensor_read (uint8_t id); void sensor_read_Returns (uint16_t value);", h);
            Assert.DoesNotContain("SQUARE", h);
            Assert.DoesNotContain("sensor_twice", h + c);

            // The pair's variable takes the setter's uint16_t, the wider type, and the getter
            // casts it back to uint8_t.
            Assert.Contains("uint16_t sensor_mode; uint16_t sensor_read_ReturnValue;", c);
            // The reset routine clears each variable by kind: zero for scalars, memset for arrays
            // and NULL for pointers.
            Assert.Contains("sensor_errors = 0; memset(sensor_buffer, 0, sizeof(sensor_buffer)); sensor_label = NULL;", c);
            Assert.Contains("uint8_t sensor_mode_get (void) { return (uint8_t)sensor_mode; }", c);
            Assert.Contains("void sensor_mode_set (uint16_t mode) { sensor_mode = mode; }", c);
            Assert.Contains("void sensor_init (void) { }", c);
            Assert.Contains("uint16_t sensor_read (uint8_t id) { return sensor_read_ReturnValue; }", c);
            Assert.Contains("void sensor_read_Returns (uint16_t value) { sensor_read_ReturnValue = value; }", c);

            // board.h must exist for the -I. lookup; an empty string means gcc accepted the file.
            File.WriteAllText(Path.Combine(run.Directory, "board.h"), "");
            Assert.Equal("", Compile(run.Directory, "sensor_stub.c"));
        }

        [Fact]
        public void NameSetsTheGuardAndResetButNotTheFileNames()
        {
            // --name changes the guard and reset names, but the files written stay sensor_stub.h
            // and sensor_stub.c, as StubRun reads them.
            StubRun run = new StubRun(SensorHeader, "--name=sensor");

            Assert.Contains("#define __SENSOR_H__", run.Header);
            Assert.Contains("void sensor_Reset (void)", run.SqueezedSource);
        }

        [Fact]
        public void RandomizeAliasWritesARoutinePerVariablePairAndReturner()
        {
            // --random! is accepted as a spelling of the randomize option.
            StubRun run = new StubRun(SensorHeader, "--random!");
            string h = run.SqueezedHeader, c = run.SqueezedSource;

            Assert.Contains("void sensor_stub_Randomize (void);", h);
            Assert.Contains("#include <stdlib.h>", c);
            // Reset calls srand with a literal number before anything else.
            Assert.Matches(@"sensor_stub_Reset \(void\) \{ srand\(\d+\);", c);
            Assert.Contains("void sensor_errors_Randomize (void) { sensor_errors = (uint8_t)rand(); }", c);
            // Arrays are filled element by element in a loop, and the pointer sensor_label gets no
            // randomizer.
            Assert.Contains("sensor_buffer[i] = (uint16_t)rand();", c);
            Assert.Contains("void sensor_mode_Randomize (void) { sensor_mode = (uint16_t)rand(); }", c);
            Assert.Contains("sensor_read_ReturnValue = (uint16_t)rand();", c);
            Assert.DoesNotContain("sensor_label_Randomize", h + c);
        }

        [Fact]
        public void StripRemovesWordsBeforeParsing()
        {
            // Stripped words are removed before parsing, so FAR uint8_t *buf_get parses as an
            // ordinary pointer returner.
            StubRun run = new StubRun("FAR uint8_t *buf_get(void);\nINLINE void buf_clear(void);", "--strip=FAR,INLINE");

            Assert.DoesNotContain("FAR", run.Header + run.Source);
            Assert.Contains("uint8_t* buf_get (void) { return buf_get_ReturnValue; }", run.SqueezedSource);
            Assert.Contains("void buf_clear (void) { }", run.SqueezedSource);
        }

        [Fact]
        public void InjectedCodeIsStubbedWhateverTheFilters()
        {
            // Each injected value is one declaration, and it is stubbed even though --ignore drops
            // the parsed header's constant and function classes.
            StubRun run = new StubRun(SensorHeader, "--inject=#define EXTRA 7,uint8_t extra_count(void)", "--ignore=.constants,.funcs");

            Assert.Contains("#define EXTRA 7", run.SqueezedHeader);
            Assert.Contains("uint8_t extra_count (void);", run.SqueezedHeader);
            Assert.Contains("uint8_t extra_count (void) { return extra_count_ReturnValue; }", run.SqueezedSource);
            Assert.DoesNotContain("#define SENSOR_COUNT", run.Header);
        }

        [Fact]
        public void IncludeTypesHeaderAndRelativePathShapeTheIncludes()
        {
            // --include and --c_types_header add header includes, --relative_path prefixes the
            // source's include of the stub header, and typedefs stay out of the source.
            StubRun run = new StubRun(SensorHeader, "--include=extra.h", "--c_types_header=types.h", "--relative_path=stubs");

            Assert.Contains("#include <extra.h> #include <types.h>", run.SqueezedHeader);
            Assert.Contains("#include <stubs/sensor_stub.h>", run.Source);
            Assert.DoesNotContain("typedef uint8_t", run.Source);
        }

        /// <summary>
        /// Each row pairs an expected message fragment with its arguments: none at all, no input
        /// header, no output, --only with nothing named, an empty types header, a non-numeric
        /// assign_from, and an unknown option.
        /// </summary>
        [Theory]
        [InlineData("Usage: cstub")]
        [InlineData("Nothing to stub.. pointless.", "--output=x.c")]
        [InlineData("No output file specified!", "x.h", "--name=x")]
        [InlineData("Cannot keep everything", "x.h", "--output=x.c", "--only")]
        [InlineData("No c_types_header provided.", "x.h", "--output=x.c", "--c_types_header=")]
        [InlineData("Invalid value provided for assign_from (x)", "x.h", "--output=x.c", "--assign_from=x")]
        [InlineData("Unknown option/flag 'bogus'.", "x.h", "--output=x.c", "--bogus")]
        public void RefusesBadArguments(string message, params string[] args)
        {
            Exception error = Assert.Throws<InvalidOperationException>(() => new CStubBoot().Run(args));

            Assert.Contains(message, error.Message);
        }

        [Fact]
        public void StartPrintsTheLicenceRefusalFailsAndWritesNothing()
        {
            string directory = Path.Combine(Path.GetTempPath(), "cstub_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "sensor.h"), SensorHeader);
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            int exit_code;
            try
            {
                // Invokes the program's entry point by reflection so the real start-up path runs;
                // Console output is captured here and restored in finally.
                typeof(CStubBoot).Assembly.EntryPoint.Invoke(null, new object[] {
                    new string[] { Path.Combine(directory, "sensor.h"), "--output=" + Path.Combine(directory, "s.c") } });
            }
            finally
            {
                Console.SetOut(console);
                // The exit code is read, then reset to 0 so the refusal does not carry into the
                // test host's result.
                exit_code = Environment.ExitCode;
                Environment.ExitCode = 0;
            }

            Assert.Contains("No valid licence key was found.", output.ToString());
            Assert.Equal(1, exit_code);
            // Only sensor.h remains, so no stub file was written.
            Assert.Single(Directory.GetFiles(directory));
        }

        public static string Compile(string directory, string file)
        {
            // -fsyntax-only checks the source without writing output, and -I. lets includes
            // resolve inside the directory.
            ProcessStartInfo gcc = new ProcessStartInfo("gcc", "-fsyntax-only -I. " + file)
            {
                WorkingDirectory = directory,
                RedirectStandardError = true
            };
            using(Process process = Process.Start(gcc))
            {
                // Standard error is read to the end before waiting, so a full pipe cannot stall
                // the exit; a zero exit code yields an empty string.
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0 ? "" : errors;
            }
        }
    }
}

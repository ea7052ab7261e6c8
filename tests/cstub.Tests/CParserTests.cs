/*
 * Checks what the C header parser reads from source text: which includes, constants, types,
 * externs and functions it reports, in what order and form, and how it sorts getters, setters and
 * other functions into pairs, returners and services.
 */
using System.Linq;

using DalrotroCore.Code.Types;
using DalrotroCore.Parsers;
using DalrotroCore.Parsers.Utils;
using Xunit;

namespace cstub.Tests
{
    public class CParserTests
    {
        static LogicalCHeader parse(string code)
        {
            return new LogicalCFileParser(new CFileParser(new OptionParser()), new CParserUtils()).ParseHeaderFileContents(code);
        }

        [Fact]
        public void ReadsEveryFormOfAHeader()
        {
            LogicalCHeader header = parse(StubJobTests.SensorHeader + @"
/* typedef u8 commented_t; */
typedef void (*sensor_cb_t)(uint8_t id);
struct sensor_cfg { uint8_t gain; };
extern uint8_t sensor_history[];
extern void sensor_register(sensor_cb_t cb, uint8_t);
sensor_reading_t *sensor_last(void);
");

            Assert.Equal(new[] { "stdint.h", "board.h" }, header.IncludedHeaderFiles);
            // The backslash-continued SENSOR_MASK is joined into one value, and the function-like
            // SQUARE macro is not reported as a constant.
            Assert.Equal(new[] { "SENSOR_COUNT=4", "SENSOR_MASK=(1u << 3)" }, header.DeclaredConstants.Select(c => c.Name + "=" + c.Value));
            // Types come in source order, including the struct tag sensor_cfg; the typedef inside
            // the block comment is not read.
            Assert.Equal(new[] { "sensor_id_t", "sensor_reading_t", "sensor_cb_t", "sensor_cfg" }, header.DeclaredTypes.Select(t => t.Name));
            Assert.Equal("typedef void (*sensor_cb_t)(uint8_t id);", header.DeclaredTypes[2].RawDeclaration);

            // Externs print as type then name, with the pointer star moved onto the type and
            // volatile and const kept.
            Assert.Equal(new[] { "uint8_t sensor_errors", "volatile uint16_t sensor_buffer[SENSOR_COUNT]", "const char* sensor_label", "uint8_t sensor_history[]" },
                header.ExternedVariables.Select(v => v.ToString()));
            Variable buffer = header.ExternedVariables[1];
            // A length given by a macro sets the macro flag and name and leaves ArrayLength at -1.
            Assert.Equal(new object[] { "uint16_t", true, -1, "SENSOR_COUNT" },
                new object[] { buffer.Type, buffer.isArrayLengthDefinedByMacro, buffer.ArrayLength, buffer.ArrayMacroLength });
            Assert.True(header.ExternedVariables[2].isPointer);

            Assert.Equal(new[] { "sensor_init", "sensor_register" }, header.Services.Select(s => s.Name));
            Assert.True(header.Services[1].IsExterned);
            // The unnamed second parameter is named param2, after its position.
            Assert.Equal(new[] { "sensor_cb_t cb", "uint8_t param2" }, header.Services[1].Parameters.Select(p => p.ToString()));
            Assert.Equal(new[] { "sensor_mode_get", "sensor_mode_set" }, header.GetterSetterFunctions.Select(f => f.Name));
            Assert.Equal(new[] { "uint16_t sensor_read", "sensor_reading_t* sensor_last" },
                header.ReturningFunctions.Select(r => r.ReturnFullType + " " + r.Name));
        }

        [Fact]
        public void PairsGettersWithSettersAndSortsTheOtherFunctions()
        {
            LogicalCHeader header = parse(@"
u8 small_get(void);           void small_set(u16 v);
u32 large_get(void);          void large_set(u8 v);
u8 *buf_GET(void);            void buf_SET(u8 *p);
cfg_t cfg_get(void);          void cfg_set(const cfg_t *p);
int16_t same_get(void);       void same_set(uint16_t v);
u8 lonely_get(void);          void other_set(u8 v);
u8 args_get(u8 x);            void args_set(u8 v);
void *alloc(void);
");

            // The pair's variable type, row by row: small takes its setter's u16 over the u8
            // getter, large its getter's u32, buf the shared u8*, cfg the getter's cfg_t, and same
            // the setter's uint16_t. buf_GET and buf_SET pair despite their upper case.
            Assert.Equal(new[] { "small u16", "large u32", "buf u8*", "cfg cfg_t", "same uint16_t" },
                header.GetterSetterPairs.Select(p => p.CommonVariable.Name + " " + p.CommonVariable.TypeWithQualifiersAndPointers));
            // Only small has a getter narrower than its setter (u8 against u16).
            Assert.Equal(new[] { true, false, false, false, false }, header.GetterSetterPairs.Select(p => p.isGetterVariableSmaller));
            Assert.True(header.GetterSetterPairs[2].isExactMatch);
            // lonely_get has no matching setter and args_get takes a parameter, so neither pairs
            // and both fall to returners along with alloc; their setters become services.
            Assert.Equal(new[] { "lonely_get", "args_get", "alloc" }, header.ReturningFunctions.Select(r => r.Name));
            Assert.Equal(new[] { "other_set", "args_set" }, header.Services.Select(s => s.Name));
        }
    }
}

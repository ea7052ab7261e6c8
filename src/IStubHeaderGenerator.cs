/*
 * Declares the header half of a stub: each method turns one LogicalStub into the lines of one
 * header section, from includes and constants through typedefs, externs, routines and function
 * declarations.
 */
namespace cstub
{
    public interface IStubHeaderGenerator
    {
        string[] GenerateHeaderList(LogicalStub stub);
        string[] GenerateConstantsList(LogicalStub stub);
        string[] GenerateTypedefList(LogicalStub stub);
        string[] GenerateExternedVariableList(LogicalStub stub);
        string[] GenerateStubManagementRoutines(LogicalStub stub);
        string[] GenerateRandomizationRoutines(LogicalStub stub);
        string[] GenerateGetterSetterPairs(LogicalStub stub);
        string[] GenerateServices(LogicalStub stub);
        string[] GenerateReturningFunctions(LogicalStub stub);
    }
}

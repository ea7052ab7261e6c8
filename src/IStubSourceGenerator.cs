/*
 * Declares the source half of a stub: each method returns the lines of one section of the C source
 * written for a LogicalStub.
 */
namespace cstub
{
    public interface IStubSourceGenerator
    {
        string[] GenerateHeaderList(LogicalStub stub);
        string[] GenerateVariableList(LogicalStub stub);
        string[] GenerateStubManagementRoutines(LogicalStub stub);
        string[] GenerateRandomizationRoutines(LogicalStub stub);
        string[] GenerateGetterSetterPairs(LogicalStub stub);
        string[] GenerateServices(LogicalStub stub);
        string[] GenerateReturningFunctions(LogicalStub stub);
    }
}

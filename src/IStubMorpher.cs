/*
 * Declares turning a stub's constants, picked by glob values, into variables.
 */
namespace cstub
{
    public interface IStubMorpher
    {
        void MorphConstantsToVariables(LogicalStub stub, string[] globs);
    }
}

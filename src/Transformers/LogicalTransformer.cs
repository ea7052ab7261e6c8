using DalrotroCore;
using DalrotroCore.Parsers;

namespace cstub.Transformers
{
    public class LogicalTransformer : TransformerBase, ILogicalTransformer
    {
        IStubMorpher _morpher;
        IFileGlobber _globber;

        public LogicalTransformer(IStubMorpher morpher, IFileGlobber globber)
        {
            _morpher = morpher;
            _globber = globber;
        }

        public void ApplyAllTransformations(LogicalStub stub, AllOptions settings)
        {
        }
    }
}

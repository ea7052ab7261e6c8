/*
 * Declares an in-place edit of a parsed stub, driven by parsed options.
 */
using DalrotroCore.Parsers;

namespace cstub.Transformers
{
    public interface ILogicalTransformer
    {
        void ApplyAllTransformations(LogicalStub stub, AllOptions settings);
    }
}

/*
 * Declares a text pass that rewrites C source according to parsed options.
 */
using DalrotroCore.Parsers;

namespace cstub.Transformers
{
    public interface ICodeTransformer
    {
        string ApplyAllTransformations(string source_code, AllOptions settings);
    }
}

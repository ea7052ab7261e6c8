/*
 * An empty abstract base that the transformers derive from.
 */
namespace cstub.Transformers
{
    public abstract class TransformerBase
    {
    }
}

/*
 * Turns a header's text into its declarations, sorted by kind.
 */
namespace DalrotroCore.Parsers
{
    public interface ILogicalCFileParser
    {
        LogicalCHeader ParseHeaderFileContents(string contents);
    }
}

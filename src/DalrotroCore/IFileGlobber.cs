/*
 * Filters a list of names by a glob pattern.
 */
namespace DalrotroCore
{
    public interface IFileGlobber
    {
        string[] ResolveFiles(string[] files, string glob, string base_directory, bool case_sensitive);
    }
}

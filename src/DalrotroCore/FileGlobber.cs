/*
 * Builds one anchored regular expression from the glob and returns, in input order, the names that
 * match it in full. All other regex characters in the glob are escaped, so only '*' and '?' act as
 * wildcards.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace DalrotroCore
{
    /// <summary>
    /// Matches names against a glob where '*' stands for any run of characters and '?' for one.
    /// </summary>
    public class FileGlobber : IFileGlobber
    {
        public string[] ResolveFiles(string[] files, string glob, string base_directory, bool case_sensitive)
        {
            // When a base directory is given, the pattern is that path joined with the glob, so
            // the names must carry the same prefix.
            if(!string.IsNullOrEmpty(base_directory))
                glob = Path.Combine(base_directory, glob);

            string pattern = "^" + Regex.Escape(glob).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            Regex regex = new Regex(pattern, case_sensitive ? RegexOptions.None : RegexOptions.IgnoreCase);

            List<string> matches = new List<string>();
            foreach(string file in files)
                if(regex.IsMatch(file))
                    matches.Add(file);

            return matches.ToArray();
        }
    }
}

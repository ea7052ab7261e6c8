using System;
using System.Collections.Generic;

namespace DalrotroCore.Parsers
{
    /// <summary>
    /// Reads "--key" flags, "--key=a,b" options and one bare argument (Arg0).
    /// </summary>
    public class OptionParser
    {
        public AllOptions ParseAllOptions(string[] args, bool case_sensitive)
        {
            AllOptions options = new AllOptions();
            foreach(string arg in args)
            {
                if(!arg.StartsWith("--"))
                {
                    if(options.HasArg0)
                        throw new InvalidOperationException("Unexpected argument '" + arg + "': only one file can be stubbed.");
                    options.Arg0 = arg;
                    continue;
                }

                string option = arg.Substring(2);
                int equals = option.IndexOf('=');
                string key = equals < 0 ? option : option.Substring(0, equals);
                string[] values = equals < 0 ? new string[0] : SplitAtCommas(option.Substring(equals + 1));

                options.Add(case_sensitive ? key : key.ToLower(), values);
            }
            return options;
        }

        /// <summary>
        /// Splits at the commas that stand outside parentheses and trims each part, so
        /// "u8 f(u8 a, u8 b),x" gives "u8 f(u8 a, u8 b)" and "x".
        /// </summary>
        public string[] SplitAtCommas(string text)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for(int c = 0; c < text.Length; c++)
            {
                if(text[c] == '(')
                    depth++;
                else if(text[c] == ')')
                    depth--;
                else if(text[c] == ',' && depth == 0)
                {
                    parts.Add(text.Substring(start, c - start).Trim());
                    start = c + 1;
                }
            }
            parts.Add(text.Substring(start).Trim());
            return parts.ToArray();
        }
    }
}

/*
 * Holds parsed command-line options by key and can look an option up by one key or by any of
 * several alternative keys. Add merges a repeated key by appending its values, while AddOrReplace
 * overwrites them; either way the option keeps its first position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalrotroCore.Parsers
{
    /// <summary>
    /// The options in the order they were given, and the one bare argument (Arg0).
    /// </summary>
    public class AllOptions
    {
        List<Option> _options = new List<Option>();

        public string Arg0 { get; set; }
        /// <summary>
        /// An empty string counts as no bare argument.
        /// </summary>
        public bool HasArg0 { get { return !string.IsNullOrEmpty(Arg0); } }
        public int Count { get { return _options.Count; } }
        public IEnumerable<Option> Options { get { return _options; } }

        public Option this[string key] { get { return FindOption(key); } }

        public bool Contains(string key)
        {
            return FindOption(key) != null;
        }

        public Option FindOption(string key)
        {
            return FindOption(new string[] { key });
        }

        public Option FindOption(string[] keys)
        {
            // Returns the earliest option in the list whose key is among the given keys, not the
            // option for the first key given; returns null when none match.
            return _options.FirstOrDefault(o => keys.Contains(o.Key));
        }

        /// <summary>
        /// A key given again gets the new values appended to its own.
        /// </summary>
        public void Add(string key, string[] values)
        {
            Option option = FindOption(key);
            if(option == null)
                _options.Add(new Option(key, values));
            else
                option.Values = option.Values.Concat(values).ToArray();
        }

        public void AddOrReplace(string key, string[] values)
        {
            Option option = FindOption(key);
            if(option == null)
                _options.Add(new Option(key, values));
            else
                option.Values = values;
        }

        /// <summary>
        /// The values come back null when the key is absent and as an empty array for a flag.
        /// </summary>
        public bool TryGetValues(string key, out string[] values)
        {
            Option option = FindOption(key);
            values = option == null ? null : option.Values;
            return option != null;
        }

        public void CopyFrom(AllOptions other)
        {
            Arg0 = other.Arg0;
            // The options are rebuilt, so later Add or AddOrReplace calls on either object leave
            // the other's options unchanged; the value arrays themselves are shared.
            _options = other._options.Select(o => new Option(o.Key, o.Values)).ToList();
        }
    }
}

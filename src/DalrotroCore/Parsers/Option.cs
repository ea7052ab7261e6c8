/*
 * One command-line option with its key and values; an option with no values is a flag, and the
 * indexer reads one value.
 */
namespace DalrotroCore.Parsers
{
    public class Option
    {
        public Option(string key, string[] values)
        {
            Key = key;
            Values = values;
        }

        public string Key { get; set; }
        public string[] Values { get; set; }
        public bool IsFlag { get { return Values.Length == 0; } }

        public string this[int index] { get { return Values[index]; } }
    }
}

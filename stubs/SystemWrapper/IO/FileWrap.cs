// Stand-in for the SystemWrapper package's FileWrap (not served here): hands on to System.IO.File.
using System.IO;

using SystemInterface.IO;

namespace SystemWrapper.IO
{
    public class FileWrap : IFile
    {
        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public void WriteAllLines(string path, string[] contents)
        {
            File.WriteAllLines(path, contents);
        }
    }
}

// Stand-in for the SystemInterface package's IFile (SystemWrapper is not served here): only the
// members cstub calls.
namespace SystemInterface.IO
{
    public interface IFile
    {
        string ReadAllText(string path);
        void WriteAllLines(string path, string[] contents);
    }
}

using System;
using System.IO;

using cstub;

namespace cstub.Tests
{
    /// <summary>
    /// Writes a header into a new temporary folder, runs CStubBoot on it and reads the stub pair.
    /// </summary>
    public class StubRun
    {
        public string Directory { get; private set; }
        public string Header { get; private set; }
        public string Source { get; private set; }

        /// <summary>
        /// The header and the source with every run of white space made one space, so that
        /// assertions need not count the padding.
        /// </summary>
        public string SqueezedHeader { get { return squeeze(Header); } }
        public string SqueezedSource { get { return squeeze(Source); } }

        public StubRun(string header_code, params string[] options)
        {
            Directory = Path.Combine(Path.GetTempPath(), "cstub_" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Directory);
            File.WriteAllText(Path.Combine(Directory, "sensor.h"), header_code);

            string[] args = new string[options.Length + 2];
            args[0] = Path.Combine(Directory, "sensor.h");
            args[1] = "--output=" + Path.Combine(Directory, "sensor_stub.c");
            options.CopyTo(args, 2);
            new CStubBoot().Run(args);

            Header = File.ReadAllText(Path.Combine(Directory, "sensor_stub.h"));
            Source = File.ReadAllText(Path.Combine(Directory, "sensor_stub.c"));
        }

        static string squeeze(string text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, @"\s+", " ");
        }
    }
}

using System;
using DalrotroCore;

namespace cstub
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // The license check runs before any argument is parsed. A failure goes through the
                // same catch.
                KeyValidator.Validate();
                
                CStubBoot boot = new CStubBoot();
                boot.Run(args);
            }
            catch(Exception error)
            {
                // Every failure, including the usage text, is reported as a message and exit code 1.
                Console.WriteLine("Error: " + Environment.NewLine + error.Message);
                Environment.ExitCode = 1;
            }
        }
    }
}

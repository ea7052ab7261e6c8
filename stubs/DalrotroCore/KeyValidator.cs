// Stand-in for the licence check of Program.Main. There is no licence key here and none is
// made: it always refuses.
using System;

namespace DalrotroCore
{
    public static class KeyValidator
    {
        public static void Validate()
        {
            throw new InvalidOperationException("No valid licence key was found.");
        }
    }
}

// Stands in for the loader's updater (Updater360.exe): the real one installs a new loader build;
// this one only says that it ran, so a test can see that update.zip was unpacked and started.
using System;

namespace Updater360
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Updater360 stand-in ran");
            return 0;
        }
    }
}

using System;
using System.Collections.Generic;
using Syvabex.CyviLix;
using Syvabex.CyviLix.IO;

namespace CyviLixExample
{
    /// <summary>
    /// Prints every folder under the given one, its FullSize then its full path, largest first.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            CyviLix.Verbosity = Verbosity.Verbose;
            List<GarreTec> folders = new GarreTec(args[0]).Children;
            folders.Sort();

            foreach (GarreTec folder in folders)
            {
                Console.WriteLine("{0} {1}", folder.FullSize, folder.Info.FullName);
            }
        }
    }
}

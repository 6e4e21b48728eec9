/*
 * Renames or copies the files in one directory that match a wildcard mask, giving each a new name
 * made by formatting its creation or last-write time with a date/time pattern and keeping its
 * extension. Main reads positional arguments and flags, lists the matching files once, then
 * handles each file in turn. Successes are printed as they happen, while skips and failures are
 * held until the end. Help and every exit path go through Exit, which pauses for a key only when
 * -w was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace GarraDor.VeldaVel
{
    static class Program
    {
        /// <summary>
        /// Set from the -w flag at the start of Main and read by Exit, so it must be assigned
        /// before any path that can call Exit.
        /// </summary>
        static bool waitKey;

        /// <summary>
        /// Called as the last step of each path out of the program, including from Help, so the
        /// pause applies whether the run ends normally, on help or on a missing directory.
        /// </summary>
        static void Exit()
        {
            if (Program.waitKey)
            {
                Console.Write("Press any key...");
                Console.ReadKey();
            }
        }

        static void Help()
        {
            Console.WriteLine();
            Console.WriteLine("Usage: veldavel path mask pattern [options]");
            Console.WriteLine("Example: veldavel c:\\mydata\\pictures *.jpg yyMMdd-HHmmss -c -m -r -w");
            Console.WriteLine();
            Console.WriteLine("Options:");
            Console.WriteLine();
            Console.WriteLine("-?: Display help");
            Console.WriteLine("-h: Display help");
            Console.WriteLine("-c: Copy instead of rename");
            Console.WriteLine("-m: Use ModifiedTime instead of CreatedTime");
            Console.WriteLine("-r: Recursive (process all subdirectories)");
            Console.WriteLine("-w: Don't exit until key is pressed");
            Console.WriteLine();
            Console.WriteLine("Pattern components:");
            Console.WriteLine();
            Console.WriteLine("yy: The year without the century.");
            Console.WriteLine("yyyy: The year in four or five digits (depending on the calendar used), including the century.");
            Console.WriteLine("MM: The numeric month. Single-digit months have a leading zero.");
            Console.WriteLine("dd: The day of the month. Single-digit days have a leading zero.");
            Console.WriteLine("HH: The hour in a 24-hour clock. Single-digit hours have a leading zero.");
            Console.WriteLine("mm: The minute. Single-digit minutes have a leading zero.");
            Console.WriteLine("ss: The second. Single-digit seconds have a leading zero.");
            Console.WriteLine();
            Console.WriteLine("For more patterns see http://msdn2.microsoft.com/en-us/library/system.globalization.datetimeformatinfo.aspx");

            Program.Exit();
        }

        static void Main(string[] args)
        {
            // Flags are matched anywhere in the argument list by exact, case-sensitive text, so
            // "-C" is not recognized.
            List<string> argList = new List<string>(args);
            Program.waitKey = argList.Contains("-w");
            bool copy       = argList.Contains("-c");
            bool modified   = argList.Contains("-m");
            bool recursive  = argList.Contains("-r");
            bool showHelp   = argList.Contains("-?") || argList.Contains("-h");

            // The count includes flags, so any three arguments pass this check before the
            // positional ones are read.
            if (showHelp || argList.Count < 3)
            {
                Program.Help();
                return;
            }

            // The first three arguments are taken by position, so path, mask and pattern must come
            // before any flag.
            string  path    = args[0];
            string  mask    = args[1];
            string  pattern = args[2];

            DirectoryInfo dirInfo = new DirectoryInfo(path);

            if(dirInfo.Exists)
            {
                Console.WriteLine("Processing {0}\n", path);
            }
            else
            {
                Console.WriteLine("Directory {0} does not exist", path);
                Program.Exit();
                return;
            }

            // GetFiles returns the whole list up front, so copies or renamed files created in the
            // loop are not picked up again. With -r subdirectories are searched too, and each file
            // is still renamed inside its own directory.
            FileInfo[] files = dirInfo.GetFiles(mask, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);

            List<string> errorOutput = new List<string>();
            // Shared by success and failure messages; its leading and trailing spaces let it sit
            // between the old name and the new name.
            string output = copy ? " copied to " : " renamed to ";

            foreach (FileInfo info in files)
            {
                // The time source is chosen by -m, and the value is in local time.
                DateTime dateTime = modified ? info.LastWriteTime : info.CreationTime;
                // The pattern is applied as a custom date/time format in the current culture, and
                // the original extension, dot included, is appended: photo.jpg with a time of
                // 14:05:09 and pattern HHmmss becomes 140509.jpg.
                string   newName  = dateTime.ToString(pattern) + info.Extension;

                // Ordinal, case-sensitive comparison of the bare names, so a name that differs
                // only in letter case is not skipped.
                if (info.Name == newName)
                {
                    errorOutput.Add(String.Format("{0} skipped:\nName is already compliant with pattern.\n", newName));
                    continue;
                }

                // Failures, including a name clash when two files share the same timestamp, are
                // collected per file so the remaining files still get processed.
                // MoveTo points info at the new path, so the source's full name is kept first.
                string source = info.FullName;

                try
                {
                    if (copy)
                    {
                        // Passing false makes an existing file at the target raise an exception,
                        // which the catch records instead of overwriting.
                        info.CopyTo(Path.Combine(info.DirectoryName, newName), false);
                    }
                    else
                    {
                        // Like the copy, this throws rather than replacing a file that already has
                        // the new name.
                        info.MoveTo(Path.Combine(info.DirectoryName, newName));
                    }

                    Console.WriteLine(source + " successfully" + output + newName);
                }
                catch (Exception ex)
                {
                    errorOutput.Add(String.Format("{0} could not be{1}{2}:\n{3}\n", info.FullName, output, newName, ex.Message));
                }
            }

            Console.WriteLine();

            // Skips and failures are printed after all successes, and each entry already ends with
            // its own newline.
            foreach (string line in errorOutput)
            {
                Console.WriteLine(line);
            }

            Program.Exit();
        }
    }
}

/*
 * Runs the VeldaVel program's entry point in-process against files in a fresh temp folder, then
 * checks its console output and the files it leaves behind. Create writes each file with its own
 * name as content and a chosen last write time, so the tests can predict the new names and tell
 * copies apart. Run calls Main with the given arguments and returns what it printed. The tests
 * cover renaming, copying, help, a missing folder, names that already match the pattern, and two
 * files that map to the same name.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    [Collection("Console")]
    public class VeldaVelTests : IDisposable
    {
        /// <summary>
        /// Formatted with yyMMdd-HHmmss, each part takes two digits of this time, which gives
        /// 240305-140709, the name most tests expect.
        /// </summary>
        private static readonly DateTime Taken = new DateTime(2024, 3, 5, 14, 7, 9);
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public VeldaVelTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        private string Create(string name, DateTime lastWriteTime)
        {
            string path = Path.Combine(this.folder, name);
            // Makes the parent folders for names such as sub/a.jpg.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, name);
            File.SetLastWriteTime(path, lastWriteTime);
            return path;
        }

        private static string Run(params string[] args)
        {
            // Invoke wraps args in an object array because Main takes a single string[] parameter.
            MethodInfo main = Assembly.Load("VeldaVel").EntryPoint;
            return Output.Of(() => main.Invoke(null, new object[] { args }));
        }

        [Fact]
        public void RenamesByLastWriteTimeInItsOwnFolder()
        {
            string source = this.Create(Path.Combine("sub", "a.jpg"), VeldaVelTests.Taken);
            string other = this.Create("b.txt", VeldaVelTests.Taken);

            // With -r, the file inside sub is found and renamed within sub. b.txt does not match
            // the mask, so it is left alone.
            string output = VeldaVelTests.Run(this.folder, "*.jpg", "yyMMdd-HHmmss", "-m", "-r");

            Assert.StartsWith("Processing " + this.folder, output);
            Assert.Contains(source + " successfully renamed to 240305-140709.jpg", output);
            Assert.True(File.Exists(Path.Combine(this.folder, "sub", "240305-140709.jpg")));
            Assert.False(File.Exists(source));
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void CopiesByLastWriteTimeAndNeverOverwrites()
        {
            string source = this.Create("a.jpg", VeldaVelTests.Taken);

            string output = VeldaVelTests.Run(this.folder, "*.jpg", "yyMMdd-HHmmss", "-c", "-m");
            // The target from the first run now exists, so this second copy must fail rather than
            // replace it.
            string again = VeldaVelTests.Run(this.folder, "a.jpg", "yyMMdd-HHmmss", "-c", "-m");

            Assert.Contains(source + " successfully copied to 240305-140709.jpg", output);
            Assert.True(File.Exists(source));
            // The copy holds the text of a.jpg, which shows that it came from the source file.
            Assert.Equal("a.jpg", File.ReadAllText(Path.Combine(this.folder, "240305-140709.jpg")));
            Assert.Contains(source + " could not be copied to 240305-140709.jpg:", again);
        }

        [Fact]
        public void HelpOnAskingOrTooFewArguments()
        {
            string source = this.Create("a.jpg", VeldaVelTests.Taken);

            Assert.Contains("Usage: veldavel path mask pattern [options]", VeldaVelTests.Run(this.folder, "*.jpg", "yy", "-h"));
            // Two arguments are fewer than path, mask and pattern, so only the usage text is
            // printed.
            Assert.Contains("Usage: veldavel path mask pattern [options]", VeldaVelTests.Run(this.folder, "*.jpg"));
            Assert.True(File.Exists(source));
        }

        [Fact]
        public void MissingFolderIsReported()
        {
            string missing = Path.Combine(this.folder, "missing");

            Assert.Equal("Directory " + missing + " does not exist" + Environment.NewLine, VeldaVelTests.Run(missing, "*", "yy"));
        }

        [Fact]
        public void CompliantNameIsSkipped()
        {
            string source = this.Create("240305-140709.jpg", VeldaVelTests.Taken);

            string output = VeldaVelTests.Run(this.folder, "*.jpg", "yyMMdd-HHmmss", "-m");

            // The message uses a bare \n, not Environment.NewLine.
            Assert.Contains("240305-140709.jpg skipped:\nName is already compliant with pattern.", output);
            Assert.True(File.Exists(source));
        }

        [Fact]
        public void ClashKeepsBothFilesAndGoesOn()
        {
            string first = this.Create("a.jpg", VeldaVelTests.Taken);
            string second = this.Create("b.jpg", VeldaVelTests.Taken);
            string third = this.Create("c.jpg", new DateTime(2023, 1, 2, 3, 4, 5));

            string output = VeldaVelTests.Run(this.folder, "*.jpg", "yyMMdd-HHmmss", "-m");

            Assert.True(File.Exists(Path.Combine(this.folder, "240305-140709.jpg")));
            // a and b map to the same name, so exactly one of them is renamed and the other stays.
            Assert.NotEqual(File.Exists(first), File.Exists(second));
            Assert.True(File.Exists(Path.Combine(this.folder, "230102-030405.jpg")));
            int renamed = output.IndexOf(third + " successfully renamed to 230102-030405.jpg");
            // IndexOf returns -1 when the text is absent, so the lower bound of 0 also requires
            // the success message for c to be present.
            Assert.InRange(renamed, 0, output.IndexOf(" could not be renamed to 240305-140709.jpg:"));
        }
    }
}

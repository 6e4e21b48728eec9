/*
 * Builds a small folder tree in a fresh temp folder for each test, measures it with GarreTec, and
 * checks sizes, the child list, sort order, the error for a missing folder and what each Verbosity
 * prints. xUnit makes a new instance per test, so the constructor and Dispose give each test its
 * own tree and remove it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syvabex.CyviLix;
using Syvabex.CyviLix.IO;
using Xunit;

namespace Tests
{
    [Collection("Console")]
    public class CyviLixTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// The root holds files of 10 and 20 bytes, sub holds 100 bytes and sub/deeper 50, empty
        /// holds nothing.
        /// </summary>
        public CyviLixTests()
        {
            Directory.CreateDirectory(Path.Combine(this.root, "sub", "deeper"));
            Directory.CreateDirectory(Path.Combine(this.root, "empty"));
            File.WriteAllBytes(Path.Combine(this.root, "ten"), new byte[10]);
            File.WriteAllBytes(Path.Combine(this.root, "twenty"), new byte[20]);
            File.WriteAllBytes(Path.Combine(this.root, "sub", "hundred"), new byte[100]);
            File.WriteAllBytes(Path.Combine(this.root, "sub", "deeper", "fifty"), new byte[50]);
        }

        public void Dispose()
        {
            Directory.Delete(this.root, true);
        }

        [Fact]
        public void MeasuresAndSortsTheTreeWithoutFollowingLinks()
        {
            // The link points from inside the tree back to its root, so descending through it
            // would loop. The count of four children below shows that it is not listed as a
            // folder.
            Directory.CreateSymbolicLink(Path.Combine(this.root, "sub", "up"), this.root);
            GarreTec tree = new GarreTec(this.root);

            // The expected values are one more per folder than the bytes written. The root holds
            // 10+20 bytes, so Size is 31. The four folders hold 180 bytes in all, so FullSize is
            // 184.
            Assert.Equal(31, tree.Size);
            Assert.Equal(184, tree.FullSize);
            List<GarreTec> children = tree.Children;
            Assert.Equal(4, children.Count);
            Assert.Same(tree, children[0]);
            children.Sort();
            // Sort puts the largest FullSize first: root 184, sub 100+50+2=152, deeper 50+1=51,
            // empty 0+1=1.
            Assert.Equal(new long[] { 184, 152, 51, 1 }, children.ConvertAll(child => child.FullSize));
        }

        [Fact]
        public void MissingFolderThrows()
        {
            Assert.Throws<DirectoryNotFoundException>(() => new GarreTec(Path.Combine(this.root, "missing")));
        }

        [Fact]
        public void OnlyVerbosePrintsThrottledProgress()
        {
            Verbosity original = CyviLix.Verbosity;

            try
            {
                CyviLix.Verbosity = Verbosity.Normal;
                Assert.Equal("", Output.Of(() => Assert.Equal(184, new GarreTec(this.root).FullSize)));
                CyviLix.Verbosity = Verbosity.Verbose;
                // Verbose prints one Reading line for the root only, not one line per subfolder.
                Assert.Equal("Reading " + this.root + Environment.NewLine, Output.Of(() => Assert.Equal(184, new GarreTec(this.root).FullSize)));
            }
            finally
            {
                // Verbosity is static, so it is put back here for the tests that run later.
                CyviLix.Verbosity = original;
            }
        }
    }
}

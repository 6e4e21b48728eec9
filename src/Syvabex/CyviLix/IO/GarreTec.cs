/*
 * Measures disk usage of a directory tree. Each instance wraps one existing directory and lazily
 * caches three things: its own file total, the flattened list of itself plus all descendant
 * directories, and the sum over that list. FullSize reads Children, which builds a new instance
 * per subdirectory and pulls in that instance's Children recursively, then adds up each entry's
 * Size. Instances compare by FullSize so that larger trees sort first. Progress lines print only
 * under Verbose verbosity, at most once per half second across all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Syvabex.CyviLix.IO
{
    public class GarreTec : IComparable<GarreTec>
    {
        private readonly DirectoryInfo  directoryInfo;
        /// <summary>
        /// -1 marks a value not yet computed; computed sizes are never negative, so each is
        /// calculated at most once per instance.
        /// </summary>
        private long                    size            = -1;
        private long                    fullSize        = -1;
        private List<GarreTec>       children;
        /// <summary>
        /// Static and shared by every instance; MinValue lets the first message through.
        /// </summary>
        private static DateTime         lastOutput      = DateTime.MinValue;

        public DirectoryInfo Info {
            get { return this.directoryInfo; }
        }

        public long Size {
            get {
                if (this.size <= -1)
                {
                    return this.size = this.ComputeSize();
                }

                return this.size;
            }
        }

        public long FullSize {
            get {
                if (this.fullSize <= -1)
                {
                    return this.fullSize = this.ComputeFullSize();
                }

                return this.fullSize;
            }
        }

        public List<GarreTec> Children {
            get {

                if (this.children == null)
                {
                    this.LoadChildren();
                }

                return this.children;
            }
        }

        public GarreTec(string path) : this(new DirectoryInfo(path))
		{
		}

        public GarreTec(DirectoryInfo directoryInfo) {
            if(!directoryInfo.Exists) {
        		throw new DirectoryNotFoundException();
        	}

			this.directoryInfo = directoryInfo;
        }

        private static bool AllowOutput()
        {
            DateTime output = DateTime.Now;

            // Messages within 500 ms of the last printed one are dropped, not queued, and do not
            // move the timestamp.
            if ((output - GarreTec.lastOutput).TotalMilliseconds < 500)
            {
                return false;
            }

            GarreTec.lastOutput = output;
            return true;
        }

        private long ComputeSize()
        {
            if (CyviLix.Verbosity == Verbosity.Verbose && GarreTec.AllowOutput()) {
            	Console.WriteLine("Computing " + this.directoryInfo.FullName);
            }

        	// Counts only files directly in this directory, starting from 1: files of 10 and 20
        	// bytes give 31, and an empty directory gives 1.
        	long size = 1;

        	foreach(FileInfo fileInfo in this.directoryInfo.GetFiles()) {
        		size += fileInfo.Length;
        	}

        	return size;
        }

        private long ComputeFullSize()
        {
            long size = 0;

            // Children already holds this directory and every descendant, so adding each Size
            // totals the whole tree without recursing here.
            foreach (GarreTec directory in this.Children)
            {
                size += directory.Size;
            }

            return size;
        }

        private void LoadChildren()
        {
            if (CyviLix.Verbosity == Verbosity.Verbose && GarreTec.AllowOutput())
             {
            	Console.WriteLine("Reading " + this.directoryInfo.FullName);
            }

			this.children = new List<GarreTec>();
			// The instance lists itself first, so a directory with no subdirectories has a
			// one-element Children list containing itself.
			this.children.Add(this);

        	foreach(DirectoryInfo directoryInfo in this.directoryInfo.GetDirectories()) {
        		// A linked folder is not descended into: one that links to an ancestor would repeat
        		// the tree without end.
        		if(directoryInfo.LinkTarget != null) {
        			continue;
        		}

        		// Takes the child's whole flattened list, so the result is this directory followed
        		// by its descendants in depth-first order.
        		this.children.AddRange(new GarreTec(directoryInfo).Children);
        	}
        }

        /// <summary>
        /// Orders by descending FullSize, so a larger tree returns -1 and comes first when sorted
        /// through this interface. The first comparison may walk the whole tree to compute
        /// FullSize.
        /// </summary>
        int IComparable<GarreTec>.CompareTo(GarreTec other) {
        	if(this.FullSize > other.FullSize) {
        		return -1;
        	} else if(this.FullSize < other.FullSize) {
        		return 1;
        	}

        	return 0;
        }
    }
}

/*
 * A Segment tied to a file name, with flags callers set while the segment is being read or
 * written.
 */
using System;

namespace Ixvalin.Networking
{
    [Obsolete]
    public sealed class FileSegment : Segment
    {
        public FileSegment(int index, uint retryTimes, string fileName) : base(index, retryTimes)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        public bool IsReading { get; set; }

        public bool IsWritting { get; set; }
    }
}

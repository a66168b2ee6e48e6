/*
 * Bookkeeping for one indexed part: the index is fixed at construction, while position, sizes,
 * retry count and status flags are plain properties that other code sets.
 */
using System;

namespace Ixvalin.Networking
{
    [Obsolete]
    public abstract class Segment
    {
        protected Segment(int index, uint retryTimes)
        {
            Index = index;
            RetryTimes = retryTimes;
        }

        public int Index { get; private set; }

        public long Position { get; set; }

        public long ChunkSize { get; set; }

        public long AvailableSize { get; set; }

        public uint RetryTimes { get; set; }

        public bool Completed { get; set; }

        public bool Disposed { get; set; }
    }
}

/*
 * A Segment that also carries a settable byte array.
 */
using System;

namespace Ixvalin.Networking
{
    [Obsolete]
    public sealed class BinarySegment : Segment
    {
        public BinarySegment(int index, uint retryTimes) : base(index, retryTimes)
        { }

        public byte[] Data { get; set; }
    }
}

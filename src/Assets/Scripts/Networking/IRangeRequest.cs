/*
 * A request that takes ranges, each a from and to integer, through AddRange.
 */
namespace Ixvalin.Networking
{
    public interface IRangeRequest : IRequest
    {
        void AddRange(int from, int to);
    }
}

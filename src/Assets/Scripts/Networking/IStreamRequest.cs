/*
 * A request whose result is exposed as a Stream through OutPut.
 */
using System.IO;

namespace Ixvalin.Networking
{
    public interface IStreamRequest : IRequest
    {
        Stream OutPut { get; }
    }
}

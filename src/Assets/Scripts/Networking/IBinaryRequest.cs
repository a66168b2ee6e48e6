/*
 * A request whose Response is read as a byte array.
 */
namespace Ixvalin.Networking
{
    public interface IBinaryRequest : IRequest
    {
        byte[] Response { get; }
    }
}

/*
 * A request whose Response is read as a single string.
 */
namespace Ixvalin.Networking
{
    public interface IPostRequest : IRequest
    {
        string Response { get; }
    }
}

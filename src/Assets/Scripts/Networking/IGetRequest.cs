/*
 * A marker request type that adds no members to IRequest.
 */
namespace Ixvalin.Networking
{
    public interface IGetRequest : IRequest
    {
    }
}

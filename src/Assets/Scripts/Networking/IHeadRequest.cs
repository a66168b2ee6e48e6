/*
 * Another marker request type; like IGetRequest, it adds no members.
 */
namespace Ixvalin.Networking
{
    public interface IHeadRequest : IRequest
    {
    }
}

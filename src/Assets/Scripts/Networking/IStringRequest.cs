/*
 * A request with a string Response and an Encoding that can be read or set.
 */
using System.Text;

namespace Ixvalin.Networking
{
    public interface IStringRequest : IRequest
    {
        Encoding Encoding { get; set; }

        string Response { get; }
    }
}

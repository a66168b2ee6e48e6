/*
 * Shared base of the request interfaces: stepped as an IEnumerator, disposable, failure in Error.
 */
using System;
using System.Collections;
using System.Net;

namespace Ixvalin.Networking
{
    public interface IRequest : IDisposable, IEnumerator
    {
        WebException Error { get; }
    }
}

/*
 * Exception that carries raw HTTP response text together with an optional message that defaults to
 * empty.
 */
using System;

namespace CapCap.Helpers;

internal class HttpResponseException : Exception
{
    public string Response { get; private set; }

    public HttpResponseException(string response, string message = "")
        : base(message)
    {
        Response = response;
    }
}

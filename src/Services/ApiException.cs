/*
 * An exception that carries an HTTP status code and the response body.
 */
using System;

namespace BarcodeServer.Services
{
    public class ApiException : Exception
    {
        public int StatusCode { get; set; }
        public string Content { get; set; }

        public ApiException() { }
    }
}

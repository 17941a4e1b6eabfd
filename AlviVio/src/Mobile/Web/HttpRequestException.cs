/*
 * Exception carrying the HTTP status code of a request alongside its message and optional inner
 * exception.
 */
namespace AlviVio.Mobile.Web
{
    using System;
    using System.Net;
    public class HttpRequestException : ApplicationException
    {
        protected HttpStatusCode _statusCode;
        public HttpStatusCode StatusCode
        {
            get { return _statusCode; }
        }

        public HttpRequestException(HttpStatusCode statusCode, string message, Exception innerException = null)
            : base(message, innerException)
        {
            this._statusCode = statusCode;
        }

        public override string ToString()
        {
            // For example, message "Niet gevonden" with NotFound formats as "Niet gevonden
            // (NotFound)".
            return string.Format("{0} ({1})", Message, StatusCode);
        }
    }
}

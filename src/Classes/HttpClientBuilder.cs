/*
 * Assembles an HttpClient around one HttpClientHandler. Each configuration method changes that
 * handler or the stored timeout and returns the same builder for chaining. Build wraps the handler
 * in a new client with the timeout, which is 100 seconds unless SetTimeout ran.
 */
using System.Net;

namespace dormelia.Classes
{
    public class HttpClientBuilder
    {
        private readonly HttpClientHandler _handler;
        private TimeSpan _timeout = TimeSpan.FromSeconds(100);

        public HttpClientBuilder()
        {
            _handler = new HttpClientHandler();
        }

        public HttpClientBuilder SetTimeout(TimeSpan timeout)
        {
            _timeout = timeout;
            return this;
        }

        public HttpClientBuilder AddDecompression()
        {
            _handler.AutomaticDecompression = DecompressionMethods.GZip;
            return this;
        }

        public HttpClientBuilder AddAcceptAnyCertificate()
        {
            _handler.ServerCertificateCustomValidationCallback =
                HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
            return this;
        }

        public HttpClient Build()
        {
            // The client disposes the handler when it is disposed, so each builder should back
            // only one Build call.
            return new HttpClient(_handler)
            {
                Timeout = _timeout
            };
        }
        public static HttpClientBuilder DecompressionHttpClient()
        {
            return new HttpClientBuilder()
                .AddDecompression();
        }
    }
}

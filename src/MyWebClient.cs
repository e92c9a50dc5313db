using System;
using System.Net;

namespace AutomationBrowser
{
    /// <summary>
    /// Records the final address after redirects and, for failed async HTTP calls, the status code,
    /// so callers can read them after a download.
    /// </summary>
    class MyWebClient : WebClient
    {
        //Gets whether the request was mutually authenticated
          private bool _IsMutuallyAuthenticated;

        //Gets the status returned by the request, if the underlying protocol is HTTP
          public HttpStatusCode HttpStatusCode;

        //Gets the final redirected Uri
        public Uri ResponseUri { get; private set; }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            WebResponse response = base.GetWebResponse(request);
            if (response != null)
            {
                // ResponseUri stays at its previous value when no response comes back.
                this.ResponseUri = response.ResponseUri;
            }

            return response;
        }

        //Only relevant to async calls
        // Only in case of BeginGetResponse()
        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            try
            {
                WebResponse response = base.GetWebResponse(request, result);
                if (response != null)
                {
                    this.ResponseUri = response.ResponseUri;
                }
                return response;
            }
            catch (WebException ex)
            {
                // Only protocol errors carrying an HTTP response set HttpStatusCode; every
                // WebException is rethrown.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse response = ex.Response as System.Net.HttpWebResponse;

                    if (response != null)
                    {
                        this.HttpStatusCode = response.StatusCode;
                        Console.WriteLine("HTTP Status Code: " + (Int32)response.StatusCode);
                        throw ex;
                    }
                }
                Console.WriteLine("Error: " + ex);
                throw;
            }
        }
    }
}

/*
 * Registered as a Xamarin.Forms dependency, it gives shared code a new AndroidClientHandler on
 * each call, with SSL protocols limited to TLS 1.2.
 */
using System.Security.Authentication;
using System.Net.Http;
using TalmeDor.UK.BusinessLogic;
using Xamarin.Android.Net;

[assembly: Xamarin.Forms.Dependency(typeof(TalmeDor.UK.Droid.HttpHandler))]
namespace TalmeDor.UK.Droid
{
    public class HttpHandler:IHttpClientHandler
    {
        public HttpMessageHandler GetHttpClientHandler()
        {
            AndroidClientHandler handler = new AndroidClientHandler();
            handler.SslProtocols = SslProtocols.Tls12;
            return handler;
        }
    }
}

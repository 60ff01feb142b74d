/*
 * Contract supplying the HttpMessageHandler that an HttpClient can be built on.
 */
using System.Net.Http;

namespace TalmeDor.UK.BusinessLogic
{
    public interface IHttpClientHandler
    {
        HttpMessageHandler GetHttpClientHandler();
    }
}

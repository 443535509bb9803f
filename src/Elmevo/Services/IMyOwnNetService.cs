/*
 * Supplies an HttpClientHandler, so HttpClient instances can use handler settings chosen by the
 * implementation.
 */
using System.Net.Http;

namespace Elmevo.Services
{
    public interface IMyOwnNetService
    {
        HttpClientHandler GetHttpClientHandler();
    }
}

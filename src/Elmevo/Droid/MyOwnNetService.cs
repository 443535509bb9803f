/*
 * Supplies the HttpClientHandler that ApiService builds its client on, registered so that
 * DependencyService.Get can find it. It sets both the process-wide ServicePointManager callback
 * and the handler's own callback, and each accepts a server certificate only when the platform
 * reports no SSL policy errors.
 */
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Elmevo.Droid;
using Elmevo.Services;
using Xamarin.Android.Net;

[assembly: Microsoft.Maui.Controls.Dependency(typeof(MyOwnNetService))]
namespace Elmevo.Droid
{
    class MyOwnNetService : IMyOwnNetService
    {
        public HttpClientHandler GetHttpClientHandler()
        {
            System.Net.ServicePointManager.ServerCertificateValidationCallback =
                (message, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            return new HttpClientHandler()
            {
                ServerCertificateCustomValidationCallback = (message, certificate, chain, sslPolicyErrors) =>
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                }
            };
        }

    }
}

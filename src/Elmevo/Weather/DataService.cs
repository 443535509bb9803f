using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elmevo.Weather
{
    public class DataService
    {
        //HTTP Client method GET header
        public static async Task<JContainer> getDataFromService(string queryString)
        {
            // A new client is created on every call and disposed with its connection. A non-success
            // status is not checked, so an error body is still parsed.
            using HttpClient client = new HttpClient();
            var response = await client.GetAsync(queryString);

            dynamic data = null;
            if (response != null)
            {
                // Blocks on the read, although the response was already awaited.
                String JSONResult = response.Content.ReadAsStringAsync().Result;
                // Returns whatever JSON container the body holds, an object or an array. A body
                // that is not a container makes the cast throw.
                data = (JContainer)JsonConvert.DeserializeObject(JSONResult);
            }

            return data;
        }
    }
}

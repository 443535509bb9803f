using System;
using System.Net;
using System.Threading.Tasks;

using GardaNor.Code;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;

using Newtonsoft.Json;

namespace GardaNor
{
    public partial class Edycja : ContentPage
    {
        private async Task WystawFakture(bool zakonczTeraz)
        {
            using (var client = new WebClient())
            {
                var numerWewnetrznyZeSlashami = StanFomularza.NumerWewnetrzny.Replace("%", "%25");
                var data = new System.Collections.Specialized.NameValueCollection();
                data["ServiceRequestID"] = StanFomularza.RequestId.ToString();
                var response = await client.UploadValuesTaskAsync("http://manager.example/Subiekt/WystawFakturaRozlicznieService?body=0", data);

                string faktura = System.Text.Encoding.UTF8.GetString(response);

                var faturaKosztowStr = await CmDevice.PobierzStrone("http://manager.example/Subiekt/WystawFakture?ServiceRequestID=" + StanFomularza.RequestId);

                dynamic faturaKosztowJson = JsonConvert.DeserializeObject(faturaKosztowStr);

                if ((faturaKosztowJson["TotalNetto"] == null && int.Parse(faturaKosztowJson["Ilosc"]) > 0) || faturaKosztowJson["NrFaktury"] == null)
                {
                    DisplayAlert(AppResources.Błąd_faktury, AppResources.Nie_wystawiono_powiązanej_faktury, "OK");
                    return;
                }

                if (!zakonczTeraz)
                {
                    if (CzyWszystkieWymaganeDanePrzyWysylce())
                    {
                        var result = await CmServerApi.WyslijReportDiagnostyczny(await PobierzRaport(), await PobierzEmail(), faktura);

                        if (result.Success)
                        {
                            CmDevice.SharePlainText(faktura, "Protokół napraw + faktura dla " + NazwaKlienta);

                            Navigation.InsertPageBefore(new HomeTabbed(), this);
                            await Navigation.PopAsync();
                        }
                    }
				}
                else
                {
                    var result = await CmServerApi.WyslijReportDiagnostyczny(await PobierzRaport(), await PobierzEmail(), faktura, false);

                    if (result.Success)
                    {
                        CmDevice.SharePlainText(faktura, "Protokół napraw + faktura dla " + NazwaKlienta);

                        Navigation.InsertPageBefore(new HomeTabbed(), this);
                        await Navigation.PopAsync();
                    }
                }

                return;
            }
        }
    }
}

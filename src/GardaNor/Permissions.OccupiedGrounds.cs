/*
 * Fetches the occupied grounds for selected_district from the API at address and fills
 * _vm.PermissionCollection with the bookings that still apply. The request is a form POST whose
 * method field is PokazZajeteLowiska. The reply is read as JSON, and each entry in tab is filtered
 * against name1, and sometimes name2, and against the current time. A status other than OK or a
 * parse failure shows an alert, while a failed request just returns.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Elmevo;
using Elmevo.ViewModel;

namespace GardaNor
{
    public partial class Permissions
    {
        private async Task GetUseDistrict()
        {
            // wb is disposed when this block exits, including on the early return from the outer
            // catch.
            using (wb)
            {
                var parameters = new System.Collections.Specialized.NameValueCollection();
                parameters["method"] = "PokazZajeteLowiska";
                parameters["nr_obw"] = selected_district;
                try
                {
                    // Network or HTTP failures thrown here go to the outer catch, so nothing is
                    // added and no message is shown.
                    var response = await wb.UploadValuesTaskAsync(address, "POST", parameters);
                    string responseString = Encoding.UTF8.GetString(response);                   
                    try
                    {
                        dynamic json = Newtonsoft.Json.Linq.JObject.Parse(responseString);
                        if (json.status == "OK")
                        {
                            // j counts every entry that reaches either branch, whether or not it
                            // is added, so the Ids of added rows start at 1 but can skip values.
                            int j = 1;
                            foreach (var item in json.tab)
                            {
                                // Matching on nazwa_low alone applies when showFull is false or
                                // the InformujOZajetymLowisku setting is "1". Otherwise, a setting
                                // of "0" selects the stricter branch below, and any other value
                                // skips the entry without counting it.
                                if (!showFull || (showFull && Elmevo.Constants.Settings.InformujOZajetymLowisku == "1"))
                                {
                                    if (item.nazwa_low == name1 && item.anulowano != "T")
                                    {
                                        // Removing the dashes and colons turns date plus time into
                                        // one digit string. The numeric comparison below orders
                                        // times correctly only when that string has the same
                                        // yyyyMMddHHmmss layout as the local-time string.
                                        string startDate = ((string)(item.start_pol + item.godz_start)).Replace("-", "").Replace(":", "");
                                        string endDate = ((string)(item.end_pol + item.godz_end)).Replace("-", "").Replace(":", "");
                                        string time = DateTime.Now.ToString("yyyyMMddHHmmss");
                                        // Entries whose end is not after the current local time
                                        // are dropped, though j still advances for them.
                                        if (long.Parse(endDate) > long.Parse(time))
                                        {
                                            // The display dates keep their separators and join
                                            // date and time with a space.
                                            _vm.PermissionCollection.Add(new PermissionModel
                                            {
                                                Id = j,
                                                Person = item.imie_nazwisko,
                                                District = item.miejsce_pol,
                                                Additional = item.nazwa_low_miejsce,
                                                StartDate = item.start_pol + " " + item.godz_start,
                                                EndDate = item.end_pol + " " + item.godz_end,
                                                CommentText = item.info
                                            });
                                        }
                                    }
                                    j++;
                                }
                                else if (Elmevo.Constants.Settings.InformujOZajetymLowisku == "0")
                                {
                                    // This branch also requires miejsce_pol to equal name2, so
                                    // only bookings for that exact place are listed.
                                    if (item.nazwa_low == name1 && item.miejsce_pol == name2 && item.anulowano != "T")
                                    {
                                        string startDate = ((string)(item.start_pol + item.godz_start)).Replace("-", "").Replace(":", "");
                                        string endDate = ((string)(item.end_pol + item.godz_end)).Replace("-", "").Replace(":", "");
                                        string time = DateTime.Now.ToString("yyyyMMddHHmmss");
                                        if (long.Parse(endDate) > long.Parse(time))
                                        {
                                            _vm.PermissionCollection.Add(new PermissionModel
                                            {
                                                Id = j,
                                                Person = item.imie_nazwisko,
                                                District = item.miejsce_pol,
                                                Additional = item.nazwa_low_miejsce,
                                                StartDate = item.start_pol + " " + item.godz_start,
                                                EndDate = item.end_pol + " " + item.godz_end,
                                                CommentText = item.info
                                            });
                                        }
                                    }
                                    j++;
                                }
                            }                            
                        }
                        else
                        {
                            // A reply with any status other than OK adds nothing to the
                            // collection.
                            await DisplayAlert("Błąd", "Niepowodzenie autoryzacji lub błąd API", "OK");
                        }
                    }
                    catch(Exception ex)
                    {
                        // The message is captured, but the user sees only a generic alert for a
                        // malformed reply or a missing field.
                        string error = ex.Message;
                        await DisplayAlert("Pozwolenie", "Brak dostępu do API", "OK");
                    }
                }
                catch
                {
                    return;
                }
            }
        }
    }
}

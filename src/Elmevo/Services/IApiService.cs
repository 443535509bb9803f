/*
 * Declares the asynchronous operations the app calls for its data, each returning a Task that
 * callers must await. Most members take plain strings, such as a login, district number or
 * address, and return either typed response models, collections or bool success flags. Several
 * return dynamic, so the compiler does not check how callers use those results. Collection results
 * are ObservableCollection, so they can be bound to views directly and report later changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Elmevo.db;
using Elmevo.Models;
using Elmevo.ViewModel;
using Elmevo.ViewModels;
using GardaNor.Views;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace Elmevo.Services;

public interface IApiService
{
	Task<string> ZipodSaveBoar(SaveBoarRequest request);
	Task<bool> ZapiszObserwacje(ObserwacjaRequestModel model);
	Task<ObserwacjeRoot> GetObserwacje();
	Task<string> GetTime();
	Task<bool> LostPass(
		string imie,
		string nazwisko,
		string email,
		string address);
	Task<PlanPracPracownicyResp> PokazPracownikow(string idPlanu);
	Task<bool> KasujPracownika(string idPracy);
	Task<bool> ZapiszPracownika(PlanPracResponseValues val);
	Task<PlanPracResponse> PokazPlanPrac(string nrObw);
	Task<PokazKaseResponse> PokazKase(
		string login,
		string address);
	Task<PokazRozliczeniazPozyskaniaModel> PokazRozliczeniazPozyskania(
		string login,
		string address);
	Task<UrodzinyRoot> Urodziny();
	Task<OdstrzalyModel> MojeOdstrzaly();
	/// <summary>
	/// Takes the same parameters as AddAdvert: the post model plus the typ, zasieg and kategoria
	/// strings.
	/// </summary>
	Task<dynamic> EdytujOgloszenie(AddAdvertPostModel postModel, string typ, string zasieg, string kategoria);
	Task<dynamic> RemoveAd(string adId);
	Task<dynamic> AddAdvert(AddAdvertPostModel postModel, string typ, string zasieg, string kategoria);
	Task<AdvertsResponse> GetAdverts(string typOgloszenia, string zasieg, string kategoria, string nazwiskoImie, string id, string akronim);
	Task<AdsCategories> GetAdvertCategories();
	Task<string> SaveHelpMe(SaveMeModel model);
	Task<Root> GetHelpMe();
	/// <summary>
	/// The full namespace pins which Tab type is meant, since two view-model namespaces are
	/// imported.
	/// </summary>
	Task<String> ZapiszDaneUzytkownika(Elmevo.ViewModel.Tab tab);
	Task<UserModel> PokazDaneUsera(string userId);
	Task<UsResponse> PokazUS();
	Task<SzkodaLowieckaResponse> PokazSzkody(string nrObw);
	Task<bool> ZapiszSzkode(SzkodaLowieckaModel model);
	Task<Rolnicy> DaneRolnika();
	Task<List<string>> PokazObwody();
	Task<string> GetVersion();

	Task<string> ChangePass(string address, string oldPass, string newPass, string userId);
	Task<bool> EdycjaWpisu(string address, string userId, string edycjaWpisu);
	Task<ObservableCollection<Hunters>> PokazAdresLowczego(string address);
	Task<ObservableCollection<Animals>> PokazGatunki(string selectedDistrict);
    Task<bool> IsNewMessage(string login, string selectedDistrict, string address);
    Task<bool> SaveEconomicWork(string login, string desc, string execDate, string hoursCount, string selectedDistrict, string address, string creator);
    Task<EconomicWorkResponse> GetEconomicWork(string login, string selectedDistrict, string address);
    Task<ShowBalanceResponse> ShowBalance(string login, string address);
    /// <summary>
    /// Takes form-style key/value pairs in a NameValueCollection, which can hold several values
    /// under one key, instead of a typed model.
    /// </summary>
    Task<dynamic> SaveHunting(NameValueCollection data, string address);
    /// <summary>
    /// The start and end values and hours are passed as strings, so the caller has to format them.
    /// </summary>
    Task<ObservableCollection<UsesDistrictsModel>> GetUsesDistricts(string selected_district, string address, string startPol, string endPol, string godzStart, string godzEnd);
    Task<dynamic> GetShootNumber(string selected_district, string login, string address);
    Task<ObservableCollection<Hunters>> GetSurnames(string address);
    Task<dynamic> GetDistricts(string selected_district, string address);
    Task<dynamic> GetNewDistricts(string selected_district, string address, bool huntingVisible, string nameHunting1, string nameHunting2);
    Task<ObservableCollection<PlanModel>> GetPlans(string address, string district);
    Task<dynamic> GetCommunicates(string address, string district);
    Task<ObservableCollection<UsesDistrictsModel>> GetActualEvidence(string address, string district);
    Task<dynamic> ShowMap(string selectedDistrict, string address);
    Task<ShowDetailedMapModel> GetDetailedMap(string selectedDistrict, string address);
    /// <summary>
    /// The position is given as separate double latitude and longitude, and Boolean is the same
    /// type as bool.
    /// </summary>
    Task<Boolean> ReportDetectedAccident(String nameAndFamilyName, String alarmPhoneNumber, double lat, double lon);
    Task<ResolutionsRoot> ShowResolutions();
    /// <summary>
    /// The nullable return type means an implementation may return null, so callers must check the
    /// result before using it.
    /// </summary>
    Task<ResolutionAttachmentsRoot?> ShowResolutionAttachments(string resolutionId);
}

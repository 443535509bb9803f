using Elmevo;
using GardaNor.BussinesClasses;
using GardaNor.BussinesClasses.Shared;
using GardaNor.Classes;
using GardaNor.Services;
using GardaNor.ViewModels;
using GoogleMaps.Xaml;
using Maui.GoogleMaps;
using Mopups.Interfaces;
using Newtonsoft.Json;

namespace GardaNor;

public partial class Wpis_Mapy : FilterableMap
{
}

/*
 * Lets a map page show or hide its pins by category. Subclasses register each pin through
 * AddMarkerPinToCategoryCache, which files it under its category or under
 * MARKER_PIN_CATEGORY_OTHER. SetupMarkerPinFilter then shows the filter button once at least two
 * categories exist. The button opens a MapFilters popup built from the current visibility flags,
 * and the popup's FilterNamesChanged event applies the chosen flags back to the cached pins.
 */
using Maui.GoogleMaps;
using Mopups.Interfaces;
using Mopups.Pages;
using GardaNor;

namespace Elmevo;

public abstract class FilterableMap : ContentPage
{
    private readonly IPopupNavigation popupNavigation;

    private const string MARKER_PIN_CATEGORY_OTHER = "Inne";
    /// <summary>
    /// Maps each category to its visibility flag and weak references to its pins, so the cache does
    /// not keep removed pins alive.
    /// </summary>
    private Dictionary<string, Tuple<bool, List<WeakReference<Pin>>>> markerCategoryToPinsMap = new Dictionary<string, Tuple<bool, List<WeakReference<Pin>>>>();

    protected abstract Button markerFilterButton { get; }

    protected FilterableMap()
    {
        popupNavigation = DependencyService.Get<IPopupNavigation>();
    }

    protected async void OnMarkerFiltersButtonClicked()
    {
        List<string> keysList = markerCategoryToPinsMap.Keys.ToList();
        // Moves MARKER_PIN_CATEGORY_OTHER to the end of the list handed to the popup, if that
        // category exists.
        if (keysList.Remove(MARKER_PIN_CATEGORY_OTHER))
        {
            keysList.Add(MARKER_PIN_CATEGORY_OTHER);
        }

        Dictionary<string, bool> currentStates = new Dictionary<string, bool>();
        foreach (string key in keysList)
        {
            currentStates.Add(key, markerCategoryToPinsMap[key].Item1);
        }

        MapFilters mapFilters = new MapFilters(currentStates);
        mapFilters.FilterNamesChanged += OnFilterNamesChangedEvent;
        await popupNavigation.PushAsync(mapFilters);
    }

    private void OnFilterNamesChangedEvent(object sender, MapFilters.FilterNamesChangedEventArgs e)
    {
        foreach (KeyValuePair<string, bool> pair in e.Entries)
        {
            string category = pair.Key;
            bool isVisible = pair.Value;

            Tuple<bool, List<WeakReference<Pin>>> categoryEntry = markerCategoryToPinsMap[category];
            List<WeakReference<Pin>> pins = categoryEntry.Item2;
            // Pins are touched only when a category's flag actually changes; pins already
            // collected fail TryGetTarget and are skipped.
            if (isVisible != categoryEntry.Item1)
            {
                foreach (WeakReference<Pin> pinReference in pins)
                {
                    if (pinReference.TryGetTarget(out Pin cachedPin))
                    {
                        cachedPin.IsVisible = isVisible;
                    }
                }
            }

            // Tuple is immutable, so the entry is replaced to store the new flag with the same pin
            // list.
            markerCategoryToPinsMap[pair.Key] = new Tuple<bool, List<WeakReference<Pin>>>(isVisible, pins);
        }
    }

    protected void AddMarkerPinToCategoryCache(Pin pin, dynamic category)
    {
        string categoryString = (string)category;
        // A null or empty category falls into MARKER_PIN_CATEGORY_OTHER.
        string categoryKey = string.IsNullOrEmpty(categoryString) ? MARKER_PIN_CATEGORY_OTHER : categoryString;
        if (markerCategoryToPinsMap.ContainsKey(categoryKey))
        {
            // A pin added again (the district shown again) follows its category's filter.
            pin.IsVisible = markerCategoryToPinsMap[categoryKey].Item1;
            markerCategoryToPinsMap[categoryKey].Item2.Add(new WeakReference<Pin>(pin));
        }
        else
        {
            // A category seen for the first time starts visible.
            markerCategoryToPinsMap.Add(categoryKey, new Tuple<bool, List<WeakReference<Pin>>>(true, new List<WeakReference<Pin>> { new WeakReference<Pin>(pin) }));
        }
    }

    protected void SetupMarkerPinFilter()
    {
        // With one category or none, filtering has nothing to choose between, so the button keeps
        // its existing visibility.
        if (markerCategoryToPinsMap.Keys.Count >= 2)
        {
            markerFilterButton.IsVisible = true;
        }
    }
}

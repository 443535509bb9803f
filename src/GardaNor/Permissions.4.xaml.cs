using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GardaNor;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Permissions : ContentPage, INotifyPropertyChanged
{
    /// <summary>
    /// This is async void, so every failure must be caught and logged here. An exception escaping
    /// this method would not reach any caller.
    /// </summary>
    public async void Init()
    {
        try
        {
            VM = Locator.Permissions; await VM.Initialize();
            AndroidPermissions.OpenDrawOverlaySettings(); await VM.Initialize();
            await InitPageProperties(this, VM, ShowHeader: true, ShowFooter: false);

            //Multi-Media Access
            CBMediaAccess.IsChecked = DeviceInfo.Platform == DevicePlatform.Android ? await AndroidPermissions.CheckStoragePermissions() : false;
            // Off Android every box stays unchecked, and iOS shows an explanatory label instead.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                LblMediaAccessExtra.Text = "iOS update may need to complete MediaAccess settings";

            //Draw Ontop Access
            CBOverlayAccess.IsChecked = DeviceInfo.Platform == DevicePlatform.Android ? await AndroidPermissions.CheckDrawOverlayPermissions() : false;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                LblOverlayAccessExtra.Text = "iOS update may need to complete DrawOvertop settings";

            //Battery Optimization 
            CBBatteryOptimization.IsChecked = DeviceInfo.Platform == DevicePlatform.Android ? AndroidPermissions.CheckIgnoreBatteryOptimization() : false;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                LblBatteryExtra.Text = "iOS update may need to complete Battery settings";

            //Notifications
            CBNotifications.IsChecked = DeviceInfo.Platform == DevicePlatform.Android ? await AndroidPermissions.CheckNotificationPermissions() : false;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                LblNotificationsExtra.Text = "iOS update may need to complete Notifications settings";

            LblStatus.Text = $"Location Permissions: {await Methods.CheckLocationAccess()}";
        }
        catch (Exception ex) { await LogErrorAsync(this, "Init", "Permissions", ex); }
    }

    #region Events 

    private async void GoToSettings_Click(object sender, EventArgs e)
    {
        try
        {
            var checkPlatform = DeviceInfo.Platform;
            var settingsList = new List<string>();
            if (bool.Parse(CBMediaAccess.IsChecked.SafeString()) == false)
                settingsList.Add("Multi-media setting");
            if (bool.Parse(CBOverlayAccess.IsChecked.SafeString()) == false)
                settingsList.Add("Draw-over-top");
            // Prompt only on Android and only when at least one of the two boxes was unchecked.
            // Otherwise only the login-side recheck runs.
            if (settingsList.Count != 0 && checkPlatform == DevicePlatform.Android)
            {
                // Re-read both permissions so the decision below uses the current state, not the
                // checkbox values set earlier.
                CBMediaAccess.IsChecked = DeviceInfo.Platform == DevicePlatform.Android ? await AndroidPermissions.CheckStoragePermissions() : false;
                CBOverlayAccess.IsChecked = DeviceInfo.Platform == DevicePlatform.Android ? await AndroidPermissions.CheckDrawOverlayPermissions() : false;

                string settingsString = string.Join("\n", settingsList);
                var confirm = await ShowConfirmation("Permissions", $"Do you wanna go to these `Settings`?\n*{settingsString}*");
                // Settings open only if a permission is still missing after the fresh check above
                // and the user confirmed. The prompt still lists what was unchecked before that
                // check.
                if ((bool.Parse(CBMediaAccess.IsChecked.SafeString()) == false
                    || bool.Parse(CBOverlayAccess.IsChecked.SafeString()) == false) && confirm)
                    AppInfo.ShowSettingsUI();
            }
            // Each handler ends by having the login view model recheck permissions, whatever
            // happened above.
            Locator.Login.CheckPermissions();
        }
        catch (Exception ex) { await LogErrorAsync(this, "GoToSettings_Click", "Permissions", ex); }
    }

    private async void GoToMultiMediaAccess_Click(object sender, EventArgs e)
    {
        try
        {
            // When CheckRoot returns false, the handler stops before any permission is requested.
            if (await CheckRoot("GoToMultiMediaAccess_Click") == false) return;

            var intMM = await AndroidPermissions.RequestStoragePermissions();
            CBMediaAccess.IsChecked = DeviceInfo.Platform == DevicePlatform.Android ? await AndroidPermissions.CheckStoragePermissions() : false;
            
            // If storage access is still missing after the request, fall back to the app's system
            // settings page.
            if (bool.Parse(CBMediaAccess.IsChecked.SafeString()) == false)
                AppInfo.ShowSettingsUI();
            Locator.Login.CheckPermissions();
        }
        catch (Exception ex) { await LogErrorAsync(this, "GoToMultiMediaAccess_Click", "Permissions", ex); }
    }

    private async void GoToOverlayAccess_Click(object sender, EventArgs e)
    {
        try
        {
            if (await CheckRoot("GoToOverlayAccess_Click") == false) return;

            AndroidPermissions.OpenDrawOverlaySettings();
            CBOverlayAccess.IsChecked = DeviceInfo.Platform == DevicePlatform.Android ? await AndroidPermissions.CheckDrawOverlayPermissions() : false;

            if (bool.Parse(CBOverlayAccess.IsChecked.SafeString()) == false)
                AppInfo.ShowSettingsUI();
            Locator.Login.CheckPermissions();

        }
        catch (Exception ex) { await LogErrorAsync(this, "GoToOverlayAccess_Click", "Permissions", ex); }
    }

    private async void GoToBatteryOptimization_Click(object sender, EventArgs e)
    {
        try
        {
            if (await CheckRoot("GoToBatteryOptimization_Click") == false) return;

            AndroidPermissions.RequestIgnoreBatteryOptimization();

            Locator.Login.CheckPermissions();
        }
        catch (Exception ex) { await LogErrorAsync(this, "GoToBatteryOptimization_Click", "Permissions", ex); }
    }

    private async void GoToNotifications_Click(object sender, EventArgs e)
    {
        try
        {
            if (await CheckRoot("GoToNotifications_Click") == false) return;

            await AndroidPermissions.RequestNotificationPermissions();

            Locator.Login.CheckPermissions();
        }
        catch (Exception ex) { await LogErrorAsync(this, "GoToNotifications_Click", "Permissions", ex); }
    }

    private async void BtnLocation_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (await CheckRoot("BtnLocation_Clicked") == false) return;

            await Methods.CheckLocationAccess(true);
            LblStatus.Text = $"Location Permissions: {await Methods.CheckLocationAccess()}";

            Locator.Login.CheckPermissions();
        }
        catch (Exception ex) { await LogErrorAsync(this, "BtnLocation_Clicked", "Permissions", ex); }
    }
    #endregion Events
}

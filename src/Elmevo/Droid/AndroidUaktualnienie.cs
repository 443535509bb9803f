/*
 * Implements IAndroid for Android. Close finishes every activity in the current activity's task
 * affinity. Uaktualnienie opens the Uaktualnienie update screen, starting it from the current
 * activity's application context.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Elmevo.Droid
{
    class AndroidUaktualnienie : IAndroid
    {
        public AndroidUaktualnienie()
        {
        }

        public async void Close()
        {

            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.FinishAffinity();


        }

        public void Uaktualnienie()
        {
            var intent = new Intent(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.ApplicationContext, typeof(Uaktualnienie));
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.ApplicationContext.StartActivity(intent);
        }
    }
}

/*
 * An empty Activity subclass that adds nothing to Activity.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Elmevo.Droid
{
    public class Splash : Activity
    {
    }
}

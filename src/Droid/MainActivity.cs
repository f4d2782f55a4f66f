/*
 * Launcher activity that starts the Xamarin.Forms app. It sets the tab and toolbar layouts,
 * requests an overlaid action bar, then initializes Forms and loads App.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace Solmenix.Droid
{
    /// <summary>
    /// ConfigurationChanges keeps the activity alive across rotation and screen-size changes
    /// instead of recreating it.
    /// </summary>
    [Activity(Label = "Solmenix", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // A window feature only takes effect if requested before the window content is set, so
            // this call stays ahead of base.OnCreate and LoadApplication.
            this.RequestWindowFeature(WindowFeatures.ActionBarOverlay);
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}

/*
 * Replaces the Android renderer for every ContentPage. After each base layout pass, it paints the
 * hosting activity's action bar with a fixed drawable resource.
 */
using Android.Support.V4.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.App;
using Android.Graphics.Drawables;
using Context = Android.Content.Context;
using Solmenix.Droid;

[assembly: ExportRenderer(typeof(ContentPage), typeof(ContentPageRenderer))]

namespace Solmenix.Droid
{
    public class ContentPageRenderer :PageRenderer
    {
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            ActionBar actionBar = ((Activity)Context).ActionBar;
            // The activity may have no action bar, and in that case nothing is changed.
            if (actionBar != null)
            {
                actionBar.SetBackgroundDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.droid_action_bg_titulo_deptos));
            }
        }
    }
}

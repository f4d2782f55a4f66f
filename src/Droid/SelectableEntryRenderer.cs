/*
 * Registered through ExportRenderer for SelectableEntry. After the base renderer has built its
 * native control, it passes that control to the element's InitializeNativeView. It does nothing
 * for a plain Entry or when NewElement is null.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Solmenix;
using Solmenix.Droid;

[assembly: ExportRenderer(typeof(SelectableEntry), typeof(SelectableEntryRenderer))]

namespace Solmenix.Droid
{
    /// <summary>
    /// Hands the entry's native view to SelectableEntry, which announces it once.
    /// </summary>
    public class SelectableEntryRenderer : EntryRenderer
    {
        public SelectableEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            var entry = e.NewElement as SelectableEntry;
            if (entry != null)
            {
                entry.InitializeNativeView(Control);
            }
        }
    }
}

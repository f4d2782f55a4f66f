/*
 * Entry that carries the Android view handed to it through InitializeNativeView. Only the first
 * view given is stored, and NativeViewInitialized fires for it; later calls are ignored.
 */
using System;
using Solmenix;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace Solmenix
{
    public class SelectableEntry : Entry
    {
        Android.Views.View _NativeView;
        public Android.Views.View NativeView
        {
            // Reading NativeView before InitializeNativeView has run throws, so early consumers
            // can subscribe to NativeViewInitialized instead.
            get { if (_NativeView == null) throw new Exception("Native view not set yet"); return _NativeView; }
            private set { _NativeView = value; }
        }

        public event EventHandler<Android.Views.View> NativeViewInitialized;

        public SelectableEntry()
        {
        }

        public void InitializeNativeView(Android.Views.View View)
        {
            if (_NativeView == null)
            {
                _NativeView = View;
                NativeViewInitialized?.Invoke(this, View);
            }
        }
    }
}

/*
 * Wraps an Android Camera in a SurfaceView that registers itself as its own holder's callback, so
 * the surface's life drives the camera. On creation it attaches the display and turns it 90
 * degrees. On each size change it starts the preview and raises OnCameraPreview_SurfaceChanged. On
 * destruction it stops the preview. Preview must be set before the surface is created, since each
 * callback uses it directly.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Camera = Android.Hardware.Camera;

namespace Solmenix.Droid
{
    /// <summary>
    /// Native camera preview. Setting Preview reads the camera's largest preview size turned
    /// upright into maxWidth and maxHeight; the preview starts once the surface is ready, and each
    /// touch is reported in pixels.
    /// </summary>
    public class CameraPreview : SurfaceView, ISurfaceHolderCallback
    {
        Camera preview;

        public delegate void CameraPreview_TouchHandler(int x, int y);
        public event CameraPreview_TouchHandler OnCameraPreview_Touch;

        public delegate void CameraPreview_SurfaceChangedHandler();
        public event CameraPreview_SurfaceChangedHandler OnCameraPreview_SurfaceChanged;

        public CameraPreview(Context context) : base(context)
        {
            Holder.AddCallback(this);
            // This is read once at construction and is not updated later.
            WidthPixels = context.Resources.DisplayMetrics.WidthPixels;
        }

        public int maxWidth { get; private set; }
        public int maxHeight { get; private set; }
        public int WidthPixels { get; private set; }

        public Camera Preview
        {
            get { return preview; }
            set
            {
                preview = value;
                // The largest size is picked by area. For example, from 1280x720 and 1920x1080,
                // the 1920x1080 size gives maxWidth 1080 and maxHeight 1920, since Min and Max
                // turn the landscape size upright to match the 90 degree display.
                var largest = preview.GetParameters().SupportedPreviewSizes.OrderByDescending(s => s.Width * s.Height).First();
                maxWidth = Math.Min(largest.Width, largest.Height);
                maxHeight = Math.Max(largest.Width, largest.Height);
            }
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            Preview.SetPreviewDisplay(holder);
            Preview.SetDisplayOrientation(90);
        }

        public void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
        {
            Preview.StartPreview();
            OnCameraPreview_SurfaceChanged?.Invoke();
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            Preview.StopPreview();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Only Down is reported. Returning true for every event keeps the rest of the gesture
            // coming to this view.
            if (e.Action == MotionEventActions.Down)
                OnCameraPreview_Touch?.Invoke((int)e.GetX(), (int)e.GetY());
            return true;
        }
    }
}

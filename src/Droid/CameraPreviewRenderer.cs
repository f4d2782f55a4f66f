/*
 * Android renderer that shows a live camera preview for the shared CameraPreview element and
 * relays photo requests between the two sides. OnElementChanged builds the native view and a
 * PictureCatch callback object once. Then, for each new element, it opens the camera the element
 * names, copies the preview's size values onto it and subscribes to its photo requests. A photo
 * request hands the points to PictureCatch and fires the camera; PictureCatch's file-path and
 * rotation-angle events are passed back to whichever element is current. The camera is released
 * when the element is swapped and when the renderer is disposed.
 */
using Android.Content;
using Android.Hardware;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Solmenix;
using Solmenix.Droid;
using Camera = Android.Hardware.Camera;

using Android.Util;

[assembly: ExportRenderer(typeof(Solmenix.CameraPreview), typeof(CameraPreviewRenderer))]


namespace Solmenix.Droid
{
    public class CameraPreviewRenderer : ViewRenderer<Solmenix.CameraPreview, CameraPreview>
    {
        CameraPreview cameraPreview;
        PictureCatch oPic;
        Solmenix.CameraPreview currentElement;

        protected override void OnElementChanged(ElementChangedEventArgs<Solmenix.CameraPreview> e)
        {
            base.OnElementChanged(e);

            // Control is null only on the first call, so the native view, the PictureCatch and all
            // their event wiring are built once per renderer and reused across element swaps.
            if (this.Control == null)
            {
                cameraPreview = new CameraPreview(this.Context);
                this.SetNativeControl(cameraPreview);

                oPic = new PictureCatch();
                oPic.OnPictureCatch_AngleRotation_Change += OPic_OnPictureCatch_AngleRotation_Change;
                oPic.OnFotoTomada += OPic_OnFotoTomada;
                // The lambdas read currentElement when they run, so they reach whichever element is
                // current.
                cameraPreview.OnCameraPreview_Touch += (x, y) => { currentElement.CameraPreview_Touch(x, y); };
                cameraPreview.OnCameraPreview_SurfaceChanged += () => { currentElement.CameraPreview_SurfaceChanged(); };
            }

            if (e.OldElement != null)
            {
                e.OldElement.OnTakePhoto -= NewElement_OnTakePhoto;
                // Releasing the old element's camera here frees it before the new element's
                // Camera.Open below.
                cameraPreview.Preview.Release();
            }

            if (e.NewElement != null)
            {
                currentElement = e.NewElement;




                // The element's Camera value is cast to the camera index that Camera.Open takes.
                cameraPreview.Preview = Camera.Open((int)currentElement.Camera);

                currentElement.OnTakePhoto += NewElement_OnTakePhoto;


                // Copies the native view's size limits and pixel width onto the shared element.
                // The element reports a real preview pixel count back through
                // OnRealPixelsPreview_Change, which is forwarded to PictureCatch.
                currentElement.maxHeight = cameraPreview.maxHeight;
                currentElement.maxWidth = cameraPreview.maxWidth;
                currentElement.WidthPixels = cameraPreview.WidthPixels;
                currentElement.OnRealPixelsPreview_Change += CurrentElement_OnRealPixelsPreview_Change;

            }
        }

        private void OPic_OnFotoTomada(string fullPath)
        {
            currentElement.FotoTomada(fullPath);
        }

        private void CurrentElement_OnRealPixelsPreview_Change(int realPixelsPreview)
        {
            oPic.RealPixelsPreview = realPixelsPreview;
        }
        private void OPic_OnPictureCatch_AngleRotation_Change(int _angleRotation)
        {
            currentElement.PictureCatch_AngleRotation_Change(_angleRotation);
        }

        /// <summary>
        /// Handles the element's photo request. The points are stored on PictureCatch before
        /// TakePicture, so they are in place when the camera's callbacks run. oPic serves as both
        /// the shutter and the JPEG callback, and no raw callback is given.
        /// </summary>
        private void NewElement_OnTakePhoto(object sender, Point[] puntos)
        {
            oPic.puntos = puntos;
            cameraPreview.Preview.EnableShutterSound(true);

            cameraPreview.Preview.TakePicture(oPic, null, oPic);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing releases the camera held by the native control and disposes the
                // PictureCatch.
                Control.Preview.Release();
                oPic.Dispose();
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Read-only pass-throughs to the native preview's size limits.
        /// </summary>
        public int maxWidth
        {
            get { return cameraPreview.maxWidth; }
        }
        public int maxHeight
        {
            get { return cameraPreview.maxHeight; }
        }
    }
}

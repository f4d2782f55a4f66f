/*
 * A Xamarin.Forms view that holds camera settings and relays events. Code holding the view calls
 * one of its public methods, and each method raises the matching event only when a handler is
 * attached, so a call with no subscribers does nothing. Three methods first store their argument
 * in angleRotation, fotoFullPath or RealPixelsPreview. That way the property and the event carry
 * the same value, and later readers see the last one. Camera is a bindable property, while the
 * size fields are plain properties with no change notification.
 */
using System;
using Xamarin.Forms;
 
namespace Solmenix
{
    public class CameraPreview : View
    {
        public int maxWidth { get; set; }
        public int maxHeight { get; set; }
        public int angleRotation { get; set; }
        public int WidthPixels { get; set; }
        public int RealPixelsPreview { get; set; }
        public string fotoFullPath { get; set; }
        /// <summary>
        /// Static, so one value is shared by every CameraPreview instead of being held per view.
        /// </summary>
        public static int maxHeight_Static { get; set; }
        public static int maxWidth_Static { get; set; }
 
        /* Camara atributo. Puede ser Front o Back */
        public static readonly BindableProperty CameraProperty =
          BindableProperty.Create(propertyName: "Camera",
            returnType: typeof(CameraOptions),
            declaringType: typeof(CameraPreview),
            defaultValue: CameraOptions.Rear);

        /// <summary>
        /// Reads and writes go through CameraProperty, so XAML bindings and change notifications
        /// apply, and a view that was never set reports CameraOptions.Rear.
        /// </summary>
        public CameraOptions Camera
        {
            get { return (CameraOptions)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }

        /* TakePhoto EVENT (Tomar fotografia) */
        public delegate void TakePhotoHandler(object sender, Point[] puntos);
  
        public event TakePhotoHandler OnTakePhoto;

        public delegate void CameraPreview_TouchHandler(int x, int y);
        public event CameraPreview_TouchHandler OnCameraPreview_Touch;

        public delegate void CameraPreview_SurfaceChangedHandler();
        public event CameraPreview_SurfaceChangedHandler OnCameraPreview_SurfaceChanged;

        public delegate void PictureCatch_AngleRotation_ChangeHandler(int angleRotation);
        public event PictureCatch_AngleRotation_ChangeHandler OnPictureCatch_AngleRotation_Change;

        public delegate void OnRealPixelsPreview_ChangeHandler(int realPixelsPreview);
        public event OnRealPixelsPreview_ChangeHandler OnRealPixelsPreview_Change;

        public delegate void FotoTomadaHandler(string fullPath);
        public event FotoTomadaHandler OnFotoTomada;

        /// <summary>
        /// TakePhoto is the only relay that passes the view as sender; the other events carry just
        /// their values.
        /// </summary>
        public void TakePhoto(Point[] puntos)
        {
            if (this.OnTakePhoto != null)
                this.OnTakePhoto(this, puntos);
        }

        public void CameraPreview_Touch(int x, int y)
        {
            if (this.OnCameraPreview_Touch != null)
                this.OnCameraPreview_Touch(x, y);
        }

        public void CameraPreview_SurfaceChanged()
        {
            if (this.OnCameraPreview_SurfaceChanged != null)
                this.OnCameraPreview_SurfaceChanged();
        }

        public void PictureCatch_AngleRotation_Change(int angleRotation)
        {
            this.angleRotation = angleRotation;
            if (this.OnPictureCatch_AngleRotation_Change != null)
                this.OnPictureCatch_AngleRotation_Change(this.angleRotation);
        }

        public void FotoTomada(string fullPath)
        {
            this.fotoFullPath = fullPath;
            if (this.OnFotoTomada != null)
                this.OnFotoTomada(this.fotoFullPath);
        }

        public void SetRealPixelsPreview(Double realPixelsPreview)
        {
            // The cast truncates toward zero, so 719.8 becomes 719 before it is stored and sent to
            // handlers.
            this.RealPixelsPreview = (int)realPixelsPreview;
            if (this.OnRealPixelsPreview_Change != null)
                this.OnRealPixelsPreview_Change(this.RealPixelsPreview);
        }
    }
}

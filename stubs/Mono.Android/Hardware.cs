// Stand-in for the phone's camera (Android.Hardware.Camera): it opens, previews, and takes a JPEG
// of its own size, drawn here, through its callbacks on the main thread.
using System.Collections.Generic;
using SkiaSharp;

namespace Android.Hardware
{
    public class Camera : Java.Lang.Object
    {
        static readonly bool[] opened = new bool[2];

        readonly int cameraId;
        readonly Parameters parameters = new Parameters();
        bool shutterSound = true;

        Camera(int cameraId) { this.cameraId = cameraId; }

        bool previewing;

        /// <summary>Camera 0 is the rear one, 1 the front one; each opens once until released.</summary>
        public static Camera Open(int cameraId)
        {
            if (cameraId < 0 || cameraId >= opened.Length || opened[cameraId])
                throw new Java.Lang.RuntimeException("Fail to connect to camera service");
            opened[cameraId] = true;
            return new Camera(cameraId);
        }

        public Parameters GetParameters() => parameters;

        /// <summary>There is no screen here: the preview goes nowhere, at any orientation.</summary>
        public void SetPreviewDisplay(Android.Views.ISurfaceHolder holder)
        {
        }

        public void SetDisplayOrientation(int degrees)
        {
        }

        public void StartPreview() => previewing = true;

        public void StopPreview() => previewing = false;

        public bool EnableShutterSound(bool enabled)
        {
            shutterSound = enabled;
            return true;
        }

        /// <summary>Calls the shutter, then hands the JPEG of a picture at the camera's largest size.</summary>
        public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg)
        {
            if (!previewing)
                throw new Java.Lang.RuntimeException("takePicture failed");
            previewing = false;
            Android.OS.Looper.MainLooper.Post(() =>
            {
                if (shutterSound)
                    new Android.Media.MediaActionSound().Play(Android.Media.MediaActionSound.ShutterClick);
                shutter?.OnShutter();
                raw?.OnPictureTaken(null, this);
                jpeg?.OnPictureTaken(DrawPicture(parameters.SupportedPreviewSizes[0]), this);
            });
        }

        /// <summary>A meter dial: a dark face, a ring and bands of colour, so a crop shows where it was cut.</summary>
        static byte[] DrawPicture(Size size)
        {
            using (var bitmap = new SKBitmap(size.Width, size.Height))
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint { IsAntialias = true })
            {
                canvas.Clear(new SKColor(40, 40, 48));
                for (int i = 0; i < 8; i++)
                {
                    paint.Color = SKColor.FromHsl(i * 45, 70, 50);
                    canvas.DrawRect(i * size.Width / 8, 0, size.Width / 8, size.Height / 10, paint);
                }
                paint.Color = SKColors.WhiteSmoke;
                paint.Style = SKPaintStyle.Stroke;
                paint.StrokeWidth = size.Height / 40;
                canvas.DrawCircle(size.Width / 2, size.Height / 2, size.Height / 3, paint);
                using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
                    return data.ToArray();
            }
        }

        public void Release()
        {
            previewing = false;
            opened[cameraId] = false;
        }

        public interface IPictureCallback
        {
            void OnPictureTaken(byte[] data, Camera camera);
        }

        public interface IShutterCallback
        {
            void OnShutter();
        }

        public class Size
        {
            public Size(int width, int height) { Width = width; Height = height; }

            public int Width { get; }
            public int Height { get; }
        }

        public class Parameters
        {
            /// <summary>The sensor's sizes, landscape, largest first.</summary>
            public IList<Size> SupportedPreviewSizes { get; } = new List<Size> { new Size(1920, 1080), new Size(1280, 720), new Size(640, 480) };
        }
    }
}

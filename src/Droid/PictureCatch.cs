/*
 * Crops, rotates and saves camera pictures as JPEG files while tracking device orientation from
 * the accelerometer. The constructor starts the accelerometer and turns each reading into one of
 * four angles, raising an event only when the angle changes. When the camera delivers a picture,
 * the last angle picks which pair of frame points to use. The frame is then mapped from preview to
 * picture pixels, the picture is cut and turned upright, and the saved path is reported through a
 * second event. Dispose stops the sensor and detaches the handler set up in the constructor.
 */
using Android.Graphics;
using System;
using System.IO;
using Android.Hardware;
using Xamarin.Forms;
using Android.Runtime;
using System.Runtime.InteropServices;
using Java.IO;
using Android.OS;
using Android.Media;


namespace Solmenix.Droid
{
    public class PictureCatch : Java.Lang.Object, Android.Hardware.Camera.IPictureCallback, Android.Hardware.Camera.IShutterCallback, IDisposable
    {
        /// <summary>
        /// Frame corners in preview coordinates. Entries 0 and 1 are used when the angle is 0 or
        /// 180, and entries 2 and 3 when it is 90 or 270.
        /// </summary>
        public Xamarin.Forms.Point[] puntos { get; set; }
        public bool IsLandscape { get; set; }
        /// <summary>
        /// Preview size in pixels that the frame points are measured against. It flips one axis of
        /// the frame and scales it to the picture's height.
        /// </summary>
        public int RealPixelsPreview { get; set; }

        /// <summary>
        /// Last orientation worked out by the sensor handler: 0, 90, 180 or 270.
        /// </summary>
        public int angleRotation = 0;
        /// <summary>
        /// Angle last reported through the change event. Starting at -1 makes the first reading
        /// raise the event.
        /// </summary>
        public int angleRotation_Prev = -1;

        public event PictureCatch_AngleRotation_ChangeHandler OnPictureCatch_AngleRotation_Change;
        public delegate void PictureCatch_AngleRotation_ChangeHandler(int _angleRotation);

        public event FotoTomadaHandler OnFotoTomada;
        public delegate void FotoTomadaHandler(string fullPath);

        /// <summary>
        /// Kept so Dispose can remove the same delegate instance that was added.
        /// </summary>
        DeviceMotion.Plugin.Abstractions.SensorValueChangedEventHandler sensorValueChanged;

        public PictureCatch()
        {
            //abrir el sensor de acelerometro
            DeviceMotion.Plugin.CrossDeviceMotion.Current.Start(DeviceMotion.Plugin.Abstractions.MotionSensorType.Accelerometer, DeviceMotion.Plugin.Abstractions.MotionSensorDelay.Default);
            DeviceMotion.Plugin.CrossDeviceMotion.Current.SensorValueChanged += sensorValueChanged = (s, a) =>
            {
                // Check type
                switch (a.SensorType)
                {
                    case DeviceMotion.Plugin.Abstractions.MotionSensorType.Accelerometer:

                        // Whichever axis carries more gravity decides, and Y wins ties. Y gives 0
                        // at or above zero and 180 below; X gives 90 or 270. For X = 3 and Y = -8
                        // the angle is 180.
                        if(Math.Abs( ((DeviceMotion.Plugin.Abstractions.MotionVector)a.Value).Y)   >= Math.Abs( ((DeviceMotion.Plugin.Abstractions.MotionVector)a.Value).X ))
                        {
                            if(((DeviceMotion.Plugin.Abstractions.MotionVector)a.Value).Y >= 0)
                            {
                                angleRotation = 0;
                            }
                            else
                            {
                                angleRotation = 180;
                            }
                        }
                        else if (Math.Abs(((DeviceMotion.Plugin.Abstractions.MotionVector)a.Value).X) > Math.Abs( ((DeviceMotion.Plugin.Abstractions.MotionVector)a.Value).Y))
                        {
                            if (((DeviceMotion.Plugin.Abstractions.MotionVector)a.Value).X >= 0)
                            {
                                angleRotation = 90;
                            }
                            else 
                            {
                                angleRotation = 270;
                            }

                        }
                        break;
                }

                //quita el burbujeo
                if(angleRotation_Prev== angleRotation)
                {
                    return;
                }

                if (OnPictureCatch_AngleRotation_Change != null)
                {
                    OnPictureCatch_AngleRotation_Change(angleRotation);
                }


                angleRotation_Prev = angleRotation;
            };
            
        }

        // Stops the accelerometer and lets go of its handler, so a closed camera's catcher is not kept alive.
        protected override void Dispose(bool disposing)
        {
            DeviceMotion.Plugin.CrossDeviceMotion.Current.Stop(DeviceMotion.Plugin.Abstractions.MotionSensorType.Accelerometer);
            DeviceMotion.Plugin.CrossDeviceMotion.Current.SensorValueChanged -= sensorValueChanged;
            base.Dispose(disposing);
        }

        void Android.Hardware.Camera.IPictureCallback.OnPictureTaken(byte[] data, Android.Hardware.Camera camera)
        {           

            // Read once so that the points and the rotation below use the same angle even if the
            // field changes meanwhile.
            var angle = this.angleRotation;
            bool ret = false;
            string path = "";



            Xamarin.Forms.Point p1, p2;
            int devicePositionHeight = 0;

            // puntos must hold at least two points, or four when the angle is 90 or 270. These
            // lines run before the try block.
            if (angle == 90 || angle == 270)
            {
                devicePositionHeight = 2;
            }           
            // The preview axes are swapped and X is measured from the far edge, which turns the
            // frame into picture coordinates. Min and max order the corners so width and height
            // come out non-negative. With points (100,50) and (300,250) and RealPixelsPreview
            // 1000, p1 is (50,700) and p2 is (250,900).
            p1 = new Xamarin.Forms.Point(Math.Min(puntos[devicePositionHeight].Y, puntos[devicePositionHeight + 1].Y), RealPixelsPreview - Math.Max(puntos[devicePositionHeight].X, puntos[devicePositionHeight + 1].X));
            p2 = new Xamarin.Forms.Point(Math.Max(puntos[devicePositionHeight].Y, puntos[devicePositionHeight + 1].Y), RealPixelsPreview - Math.Min(puntos[devicePositionHeight].X, puntos[devicePositionHeight + 1].X));
            // The preview stays stopped while the picture is processed. It is restarted below,
            // also when data is null or a caught error occurs.
            camera.StopPreview();

            if (data != null)
            {
                try
                {
                    // The decoded picture's height is the scale factor for both axes. With height
                    // 2000 and RealPixelsPreview 1000, the frame above becomes (100,1400) to
                    // (500,1800), a 400 by 400 cut.
                    Bitmap b = BitmapFactory.DecodeByteArray(data, 0, data.Length);

                    //escalar las coordenadas de inicio y fin
                    p1.X = (p1.X * b.Height) / RealPixelsPreview;
                    p1.Y = (p1.Y * b.Height) / RealPixelsPreview;
                    p2.X = (p2.X * b.Height) / RealPixelsPreview;
                    p2.Y = (p2.Y * b.Height) / RealPixelsPreview;


                    //recortar la imagen
                    Bitmap completa = b;
                    // A zero or negative width or height also makes this call throw.
                    b = Bitmap.CreateBitmap(b, (int)p1.X, (int)p1.Y, (int)(p2.X - p1.X), (int)(p2.Y - p1.Y));
                    // Android hands back the same bitmap when the cut is the whole picture.
                    if (b != completa)
                    {
                        completa.Recycle();
                    }


                    //rotar la imagen segun sea necesario
                    switch (angle)
                    {
                        // Turns the cut upright for the angle at capture. At 90 the cut is left as
                        // it is.
                        case 0:
                            b = rotateImage(b, 90);
                            break;
                        case 180:
                            b = rotateImage(b, 270);
                            break;
                        case 270:
                            b = rotateImage(b, 180);
                            break;                           
                    }



                    // Folder named Solmenix under the public external storage directory for that
                    // name, created if missing.
                    var photoDir = System.String.Format("{0}/Solmenix/", Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DataDirectory.AbsolutePath));
                    if (!System.IO.Directory.Exists(photoDir))
                    {
                        System.IO.Directory.CreateDirectory(photoDir);
                    }
                    // The name is the current time down to the millisecond, so two shots within
                    // the same second still get different files.
                    path = System.String.Format("{0}{1:yyyyMMdd_HHmmss_fff}.jpg", photoDir, System.DateTime.Now);

                    //guarda
                    using (var file = new System.IO.FileStream(path, System.IO.FileMode.Create))
                    {
                        // JPEG quality on the 0 to 100 scale.
                        b.Compress(Bitmap.CompressFormat.Jpeg, 75, file);
                    }
                    // Frees the final bitmap's pixels once the file is written.
                    b.Recycle();
                    ret = true;
                }
                catch (Java.IO.FileNotFoundException e)
                {
                    System.Console.Out.WriteLine(e.Message);
                }
                catch (Java.IO.IOException e)
                {
                    System.Console.Out.WriteLine(e.Message);
                }
                // A frame that runs past the picture, or storage that refuses the file.
                catch (System.Exception e) when (e is Java.Lang.IllegalArgumentException || e is System.IO.IOException || e is UnauthorizedAccessException)
                {
                    System.Console.Out.WriteLine(e.Message);
                }
            }

            camera.StartPreview(); //vuelve a abrir el preview de la camara

            // Listeners hear only of saved files, and nothing is raised on failure.
            if (ret && OnFotoTomada != null)
            {
                OnFotoTomada(path);
            }
        }

        /// <summary>
        /// Returns a filtered, rotated copy and recycles the input, so callers must replace their
        /// reference with the result, as the switch above does.
        /// </summary>
        private Bitmap rotateImage(Bitmap img, int degree)
        {
            Matrix matrix = new Matrix();
            matrix.PostRotate(degree);
            Bitmap rotatedImg = Bitmap.CreateBitmap(img, 0, 0, img.Width, img.Height, matrix, true);
            img.Recycle();
            return rotatedImg;
        }

        /// <summary>
        /// Empty shutter callback required by the interface.
        /// </summary>
        public void OnShutter()
        {
        }
    }
}

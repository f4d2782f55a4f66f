/*
 * Drives the meter-reading capture screen on a simulated phone and checks the saved reading, its
 * cropped photo and the camera overlay. The scenario tests send TestPhone text commands (tilt,
 * touch, wait, tap) to a fresh phone and server. The last two tests build a PictureCatch directly
 * and feed it tilts or a synthetic JPEG. Touches meant to count are spaced by 600 ms waits,
 * because touches closer than 500 ms apart are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Hardware;
using DeviceMotion.Plugin;
using SkiaSharp;
using Solmenix.Droid;
using Xamarin.Forms;
using XFShapeView;
using Xunit;

namespace Solmenix.Tests
{
    public class CaptureTests
    {
        [Fact]
        public void CaptureSavesTheReadingWithItsCroppedPhoto()
        {
            using (var t = new TestPhone())
            {
                t.Capture();
                var depto = TestPhone.Depto(2);
                Assert.Equal(1234.5f, depto.Mle_Lectura_Actual);
                Assert.Equal(DateTime.Today, depto.Mle_Fecha_Lectura_Actual.Date);
                Assert.StartsWith(Path.Combine(t.Root, "phone", "sdcard", "data", "Solmenix"), depto.Mle_Imagen_Ruta);
                using (var photo = SKBitmap.Decode(depto.Mle_Imagen_Ruta))
                    Assert.Equal((889, 667), (photo.Width, photo.Height));
                Assert.Equal("Departamento (1 de 3)", ((Label)t.Phone.Find("lblDepto")).Text);
                Assert.IsType<ricButton>(t.Phone.Find("btnAbrirCamara"));
            }
        }

        [Fact]
        public void PhoneTiltedBeforeTheCameraOpensGivesTheSidewaysCut()
        {
            using (var t = new TestPhone())
            {
                // The phone is turned sideways before the camera opens, so the same frame is saved
                // with its sides swapped: 667 x 889 instead of 889 x 667.
                t.Do("tilt 9.8 0");
                t.Capture();
                using (var photo = SKBitmap.Decode(TestPhone.Depto(2).Mle_Imagen_Ruta))
                    Assert.Equal((667, 889), (photo.Width, photo.Height));
            }
        }

        [Fact]
        public void AFrameOffThePictureOrAFailedSaveKeepsThePreviewOn()
        {
            using (var t = new TestPhone())
            {
                t.OpenApartment();
                // The first frame starts at x = 1000, off the picture, so tapping Tomar Foto y
                // Continuar must not save, and the preview stays open for another frame.
                t.Do("type txtMle_Lectura 1234.5", "tap Capturar Lectura", "wait 600", "touch 1000 300", "wait 600", "touch 900 900", "tap Tomar Foto y Continuar");
                var folder = Path.Combine(t.Root, "phone", "sdcard", "data", "Solmenix");
                // Only the parent folder is created, so a plain file can take the name the photo
                // folder needs.
                Directory.CreateDirectory(Path.GetDirectoryName(folder));
                File.WriteAllText(folder, ""); // a file where the photo folder goes: saving fails
                t.Do("wait 600", "touch 100 300", "wait 600", "touch 900 900", "tap Tomar Foto y Continuar");
                File.Delete(folder);
                // Neither attempt may report success. The tap after the file is gone must then
                // save, which works only if the preview is still open.
                Assert.DoesNotContain("Lectura Guardada", t.Phone.Output);
                t.Expect("tap Tomar Foto y Continuar", "ALERT Éxito: Lectura Guardada.");
            }
        }

        [Fact]
        public void TouchesWithin500MsAreIgnoredAndVolverClosesTheCamera()
        {
            using (var t = new TestPhone())
            {
                t.OpenApartment();
                // The second touch comes straight after the first, inside the 500 ms window, so it
                // is ignored and the box stays at width 341.
                t.Do("type txtMle_Lectura 7", "tap Capturar Lectura", "wait 600", "touch 100 300", "touch 900 900");
                var lecturas = (Lecturas)t.Shown;
                Assert.Equal(341, lecturas.box.WidthRequest);
                // After a 600 ms wait the same touch counts, and the box takes the size of the
                // (100, 300) to (900, 900) frame: 281 x 211.
                t.Do("wait 600", "touch 900 900");
                Assert.Equal(281, lecturas.box.WidthRequest);
                Assert.Equal(211, lecturas.box.HeightRequest);
                t.Do("tap Volver");
                // Volver removes the camera preview's renderer and shows the button row again.
                Assert.Null(t.Phone.Activity.Platform.GetRenderer(lecturas.Cp));
                Assert.True(((StackLayout)t.Phone.Find("buttonStackLayout01")).IsVisible);
            }
        }

        [Fact]
        public void TiltGivesTheAngleYDecidingTies()
        {
            using (var t = new TestPhone(server: false))
            {
                var pic = new PictureCatch();
                var angles = new List<int>();
                pic.OnPictureCatch_AngleRotation_Change += angles.Add;
                // Six tilts give five angles because the repeated (9.8, 1.0) raises no event. On
                // ties such as (3, -3) and (0, 0), the sign of y decides: -3 gives 180 and 0 gives
                // 0.
                foreach (var (x, y) in new[] { (0.0, 9.8), (9.8, 1.0), (9.8, 1.0), (-9.8, 0.5), (3.0, -3.0), (0.0, 0.0) })
                    t.Do(FormattableString.Invariant($"tilt {x} {y}"));
                Assert.Equal(new[] { 0, 90, 270, 180, 0 }, angles);
            }
        }

        /// <summary>A 1920 x 1080 picture, red left of x = 960 and blue right of it.</summary>
        static byte[] Picture()
        {
            using (var bitmap = new SKBitmap(1920, 1080))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Blue);
                canvas.DrawRect(0, 0, 960, 1080, new SKPaint { Color = SKColors.Red });
                // JPEG at quality 95 is lossy, which is why the colour checks below use a
                // threshold of 200 rather than exact values.
                return bitmap.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray();
            }
        }

        [Theory]
        [InlineData(0, 324, 108, true)]
        [InlineData(180, 324, 108, false)]
        [InlineData(90, 432, 216, null)]
        [InlineData(270, 432, 216, null)]
        public void PhotoIsCutFromTheFrameOfItsAngleAndTurnedUpright(int angle, int width, int height, bool? redOnTop)
        {
            using (var t = new TestPhone(server: false))
            {
                string path = null;
                // The angle decides which frame the photo is cut from: 0 and 180 give 324 x 108,
                // and 90 and 270 give 432 x 216.
                var pic = new PictureCatch
                {
                    RealPixelsPreview = 1000,
                    puntos = new[] { new Point(500, 800), new Point(800, 900), new Point(100, 100), new Point(300, 500) },
                    angleRotation = angle,
                };
                pic.OnFotoTomada += p => path = p;
                var camera = Camera.Open(0);
                ((Camera.IPictureCallback)pic).OnPictureTaken(Picture(), camera);
                camera.Release();
                using (var photo = SKBitmap.Decode(path))
                {
                    Assert.Equal((width, height), (photo.Width, photo.Height));
                    // The check samples mid-width on rows 2 and height - 3, a little in from each
                    // edge. Angle 0 must have red on top and blue at the bottom, and 180 must not.
                    // The sideways cases check size only.
                    if (redOnTop != null)
                        Assert.Equal(redOnTop.Value, photo.GetPixel(width / 2, 2).Red > 200 && photo.GetPixel(width / 2, height - 3).Blue > 200);
                }
            }
        }
    }
}

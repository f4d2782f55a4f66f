/*
 * Records a meter reading for one department of a building and saves it with a photo. Choosing a
 * building clears the department. Choosing a department loads it into deptoActual and shows its
 * previous and current reading and image, and a department plus a non-blank reading enables the
 * camera button. Opening the camera inserts a CameraPreview at the top of myStackLayout, and
 * touches on it place two corners of a cyan frame that is kept in puntos and drawn by cuadroCrea.
 * When the preview reports a photo, the reading, image path and time go into deptoActual and are
 * saved through ClsDbSupport, then the camera is closed and the form is reset for the next
 * department.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using XFShapeView;

namespace Solmenix
{
    public partial class Lecturas : ContentPage
    {
        #region Constructor

        public Lecturas()
        {
            InitializeComponent();

            // Forms.Context is cast to an Android Activity, so this page runs only on Android; the
            // window is switched to fullscreen.
            var activity = (Android.App.Activity)Forms.Context;
            activity.Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
            
            // A new building makes the department choice stale, so the department text, selection
            // and deptoActual are cleared before the empty form is shown and the count label is
            // refreshed for the new building.
            txtEdificio.SelectedItemChanged += delegate(object s, SelectedItemChangedEventArgs e) {
                txtDepto.Text = "";
                txtDepto.SelectedItem = null;
                deptoActual = null;
                desplegarDatosDeDepartamento();
                txtDepto.Focus();
                actualizaConteo();
            };

            // The reading box is cleared first; deptoActual stays null when the selection is
            // cleared, which keeps the camera button disabled.
            txtDepto.SelectedItemChanged += delegate(object s, SelectedItemChangedEventArgs e) {
                this.txtMle_Lectura.Text = "";
                deptoActual = null;
                if (txtDepto.SelectedItem != null) {
                    deptoActual = txtDepto.SelectedItem as ClsDepto;
                    desplegarDatosDeDepartamento();
                }

                setBtnAbrirCamara_Enabled();
                this.txtMle_Lectura.Focus();
            };

            this.btnAbrirCamara.Clicked += BtnAbrirCamara_Clicked;
            // Links the department box to the building box; actualizaConteo reads the chosen
            // building back through this reference.
            this.txtDepto.AutoCompleteReferenciado = this.txtEdificio;

            this.txtMle_Lectura.TextChanged += TxtMle_Lectura_TextChanged;


            // Sets the initial disabled state, since no department is chosen yet.
            setBtnAbrirCamara_Enabled();
            deptoActual = null;
        }
        
        #endregion
        
        #region Methods

        /// <summary>
        /// Asks ClsDepto for the reading count of the selected building and shows it in the
        /// department label, or shows the plain label when the count is blank; does nothing until a
        /// building is selected.
        /// </summary>
        void actualizaConteo()
        {
            if (txtDepto.AutoCompleteReferenciado.SelectedItem != null) {
                using (ClsDepto oDep = new ClsDepto()) {
                    oDep.ID_Edificio = (this.txtDepto.AutoCompleteReferenciado.SelectedItem as ClsEdificio).ID_Edificio;
                    string conteoDept = oDep.ConLectura();
                    if (string.IsNullOrWhiteSpace(conteoDept)) {
                        lblDepto.Text = "Departamento";
                    } else {
                        lblDepto.Text = string.Format("Departamento ({0})", conteoDept);
                    }
                }

            }
        }
        
        /// <summary>
        /// Resets the image and both reading boxes first, so a null deptoActual leaves an empty
        /// form. Readings use a grouped three-decimal format, so 1234.5 shows as 1,234.500. The
        /// current reading is shown only when it is above zero, and the image only when a path is
        /// set.
        /// </summary>
        void desplegarDatosDeDepartamento()
        {
            imgLectura.IsVisible = false;
            txtMle_Lectura_Anterior.Text = "";
            txtMle_Lectura.Text = "";
            if (deptoActual == null) {
                return;
            }
            txtMle_Lectura_Anterior.Text = string.Format("{0:#,###,###,##0.000}", deptoActual.Mle_Lectura);
            if (deptoActual.Mle_Lectura_Actual > 0) {
                txtMle_Lectura.Text = string.Format("{0:#,###,###,##0.000}", deptoActual.Mle_Lectura_Actual);
            }
            if (!string.IsNullOrWhiteSpace(deptoActual.Mle_Imagen_Ruta)) {
                imgLectura.Source = deptoActual.Mle_Imagen_Ruta;
                imgLectura.IsVisible = true;
            }
        }

        #endregion

        #region Events

        void TxtMle_Lectura_TextChanged(object sender, TextChangedEventArgs e)
        {
            setBtnAbrirCamara_Enabled();
        }


        /// <summary>
        /// The camera opens only when a department is chosen and the reading box is not blank, so a
        /// photo is always tied to a typed reading.
        /// </summary>
        void setBtnAbrirCamara_Enabled() {
            btnAbrirCamara.IsEnabled = deptoActual != null && !string.IsNullOrWhiteSpace(txtMle_Lectura.Text);
        }

        void BtnCapturarFoto_Clicked(object sender, EventArgs e)
        {
            // Passes the unscaled corner points, in preview pixels, with the capture request.
            Cp.TakePhoto(puntosConfirmados);
        }

        void BtnCerrarCamara_Clicked(object sender, EventArgs e)
        {
            this.CerrarCamara();
        }

        /// <summary>
        /// Undoes every subscription made in BtnAbrirCamara_Clicked, so reopening the camera does
        /// not attach handlers twice, then removes the preview. If any step throws, the method
        /// returns early and the camera panel stays visible.
        /// </summary>
        void CerrarCamara()
        {
            try {
                btnCapturarFoto.Clicked -= BtnCapturarFoto_Clicked;
                btnCerrarCamara.Clicked -= BtnCerrarCamara_Clicked;
                Cp.OnPictureCatch_AngleRotation_Change -= Cp_OnPictureCatch_AngleRotation_Change;

                Cp.OnCameraPreview_Touch -= Cp_OnCameraPreview_Touch;
                Cp.OnCameraPreview_SurfaceChanged -= Cp_OnCameraPreview_SurfaceChanged;
                Cp.OnFotoTomada -= Cp_OnFotoTomada;
                    
                myStackLayout.Children.Remove(Cp);
            } catch {
                return;
            }
            buttonStackLayout01.IsVisible = true;
            containerStackLayout.IsVisible = false;
        }

        void BtnAbrirCamara_Clicked(object sender, EventArgs e)
        {
            this.containerStackLayout.IsVisible = true;
            try {
                int height = 20; //as small as possible for less unnecessary load
                int width = 20;

                CameraPreview cpMedida;
                // The camera's maximum size is measured once per process with a tiny throwaway
                // preview, stored in the static fields and reused by later openings.
                if (CameraPreview.maxHeight_Static == 0) {                    
                    cpMedida = new CameraPreview {
                        Camera = CameraOptions.Rear,
                        HeightRequest = height,
                        WidthRequest = width,
                    };

                    myStackLayout.Children.Insert(0, cpMedida);
                    CameraPreview.maxHeight_Static = cpMedida.maxHeight;
                    CameraPreview.maxWidth_Static = cpMedida.maxWidth;
                    myStackLayout.Children.Remove(cpMedida);
                }

                // Añadimos el CameraPreview a nuestro panel

                width = (int)(mainStackLayout.Width * widthPorcentaje);
                // The preview keeps the camera's aspect ratio at 95% of the page width. With a
                // width of 400, maxHeight 1080 and maxWidth 1920, width is 380, height is
                // 380*1080/1920 = 213 after integer division, and leftMargin is (400-380)/2 = 10.
                height = width * CameraPreview.maxHeight_Static / CameraPreview.maxWidth_Static;
                this.leftMargin = (int)((mainStackLayout.Width - width) / 2);

                Cp = new CameraPreview {
                    Camera = CameraOptions.Rear,
                    HeightRequest = height,
                    WidthRequest = width,
                    Margin = new Thickness(this.leftMargin, 0, 0, 0),
                };

                // Inserted at index 0 so that cuadroCrea can place the frame at index 1, directly
                // after it.
                myStackLayout.Children.Insert(0, Cp);

                this.buttonStackLayout02.Margin = Cp.Margin;
                // Puts the close and capture buttons 60 units above the bottom of the main layout.
                var margenBotones = mainStackLayout.Height - 60;
                this.btnCerrarCamara.Margin = new Thickness(10, margenBotones, 10, 10);
                this.btnCapturarFoto.Margin = new Thickness(10, margenBotones, 10, 10);

                //Cuando cambie la rotacion del dispositivo
                this.Cp.OnPictureCatch_AngleRotation_Change += new CameraPreview.PictureCatch_AngleRotation_ChangeHandler(Cp_OnPictureCatch_AngleRotation_Change);

                Cp.OnCameraPreview_Touch += new CameraPreview.CameraPreview_TouchHandler(Cp_OnCameraPreview_Touch);
                Cp.OnCameraPreview_SurfaceChanged += new CameraPreview.CameraPreview_SurfaceChangedHandler(Cp_OnCameraPreview_SurfaceChanged);
                Cp.OnFotoTomada += new CameraPreview.FotoTomadaHandler(Cp_OnFotoTomada);

                btnCapturarFoto.Clicked += BtnCapturarFoto_Clicked;
                btnCerrarCamara.Clicked += BtnCerrarCamara_Clicked;
            } catch {
                this.containerStackLayout.IsVisible = false;
                return;
            }
            buttonStackLayout01.IsVisible = false;
        }

        /// <summary>
        /// Runs when the preview reports a saved photo at fullPath. Mle_Imagen_Ruta_Delete is
        /// called while the old path is still set, before fullPath replaces it. The camera is
        /// closed before the database update, and the count is refreshed after it.
        /// </summary>
        void Cp_OnFotoTomada(string fullPath)
        {
            deptoActual.Mle_Imagen_Ruta_Delete();
            
            deptoActual.Mle_Lectura_Actual = this.txtMle_Lectura.Text.toFloat();
            deptoActual.Mle_Imagen_Ruta = fullPath;
            deptoActual.Mle_Fecha_Lectura_Actual = DateTime.Now;

            CerrarCamara();
            actualizaDeptoActual();
            actualizaConteo();

            // DisplayAlert is not awaited, so the form is reset while the alert is still showing;
            // clearing the department lets the next one be chosen.
            DisplayAlert("Éxito", "Lectura Guardada.", "Continuar");

            txtDepto.Text = "";
            txtDepto.SelectedItem = null;
            deptoActual = null;
            
            desplegarDatosDeDepartamento();
            
            txtDepto.Focus();
        }

        /// <summary>
        /// Saves deptoActual through ClsDbSupport and then redisplays it.
        /// </summary>
        void actualizaDeptoActual()
        {
            ClsDbSupport cls = new ClsDbSupport();
            cls.Depto_Update(deptoActual);
            desplegarDatosDeDepartamento();
        }

        void Cp_OnPictureCatch_AngleRotation_Change(int angle)
        {
            cuadroCrea();
        }

        void Cp_OnCameraPreview_SurfaceChanged()
        {

            // Default frames, in preview pixels. Layout width becomes pixels through
            // WidthPixels/(Width+20), the inverse of scalePunto: with Width 380 and 1080 pixels,
            // the preview is 380*0.95*1080/400 = 974 pixels wide. Entries 0-1 hold a 300:180 frame
            // for angles 0 and 180 (974*180/300 = 584 high), and entries 2-3 hold a 180:300 frame
            // for other angles, both centred vertically.
            var selectedWidthRequest = (int)(mainStackLayout.Width * widthPorcentaje * Cp.WidthPixels / (mainStackLayout.Width + 20));
            var selectedHeightRequest = (int)(Cp.HeightRequest * Cp.WidthPixels / (mainStackLayout.Width + 20));

            //Default position
            var selectedHeight = selectedWidthRequest * 180 / 300; 
            puntos[0] = new Point(0, (selectedHeightRequest - selectedHeight) / 2);
            puntos[1] = new Point(selectedWidthRequest, (selectedHeightRequest - selectedHeight) / 2 + selectedHeight);

            //Default position
            selectedHeight = selectedWidthRequest * 300 / 180;
            puntos[2] = new Point(0, (selectedHeightRequest - selectedHeight) / 2);
            puntos[3] = new Point(selectedWidthRequest, (selectedHeightRequest - selectedHeight) / 2 + selectedHeight);

            cuadroCrea();
        }

        void Cp_OnCameraPreview_Touch(int x, int y)
        {
            // Touches less than 500 ms after the last accepted one are ignored, so one tap is not
            // taken as two corners.
            if ((DateTime.Now - this.lastTouch).TotalMilliseconds < 500)
                return;
            guardaPunto(x, y);
            this.lastTouch = DateTime.Now;
        }

        /// <summary>
        /// Stores a touch as one corner of the frame for the current orientation: entries 0-1 for
        /// angles 0 and 180, otherwise 2-3. The first touch fills the first entry and sets
        /// pointCount to 1; the second fills the next entry, resets pointCount and redraws. At
        /// angle 90, two taps fill puntos[2] and puntos[3].
        /// </summary>
        void guardaPunto(int x, int y)
        {
            int devicePositionHeight = Cp.angleRotation == 0 || Cp.angleRotation == 180 ? 0 : 2;
            puntos[pointCount + devicePositionHeight] = new Point(x , y);
            if (pointCount == 0)
            {
                pointCount++;
            }
            else
            {
                pointCount = 0;

                cuadroCrea();
            }
        }

        /// <summary>
        /// Redraws the frame from puntos. Resetting pointCount drops a half-entered corner pair.
        /// All four raw points are copied to puntosConfirmados for TakePhoto. The two points for
        /// the current orientation are then scaled to layout units and turned into a top-left
        /// corner and a size, offset by leftMargin to line up with the preview. Any exception is
        /// swallowed.
        /// </summary>
        void cuadroCrea()
        {
            try {
                pointCount = 0;
                int devicePositionHeight = Cp.angleRotation == 0 || Cp.angleRotation == 180 ? 0 : 2;
                //Quitar ultimo cuadro blanco
                try {
                    if (myStackLayout.Children.Contains(this.box))
                        myStackLayout.Children.Remove(this.box);
                } catch {
                }

                puntosConfirmados = new Point[4];
                for (int i = 0; i < puntos.Length; i++)
                {
                    puntosConfirmados[i] = new Point(puntos[i].X, puntos[i].Y);
                }
                var puntosTemporales = scalePunto(puntos);
                var selectedpoint1 = puntosTemporales[devicePositionHeight];
                var selectedpoint2 = puntosTemporales[1 + devicePositionHeight];

                var upperleftX = (int)Math.Min(selectedpoint1.X, selectedpoint2.X);
                var upperleftY = (int)Math.Min(selectedpoint1.Y, selectedpoint2.Y);
                var bottomrightX = (int)Math.Max(selectedpoint1.X, selectedpoint2.X);
                var bottomrightY = (int)Math.Max(selectedpoint1.Y, selectedpoint2.Y);

                // From here the bottom-right values hold the width and height: corners (10,40) and
                // (110,100) give a 100 by 60 box.
                bottomrightX -= upperleftX;
                bottomrightY -= upperleftY;


                //Comienzo del rectangulo
                upperleftX += this.leftMargin;

                box = new XFShapeView.ShapeView
                {
                    ShapeType = ShapeType.Box,
                    HeightRequest = bottomrightY,
                    WidthRequest = bottomrightX,
                    Color = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    CornerRadius = 0,
                    BorderColor = Color.Cyan,
                    BorderWidth = 2,
                    Margin = new Thickness(upperleftX, upperleftY, 0, 0)
                };

                // Index 1 places the frame directly after the preview at index 0.
                myStackLayout.Children.Insert(1, this.box);
            } catch {
            }

        }

        Point[] scalePunto(Point[] puntos)
        {
            Point[] newPuntos = new Point[puntos.Length]; 
            for (int i = 0; i < puntos.Length; i++)
            {
                newPuntos[i] = scalePunto(puntos[i]);
            }
            return newPuntos;
        }

        Point scalePunto(Point point)
        {
            return new Point(scalePunto(point.X), scalePunto(point.Y));
        }

        /// <summary>
        /// Returns real distance
        /// </summary>
        double scalePunto(double x)
        {
            // Converts preview pixels to layout units, the inverse of the factor in
            // Cp_OnCameraPreview_SurfaceChanged: 974 pixels with Width 380 and 1080 pixels gives
            // 974*400/1080 = 360.7. Each call also passes the preview width in pixels to
            // Cp.SetRealPixelsPreview.
            var real = x * (mainStackLayout.Width + 20) / Cp.WidthPixels;
            var preview = mainStackLayout.Width * widthPorcentaje * Cp.WidthPixels / (mainStackLayout.Width + 20);
            Cp.SetRealPixelsPreview(preview);
            return real;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Share of the page width taken by the preview.
        /// </summary>
        public float widthPorcentaje = 0.95f;
        /// <summary>
        /// Left offset that centres the preview; cuadroCrea adds it to the frame.
        /// </summary>
        public int leftMargin = 0;
        public CameraPreview Cp{ get; set; }
        public ShapeView box { get; set; }
        /// <summary>
        /// Corner points in preview pixels: entries 0-1 for angles 0 and 180, entries 2-3 for other
        /// angles.
        /// </summary>
        public Point[] puntos = new Point[4];
        public Point[] puntosConfirmados = new Point[4];

        /// <summary>
        /// 0 while waiting for a frame's first corner, 1 while waiting for its second.
        /// </summary>
        public int pointCount = 0;
        public DateTime lastTouch = DateTime.Now;

        public int testPoint { get; set; } = 0;

        public ClsDepto deptoActual { get; set; }

        #endregion

    }
}

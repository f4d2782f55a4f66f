/*
 * Login page that checks credentials and opens the MasterDetail menu, and that can also refresh
 * the local database. The login check in validaAcceso and the sync button both run their slow call
 * with Task.Run and return to the main thread through Device.BeginInvokeOnMainThread before
 * touching the UI. fixActivityIndicator lays a dimmed overlay with a spinner and a message over
 * the page. It keeps the three overlay views in fields so removeActivityIndicator can take them
 * off once the work ends.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Solmenix
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();

            oSup = new ClsDbSupport();

            // Casts Forms.Context to an Android Activity and switches the window to fullscreen.
            var activity = (Android.App.Activity)Forms.Context;
            activity.Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
            
            // Enter in the user box moves focus to the password box, and Enter there attempts the
            // login.
            this.txtUsr.Completed += delegate {
                this.txtPwd.Focus();
            };

            this.txtPwd.Completed += delegate {
                this.Login_Try();
            };


        }

        public ClsDbSupport oSup { get; set; }

        private void BtnEntrar_Clicked(object sender, EventArgs e)
        {
            Login_Try();
        }

        /// <summary>
        /// Checks run in order. With no users stored, ClsDbSupport's last message is shown instead
        /// of a login; next a blank user name is rejected, then a blank password. Access is
        /// validated only when all checks pass.
        /// </summary>
        void Login_Try()
        {
            if (!oSup.ExistenUsuarios()) {
                oSup.MsgBoxUltimoMensaje(this);
            } else if (string.IsNullOrWhiteSpace(txtUsr.Text)) {
                DisplayAlert("Alerta", "Debe indicar su nombre de usuario.", "OK");
            } else if (string.IsNullOrWhiteSpace(txtPwd.Text)) {
                DisplayAlert("Alerta", "Debe indicar su contraseña.", "OK");
            } else {
                this.validaAcceso();
            }

        }

        /// <summary>
        /// The credentials are validated on a worker thread; navigation or the error alert, and the
        /// overlay removal, then run on the main thread. On success the menu is pushed with its
        /// navigation bar hidden; on failure ClsUsuario.ErrorDesc is shown.
        /// </summary>
        void validaAcceso()
        {
            fixActivityIndicator("Validando Datos.");

            Task.Run(() => {

                var oUsu = new ClsUsuario();
                oUsu.Usu_Alias = txtUsr.Text;
                oUsu.Usu_Contraseña = txtPwd.Text;

                var resp = oUsu.validaAcceso();
                
                Device.BeginInvokeOnMainThread(() => {
                    
                    if (resp) {
                        var menu = new MasterDetail();
                        NavigationPage.SetHasNavigationBar(menu, false);
                        Navigation.PushAsync(menu);
                    } else {
                        DisplayAlert("Alerta", oUsu.ErrorDesc, "OK");
                    }
                    removeActivityIndicator();
                });
            });

        }

            
        void BtnSincronizarBD_Clicked(object sender, EventArgs e)
        {
            fixActivityIndicator("Actualizando Base de Datos");

            // Both buttons stay disabled until the sync returns, so neither a login nor a second
            // sync can start during it.
            btnEntrar.IsEnabled = false;
            btnSincronizarBD.IsEnabled = false;

            Task.Run(() => {
                
                var resp = oSup.actualizaBD();
                
                Device.BeginInvokeOnMainThread(() => {

                    btnEntrar.IsEnabled = true;
                    btnSincronizarBD.IsEnabled = true;
                    removeActivityIndicator();
                    // A true result from actualizaBD is shown as success and false as an alert,
                    // and ErrorDesc carries the message in both cases.
                    if (resp) {
                        DisplayAlert("Éxito", oSup.ErrorDesc, "OK");
                    } else {
                        DisplayAlert("Alerta", oSup.ErrorDesc, "OK");
                    }
                        
                });
            });
            
            

        }

        /// <summary>
        /// Removes the overlay views created by the latest fixActivityIndicator call.
        /// </summary>
        void removeActivityIndicator()
        {
            myRelativelayout.Children.Remove(this.activityIndicator);
            myRelativelayout.Children.Remove(this.activityLabel);
            myRelativelayout.Children.Remove(this.relLayout);
        }

        ActivityIndicator activityIndicator;
        Label activityLabel;
        RelativeLayout relLayout;

        /// <summary>
        /// Builds the overlay from the page's current size: a full-size backdrop with AA alpha over
        /// black, a spinner one third of the width and height, and a label of full width and half
        /// height. Each constraint centres its view at parent size/2 minus view size/2, with the
        /// view size fixed at call time. In a 360 by 600 layout the spinner is 120 by 200 at (120,
        /// 200).
        /// </summary>
        void fixActivityIndicator(string message)
        {
            
            var rWidthRequest = myRelativelayout.Width; 
            var rHeightRequest = myRelativelayout.Height; 
            
            relLayout = new RelativeLayout {
                WidthRequest = rWidthRequest,
                HeightRequest = rHeightRequest,
                IsVisible = true,
                BackgroundColor = Color.FromHex("AA000000"),
            };  
            
            myRelativelayout.Children.Add(
                this.relLayout,
                Constraint.RelativeToParent((parent) => {
                    return parent.Width / 2 - rWidthRequest / 2;
                }),
                Constraint.RelativeToParent((parent) => {
                    return parent.Height / 2 - rHeightRequest / 2;
                })
            );
            
            var vWidthRequest = myRelativelayout.Width / 3; 
            var vHeightRequest = myRelativelayout.Height / 3; 
            
            this.activityIndicator = new ActivityIndicator {
                Color = Color.White,
                WidthRequest = vWidthRequest,
                HeightRequest = vHeightRequest,
                IsEnabled = true,
                IsVisible = true,
                IsRunning = true
            };
            
            myRelativelayout.Children.Add(
                this.activityIndicator,
                Constraint.RelativeToParent((parent) => {
                    return parent.Width / 2 - vWidthRequest / 2;
                }),
                Constraint.RelativeToParent((parent) => {
                    return parent.Height / 2 - vHeightRequest / 2;
                })
            );
            
            var lWidthRequest = myRelativelayout.Width; 
            var lHeightRequest = myRelativelayout.Height / 2;
            
            this.activityLabel = new Label {
                Text = message,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = lWidthRequest,
                HeightRequest = lHeightRequest,
                IsVisible = true,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontFamily = "Arial",
                TextColor = Color.White
            }; 
            
            myRelativelayout.Children.Add(
                this.activityLabel,
                Constraint.RelativeToParent((parent) => {
                    return parent.Width / 2 - lWidthRequest / 2;
                }),
                Constraint.RelativeToParent((parent) => {
                    return parent.Height / 2 - lHeightRequest / 2;
                })
            );
            
        }

        /// <summary>
        /// Hides the navigation bar each time the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationPage.SetHasNavigationBar(this, false);
        }

    }
}

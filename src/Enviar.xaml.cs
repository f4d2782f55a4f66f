/*
 * Shows how many readings are still pending and sends them in the background behind a progress
 * overlay. The controls are built in code on the first size change, once myRelativelayout has a
 * size to measure from. The send button shows the overlay and runs deptoEnvia.EnviaLecturas on a
 * worker task. That object's two events, wired in the constructor, update the overlay text for
 * each reading and, at the end, recount pending readings, remove the overlay and show a summary
 * alert.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmenix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Enviar : ContentPage
	{
		public StackLayout myLayOut;
		public ricFormLabel lblTexto;
		public ricFormLabel lblConteo;

		public ricButton btnEnviar;
		public RelativeLayout relLayout;

		public ActivityIndicator activityIndicator;
		public Label activityLabel;


		/// <summary>
		/// This one instance lives as long as the page, so the events subscribed in the constructor
		/// are raised by the same object the send button uses.
		/// </summary>
		ClsDepto deptoEnvia = new ClsDepto();

		public Enviar()
		{
			InitializeComponent();
			myRelativelayout.BackgroundColor = Color.White;
			this.BackgroundColor = Color.White;

			this.SizeChanged += Enviar_SizeChanged;

			deptoEnvia.OnDeptoEnviado += DeptoEnvia_OnDeptoEnviado;
			deptoEnvia.OnDeptoEnvioTerminado += DeptoEnvia_OnDeptoEnvioTerminado;
		}

		void Enviar_SizeChanged(object sender, EventArgs e)
		{
			// setControls sizes everything from myRelativelayout's Width and Height, so it waits
			// for a measured size; unsubscribing first keeps later size changes from building a
			// second copy of the controls.
			this.SizeChanged -= Enviar_SizeChanged;
			setControls();
		}

		void cargaRegistrosPendientes()
		{
			ClsDepto depto = new ClsDepto();
			List<ClsDepto> lstresult = (List<ClsDepto>)depto.pendientesPorEnviar();
			lblConteo.Text = String.Format("{0} lecturas",lstresult.Count);
			lblConteo.HorizontalTextAlignment = TextAlignment.Center;
		}
		void setControls()
		{
			myRelativelayout.Padding = new Thickness(0, 0, 0, 0);


			myLayOut = new StackLayout()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = myRelativelayout.Height / 2,
				WidthRequest = myRelativelayout.Width,
				Orientation = StackOrientation.Vertical,
				BackgroundColor = Color.Transparent,
				Padding = myRelativelayout.Padding,
				Margin = myRelativelayout.Padding,
				Spacing = 10
			};

			lblTexto = new ricFormLabel
			{
				Text = "Registros pendientes por enviar:",
				TextColor = Color.Black,
				BackgroundColor = Color.Transparent,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center
			};
				
			myLayOut.Children.Add(lblTexto);

			lblConteo = new ricFormLabel
			{
				Text = "0 Registros",
				TextColor = Color.Black,
				BackgroundColor = Color.Transparent,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center
			
			};
			// This overwrites the placeholder text set just above, so it must run after lblConteo
			// exists; with 5 pending rows the label reads "5 lecturas".
			cargaRegistrosPendientes();

			lblConteo.FontSize += 2;

			myLayOut.Children.Add(lblConteo);

			btnEnviar = new ricButton
			{
				Text = "Enviar Lecturas...",
				Margin = new Thickness(10,10,10,10)
			};


			btnEnviar.Clicked += BtnEnviar_Clicked;
			myLayOut.Children.Add(btnEnviar);

			myRelativelayout.Children.Add(myLayOut,
				Constraint.RelativeToParent((parent) =>
					{
						// Centers the block, whose height is half the page: on a 400×800 page the
						// 400×400 block lands at x 0, y 200.
						return ((parent.Width / 2) - (myLayOut.WidthRequest / 2));
					}),
				Constraint.RelativeToParent((parent) =>
					{
						return ((parent.Height / 2) - (myLayOut.HeightRequest / 2));
					})
			);

		}

		void BtnEnviar_Clicked(object sender, EventArgs e)
		{
			fixActivityIndicator("Enviando lecturas...");
			// Sending runs off the UI thread so the overlay stays responsive; progress and
			// completion come back only through deptoEnvia's events.
			var _ = Task.Run(() =>
			{
				deptoEnvia.EnviaLecturas();
			});

		}

		void DeptoEnvia_OnDeptoEnviado(int enviados, int totales)
		{
			// The event can be raised from the worker task, so the label is updated on the main
			// thread; 3 of 8 shows "Enviados 3 de 8 ( 37.50 % ).".
			Device.BeginInvokeOnMainThread(() =>
				{
					activityLabel.Text = String.Format("Enviados {0} de {1} ( {2} % ).", enviados, totales,
						((double)enviados / totales * 100).ToString("0.00"));
				});
		
		}

		void DeptoEnvia_OnDeptoEnvioTerminado(int enviados, int totales)
		{

			Device.BeginInvokeOnMainThread(() =>
				{
					cargaRegistrosPendientes();
					removeActivityIndicator();
					// Pending rows are recounted before the overlay goes, and a total of zero
					// reports 0.00 instead of dividing by zero.
					DisplayAlert("Envío de Lecturas", String.Format("Finalizado. Enviados {0} de {1} ( {2} % ).", enviados, totales,
						(totales == 0 ? 0 : (double)enviados / totales * 100).ToString("0.00")), "OK");
				});
		}

		/// <summary>
		/// The three overlay pieces that fixActivityIndicator added are removed. Each one is
		/// taken out of myRelativelayout by reference.
		/// </summary>
		void removeActivityIndicator()
		{
			myRelativelayout.Children.Remove(activityIndicator);
			myRelativelayout.Children.Remove(activityLabel);
			myRelativelayout.Children.Remove(relLayout);
		}

		void fixActivityIndicator(String message)
		{
			double rWidthRequest = myRelativelayout.Width;
			double rHeightRequest = myRelativelayout.Height;
			// The translucent black backdrop covering the whole page is added first, so the
			// indicator and label added after it are drawn above it.
			relLayout = new RelativeLayout
			{
				WidthRequest = rWidthRequest,
				HeightRequest = rHeightRequest,
				IsVisible = true,
				BackgroundColor = Color.FromHex("AA000000")

			};
			myRelativelayout.Children.Add(relLayout,
				Constraint.RelativeToParent((parent) =>
					{
						return ((parent.Width / 2) - (rWidthRequest / 2));
					}),
				Constraint.RelativeToParent((parent) =>
					{
						return ((parent.Height / 2) - (rHeightRequest / 2));
					})
			);

			//Actiivity Indicator
			double vWidthRequest = myRelativelayout.Width / 3;
			// The spinner is one third of the page each way and centered: on a 300×600 page it is
			// 100×200 at x 100, y 200.
			double vHeightRequest = myRelativelayout.Height / 3;

			activityIndicator = new ActivityIndicator
			{
				Color = Color.White,
				WidthRequest = vWidthRequest,
				HeightRequest = vHeightRequest,
				IsEnabled = true,
				IsVisible = true,
				IsRunning = true
			};
			myRelativelayout.Children.Add(activityIndicator,
				Constraint.RelativeToParent((parent) =>
					{
						return ((parent.Width / 2) - (vWidthRequest / 2));
					}),
				Constraint.RelativeToParent((parent) =>
					{
						return ((parent.Height / 2) - (vHeightRequest / 2));
					})
			);

			// The label spans the full width and half the height, centered, so on a 600-tall page
			// it sits from y 150 to 450.
			double lWidthRequest = myRelativelayout.Width ;
			double lHeightRequest = (myRelativelayout.Height / 2);
			//Label activity
			activityLabel = new Label
			{
				Text = message,
				HorizontalTextAlignment = TextAlignment.Center,
				WidthRequest = lWidthRequest,
				HeightRequest = lHeightRequest,
				IsVisible = true,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				FontFamily = "Arial",
				TextColor = Color.White
			};

			myRelativelayout.Children.Add(activityLabel,
				Constraint.RelativeToParent((parent) =>
					{
						return ((parent.Width / 2) - (lWidthRequest / 2));
					}),
				Constraint.RelativeToParent((parent) =>
					{
						return ((parent.Height / 2) - (lHeightRequest / 2));
					})
			);

		}
	}
}

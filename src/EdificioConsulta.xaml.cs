/*
 * Picking a building in txtEdificio fills lstDepto, drawn with Depto_CustomCell, from
 * GetAutocompleteList of a ClsDepto set to that building's ID_Edificio.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmenix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EdificioConsulta : ContentPage
	{
		public EdificioConsulta()
		{
			InitializeComponent();

			lstDepto.ItemTemplate = new DataTemplate(typeof(Depto_CustomCell));
			txtEdificio.SelectedItemChanged += TxtEdificio_SelectedItemChanged;

		}

		private void TxtEdificio_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
		{
			// A cleared selection or an ID of zero or less loads nothing and leaves lstDepto's
			// previous rows in place.
			if((txtEdificio.SelectedItem != null) &&
			   ((txtEdificio.SelectedItem as ClsEdificio).ID_Edificio > 0))
			{
				using(ClsDepto depto = new ClsDepto())
				{
					depto.ID_Edificio = (txtEdificio.SelectedItem as ClsEdificio).ID_Edificio;
					lstDepto.HasUnevenRows = true;
					lstDepto.ItemsSource = depto.GetAutocompleteList();
				}
			}
		}
	}
}

/*
 * Builds in code a list cell for one department, with its name on the first row, its reference and
 * balance on the second, and its payment due date on the third. Each label binds by property name
 * to the cell's BindingContext, so the cell fills itself from whatever item the list gives it. The
 * three horizontal rows sit inside one vertical stack that becomes the cell's view.
 */
using Xamarin.Forms;

namespace Solmenix
{
	public class Depto_CustomCell : ViewCell
    {
        public Depto_CustomCell()
        {
            // stkPrincipal stacks the three row layouts vertically on a light gray background.
            StackLayout stkPrincipal = new StackLayout();
            StackLayout stkDepto = new StackLayout();
            StackLayout stkFecha = new StackLayout();
            StackLayout stkSaldo = new StackLayout();

            Label lblDpt_Concatenado = new Label()
            {
                FontSize = 18,
                Margin = new Thickness(4, 0, 0, 0),
            };

            Label lblSaldoDepto = new Label()
            {
                FontSize = 16,
                Margin = new Thickness(4, 0, 4, 0),
                TextColor = Color.FromHex("#555"),
            };

            Label lblDre_Referencia = new Label()
            {
                FontSize = 16,
                Margin = new Thickness(4, 0, 0, 0),
                TextColor = Color.FromHex("#555"),
            };

            Label lblRec_FechaLimitePago = new Label()
            {
                FontSize = 16,
                Margin = new Thickness(4, 0, 0, 0),
                TextColor = Color.FromHex("#555"),
            };

            lblDpt_Concatenado.SetBinding(Label.TextProperty, "Dpt_Concatenado");
            // A Dep_Saldo of 1234.5 shows as Saldo: 1,234.50 under comma grouping; the trailing
            // 0.00 always gives two decimals and a leading zero.
            lblSaldoDepto.SetBinding(Label.TextProperty, "Dep_Saldo", stringFormat: "Saldo: {0:#,###,###,###,###,##0.00}");
            lblDre_Referencia.SetBinding(Label.TextProperty, "Dre_Referencia", stringFormat: "Referencia: {0}");
            // The format fixes day, month, year order with two-digit day and month, while the
            // separator follows the current culture.
            lblRec_FechaLimitePago.SetBinding(Label.TextProperty, "Rec_FechaLimitePago", stringFormat: "Fecha Límite Pago: {0:dd/MM/yyyy}");

            stkPrincipal.BackgroundColor = Color.FromHex("#eee");
            stkPrincipal.Orientation = StackOrientation.Vertical;
            stkDepto.Orientation = StackOrientation.Horizontal;
            stkSaldo.Orientation = StackOrientation.Horizontal;
            stkFecha.Orientation = StackOrientation.Horizontal;

            // EndAndExpand gives the balance the row's spare width and pushes it to the right
            // edge, after the reference.
            lblSaldoDepto.HorizontalOptions = LayoutOptions.EndAndExpand;
            lblDpt_Concatenado.TextColor = Color.FromHex("#000");

            stkDepto.Children.Add(lblDpt_Concatenado);
            stkSaldo.Children.Add(lblDre_Referencia);
            stkSaldo.Children.Add(lblSaldoDepto);
            stkFecha.Children.Add(lblRec_FechaLimitePago);

            stkPrincipal.Children.Add(stkDepto);
            stkPrincipal.Children.Add(stkSaldo);
            stkPrincipal.Children.Add(stkFecha);

            // Setting View makes the built layout the content shown for each item.
            this.View = stkPrincipal;
        }
    }
}

/*
 * Builds the four menu entries as MasterPageItem records, bound by Title and IconSource into
 * ImageCells, and uses that list as the Master ContentPage. Choosing an entry creates its
 * TargetType through Activator with no arguments. The new page is wrapped in a fresh
 * NavigationPage as Detail, so the previous detail and its navigation stack are dropped each time.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Solmenix
{
    /// <summary>
    /// Menu page shown after signing in. The menu lists the app's pages; choosing one shows a new
    /// instance of it as the detail and closes the menu. It opens on Inicio.
    /// </summary>
    public class MasterDetail : MasterDetailPage
    {
        ListView lstMenu;

        public MasterDetail()
        {
            var items = new List<MasterPageItem>
            {
                new MasterPageItem { Title = "Inicio", IconSource = "menu_inicio.png", TargetType = typeof(Inicio) },
                new MasterPageItem { Title = "Lecturas", IconSource = "menu_lecturas.png", TargetType = typeof(Lecturas) },
                new MasterPageItem { Title = "Envío de Lecturas", IconSource = "menu_enviar.png", TargetType = typeof(Enviar) },
                new MasterPageItem { Title = "Consulta de Edificios", IconSource = "menu_edificio.png", TargetType = typeof(EdificioConsulta) }
            };

            lstMenu = new ListView
            {
                ItemsSource = items,
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = new ImageCell();
                    // TextCell.TextProperty applies here because ImageCell derives from TextCell.
                    cell.SetBinding(TextCell.TextProperty, "Title");
                    cell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
                    return cell;
                })
            };
            lstMenu.ItemSelected += LstMenu_ItemSelected;

            Master = new ContentPage { Title = "Menú", Content = lstMenu };
            Detail = new NavigationPage(new Inicio());
        }

        void LstMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                // TargetType must be a Page with a public parameterless constructor, otherwise
                // CreateInstance or the cast throws.
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                // Clearing the selection lets the same entry fire again later. The ItemSelected it
                // raises with null is skipped by the check above.
                lstMenu.SelectedItem = null;
                // This closes the menu so the new detail is visible.
                IsPresented = false;
            }
        }
    }
}

/*
 * Autocomplete control preset with colors and fonts that fills its suggestions from a lookup class
 * chosen by the Type string. Before each text change, the matching lookup object receives the
 * current text and returns the suggestion list. A Depto control can be linked to another control
 * through AutoCompleteReferenciado; that control's selected ID narrows the search. When the linked
 * selection changes, this control's own selection is cleared.
 */
using System;
using Xamarin.Forms;
using Solmenix;
using Solmenix.Droid;

namespace Solmenix
{
    public class ricAutoComplete : AutoCompleteView
    {
        public ricAutoComplete()
        {
            // Any exception during setup is swallowed, so construction does not fail, but the
            // settings after the failing step keep their defaults.
            try
            {
                this.PlaceholderColor = Color.FromHex("#9000");
                this.SearchTextColor = Color.FromHex("#000");
                this.TextColor = Color.FromHex("#000");
                this.SearchBorderColor = Color.Yellow;
                this.ShowSearchButton = false;
                this.SearchBackgroundColor = Color.FromHex("#ccebdcef");
                this.SuggestionBackgroundColor = Color.FromHex("#ccebdcef");

                
                // Suggestions are loaded on Before_TextChanged, while TextChanged only resets the
                // row template.
                Before_TextChanged += RicAutoComplete_Before_TextChanged;
                this.TextChanged += RicAutoComplete_TextChanged;

                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                _entText.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        _entText.FontFamily = "MarkerFelt-Thin";
                        break;
                    case Device.Android:
                        _entText.FontFamily = "Droid Sans Mono";
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }
        #region Properties
        private ricAutoComplete _AutoCompleteReferenciado;

        public Color PlaceholderColor
        {
            get { return _entText.PlaceholderColor; }
            set
            {
                _entText.PlaceholderColor = value;
            }
        }
        public string Type { get; set; }
        /// <summary>
        /// The setter subscribes to the assigned control's SelectedItemChanged, so it needs a
        /// non-null value.
        /// </summary>
        public ricAutoComplete AutoCompleteReferenciado { get { return _AutoCompleteReferenciado; } set { _AutoCompleteReferenciado = value; _AutoCompleteReferenciado.SelectedItemChanged += AutoCompleteReferenciado_SelectedItemChanged; } }
        public double FontSize { get { return _entText.FontSize; } set { _entText.FontSize = value; } }

        #endregion

        private void RicAutoComplete_TextChanged(object sender, TextChangedEventArgs e)
        {
            _lstSuggestions.ItemTemplate = new DataTemplate(typeof(Suggestion_CustomCell));
        }
        /// <summary>
        /// Type selects the lookup class: Usuario, Edificio or Depto. Any other value, including
        /// null, leaves Suggestions unchanged. Each lookup object is created per event, given the
        /// current Text and disposed by the using block.
        /// </summary>
        private void RicAutoComplete_Before_TextChanged(object sender, TextChangedEventArgs e)
        {

            switch (Type)
            {
                case ("Usuario"):
                    using (var objClass = new ClsUsuario())
                    {
                        objClass.TextoBusqueda = this.Text;
                        this.Suggestions = objClass.GetAutocompleteList();
                    }
                    break;
                case ("Edificio"):
                    using (var objClass = new ClsEdificio())
                    {
                        objClass.TextoBusqueda = this.Text;
                        this.Suggestions = objClass.GetAutocompleteList();
                    }
                    break;
                case ("Depto"):
                    using (var objClass = new ClsDepto())
                    {
                        // For Depto, when the linked control has a selection, that item's ID,
                        // converted with toInt, sets ID_Edificio for the search. Otherwise
                        // ID_Edificio keeps the value ClsDepto starts with.
                        if (AutoCompleteReferenciado != null && AutoCompleteReferenciado.SelectedItem != null)
                        {
                            objClass.ID_Edificio = (AutoCompleteReferenciado.SelectedItem as ClsDataClass).ID.toInt();
                        }

                        objClass.TextoBusqueda = this.Text;
                        this.Suggestions = objClass.GetAutocompleteList();
                    }
                    break;
            }

        }

        /// <summary>
        /// Declared without override, so it hides the inherited Focus and focuses the inner text
        /// entry only when called through a ricAutoComplete reference.
        /// </summary>
        public bool Focus()
        {
            return this._entText.Focus();
        }

        /// <summary>
        /// Clears this control's selection and text only if it has a selection; typed text without
        /// a selection is kept.
        /// </summary>
        private void AutoCompleteReferenciado_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {


            if ((this.SelectedItem != null))
            {
                this.SelectedItem = null;
                this.Text = "";
            }
        }

        /// <summary>
        /// Row template for suggestions: one label bound to each item's Texto property, inside two
        /// nested horizontal stacks with a fixed height of 45.
        /// </summary>
        public class Suggestion_CustomCell : ViewCell
        {
            public Suggestion_CustomCell()
            {
                var label = new Label()
                {
                    FontSize = 18,
                    Margin = new Thickness(4, 0, 0, 0)
                };
                // This replaces the FontSize of 18 set in the initializer above.
                label.FontSize = Xamarin.Forms.Device.GetNamedSize(NamedSize.Large, typeof(Label));
                switch (Xamarin.Forms.Device.RuntimePlatform)
                {
                    // The string literals match the values of Device.iOS and Device.Android.
                    case "iOS":
                        label.FontFamily = "MarkerFelt-Thin";
                        break;
                    case "Android":
                        label.FontFamily = "Droid Sans Mono";
                        break;
                }
                label.SetBinding(Label.TextProperty, "Texto", BindingMode.Default, null, null);
                label.VerticalOptions = LayoutOptions.CenterAndExpand;
                label.TextColor = Color.FromHex("#000");

                var stackCellWrapper = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                            new StackLayout()
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children = {
                                    label
                                }
                            }
                        },
                    BackgroundColor = Color.FromHex("#eee"),
                    HeightRequest = 45
                };

                this.View = stackCellWrapper;
            }
        }
    }
}

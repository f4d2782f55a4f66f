/*
 * Builds a vertical stack with a row holding the Entry and the search button, and the suggestion
 * list under that row, then routes the Entry's, button's and list's events to the private
 * handlers. Suggestions is read only when the list is refreshed. Whoever fills it must do so in a
 * Before_TextChanged handler, or before the button is pressed. The _choosing flag lets the text
 * written by a chosen suggestion go through the text handler without reopening the list, while
 * both text events are still raised for it.
 */
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Solmenix
{
    /// <summary>
    /// Text box with an optional search button and a list of suggestions under it. Each change of
    /// the text raises Before_TextChanged first, so a subclass can reload Suggestions, and then
    /// shows them while there is text. Choosing a suggestion puts its text in the box, hides the
    /// list and sets SelectedItem, which raises SelectedItemChanged.
    /// </summary>
    public class AutoCompleteView : ContentView
    {
        protected Entry _entText;
        protected ListView _lstSuggestions;
        Button _btnSearch;
        object _selectedItem;
        bool _choosing;

        public event EventHandler<TextChangedEventArgs> Before_TextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;

        public AutoCompleteView()
        {
            _entText = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
            _btnSearch = new Button { Text = "Buscar" };
            // The list starts hidden, and HasUnevenRows lets each suggestion row take its own
            // height.
            _lstSuggestions = new ListView { IsVisible = false, HasUnevenRows = true };

            _entText.TextChanged += EntText_TextChanged;
            // The button refreshes the list without raising either text event, so it shows
            // Suggestions as they were last set.
            _btnSearch.Clicked += (s, e) => ShowSuggestions();
            _lstSuggestions.ItemSelected += LstSuggestions_ItemSelected;

            Content = new StackLayout
            {
                Spacing = 0,
                Children = {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _entText, _btnSearch } },
                    _lstSuggestions
                }
            };
        }

        public string Text
        {
            get { return _entText.Text; }
            set { _entText.Text = value; }
        }

        public string Placeholder
        {
            get { return _entText.Placeholder; }
            set { _entText.Placeholder = value; }
        }

        public Color TextColor
        {
            get { return _entText.TextColor; }
            set { _entText.TextColor = value; }
        }

        public Color SearchTextColor
        {
            get { return _btnSearch.TextColor; }
            set { _btnSearch.TextColor = value; }
        }

        public Color SearchBorderColor
        {
            get { return _btnSearch.BorderColor; }
            set { _btnSearch.BorderColor = value; }
        }

        public Color SearchBackgroundColor
        {
            get { return _btnSearch.BackgroundColor; }
            set { _btnSearch.BackgroundColor = value; }
        }

        public Color SuggestionBackgroundColor
        {
            get { return _lstSuggestions.BackgroundColor; }
            set { _lstSuggestions.BackgroundColor = value; }
        }

        public bool ShowSearchButton
        {
            get { return _btnSearch.IsVisible; }
            set { _btnSearch.IsVisible = value; }
        }

        /// <summary>
        /// Only ShowSuggestions reads this. Null or an empty sequence keeps the list hidden.
        /// </summary>
        public IEnumerable Suggestions { get; set; }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                // This is raised on every set, even when the value is the same as before or is
                // null.
                SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(value));
            }
        }

        void EntText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This is raised before the refresh, so a handler can replace Suggestions in time for
            // them to be shown for the new text.
            Before_TextChanged?.Invoke(this, e);
            if (!_choosing)
            {
                ShowSuggestions();
            }
            TextChanged?.Invoke(this, e);
        }

        void ShowSuggestions()
        {
            _lstSuggestions.ItemsSource = Suggestions;
            // Any() enumerates the sequence once just to test for items, so a lazy query runs
            // again when the ListView reads it. For example, text "a" with three suggestions shows
            // the list, and clearing the text hides it even though the suggestions remain.
            _lstSuggestions.IsVisible = !string.IsNullOrEmpty(Text) && Suggestions != null && Suggestions.Cast<object>().Any();
        }

        void LstSuggestions_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The ListView raises ItemSelected again with null when its selection is cleared
            // further down, and this return ends that second call.
            if (e.SelectedItem == null)
            {
                return;
            }
            // The Entry raises TextChanged during the write below. The flag makes
            // EntText_TextChanged skip ShowSuggestions, which could otherwise show the list again.
            _choosing = true;
            Text = e.SelectedItem.ToString();
            _choosing = false;
            // The list is hidden and its selection cleared first, so SelectedItemChanged listeners
            // find the box already filled and the list closed.
            _lstSuggestions.IsVisible = false;
            _lstSuggestions.SelectedItem = null;
            SelectedItem = e.SelectedItem;
        }
    }
}

/*
 * Entry with the platform's Large font size, a per-platform font family and two color schemes
 * selected by the Tipo string. The constructor sets Tipo to White, so every instance starts with
 * that scheme until Tipo is changed.
 */
using Xamarin.Forms;

namespace Solmenix
{
    public class ricEntry : Entry
    {
        public ricEntry()
        {
            this.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry));
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    this.FontFamily = "MarkerFelt-Thin";
                    break;
                case Device.Android:
                    this.FontFamily = "Droid Sans Mono";
                    break;
                default:
                    break;
            }
            Tipo = "White";
        }
        private string tipo;
        public string Tipo
        {
            get
            {
                return tipo;
            }
            set
            {
                tipo = value;
                // Setting Tipo applies colors immediately. Only Dark and White are recognized; any
                // other value is stored but leaves the current colors as they are.
                switch (tipo)
                {
                    case "Dark":
                        this.PlaceholderColor = Color.Silver;
                        // The eight-digit hex form puts alpha first, so this background is partly
                        // transparent.
                        this.BackgroundColor = Color.FromHex("#44000000");
                        this.TextColor = Color.White;
                        break;
                    case "White":
                        this.PlaceholderColor = Color.FromHex("#000000");
                        this.BackgroundColor = Color.FromHex("#ccebdcef");
                        this.TextColor = Color.FromHex("#000000");
                        break;
                }

            }

        }



    }
}

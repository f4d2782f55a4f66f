/*
 * Button preset with a fixed background color, a corner radius of 8 and white text. It also uses
 * the platform's Large font size and a per-platform font family; platforms other than iOS and
 * Android keep the default family.
 */
using Xamarin.Forms;

namespace Solmenix
{
    public class ricButton : Button
    {
        public ricButton()
        {
            this.BackgroundColor = Color.FromHex("#571166");
            this.BorderRadius = 8;
            this.TextColor = Color.White;
            this.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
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

        }
    }
}

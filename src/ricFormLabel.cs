/*
 * Label preset with white text on a partly transparent background color, the platform's Large font
 * size, a per-platform font family and a top margin of 10.
 */
using Xamarin.Forms;

namespace Solmenix
{
    public class ricFormLabel : Label
    {
        public ricFormLabel()
        {
            this.TextColor = Color.FromHex("#FFF");
            this.BackgroundColor = Color.FromHex("#cc6b3979");
            this.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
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
            // Only the top margin is set, leaving the other sides at zero.
            Margin = new Thickness(0, 10, 0, 0);

        }



    }
}

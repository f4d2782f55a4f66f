/*
 * Xamarin.Forms content page whose XAML is compiled at build time and loaded by its constructor.
 */
namespace Solmenix {
    using Xamarin.Forms;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Inicio : global::Xamarin.Forms.ContentPage {
        
        public Inicio() {
            // Builds the page's XAML-declared controls; named elements are unset until this runs.
            this.InitializeComponent();
        }
    }
}

using Xamarin.Forms;

namespace Solmenix
{
    /// <summary>
    /// The application: it makes sure the local tables exist, then opens the sign-in page inside a
    /// NavigationPage, which MainPage uses to push the menu.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            using (ClsDbSupport db = new ClsDbSupport())
            {
                db.CreateDB();
            }

            MainPage = new NavigationPage(new MainPage());
        }
    }
}

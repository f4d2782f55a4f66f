/*
 * Checks the app's start: the sign-in page inside a NavigationPage over empty local tables, the
 * action bar background surviving page changes, and SelectableEntry raising its native-view event
 * a single time.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Solmenix.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainActivityShowsTheSignInPageOverTheLocalTables()
        {
            using (var t = new TestPhone(server: false))
            {
                Assert.IsType<NavigationPage>(Application.Current.MainPage);
                Assert.IsType<MainPage>(t.Shown);
                t.Do("show");
                Assert.Contains("txtUsr ricEntry (Usuario)", t.Phone.Output);
                Assert.Contains("btnSincronizarBD ricButton \"Sincronizar BD\"", t.Phone.Output);
                using (var db = new ClsDbSupport())
                    Assert.Equal(new[] { 0, 0, 0 }, new[] { "ClsUsuario", "ClsEdificio", "ClsDepto" }.Select(db.Count));
            }
        }

        [Fact]
        public void ShownPagesGetTheActionBarBackground()
        {
            using (var t = new TestPhone())
            {
                Assert.Equal("droid_action_bg_titulo_deptos", t.Phone.Activity.ActionBar.Background.Name);
                // Clearing the background first shows that the pages shown after sign-in set it
                // again.
                t.Phone.Activity.ActionBar.SetBackgroundDrawable(null);
                t.Sync();
                t.SignIn();
                Assert.Equal("droid_action_bg_titulo_deptos", t.Phone.Activity.ActionBar.Background.Name);
            }
        }

        [Fact]
        public void SelectableEntryAnnouncesItsNativeViewOnce()
        {
            using (var t = new TestPhone(server: false))
            {
                var entry = new SelectableEntry();
                int raised = 0;
                Android.Views.View announced = null;
                entry.NativeViewInitialized += (s, v) => { raised++; announced = v; };
                var layout = (RelativeLayout)t.Phone.Find("myRelativelayout");
                // Insert, remove and insert again. The event fires once, for the EditText that
                // NativeView keeps.
                layout.Children.Insert(0, entry);
                layout.Children.Remove(entry);
                layout.Children.Insert(0, entry);
                Assert.Equal(1, raised);
                Assert.IsType<Android.Widget.EditText>(announced);
                Assert.Same(announced, entry.NativeView);
            }
        }
    }
}

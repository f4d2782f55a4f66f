/*
 * Checks the side menu's page switching and the suggestions behind the building, apartment and
 * user fields, all read from the synced local database. It also checks the WHERE text that
 * ClsEdificio builds from a search string.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Solmenix.Tests
{
    public class MenuQueryTests
    {
        [Fact]
        public void MenuShowsEachPageAsTheDetail()
        {
            using (var t = new TestPhone())
            {
                t.Sync();
                t.SignIn();
                var menu = (MasterDetail)((NavigationPage)Application.Current.MainPage).CurrentPage;
                Assert.IsType<Inicio>(t.Shown);
                var pages = new[] { typeof(Lecturas), typeof(Enviar), typeof(EdificioConsulta), typeof(Inicio) };
                for (int i = 0; i < pages.Length; i++)
                {
                    // The menu is opened before each pick, so the assert that follows shows that
                    // choosing an entry closes it again.
                    menu.IsPresented = true;
                    // Menu positions 2, 3, 4 and 1 line up in order with the pages array.
                    t.Do("pick lstMenu " + new[] { 2, 3, 4, 1 }[i]);
                    Assert.IsType(pages[i], t.Shown);
                    Assert.False(menu.IsPresented);
                }
            }
        }

        [Fact]
        public void BuildingQueryListsOnlyThatBuildingsApartments()
        {
            using (var t = new TestPhone())
            {
                t.Sync();
                t.SignIn();
                t.Do("pick lstMenu 4", "type txtEdificio Pinos", "pick txtEdificio 1", "show");
                // The balance prints with a thousands comma and two decimals, and the due date as
                // day/month/year.
                Assert.Contains("1. Depto A-1 | Referencia: REF-7004 | Saldo: 1,003.00 | Fecha Límite Pago: 15/12/2026", t.Phone.Output);
                Assert.Contains("2. Depto A-2 | Referencia: REF-7005", t.Phone.Output);
                Assert.Equal(2, ((ListView)t.Phone.Find("lstDepto")).ItemsSource.Cast<ClsDepto>().Count());
            }
        }

        [Fact]
        public void SuggestionsComeFromTheLocalDatabase()
        {
            using (var t = new TestPhone())
            {
                t.Sync();
                var usuario = new ricAutoComplete { Type = "Usuario" };
                // Ortiz finds lector2 although the alias does not contain it, so matching reaches
                // past the alias.
                usuario.Text = "Ortiz";
                Assert.Equal("lector2", usuario.Suggestions.Cast<ClsUsuario>().Single().Usu_Alias);

                var read = TestPhone.Depto(1);
                // Giving Depto 1 a photo path marks it as read. It then comes after the others in
                // the suggestions with a filled dot, while unread apartments come first, in no set
                // order, with an open dot.
                read.Mle_Imagen_Ruta = "/foto.jpg";
                new ClsDbSupport().Depto_Update(read);
                t.SignIn();
                t.Do("pick lstMenu 2", "type txtEdificio rre", "show");
                Assert.Contains("1. TRC - Torre Cedros, Av. Cedros 120", t.Phone.Output);
                Assert.DoesNotContain("Pinos", t.Phone.Output);
                t.Do("pick txtEdificio 1", "type txtDepto Depto");
                var texts = ((ricAutoComplete)t.Phone.Find("txtDepto")).Suggestions.Cast<ClsDepto>().Select(d => d.Texto).ToList();
                Assert.Equal(new[] { "○ Depto 102", "○ Depto 201" }, texts.Take(2).OrderBy(x => x));
                Assert.Equal("● Depto 101", texts[2]);
            }
        }

        [Fact]
        public void SearchClauseJoinsWordsWithOrAndEscapesQuotes()
        {
            // The double space must not produce an empty LIKE term, and the apostrophe is doubled.
            // Text with no words gives 1 = 1, which matches every row.
            var edificio = new ClsEdificio { TextoBusqueda = "Torre  O'Higgins" };
            edificio.generaClausulaBusqueda();
            Assert.Equal("Edf_Concatenado LIKE '%Torre%' OR Edf_Concatenado LIKE '%O''Higgins%'", edificio.ClausulaBusqueda);
            edificio.TextoBusqueda = "  ";
            edificio.generaClausulaBusqueda();
            Assert.Equal("1 = 1", edificio.ClausulaBusqueda);
        }
    }
}

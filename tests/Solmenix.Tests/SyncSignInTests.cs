/*
 * Tests the database sync from the wsSolmenix server and the sign-in checks that depend on it.
 * Each test uses a fresh phone and, except in the server-down case, a fresh server seeded with two
 * readers, two buildings and their apartments.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Solmenix.Tests
{
    public class SyncSignInTests
    {
        [Fact]
        public void SyncBringsUsersBuildingsAndApartments()
        {
            using (var t = new TestPhone())
            {
                t.Sync();
                // The sync button is enabled again once the sync has finished.
                Assert.True(((Button)t.Phone.Find("btnSincronizarBD")).IsEnabled);
                Assert.Equal(new[] { "lector1", "lector2" }, new ClsUsuario().GetFullList<ClsUsuario>().Select(u => u.Usu_Alias).OrderBy(a => a));
                Assert.Equal(2, new ClsEdificio().Count());
                var depto = TestPhone.Depto(5);
                Assert.Equal(2, depto.ID_Edificio);
                Assert.Equal("REF-7005", depto.Dre_Referencia);
                Assert.Equal(1185.5f, depto.Mle_Lectura);
            }
        }

        [Fact]
        public void SyncLeavesAnApartmentWithAPendingReading()
        {
            using (var t = new TestPhone())
            {
                t.Sync();
                // Depto 1 gets an unsent reading and photo, then the server changes every
                // reference. The second sync must leave Depto 1 untouched, old reference included,
                // while Depto 2 takes the new value.
                var pending = TestPhone.Depto(1);
                pending.Mle_Lectura_Actual = 1100;
                pending.Mle_Imagen_Ruta = "/foto.jpg";
                new ClsDbSupport().Depto_Update(pending);
                foreach (var d in t.Service.Deptos)
                    d["Dre_Referencia"] = "NUEVA";
                t.Sync();
                Assert.Equal(1100, TestPhone.Depto(1).Mle_Lectura_Actual);
                Assert.Equal("REF-7001", TestPhone.Depto(1).Dre_Referencia);
                Assert.Equal("NUEVA", TestPhone.Depto(2).Dre_Referencia);
            }
        }

        [Fact]
        public void SyncWithTheServerDownReportsNoSuccess()
        {
            using (var t = new TestPhone(server: false))
            {
                // Without a server the app points at port 9 on the loopback address. After 1.5 s
                // no success alert has come and no users were stored.
                t.Do("tap Sincronizar BD", "wait 1500");
                Assert.DoesNotContain("Éxito", t.Phone.Output);
                Assert.Equal(0, new ClsUsuario().Count());
            }
        }

        [Fact]
        public void GoodCredentialsOpenTheMenuPage()
        {
            using (var t = new TestPhone())
            {
                t.Sync();
                // Enter on the user field moves on, and Enter on the password field signs in
                // without tapping Entrar.
                t.Do("type txtUsr lector2", "enter txtUsr", "type txtPwd medidor456");
                t.Expect("enter txtPwd", "PAGE Inicio");
                Assert.IsType<MasterDetail>(((NavigationPage)Application.Current.MainPage).CurrentPage);
                // Signing in as lector2 sets the shared authenticated user ID to 2.
                Assert.Equal(2, ClsDbSupport.ID_Usuario_Autenticado);
            }
        }

        [Fact]
        public void SignInRefusalsEachGiveTheirMessage()
        {
            using (var t = new TestPhone())
            {
                // The refusals come in order: no synced data, then an empty user, an empty
                // password, and a password that belongs to lector2 rather than lector1.
                t.Expect("tap Entrar", "ALERT Alerta: No se ha cargado la base de datos.");
                t.Sync();
                t.Expect("tap Entrar", "ALERT Alerta: Debe indicar su nombre de usuario.");
                t.Do("type txtUsr lector1");
                t.Expect("tap Entrar", "ALERT Alerta: Debe indicar su contraseña.");
                t.Do("type txtPwd medidor456");
                t.Expect("tap Entrar", "ALERT Alerta: Nombre de usuario o contraseña no válidos.");
                // A user name holding quotes and an OR clause is refused like any unknown name,
                // and the sign-in page stays shown.
                t.Do("type txtUsr x' OR '1'='1");
                t.Expect("tap Entrar", "ALERT Alerta: Nombre de usuario o contraseña no válidos.");
                Assert.IsType<MainPage>(t.Shown);
            }
        }
    }
}

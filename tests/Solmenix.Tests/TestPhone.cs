/*
 * Gives each test its own phone storage and, by default, its own wsSolmenix server, both found
 * through process environment variables set before the phone is built. Tests drive the phone with
 * text commands through Do. Expect runs one command and then waits for the alert it should
 * produce. Sync, SignIn, OpenApartment and Capture chain these into the usual steps, each one
 * building on those before it.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using wsSolmenix.Server;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solmenix.Tests
{
    /// <summary>A fresh phone (its own storage) and, unless told otherwise, a fresh wsSolmenix server.</summary>
    public sealed class TestPhone : IDisposable
    {
        public TestPhone(bool server = true)
        {
            Root = Directory.CreateTempSubdirectory("solmenix-test").FullName;
            Photos = Path.Combine(Root, "server-photos");
            System.Environment.SetEnvironmentVariable("SOLMENIX_PHONE_HOME", Path.Combine(Root, "phone"));
            if (server)
            {
                // Port 0 lets the system pick a free port, and the URL the phone uses is then read
                // from the running server. The server loads data.json and keeps received photos
                // under Photos.
                Server = WsSolmenixServer.Start("http://127.0.0.1:0/wsSolmenix.asmx", Path.Combine(AppContext.BaseDirectory, "data.json"), Photos);
                System.Environment.SetEnvironmentVariable("WSSOLMENIX_URL", WsSolmenixServer.Url(Server));
            }
            else
            {
                // Nothing is expected to answer at this address, so server calls fail as they
                // would with the server down.
                System.Environment.SetEnvironmentVariable("WSSOLMENIX_URL", "http://127.0.0.1:9/wsSolmenix.asmx");
            }
            Phone = new Phone.Phone();
            // Phone storage and the server address are already set in the environment when the
            // phone is created.
            Phone.Do("tilt 0 9.8"); // every test's phone starts upright
        }

        public string Root { get; }
        public string Photos { get; }
        public WebApplication Server { get; }
        public Phone.Phone Phone { get; }
        /// <summary>
        /// Needs a started server; with server: false, Server is null and reading this throws.
        /// </summary>
        public WsSolmenixService Service => Server.Services.GetRequiredService<WsSolmenixService>();
        public Page Shown => Phone.ShownPages.Last();

        public void Do(params string[] commands)
        {
            foreach (var command in commands)
                Phone.Do(command);
        }

        /// <summary>Runs the command and waits for the alert it leads to.</summary>
        public void Expect(string command, string alert)
        {
            // Only output after this point counts, so an earlier alert with the same text cannot
            // satisfy the check. WaitFor is called only when the alert has not already appeared.
            var from = Phone.Output.Length;
            Phone.Do(command);
            Assert.True(Phone.Output.IndexOf(alert, from, StringComparison.Ordinal) >= 0 || Phone.WaitFor(alert), "no alert " + alert + " in:\n" + Phone.Output.Substring(from));
        }

        public void Sync() => Expect("tap Sincronizar BD", "ALERT Éxito: Deptos actualizados.");

        public void SignIn()
        {
            Do("type txtUsr lector1", "type txtPwd agua123");
            Expect("tap Entrar", "PAGE Inicio");
        }

        /// <summary>Syncs, signs in, opens Lecturas and chooses the building and apartment.</summary>
        public void OpenApartment(string building = "Cedros", string apartment = "102")
        {
            Sync();
            SignIn();
            Do("pick lstMenu 2", "type txtEdificio " + building, "pick txtEdificio 1", "type txtDepto " + apartment, "pick txtDepto 1");
        }

        /// <summary>Captures a reading of 1234.5 for Depto 102 with a frame from (100, 300) to (900, 900).</summary>
        public void Capture()
        {
            OpenApartment();
            // The 600 ms waits keep each touch outside the 500 ms window in which touches are
            // ignored.
            Do("type txtMle_Lectura 1234.5", "tap Capturar Lectura", "wait 600", "touch 100 300", "wait 600", "touch 900 900");
            Expect("tap Tomar Foto y Continuar", "ALERT Éxito: Lectura Guardada.");
        }

        /// <summary>
        /// Reads the local database; Single throws unless exactly one apartment has that ID.
        /// </summary>
        public static ClsDepto Depto(int id) => new ClsDepto().GetFullList<ClsDepto>().Single(d => d.ID_Depto == id);

        public void Dispose()
        {
            // Stops the server only if one was started, and blocks until it has shut down.
            Server?.StopAsync().Wait();
        }
    }
}

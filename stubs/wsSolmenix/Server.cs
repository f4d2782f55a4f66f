// Stand-in for the wsSolmenix web service: SOAP 1.1 (as the ASMX service the app was made for) on
// this machine, answering from the records of data.json and keeping the photos it receives. It
// serves the contract the app's client declares.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Solmenix.Droid.wsSolmenix;
using SoapCore;

namespace wsSolmenix.Server
{
    /// <summary>Each answer is an array with the JSON of one record a string.</summary>
    public class WsSolmenixService : wsSolmenixSoap
    {
        readonly JObject data;
        readonly string photoFolder;

        public WsSolmenixService(string dataFile, string photoFolder)
        {
            data = JObject.Parse(File.ReadAllText(dataFile));
            this.photoFolder = photoFolder;
        }

        public JArray Usuarios => (JArray)data["Usuarios"];
        public JArray Edificios => (JArray)data["Edificios"];
        public JArray Deptos => (JArray)data["Deptos"];

        static string[] Records(JArray records)
        {
            lock (records)
                return records.Select(r => r.ToString(Newtonsoft.Json.Formatting.None)).ToArray();
        }

        public string[] Usuarios_Listado() => Records(Usuarios);

        public string[] Edificio_Listado() => Records(Edificios);

        public string[] Depto_Listado() => Records(Deptos);

        /// <summary>
        /// Keeps the photo and makes the reading the apartment's last one; answers the apartment's
        /// record with Error 0, or Error 1 and why.
        /// </summary>
        public string[] Depto_Lectura(int ID_Depto, int ID_Edificio, DateTime fecha, float lectura, int ID_Usuario, byte[] imagen, string ruta)
        {
            lock (Deptos)
            {
                var depto = Deptos.FirstOrDefault(d => (int)d["ID_Depto"] == ID_Depto);
                string error = depto == null ? "El departamento no existe."
                    : !Edificios.Any(e => (int)e["ID_Edificio"] == ID_Edificio) || (int)depto["ID_Edificio"] != ID_Edificio ? "El edificio no corresponde al departamento."
                    : !Usuarios.Any(u => (int)u["ID_Usuario"] == ID_Usuario) ? "El usuario no existe."
                    : imagen == null || imagen.Length == 0 ? "No se recibió la fotografía."
                    : null;
                if (error != null)
                    return new[] { new JObject { ["Error"] = 1, ["ErrorDesc"] = error }.ToString() };

                Directory.CreateDirectory(photoFolder);
                File.WriteAllBytes(Path.Combine(photoFolder, ID_Depto + "_" + Path.GetFileName(ruta)), imagen);
                depto["Mle_Lectura"] = lectura;
                depto["Mle_FechaLectura"] = fecha;
                depto["Mle_Lectura_Actual"] = 0;
                depto["Mle_Imagen_Ruta"] = "";
                var answer = (JObject)depto.DeepClone();
                answer["Error"] = 0;
                answer["ErrorDesc"] = "Lectura registrada.";
                return new[] { answer.ToString() };
            }
        }
    }

    public static class WsSolmenixServer
    {
        /// <summary>A server for the service at url (port 0 takes a free one), started; Url says where it listens.</summary>
        public static WebApplication Start(string url, string dataFile, string photoFolder)
        {
            var uri = new Uri(url);
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(uri.GetLeftPart(UriPartial.Authority));
            builder.Services.AddSoapCore();
            var service = new WsSolmenixService(dataFile, photoFolder);
            builder.Services.AddSingleton(service);
            builder.Services.AddSingleton<wsSolmenixSoap>(service);
            var app = builder.Build();
            ((IApplicationBuilder)app).UseSoapEndpoint<wsSolmenixSoap>(uri.AbsolutePath, new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
            app.StartAsync().Wait();
            return app;
        }

        public static string Url(WebApplication app, string path = "/wsSolmenix.asmx")
            => app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + path;

        /// <summary>Listens at WSSOLMENIX_URL (the app's setting) and keeps photos in WSSOLMENIX_FOTOS.</summary>
        public static void Main()
        {
            var url = Environment.GetEnvironmentVariable("WSSOLMENIX_URL") ?? "http://localhost:5080/wsSolmenix.asmx";
            var photos = Environment.GetEnvironmentVariable("WSSOLMENIX_FOTOS") ?? "fotos";
            var app = Start(url, Path.Combine(AppContext.BaseDirectory, "data.json"), photos);
            Console.WriteLine("wsSolmenix listening at {0}, photos in {1}", url, Path.GetFullPath(photos));
            app.WaitForShutdownAsync().Wait();
        }
    }
}

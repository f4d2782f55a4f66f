/*
 * Tests sending captured readings to the wsSolmenix server. It covers a full send that moves the
 * photo to the server and empties the pending list, the refusal of an apartment with nothing new
 * to send, and a server refusal that leaves the reading and photo in place.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Solmenix.Tests
{
    public class SendTests
    {
        [Fact]
        public void SendDeliversTheReadingAndItsPhoto()
        {
            using (var t = new TestPhone())
            {
                t.Capture();
                var photo = TestPhone.Depto(2).Mle_Imagen_Ruta;
                t.Do("pick lstMenu 3", "show");
                Assert.Contains("lblConteo ricFormLabel \"1 lecturas\"", t.Phone.Output);
                t.Expect("tap Enviar Lecturas...", "ALERT Envío de Lecturas: Finalizado. Enviados 1 de 1 ( 100.00 % ).");
                Assert.Equal("0 lecturas", ((ricFormLabel)t.Phone.Find("lblConteo")).Text);
                Assert.False(File.Exists(photo));
                // The server stores the photo under its own file name prefixed with 2_, the ID of
                // the apartment sent.
                Assert.Equal(new[] { "2_" + Path.GetFileName(photo) }, Directory.GetFiles(t.Photos).Select(Path.GetFileName));
                Assert.Empty(new ClsDepto().pendientesPorEnviar());
                Assert.Equal(1234.5f, TestPhone.Depto(2).Mle_Lectura);
                Assert.Equal(1234.5f, (float)t.Service.Deptos[1]["Mle_Lectura"]);
            }
        }

        [Fact]
        public void AnApartmentWithoutAReadingOrAPhotoIsRefused()
        {
            // One apartment has no reading and the other has a reading but no photo path; both get
            // the same message.
            foreach (var depto in new[] { new ClsDepto { ID_Depto = 1, ID_Edificio = 1 }, new ClsDepto { ID_Depto = 1, ID_Edificio = 1, Mle_Lectura_Actual = 1100 } })
            {
                var envio = new clsLectura_Envia(depto);
                Assert.False(envio.enviaLectura());
                Assert.Equal("El Departamento no tiene una nueva lectura para enviar.", envio.ErrorDesc);
            }
        }

        [Fact]
        public void AReadingTheServerRefusesStaysPending()
        {
            using (var t = new TestPhone())
            {
                t.Capture();
                var photo = TestPhone.Depto(2).Mle_Imagen_Ruta;
                // With authenticated user 99 the server refuses the reading: 0 of 1 is reported,
                // the reading stays pending, the local photo is kept and no server photo folder
                // appears.
                ClsDbSupport.ID_Usuario_Autenticado = 99;
                int sent = -1, total = -1;
                var depto = new ClsDepto();
                depto.OnDeptoEnvioTerminado += (s, n) => { sent = s; total = n; };
                depto.EnviaLecturas();
                Assert.Equal((0, 1), (sent, total));
                Assert.Equal(1234.5f, depto.pendientesPorEnviar().Single().Mle_Lectura_Actual);
                Assert.True(File.Exists(photo));
                Assert.False(Directory.Exists(t.Photos));
            }
        }
    }
}

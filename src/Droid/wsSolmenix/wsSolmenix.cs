/*
 * Declares the SOAP contract of the four operations and a WCF ClientBase that forwards each call
 * unchanged to its channel, so each method is one blocking request and reply.
 */
using System;
using System.ServiceModel;

namespace Solmenix.Droid.wsSolmenix
{
    /// <summary>
    /// XmlSerializerFormat makes WCF serialize the parameters with XmlSerializer rather than
    /// DataContractSerializer.
    /// </summary>
    [ServiceContract(Namespace = "http://tempuri.org/", Name = "wsSolmenixSoap")]
    [XmlSerializerFormat]
    public interface wsSolmenixSoap
    {
        [OperationContract(Action = "http://tempuri.org/Usuarios_Listado")]
        string[] Usuarios_Listado();

        [OperationContract(Action = "http://tempuri.org/Edificio_Listado")]
        string[] Edificio_Listado();

        [OperationContract(Action = "http://tempuri.org/Depto_Listado")]
        string[] Depto_Listado();

        [OperationContract(Action = "http://tempuri.org/Depto_Lectura")]
        string[] Depto_Lectura(int ID_Depto, int ID_Edificio, DateTime fecha, float lectura, int ID_Usuario, byte[] imagen, string ruta);
    }

    /// <summary>
    /// SOAP 1.1 client of the wsSolmenix web service. Each string answered is the JSON of one
    /// record. The address is the WSSOLMENIX_URL setting, by default the service on this machine.
    /// </summary>
    public class wsSolmenix : ClientBase<wsSolmenixSoap>, wsSolmenixSoap
    {
        public static string Url
        {
            // This is read each time a client is constructed, so a changed setting takes effect on
            // the next client.
            get { return Environment.GetEnvironmentVariable("WSSOLMENIX_URL") ?? "http://localhost:5080/wsSolmenix.asmx"; }
        }

        /// <summary>
        /// This raises BasicHttpBinding's default 65536-byte limit on replies, so long listings are
        /// not rejected.
        /// </summary>
        public wsSolmenix() : base(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new EndpointAddress(Url))
        {
        }

        public string[] Usuarios_Listado()
        {
            return Channel.Usuarios_Listado();
        }

        public string[] Edificio_Listado()
        {
            return Channel.Edificio_Listado();
        }

        public string[] Depto_Listado()
        {
            return Channel.Depto_Listado();
        }

        /// <summary>
        /// The image bytes travel inside the same SOAP message as the reading.
        /// </summary>
        public string[] Depto_Lectura(int ID_Depto, int ID_Edificio, DateTime fecha, float lectura, int ID_Usuario, byte[] imagen, string ruta)
        {
            return Channel.Depto_Lectura(ID_Depto, ID_Edificio, fecha, lectura, ID_Usuario, imagen, ruta);
        }
    }
}

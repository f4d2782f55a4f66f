/*
 * Uploads one department's reading and photo through wsSolmenix and applies the reply.
 */
using Solmenix.Droid.wsSolmenix;
using System;
using System.IO;
using Newtonsoft.Json;

namespace Solmenix
{
    public class clsLectura_Envia : ClsDataClass
    {
        public ClsDepto depto { get; set; }

        public clsLectura_Envia(ClsDepto deptoAEnviar)
        {
            this.depto = deptoAEnviar; 
        }

        public bool enviaLectura()
        {
            // Rejected unless there is both a positive reading and a photo path to send.
            if ((depto.Mle_Lectura_Actual <= 0) || String.IsNullOrWhiteSpace(depto.Mle_Imagen_Ruta))
            {
                return SetError(1, "El Departamento no tiene una nueva lectura para enviar.");
            }else
            {
                using (wsSolmenix _wsSolmenix = new wsSolmenix())
                {
                    // Sends the photo as bytes read from disk, plus its path, so a missing file
                    // throws here. The user ID is the static one on ClsDbSupport.
                    String[] respuesta = _wsSolmenix.Depto_Lectura(
                            depto.ID_Depto
                          , depto.ID_Edificio
                          , depto.Mle_Fecha_Lectura_Actual
                          , depto.Mle_Lectura_Actual
                          , ClsDbSupport.ID_Usuario_Autenticado
                          , File.ReadAllBytes(depto.Mle_Imagen_Ruta)
                          , depto.Mle_Imagen_Ruta
                    );
                    // Only the first reply element is used, since both branches return inside the
                    // loop. An empty reply falls through to the failure at the end.
                    foreach (String d in respuesta)
                    {
                        using (ClsDepto oDepto = JsonConvert.DeserializeObject<ClsDepto>(d))
                        {
                            // Error and ErrorDesc come from the JSON, since SQLite's [Ignore] does
                            // not affect Newtonsoft. On success the local photo is deleted before
                            // the server's copy is stored, and Depto_Update's result is not
                            // checked.
                            if(oDepto.Error == 0)
                            {
                                depto.Mle_Imagen_Ruta_Delete();
                                using (ClsDbSupport db = new ClsDbSupport())
                                {
                                    db.Depto_Update(oDepto);
                                }
                            }
                            return SetError(oDepto.Error, oDepto.ErrorDesc);
                        }
                    }
                }
            }

            return SetError(1, "No se realizó ninguna acción concerniente al envío de lecturas..");
        }
    }

}

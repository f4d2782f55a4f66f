/*
 * A department row in the ClsDepto table, with its meter reading and photo path, plus the queries
 * and upload loop built on it. ConLectura and the counts report reading progress for the building
 * in ID_Edificio. A department is pending when Mle_Lectura_Actual is above 0 and Mle_Imagen_Ruta
 * is non-empty. pendientesPorEnviar lists those rows, EnviaLecturas sends each one through
 * clsLectura_Envia, and actualizaDeptos in ClsDbSupport uses the same list to skip them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;

namespace Solmenix
{
    /// <summary>
    /// ClsDepto. Clase para administrar todos los procesos correspondientes a la clase del mismo nombre en la tabla
    /// ClsDepto.
    /// </summary>
    public class ClsDepto : ClsDataClass
    {
        [PrimaryKey]
        public int ID_Depto { get; set; }
        public int ID_Edificio { get; set; }        
        public string Dpt_Clave { get; set; }
        public string Dpt_NombreContacto { get; set; }
        public string Dpt_Concatenado { get; set; }
        public int ID_Medidor_Lectura { get; set; }
        public float Mle_Lectura { get; set; }
        public float Mle_Factor { get; set; }
        public DateTime Mle_FechaLectura { get; set; }
        public float Dep_Saldo { get; set; }
        public int ID_Recibo { get; set; }
        public DateTime Rec_FechaLimitePago { get; set; }
        public DateTime Rec_FechaEmision { get; set; }
        public float Mle_Lectura_Actual { get; set; }
        public string Mle_Imagen_Ruta { get; set; }
        public DateTime Mle_Fecha_Lectura_Actual { get; set; }
        public string Dre_Referencia { get; set; }


        public ClsDepto()
        {
            // Tabla is the class name, which is the table name sqlite-net gives this type when
            // ClsDbSupport creates it.
            this.Tabla = typeof(ClsDepto).Name;
            this.CampoBusqueda = "Dpt_Concatenado";
        }

        public delegate void DeptoEnviadoHandler(int enviados, int totales);
        public event DeptoEnviadoHandler OnDeptoEnviado;

        public delegate void DeptoEnvioTerminadoHandler(int enviados, int totales);
        public event DeptoEnvioTerminadoHandler OnDeptoEnvioTerminado;

        public bool Exists()
        {
            return Exists("ID_Depto", ID_Depto);
        }


        public override string ToString()
        {
            return this.Dpt_Concatenado;
        }

        public string ConLectura()
        {
            if (this.Count_ID_Edificio() > 0)
            {
                // With 10 departments in the building and 3 with a photo, this returns 3 de 10; a
                // building with no departments gives an empty string.
                return string.Format("{0} de {1}", this.Count_ConLectura(), this.Count_ID_Edificio());
            }
            return "";
         
        }

        public int Count_ID_Edificio()
        {
            this.Sentencia = string.Format("SELECT COUNT(*) FROM {0} WHERE ID_Edificio = {1}", new object[]
            {
                this.Tabla,
                this.ID_Edificio
            });
            return this.GetDato<int>();
        }

        public int Count_ConLectura()
        {
            // A stored photo path, not a reading value, is what counts as read here.
            this.Sentencia = string.Format("SELECT COUNT(*) FROM {0} WHERE ID_Edificio = {1} AND IFNULL(Mle_Imagen_Ruta, '') != ''", new object[] { 
                this.Tabla,
                this.ID_Edificio
            });
            return this.GetDato<int>();
        }

        public IEnumerable<ClsDepto> GetAutocompleteList()
        {
            this.CampoBusqueda = "Dpt_Concatenado";
            // Texto is prefixed with ● when a photo exists and ○ when it does not, and the ORDER
            // BY puts departments without a photo first.
            this.AliasBusqueda = ",ID_Depto AS ID, CASE WHEN IFNULL(Mle_Imagen_Ruta, '') != '' THEN '●' ELSE '○' END || ' ' || Dpt_Concatenado AS Texto";
            this.ClausulaOrderBy = " ORDER BY CASE WHEN IFNULL(Mle_Imagen_Ruta, '') = '' THEN 0 ELSE 1 END ";
            return this.GetAutocompleteList<ClsDepto>();
        }

        public IEnumerable<T> GetAutocompleteList<T>()
        {
            this.generaClausulaBusqueda();

            // Unlike the base version, this filters by ID_Edificio and appends ClausulaWhere and
            // ClausulaOrderBy. A null ClausulaWhere formats as empty text, and a set one must
            // start with its own connector, such as AND.
            this.Sentencia = string.Format("SELECT *{2} FROM {0} WHERE ID_Edificio = {3} AND {1} {4} {5}", new object[] { this.Tabla, this.ClausulaBusqueda, this.AliasBusqueda, this.ID_Edificio, this.ClausulaWhere, this.ClausulaOrderBy });
            using (ClsDbSupport db = new ClsDbSupport())
            {
                return db.GetListDb<T>(this.Sentencia);
            }
        }

        public IEnumerable<ClsDepto> pendientesPorEnviar()
        {
            this.Sentencia = string.Format("SELECT * FROM {0} WHERE IFNULL(Mle_Lectura_Actual, 0) > 0 AND IFNULL(Mle_Imagen_Ruta, '') != ''", new object[] { this.Tabla});
            using (ClsDbSupport db = new ClsDbSupport())
            {
                return db.GetListDb<ClsDepto>(this.Sentencia);
            }
        }

        public bool EnviaLecturas()
        {
            // The cast needs the list type that GetListDb returns; any other IEnumerable would
            // throw InvalidCastException.
            List<ClsDepto> porEnviar = (List<ClsDepto>)this.pendientesPorEnviar();
            int enviados = 0;
            for (int i = 0; i < porEnviar.Count; i++)
            {
                // Any exception from one send is swallowed, so that department is simply not
                // counted and the loop moves on. With 5 pending and 3 successes, the handlers see
                // 1/5, 2/5 and 3/5, then the finish event gets 3/5.
                try
                {
                    clsLectura_Envia oLectura = new clsLectura_Envia(porEnviar[i]);
                    if (oLectura.enviaLectura())
                    {
                        enviados++;

                        if(OnDeptoEnviado == null)
                        {

                        }else
                        {
                            OnDeptoEnviado(enviados, porEnviar.Count);
                        }

                    }

                }catch
                {
                }
            }

            if (OnDeptoEnvioTerminado == null)
            {

            }
            else
            {
                OnDeptoEnvioTerminado(enviados, porEnviar.Count);
            }

            // Returns true whatever the count, so callers must use the events to learn how many
            // were sent.
            return true;
        }

        public bool Mle_Imagen_Ruta_Delete()
        {
            // Clears only the in-memory path, and only when a file was deleted; the stored row is
            // unchanged. A missing path or file returns true, and false comes only when Delete
            // throws.
            if (!String.IsNullOrWhiteSpace(this.Mle_Imagen_Ruta))
            {
                if (File.Exists(this.Mle_Imagen_Ruta))
                {
                    try
                    {
                        File.Delete(this.Mle_Imagen_Ruta);
                        this.Mle_Imagen_Ruta = "";
                    }catch
                    {
                        return false;
                    }
                }
            }
            return true;
        }

    }
}

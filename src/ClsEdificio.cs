/*
 * A building row in the ClsEdificio table, with search and display both based on Edf_Concatenado.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Solmenix
{
	public class ClsEdificio : ClsDataClass
	{
        [PrimaryKey]
        public int ID_Edificio { get; set; }
        public int ID_CodigoPostal { get; set; }
        public string Edf_Clave { get; set; }
        public string Edf_Nombre { get; set; }
        public string Edf_Calle { get; set; }
        public string Edf_NoExterior { get; set; }
        public string Edf_Nombre_Concatenado { get; set; }
        public string Edf_Concatenado { get; set; }
        public string Edf_NoInterior { get; set; }
        public string Edf_CalleInterior { get; set; }
        public string Edf_EntreCalles { get; set; }
        public string Edf_ReferenciaUbiacion { get; set; }
        public int Edf_FechaLimiteDePago { get; set; }
        public string Edf_Busqueda { get; set; }
        public DateTime Edf_FechaRegistro { get; set; }
        public string Edificio_Option_Tag { get; set; }
        public string Cpo_CodigoPostal { get; set; }
        public string Cpo_Asentamiento { get; set; }
        public string Cpo_Municipio { get; set; }
        public string Cpo_Ciudad { get; set; }
        public string Cpo_Estado { get; set; }
        public string Periodo { get; set; }
        public DateTime FechaCorte { get; set; }

        public ClsEdificio()
        {
            // Same naming rule as the other tables: the class name is the table name, and
            // Edf_Concatenado is the LIKE target.
            this.Tabla = typeof(ClsEdificio).Name;
            this.CampoBusqueda = "Edf_Concatenado";
        }

        public bool Exists()
        {
            // Counts rows with this ID_Edificio, and any count above 0 means present, which
            // decides update versus insert in ClsDbSupport.
            return Exists("ID_Edificio", ID_Edificio);
        }


        public override string ToString()
        {
            return this.Edf_Concatenado;
        }

        public IEnumerable<ClsEdificio> GetAutocompleteList()
        {
            this.CampoBusqueda = "Edf_Concatenado";
            this.AliasBusqueda = ",ID_Edificio AS ID, Edf_Concatenado AS Texto";
            // Calls the base GetAutocompleteList, so there is no ID_Edificio filter and no ORDER
            // BY. The alias fills ID and Texto from the key and Edf_Concatenado.
            return this.GetAutocompleteList<ClsEdificio>();
        }
    }
}

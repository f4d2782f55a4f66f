/*
 * Base for the table classes. It builds SQL text in Sentencia from Tabla and the search fields,
 * runs it through a new ClsDbSupport on each call, and keeps the last outcome in Error and
 * ErrorDesc. Properties marked [Ignore] hold this query and status state and are not mapped to
 * columns; ID_Estatus, ID and Texto are mapped. Tabla must be set before Count, GetFullList or the
 * autocomplete methods run, and subclasses set it in their constructors. Each call overwrites
 * Sentencia.
 */
using SQLite;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Solmenix
{
    public class ClsDataClass : IDisposable
    {

        [Ignore]
        public int Error { get; set; }
        [Ignore]
        public string ErrorDesc { get; set; }
        [Ignore]
        public string Tabla { get; set; }
        [Ignore]
        public string Sentencia { get; set; }
        [Ignore]
        public string CampoBusqueda { get; set; }
        [Ignore]
        public string TextoBusqueda { get; set; }
        [Ignore]
        public string ClausulaBusqueda { get; set; }
        [Ignore]
        public string AliasBusqueda { get; set; }
        [Ignore]
        public string ClausulaWhere { get; set; }
        [Ignore]
        public string ClausulaOrderBy { get; set; }
        public int ID_Estatus { get; set; }
        public string ID { get; set; }
        public string Texto { get; set; }

        public ClsDataClass()
        {
            this.AliasBusqueda = "";
        }

        public int Count(String tabla)
        {
            this.Tabla = tabla;
            return this.Count();
        }

        protected bool Exists(String field, int value)
        {
            Sentencia = String.Format("SELECT COUNT(*) FROM {0} WHERE {1} = {2}", Tabla, field, value);
            return GetDato<int>() > 0;
        }

        public int Count()
        {
            Sentencia = String.Format("SELECT COUNT(*) FROM {0}", Tabla);
            return GetDato<int>();
        }

        public IEnumerable<T> GetAutocompleteList<T>()
        {
            this.generaClausulaBusqueda();
                        
            // With AliasBusqueda empty this reads SELECT * FROM Tabla WHERE clause; a non-empty
            // alias adds extra columns after the star. ClausulaWhere and ClausulaOrderBy are not
            // used in this version.
            Sentencia = String.Format("SELECT *{2} FROM {0} WHERE {1}", this.Tabla, this.ClausulaBusqueda, this.AliasBusqueda);
            using (ClsDbSupport db = new ClsDbSupport())
            {
                return db.GetListDb<T>(Sentencia); 
            }
        }
        public void generaClausulaBusqueda()
        {
            // Each space-separated word becomes its own LIKE test, with quotes doubled, and the
            // tests are joined with OR. For example, 'torre 5' on Dpt_Concatenado gives
            // Dpt_Concatenado LIKE '%torre%' OR Dpt_Concatenado LIKE '%5%'. Blank or null text
            // yields 1 = 1, which matches every row.
            if (!String.IsNullOrWhiteSpace(this.TextoBusqueda))
            {
                String[] palabras = this.TextoBusqueda.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                List<String> clausulas = new List<string>();
                foreach (String x in palabras)
                {
                    clausulas.Add(String.Format("{0} LIKE '%{1}%'", this.CampoBusqueda, x.Replace("'", "''")));
                }
                this.ClausulaBusqueda = String.Join(" OR ", clausulas.ToArray());
            }
            else
            {
                this.ClausulaBusqueda = "1 = 1";
            }
        }
        
        public IEnumerable<T> GetFullList<T>()
        {
            Sentencia = String.Format("SELECT * FROM {0}", Tabla);
            using (ClsDbSupport db = new ClsDbSupport())
            {
                return db.GetListDb<T>(Sentencia); 
            }
        }

        public T GetDato<T>()
        {
            using (ClsDbSupport db = new ClsDbSupport())
                return db.GetDato<T>(Sentencia);
        }
        public bool SetError(int _error, String _errorDesc)
        {
            Error = _error;
            ErrorDesc = _errorDesc;
            // Returns true only for code 0, so callers can return SetError(...) directly as their
            // own success flag.
            return (Error == 0);
        }

        /// <summary>
        /// Always records code 1. The message is errorDesc followed by the exception message.
        /// </summary>
        public bool SetError(Exception ex, string errorDesc)
        {
            return SetError(1, string.Format("{0} {1}", errorDesc, ex.Message));
        }

        public void MsgBoxUltimoMensaje(Page p)
        {
            String title = "Alerta";
            if (this.Error == 0)
            {
                title = "Mensaje";
            }
            // The returned task is not awaited, so this method returns before the alert is
            // dismissed.
            p.DisplayAlert(title, ErrorDesc, "OK");
        }

        /// <summary>
        /// Releases nothing; using blocks around these objects only limit their scope.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}

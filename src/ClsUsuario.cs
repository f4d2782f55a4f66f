/*
 * Maps a user row for sqlite-net and checks logins against it. The constructor sets the table name
 * and search field used by the ClsDataClass helpers. validaAcceso counts rows matching the alias
 * and transformed password, then reloads them to store the signed-in user's ID in a static on
 * ClsDbSupport.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace Solmenix
{
        public class ClsUsuario : ClsDataClass
        {
            [PrimaryKey]
            public int ID_Usuario { get; set; }
            public string Usu_Concatenado { get; set; }
            public string Usu_Alias { get; set; }
            public string Usu_Contraseña { get; set; }

            /// <summary>
            /// [Ignore] keeps sqlite-net from mapping this list to a column; it only holds the rows
            /// loaded by validaAcceso.
            /// </summary>
            [Ignore]
            public IEnumerable<ClsUsuario> lstUsuarioConcatenado { get; set; }

            public ClsUsuario()
            {
                // Tabla becomes the text ClsUsuario, so the table name follows the class name.
                Tabla = (typeof(ClsUsuario)).Name;
                CampoBusqueda = "Usu_Concatenado";
        }

            public bool Exists()
            {
                return Exists("ID_Usuario", ID_Usuario);
            }

            public override string ToString()
            {
                return Usu_Concatenado;
            }

            public IEnumerable<ClsUsuario> GetAutocompleteList()
            {
                CampoBusqueda = "Usu_Concatenado";
                // Renames ID_Usuario and Usu_Concatenado to the ID and Texto column names used for
                // autocomplete items.
                AliasBusqueda = ",ID_Usuario AS ID, Usu_Concatenado AS Texto";
                return this.GetAutocompleteList<ClsUsuario>();
            }

            internal bool validaAcceso()
            {
                // Doubling quotes keeps an alias such as a'b (sent as a''b) inside the SQL
                // literal; a null alias interpolates as empty text.
                string alias = Usu_Alias?.Replace("'", "''");
                // The stored password must be in the DoubleHashString form, since the typed text
                // is transformed before comparing.
                Sentencia = $"SELECT COUNT(*) FROM {Tabla} WHERE Usu_Alias = '{alias}' AND Usu_Contraseña = '{ClsCrypExt.DoubleHashString(Usu_Contraseña)}'";
                if (GetDato<int>() > 0)
                {
                    Sentencia = $"SELECT * FROM {Tabla} WHERE Usu_Alias = '{alias}' AND Usu_Contraseña = '{ClsCrypExt.DoubleHashString(Usu_Contraseña)}'";
                    using (ClsDbSupport db = new ClsDbSupport())
                    {
                        lstUsuarioConcatenado = db.GetListDb<ClsUsuario>(Sentencia);

                        // If several rows match, the static keeps the ID of the last one read.
                        foreach (ClsUsuario item in lstUsuarioConcatenado)
                        {
                            ClsDbSupport.ID_Usuario_Autenticado = item.ID_Usuario;
                        }
                    }
                    return SetError(0, "Bienvenido.");
                }
                else
                    return SetError(1, "Nombre de usuario o contraseña no válidos.");
            }
        }
}

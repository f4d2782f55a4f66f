/*
 * Owns the local SQLite file and the sync from the remote service. It creates the three tables,
 * runs raw SQL for ClsDataClass, and pulls users, buildings and departments from wsSolmenix as
 * JSON strings, upserting each record. Every operation opens its own connection on path and blocks
 * on async calls with Wait or Result. Outcomes are reported by the bool return plus Error and
 * ErrorDesc, which hold the last step's message. actualizaBD runs the three pulls in order and
 * stops at the first failure.
 */
using Solmenix.Droid.wsSolmenix;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Solmenix
{
    public class ClsDbSupport : ClsDataClass
    {
        public string path { get; set; }
        /// <summary>
        /// Static, and read by clsLectura_Envia when it sends a reading; if it was never set, 0 is
        /// sent.
        /// </summary>
        public static int ID_Usuario_Autenticado { get; set; }

        public delegate void OnActualizaBD_Finish_Handler(bool resultado);
        public event OnActualizaBD_Finish_Handler OnActualizaBD_Finish;

        public ClsDbSupport()
        {
            // The database file sits in the Personal special folder. Every instance uses this same
            // file, including those created inside ClsDataClass.
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            path = Path.Combine(path, "ib.adminsolmenix.db3");
        }

        public bool Table_Create<T>() where T : new()
        {
            try
            {
                SQLiteAsyncConnection con = new SQLiteAsyncConnection(path);
                // Wait blocks until the table exists. CreateFlags.None adds no implicit keys or
                // indexes beyond the type's attributes.
                con.CreateTablesAsync(CreateFlags.None, typeof(T)).Wait();
                return SetError(0, "Database created");
            }
            catch (SQLiteException ex)
            {
                return SetError(1, ex.Message);
            }
            catch (Exception ex)
            {
                return SetError(1, ex.Message);
            }
        }

        public bool ClsDepto_Table_Create()
        {
            return Table_Create<ClsDepto>();
        }

        public bool ClsEdificio_Table_Create()
        {
            return Table_Create<ClsEdificio>();
        }

        public bool ClsUsuario_Table_Create()
        {
            return Table_Create<ClsUsuario>();
        }

        public bool CreateDB()
        {
            // Short-circuits: if the user table fails, the building and department tables are not
            // created, and Error holds the failing step.
            return (ClsUsuario_Table_Create() && ClsEdificio_Table_Create() && ClsDepto_Table_Create());
        }

        public bool ExistenUsuarios()
        {
            bool rst = false;
            using (ClsUsuario oUsuario = new ClsUsuario())
            {
                // Any count above 0 from ClsUsuario marks the database as loaded.
                rst = (oUsuario.Count() > 0);
            }
            if (!rst)
            {
                SetError(1, "No se ha cargado la base de datos.");
            }
            else
            {
                SetError(0, "Base de datos cargada.");
            }
            return rst;
        }

        public IEnumerable<T> GetListDb<T>(string _Sentencia)
        {
            using (SQLiteConnection conn = new SQLiteConnection(path))
            {
                // sqlite-net's ExecuteQuery reads all rows into a list before the connection is
                // disposed.
                return conn.CreateCommand(_Sentencia, "").ExecuteQuery<T>();
            }
        }

        public T GetDato<T>(string _Sentencia)
        {
            SQLiteAsyncConnection conn = new SQLiteAsyncConnection(path);
            return conn.ExecuteScalarAsync<T>(_Sentencia).Result;
        }

        public bool actualizaBD()
        {
            // The order is users, then buildings, then departments. && stops at the first false,
            // and the finish event still fires with that false.
            bool resultado = (actualizaUsuarios() && actualizaEdificios() && actualizaDeptos());
            if (OnActualizaBD_Finish == null)
            { }else
            {
                OnActualizaBD_Finish(resultado);
            }
            return resultado;
        }
        
        public bool actualizaUsuarios()
        {
            String[] usuarios = null;
            using (wsSolmenix _wsSolmenix = new wsSolmenix())
            {
                usuarios = _wsSolmenix.Usuarios_Listado();
            }
            // Failures from the service call or from deserialization are not caught here and
            // propagate to the caller. An update failure stops the loop and keeps Usuario_Update's
            // Error.
            foreach (String d in usuarios)
            {
                using (ClsUsuario oUsuario = JsonConvert.DeserializeObject<ClsUsuario>(d))
                {
                    if (!Usuario_Update(oUsuario))
                    {
                        return false;
                    }
                }
            }
            return SetError(0, "Usuarios actualizados.");
        }

        public bool actualizaEdificios()
        {
            String[] edificios = null;
            using (wsSolmenix _wsSolmenix = new wsSolmenix())
            {
                edificios = _wsSolmenix.Edificio_Listado();
            }
            foreach (String d in edificios)
            {
                using (ClsEdificio oEdificio = JsonConvert.DeserializeObject<ClsEdificio>(d))
                {
                    if (!Edificio_Update(oEdificio))
                    {
                        return false;
                    }
                }
            }
            return SetError(0, "Edificios actualizados.");
        }

        public bool actualizaDeptos()
        {
            String[] deptos = null;
            using (wsSolmenix _wsSolmenix = new wsSolmenix())
            {
                deptos = _wsSolmenix.Depto_Listado();
            }

            // Departments with an unsent reading and photo are collected first, so the server's
            // copy does not overwrite them, and 0 is always excluded as well. For example, with
            // pending IDs 12 and 40, excluir is {0, 12, 40}, and an incoming department 12 is
            // skipped.
            IEnumerable<ClsDepto> enviar = new ClsDepto().pendientesPorEnviar();
            List<int> excluir = new List<int>();
            excluir.Add(0);
            foreach (ClsDepto x in enviar)
            {
                excluir.Add(x.ID_Depto);
            }

            foreach (String d in deptos)
            {
                using (ClsDepto oDepto = JsonConvert.DeserializeObject<ClsDepto>(d))
                {
                    if (!excluir.Contains(oDepto.ID_Depto))
                    {
                        if (!Depto_Update(oDepto))
                        {
                            return false;
                        }
                    }
                }
            }
            return SetError(0, "Deptos actualizados.");
        }

        private bool Usuario_Update(ClsUsuario data)
        {
            try
            {
                int resultado = 0;
                SQLiteAsyncConnection conn = new SQLiteAsyncConnection(path);
                // Upserts by checking the key first: existing rows are updated and others are
                // inserted. Either call returns the number of rows affected, so 0 means nothing
                // was written.
                if (data.Exists())
                {
                    resultado = conn.UpdateAsync(data).Result;
                }
                else
                {
                    resultado = conn.InsertAsync(data).Result;
                }

                if (resultado == 0)
                {
                    return SetError(1, "No fue posible insertar o actualizar el registro de Usuario.");
                }

                return SetError(0, "Usuario importado.");
            }
            catch (Exception ex)
            {
                // Exceptions, including those wrapped by Result, become code 1 with the exception
                // message appended.
                return SetError(ex, "No fue posible insertar o actualizar el registro de Usuario.");
            }

        }

        private bool Edificio_Update(ClsEdificio data)
        {
            try
            {
                int resultado = 0;
                SQLiteAsyncConnection conn = new SQLiteAsyncConnection(path);
                if (data.Exists())
                {
                    resultado = conn.UpdateAsync(data).Result;
                }
                else
                {
                    resultado = conn.InsertAsync(data).Result;
                }

                if (resultado == 0)
                {
                    return SetError(1, "No fue posible insertar o actualizar el registro de Edificio.");
                }

                return SetError(0, "Edificio importado.");
            }
            catch (Exception ex)
            {
                return SetError(ex, "No fue posible insertar o actualizar el registro de Edificio.");
            }
        }

        /// <summary>
        /// Public, unlike the other two upserts, because clsLectura_Envia stores the server's reply
        /// through it.
        /// </summary>
        public bool Depto_Update(ClsDepto data)
        {
            try
            {
                int resultado = 0;
                SQLiteAsyncConnection conn = new SQLiteAsyncConnection(path);
                if (data.Exists())
                {
                    resultado = conn.UpdateAsync(data).Result;
                }
                else
                {
                    resultado = conn.InsertAsync(data).Result;
                }

                if (resultado == 0)
                {
                    return SetError(1, "No fue posible insertar o actualizar el registro de Departamento.");
                }

                return SetError(0, "Departamento importado.");
            }
            catch (Exception ex)
            {
                return SetError(ex, "No fue posible insertar o actualizar el registro de Departamento.");
            }
        }
    }
}

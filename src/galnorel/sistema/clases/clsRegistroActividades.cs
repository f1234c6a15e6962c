/*
 * Writes and reads activity log entries in a registroactividades table by building SQL text and
 * passing it to a clsAccesoDatos instance to run. Agregar inserts one row stamped with that
 * instance's FechaActual value. Listar and Seleccionar read from a table whose name is prefixed
 * with the session's Rfc and Sucursal values. Each call overwrites the Instruccion field with the
 * SQL it builds. Quoted values pass through Escapar first.
 */
using System;
using System.Data;
using System.Web.UI;

namespace BririRen.galnorel.sistema.clases
{
    public class clsRegistroActividades : System.Web.UI.Page
    {
        /// <summary>
        /// Rebuilt on every call, so it carries no state from one method to the next.
        /// </summary>
        private string Instruccion;

        /// <summary>
        /// Función para realizar el agregar
        /// información general.
        /// </summary>
        public void Agregar
            (
                string IdObjeto,
                string Objeto,
                string Actividad,
                string Usuario,
                string Referencia
            )
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            string Fecha = BaseDatos.FechaActual();
            // Each value is quoted after Escapar, so an input like O'Neil becomes 'O''Neil' in the
            // statement.
            this.Instruccion = "INSERT INTO [Tabla]registroactividades (IdObjeto, Objeto, Actividad, Usuario, Referencia, Fecha) " +
                "VALUES ('" +
                Escapar(IdObjeto) + "', '" +
                Escapar(Objeto) + "', '" +
                Escapar(Actividad) + "', '" +
                Escapar(Usuario) + "', '" +
                Escapar(Referencia) + "', '" +
                Escapar(Fecha) + "')";
            try
            {
                BaseDatos.RegistroModificado(Instruccion, "registroactividades");
            }
            catch (Exception e)
            {
                // Only the message is kept, so callers lose the original exception type and stack
                // trace.
                throw new Exception(e.Message);
            }
        }


        /// <summary>
        /// Función para realizar el listado
        /// de la tabla.
        /// </summary>
        public DataTable Listar(string Condicion, int Limite)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            this.Instruccion =
                "SELECT Id, IdObjeto, Objeto, Actividad, Fecha, Usuario, Referencia FROM " +
                Session["Rfc"] + Session["Sucursal"] + "registroactividades";
            // An empty Condicion leaves the query unfiltered; otherwise the text is appended as
            // given after WHERE.
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion = Instruccion + " ORDER BY Id DESC ";
            // A Limite of zero or less returns every row, newest Id first.
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try
            {
                return BaseDatos.RegistroConsultado(this.Instruccion);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            finally { }
        }

        /// <summary>
        /// Función para realizar la obtención de los
        /// datos de la información general.
        /// </summary>
        public DataTable Seleccionar(string Id)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            this.Instruccion =
                "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] +
                "registroactividades WHERE Id = '" + Escapar(Id) + "'";
            try
            {
                return BaseDatos.RegistroConsultado(this.Instruccion);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            finally { }
        }

        private string Escapar(string Valor)
        {
            // A null input stays null; otherwise every single quote is doubled, so it's becomes
            // it''s.
            return Valor == null ? null : Valor.Replace("'", "''");
        }
    }
}

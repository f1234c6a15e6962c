/*
 * Builds SQL statements for two print-configuration tables and runs them through clsAccesoDatos.
 * One table holds a document format per row, and the other holds ticket layout rows grouped by
 * form, sector and row. Some table names are formed by joining Session["Rfc"], Session["Sucursal"]
 * and a fixed suffix. The ticket list, update, insert, delete-by-form and form-list statements
 * instead use the literal name "[Tabla]formatoticket". Every method stores its statement in the
 * shared Instruccion field before running it, so ConsultaSQL reflects whichever method ran last on
 * this instance. Most Id filters are sent as a SqlParameter, while other values are concatenated
 * as quoted literals after escaping.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Derives from Page so its methods can read the Session property. A missing Rfc or Sucursal
    /// entry adds nothing to the table name, because string concatenation treats null as empty.
    /// </summary>
    public class clsFormatoImpresion : System.Web.UI.Page
    {
        /// <summary>
        /// Last SQL text built by any method of this instance. It is overwritten on every call and
        /// read back by ConsultaSQL.
        /// </summary>
        private string Instruccion;
        //Método que escapa un valor de texto para usarlo dentro de comillas en la consulta
        private static string Escapar(string Valor)
        {
            // A null value is returned as is, and in the callers' concatenation it becomes an
            // empty literal ''.
            if (Valor == null) return Valor;
            // Backslashes and single quotes are both doubled, so a\b'c becomes a\\b''c inside the
            // quoted literal.
            return Valor.Replace("\\", "\\\\").Replace("'", "''");
        }
        //Método para listar datos
        public DataTable Listar(string Condicion, int Limite)
        {

            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // The table name is the session Rfc and Sucursal values joined to the suffix. With Rfc
            // "R1" and Sucursal "S2" it reads R1S2formatoimpresion.
            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion";
            // Condicion is raw SQL appended verbatim after WHERE, and an empty string skips the
            // clause.
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion += " ORDER BY Id DESC ";
            // A Limite of zero or less leaves the result unbounded. With Condicion "Formato='A'"
            // and Limite 5, the text ends in WHERE Formato='A' ORDER BY Id DESC  LIMIT 5, highest
            // Ids first.
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try
            {
                return AccesoDatos.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception carrying only the original message, without
                // the original type or stack trace. The other methods here follow the same
                // pattern, except AgregarTicket.
                throw new Exception(ex.Message);
            }
            finally { }


        }
        //Método para seleccionar un registro
        public DataTable Seleccionar(string Id)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // Id travels as the @Id parameter, so it is neither escaped nor quoted here.
            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion WHERE Id = @Id";
            try
            {
                return AccesoDatos.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para modificar registros
        public void Modificar(string Id, string Documento, string Formato, string Archivo)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // Documento gets only its single quotes doubled, while Formato, Archivo and Id go
            // through Escapar, which also doubles backslashes. Id is matched as a quoted literal
            // rather than a parameter.
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion SET " +
                "Documento= '" + Documento.Replace("'", "''") + "'," +
                "Formato= '" + Escapar(Formato) + "'," +
                "Archivo= '" + Escapar(Archivo) + "' " +
                "WHERE Id ='" + Escapar(Id) + "'";
            try
            {
                AccesoDatos.RegistroModificado(Instruccion, "configuraciones");

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }

        }
        //Método para crear nuevo registros
        public void Agregar(string Documento, string Formato, string Archivo)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // Id is left out of the column list, so the database assigns it. Values are escaped as
            // in Modificar.
            Instruccion = "INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion (Documento,Formato,Archivo) " +
                "VALUES ('" + Documento.Replace("'", "''") + "','" + Escapar(Formato) + "','" + Escapar(Archivo) + "')";
            try
            {
                AccesoDatos.RegistroModificado(Instruccion, "formatoimpresion");

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para eliminar registros
        public void Eliminar(string Id)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion WHERE Id = @Id";
            try
            {
                AccesoDatos.RegistroModificado(Instruccion, "formatoimpresion", new SqlParameter("@Id", Id));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para dar efecto a las busquedas
        public string ConsultaSQL()
        {
            // Strips every single quote from the last statement, so WHERE Formato='A' comes back
            // as WHERE Formato=A. Before any other method has run, Instruccion is null and this
            // throws NullReferenceException.
            return Instruccion.Replace("'", "");
        }
        //Método para listar configuraciones del ticket
        public DataTable ListarTicket(string Condicion, int Limite)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // Unlike the session-prefixed names, this name begins with the literal text [Tabla]
            // and is passed as written to RegistroConsultado.
            Instruccion = "SELECT * FROM [Tabla]formatoticket";
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            // Rows come sorted by Sector, then Fila, both ascending, so each sector's rows stay
            // together in row order.
            Instruccion += " ORDER BY Sector ASC, Fila ASC ";
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try
            {
                return AccesoDatos.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para seleccionar un registro
        public DataTable SeleccionarTicket(string Id)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // Looks up by Id in the session-prefixed formatoTicket table, whereas the list, insert
            // and update methods use the [Tabla] name.
            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "formatoTicket WHERE Id = @Id";
            try
            {
                return AccesoDatos.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para modificar registros
        public void ModificarTicket(string Id, string Formulario, string Forma, string Sector, string Tipo, string Activado, string Campo, string Alineacion, string Tamano, string Remarcado, string Columna, string Fila, string Ancho, string Alto, string Rotacion, string Comentarios)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // All fifteen fields, numeric ones such as Fila and Ancho included, are written as
            // escaped quoted literals. The row itself is chosen through the @Id parameter added on
            // the call below.
            Instruccion = "UPDATE [Tabla]formatoticket SET Formulario='" + Escapar(Formulario) + "',Forma='" + Escapar(Forma) + "',Sector='" + Escapar(Sector) + "',Tipo= '" + Escapar(Tipo) + "',Activado='" + Escapar(Activado) + "',Campo='" + Escapar(Campo) + "',Alineacion='" + Escapar(Alineacion) + "',Tamano='" + Escapar(Tamano) + "',Remarcado='" + Escapar(Remarcado) + "',Columna='" + Escapar(Columna) + "',Fila='" + Escapar(Fila) + "',Ancho='" + Escapar(Ancho) + "',Alto='" + Escapar(Alto) + "',Rotacion='" + Escapar(Rotacion) + "',Comentarios='" + Escapar(Comentarios) + "' WHERE Id=@Id";
            try
            {
                AccesoDatos.RegistroModificado(Instruccion, "formatoTicket", new SqlParameter("@Id", Id));

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para crear nuevo registros
        public void AgregarTicket(out string Error, string Formulario, string Forma, string Sector, string Tipo, string Activado, string Campo, string Alineacion, string Tamano, string Remarcado, string Columna, string Fila, string Ancho, string Alto, string Rotacion, string Comentarios)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // Error is an out parameter, so it must be assigned before the try. It stays "" when
            // the insert succeeds.
            Error = "";
            Instruccion = "INSERT INTO [Tabla]formatoticket (Formulario,Forma,Sector,Tipo,Activado,Campo,Alineacion,Tamano,Remarcado,Columna,Fila,Ancho,Alto,Rotacion,Comentarios) VALUES ('" + Escapar(Formulario) + "','" + Escapar(Forma) + "','" + Escapar(Sector) + "','" + Escapar(Tipo) + "','" + Escapar(Activado) + "','" + Escapar(Campo) + "','" + Escapar(Alineacion) + "','" + Escapar(Tamano) + "','" + Escapar(Remarcado) + "','" + Escapar(Columna) + "','" + Escapar(Fila) + "','" + Escapar(Ancho) + "','" + Escapar(Alto) + "','" + Escapar(Rotacion) + "','" + Escapar(Comentarios) + "')";
            try
            {
                AccesoDatos.RegistroModificado(Instruccion, "formatoTicket");

            }
            catch (Exception ex)
            {
                // A failure is not rethrown here. Its message comes back through Error, and the
                // caller must check it.
                Error = ex.Message;
            }
            finally { }
        }
        //Método para eliminar registros
        public void EliminarTicket(string Id)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "formatoTicket WHERE Id = @Id";
            try
            {
                AccesoDatos.RegistroModificado(Instruccion, "formatoTicket", new SqlParameter("@Id", Id));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para eliminar un formato del ticket
        public void EliminarFormato(string Formulario)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // Removes every layout row that belongs to the given form name, not a single row.
            Instruccion = " DELETE FROM [Tabla]formatoticket WHERE Formulario='" + Escapar(Formulario) + "'";
            try
            {
                AccesoDatos.RegistroModificado(Instruccion, "formatiticket");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para listar los tipos de formato de ticket
        public DataTable ListarTicketSector()
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // Returns one row per distinct Formulario in a column named Formato, giving the set of
            // form names present in the layout table.
            Instruccion = "SELECT distinct Formulario AS Formato FROM [Tabla]formatoticket";
            try
            {
                return AccesoDatos.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
    }
}

/*
 * Reads, updates, adds and deletes rows of the configuration table. Each method writes its SQL
 * text into the shared Instruccion field and runs it through a new clsAccesoDatos instance.
 * Seleccionar, Modificar, Agregar and Eliminar name the table by joining the session's Rfc and
 * Sucursal values in front of "Configuraciones", so they depend on both session keys. Listar uses
 * the fixed "[Tabla]configuraciones" name instead. The class inherits from Page to reach Session.
 * ConsultaSQL returns whatever statement the most recent call on the same instance built.
 */
using System.Data;
using System.Data.SqlClient;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Las instrucciones SQL de este módulo se realizan en la Base de Datos de Configuraciones de cada empresa
    /// </summary>
    public class clsConfiguraciones : Page
    {
        /// <summary>
        /// Every method overwrites this field, and ConsultaSQL reads it afterwards, so it reflects
        /// only the last statement built by this instance.
        /// </summary>
        private string Instruccion;

        /// <summary>
        /// Muestra las configuraciones cuyas características sean las mismas a las establecidas, puede tener un límite en caso de poner un número en el campo.
        /// </summary>
        public DataTable Listar(string Condicion, string Orden = "", int Limite=0)
        {
            clsAccesoDatos Datos = new clsAccesoDatos();

            // Condicion and Orden are appended as SQL text, so callers pass ready-made fragments.
            // For example, Listar("Dato='X'", "", 5) builds "SELECT * FROM [Tabla]configuraciones
            // WHERE Dato='X' ORDER BY Id DESC  LIMIT 5", and a Limite of 0 or less adds no LIMIT.
            Instruccion = "SELECT * FROM [Tabla]configuraciones";

            if (Condicion != "")
            {
                Instruccion += " WHERE " + Condicion;
            }
            //Para ordenar los datos
            if (Orden != "")
                Instruccion += " ORDER BY " + Orden + " ";
            else
                Instruccion += " ORDER BY Id DESC ";

            //Para limitar los datos.
            if (Limite > 0)
            {
                Instruccion += " LIMIT " + Limite;
            }
            try
            {
                return Datos.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                // Only the message is carried into the new Exception, so callers see a plain
                // Exception type without the original stack trace.
                throw new Exception(ex.Message);
            }
            finally
            {
            }
        }

        public DataTable Seleccionar(string Id)
        {
            clsAccesoDatos Datos = new clsAccesoDatos();

        // The Id value is bound as the @Id parameter, while the table name comes from the session
        // keys.
        Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "Configuraciones WHERE Id = @Id";
        try
        {
            return Datos.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
        finally
        {
        }
    }

    /// <summary>
    /// Actualiza las configuraciones por Id.
    /// </summary>
    public void Modificar(string Id, string Valor, string Dato, string Descripcion)
    {
        clsAccesoDatos Datos = new clsAccesoDatos();

        // Single quotes are doubled so each value stays inside its literal, so O'Neil is written
        // as 'O''Neil'. Dato, Descripcion and Id turn null into an empty string, but Valor is not
        // null-checked, and a null Valor throws NullReferenceException before the database is
        // reached.
        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Configuraciones SET Valor= '" + Valor.Replace("'", "''") + "', Dato= '" + (Dato ?? "").Replace("'", "''") +
        "', Descripcion= '" + (Descripcion ?? "").Replace("'", "''") + "' WHERE Id ='" + (Id ?? "").Replace("'", "''") + "'";

        try
        {
            Datos.RegistroModificado(Instruccion, "configuraciones");
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
        finally
        {

        }
    }

    /// <summary>
    /// Agrega una configuración al catálogo.
    /// </summary>
    public void Agregar(string Valor, string Dato, string Descripcion)
    {
        clsAccesoDatos Datos = new clsAccesoDatos();

        // Uses the same quote doubling as Modificar, and a null Valor throws in the same way.
        Instruccion = "INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "Configuraciones (Valor, Dato, Descripcion) VALUES ('" + Valor.Replace("'", "''") +
        "','" + (Dato ?? "").Replace("'", "''") + "','" + (Descripcion ?? "").Replace("'", "''") + "')";

            try
            {
                Datos.RegistroModificado(Instruccion, "configuraciones");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {

            }
        }
        /// <summary>
        /// Elimina una configuración por ID
        /// </summary>
        public void Eliminar(string Id)
    {
        clsAccesoDatos Datos = new clsAccesoDatos();

        // Id is bound as a parameter, so no quote handling is needed here.
        Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "Configuraciones WHERE Id = @Id";

        try
        {
            Datos.RegistroModificado(Instruccion, "configuraciones", new SqlParameter("@Id", Id));
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
        finally
        {
        }
    }

    public string ConsultaSQL()
    {
        // Every single quote is removed, so the returned text can differ from what ran: 'O''Neil'
        // comes back as ONeil. If no other method has run on this instance, Instruccion is null
        // and this call throws.
        return Instruccion.Replace("'", "");
    }
}
}

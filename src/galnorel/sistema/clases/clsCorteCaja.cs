/*
 * Builds SQL statements for one branch's opening and closing records and for payment totals, and
 * runs them through clsAccesoDatos. Table names are the session's Rfc and Sucursal values followed
 * by a fixed suffix, so every method needs a live request Session. Agregar inserts an opening row
 * and keeps its result in Session["IdCaja"]. Modificar later writes the registered and counted
 * amounts, denominations, closing date and closing user for an id. SeleccionarValores sums the
 * payments from the branch's cobros table whose IdCaja matches, and the listing and lookup methods
 * return DataTables.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;

namespace BririRen.galnorel.sistema.clases
{
    public class clsCorteCaja : System.Web.UI.Page
    {
        /// <summary>
        /// Each method overwrites this with the statement it builds. Modificar and
        /// GuardarObservaciones also pass it to the activity log.
        /// </summary>
        string Instruccion;

        /// <summary>
        /// Condicion is pasted verbatim after WHERE, and an empty string means no filter. A Limite
        /// of zero or less adds no LIMIT. For example, ("Id&gt;5", 10) gives "... WHERE Id&gt;5
        /// ORDER BY Id DESC  LIMIT 10".
        /// </summary>
        public DataTable Listar(string Condicion, int Limite)
        {
            clsAccesoDatos accesoDatos = new clsAccesoDatos();
            // Prefixing the table with Rfc and Sucursal gives each branch its own CorteCaja table.
            Instruccion = "SELECT Id, UsuarioApertura, FechaApertura FROM " + Session["Rfc"] + Session["Sucursal"] + "CorteCaja";

            //Si la condicion no es vacio
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }

            //Si limite es mayor a 0
            Instruccion = Instruccion + " ORDER BY Id DESC ";
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }

            try
            {
                return accesoDatos.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                // Callers get a plain Exception carrying only the message. The original exception
                // type and stack trace are not kept.
                throw new Exception(ex.Message);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Same filter and limit rules as Listar, but returns closing data aliased as Caja, Usuario
        /// and Fecha.
        /// </summary>
        public DataTable ListarTodo(string Condicion, int Limite)
        {
            clsAccesoDatos accesoDatos = new clsAccesoDatos();

            // The configured text is placed between the fixed columns and FROM. A non-empty value
            // must therefore begin with a comma to extend the column list.
            Instruccion = accesoDatos.DatoConfiguracion("CamposListadoCorteCaja");
            Instruccion = "SELECT Id AS Caja, usuarioCierre AS Usuario, FechaCierre AS Fecha " + Instruccion + " FROM " + Session["Rfc"] + Session["Sucursal"] + "CorteCaja";

            //Si la condicion no es vacio
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }

            //Si limite es mayor a 0
            Instruccion = Instruccion + " ORDER BY Id DESC ";
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }

            try
            {
                return accesoDatos.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {

            }
        }

        public DataTable Seleccionar(string Id)
        {
            clsAccesoDatos accesoDatos = new clsAccesoDatos();
            // Only the Id is sent as a parameter; the table name still comes from Session.
            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "CorteCaja WHERE Id=@Id";

            try
            {
                return accesoDatos.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {

            }
        }

        public DataTable SeleccionarValores(string Id)
        {
            clsAccesoDatos accesoDatos = new clsAccesoDatos();
            // Dolares converts each row at its own rate, while TipoCambio is a plain average. For
            // two rows of 10 at 17 and 20 at 18, Dolares = 170 + 360 = 530 and TipoCambio = 17.5.
            // With no matching rows, the sums come back as NULL.
            Instruccion = "SELECT SUM(Efectivo) AS Efectivo, SUM(Vale) AS Vale, SUM(Tarjeta) AS Tarjeta,SUM(Cheque) AS Cheque, SUM(Deposito) AS Deposito, SUM(Dolar) AS CantidadDolar, SUM(Dolar*TipoCambio) AS Dolares,AVG(TipoCambio) AS TipoCambio FROM " + Session["Rfc"] + Session["Sucursal"] + "cobros WHERE IdCaja=@Id";

            try
            {
                return accesoDatos.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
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
        /// Unlike the other methods, this one never throws. It returns an empty string on success,
        /// or the exception message.
        /// </summary>
        public string Modificar(string Id, double Gastos, string EstadoCaja, double TipoCambio, double EfectivoRegistrado, double EfectivoContado,
            double ValeRegistrado, double ValeContado, double TarjetaRegistrado, double TarjetaContado, double ChequeRegistrado, double ChequeContado,
            double DepositoRegistrado, double DepositoContado, double DolarRegistrado, double DolarContado, double Moneda1000, double Moneda500, double Moneda200,
            double Moneda100, double Moneda50, double Moneda20, double Moneda10, double Moneda5, double Moneda2, double Moneda1, double Moneda,
            double Moneda02, double Moneda01, string DejarCaja, string Observaciones)
        {
            clsAccesoDatos accesoDatos = new clsAccesoDatos();
            clsRegistroActividades actividades = new clsRegistroActividades();
            string Resultado = "";
            // FechaCierre and UsuarioCierre are taken from the server date and the session user,
            // not from the parameters. Only EstadoCaja and Observaciones pass through
            // EscaparTexto.
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Cortecaja SET Gastos=" + Gastos + ",EstadoCaja='" + EscaparTexto(EstadoCaja) + "',TipoCambio=" + TipoCambio +
                    ",EfectivoRegistrado=" + EfectivoRegistrado + ",EfectivoContado=" + EfectivoContado + ",ValeRegistrado=" + ValeRegistrado + ",ValeContado=" + ValeContado +
                    ",TarjetaRegistrado=" + TarjetaRegistrado + ",TarjetaContado=" + TarjetaContado + ",ChequeRegistrado=" + ChequeRegistrado + ",ChequeContado=" + ChequeContado +
                    ",DepositoRegistrado=" + DepositoRegistrado + ",DepositoContado=" + DepositoContado + ",DolarRegistrado=" + DolarRegistrado + ",DolarContado=" + DolarContado +
                    ",FechaCierre='" + accesoDatos.FechaActual() + "',UsuarioCierre='" + Session["Usuario"] + "',Moneda1000=" + Moneda1000 + ",Moneda500=" + Moneda500 +
                    ",Moneda200=" + Moneda200 + ",Moneda100=" + Moneda100 + ",Moneda50=" + Moneda50 + ",Moneda20=" + Moneda20 + ",Moneda10=" + Moneda10 +
                    ",Moneda5=" + Moneda5 + ",Moneda2=" + Moneda2 + ",Moneda1=" + Moneda1 + ",Moneda=" + Moneda + ",Moneda02=" + Moneda02 + ",Moneda01=" + Moneda01 +
                    ",DejarCaja=" + DejarCaja + ",Observaciones='" + EscaparTexto(Observaciones) + "' WHERE Id=@Id";

            try
            {
                accesoDatos.RegistroModificado(Instruccion,"cortecaja", new SqlParameter("@Id", Id));
                // The log entry is written only after the update succeeds, using the action
                // "Agregar" and the statement with its quotes removed. If logging fails, the
                // update has already been applied but its message is still returned.
                actividades.Agregar(Id, "Corte", "Agregar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));
            }
            catch (Exception ex)
            {
                Resultado = ex.Message;
            }
            finally
            {

            }

            return Resultado;
        }

        /// <summary>
        /// Opens a record with the current date and session user. The Id is not passed in, so the
        /// value RegistroModificado returns is what later calls rely on through Session["IdCaja"].
        /// </summary>
        public void Agregar(double SaldoInicial, double CajaChica)
        {
            clsAccesoDatos accesoDatos = new clsAccesoDatos();

            Instruccion = "INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "cortecaja (FechaApertura, UsuarioApertura, SaldoInicial, CajaChica) VALUES ('" + accesoDatos.FechaActual() + "','" + Session["Usuario"] + "'," + SaldoInicial + "," + CajaChica + ")";

            try
            {
                // Storing this result in Session lets later requests in the same session find the
                // record just opened.
                Session["IdCaja"] = accesoDatos.RegistroModificado(Instruccion,"cortecaja");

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
        /// Deletes the record by Id. No activity entry is written, unlike Modificar and
        /// GuardarObservaciones.
        /// </summary>
        public void Eliminar(string Id)
        {
            clsAccesoDatos accesoDatos = new clsAccesoDatos();


            Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "cortecaja WHERE Id = @Id";

            try
            {
                accesoDatos.RegistroModificado(Instruccion,"cortecaja", new SqlParameter("@Id", Id));

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {

            }
        }

        public void GuardarObservaciones(string Id, string Observaciones)
        {
            clsAccesoDatos accesoDatos = new clsAccesoDatos();
            clsRegistroActividades actividades = new clsRegistroActividades();
            // Unlike the other statements, the table name here is not built from the session's Rfc
            // and Sucursal.
            Instruccion = "UPDATE [Tabla]Cortecaja SET Observaciones='" + EscaparTexto(Observaciones) + "' WHERE Id=@Id";

            try
            {
                accesoDatos.RegistroModificado(Instruccion,"cortecaja", new SqlParameter("@Id", Id));
                // Logged with the action "Modificar", after the update has run.
                actividades.Agregar(Id, "Corte", "Modificar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));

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
        /// Doubles each single quote so the text can sit inside a quoted SQL literal; for example,
        /// it's becomes it''s. Null is returned unchanged, and concatenation then adds nothing
        /// between the quotes.
        /// </summary>
        private static string EscaparTexto(string Texto)
        {
            if (Texto == null)
            {
                return Texto;
            }
            return Texto.Replace("'", "''");
        }
    }
}

/*
 * Sends a whole table, or the rows for one id, as a semicolon-separated download in the current
 * HTTP response, and also returns those rows as a DataTable. Exportar checks its inputs, builds
 * the SELECT from the session's Rfc and Sucursal prefix and the table name, writes a header line
 * and one line per row, then ends the response. Failures are reported through the Error out
 * parameter.
 */
using System;
using System.Web;//Reference required
using System.Data;
using System.Web.UI;
using System.Text.RegularExpressions;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Clase para crear archivo csv
    /// </summary>
    public class clsExportarExcel : Page
    {
        /*----------------------------------------------------------------------------
        ' Función que llena la tabla en base a un SELECT
        '---------------------------------------------------------------------------*/
        public DataTable Exportar(out string Error, string Id, string Tabla)
        {
            //Variables
            string CriterioWhere = "";
            string MQuery = "";
            long IdNumero;

            DataTable dtDato = new DataTable();
            clsAccesoDatos dbConexion = new clsAccesoDatos();

            //Validar parametros
            if ((Id != "" && !long.TryParse(Id, out IdNumero)) || Tabla == null || !Regex.IsMatch(Tabla, "^[A-Za-z0-9_]+$"))
            {
                // Reached when Id is non-empty and not a long, or when Tabla is null, empty or
                // holds anything other than letters, digits and underscores. An empty Id is
                // allowed and exports the whole table.
                Error = "Parametros invalidos";
                return dtDato;
            }

            //Consulta SELECT
            if (Id != "")
            {
                CriterioWhere = " WHERE Id=" + Id; //Exportar un registro
                // These two tables are filtered by IdReporte instead of Id.
                if (Tabla == "reportescampos" || Tabla == "reportesfiltros") CriterioWhere = " WHERE IdReporte=" + Id; //Caso especial
            }
            // This filter replaces any Id filter set above.
            if (Tabla =="Formatoticket") CriterioWhere = " WHERE Formato='Ticket'"; //Caso especial
            MQuery = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + CriterioWhere; //La tabla pide como parametro el tipo de registros a exportar

            Error = "";
            try
            {
                dtDato = dbConexion.RegistroConsultado(MQuery);
                HttpContext context = HttpContext.Current;
                context.Response.Clear();

                foreach (DataColumn column in dtDato.Columns)
                {
                    context.Response.Write(column.ColumnName + ";");
                }

                context.Response.Write(Environment.NewLine);
                foreach (DataRow row in dtDato.Rows)
                {
                    for (int i = 0; i < dtDato.Columns.Count; i++)
                    {
                        // Semicolons are removed so that a value can't split into extra columns.
                        // Every line, header included, ends with a trailing ';'.
                        context.Response.Write(row[i].ToString().Replace(";", string.Empty) + ";");
                    }
                    context.Response.Write(Environment.NewLine);
                }

                context.Response.ContentType = "text/csv";
                context.Response.AppendHeader("Content-Disposition", "attachment; filename=" + Tabla + ".csv");
                // Response.End stops the request by raising ThreadAbortException. The catch below
                // stores its message in Error, and the exception is raised again after the catch.
                context.Response.End();

            }
            catch (Exception e)
            {
                Error = e.Message;
            }

            return dtDato;
        }
    }
}

/*
 * Builds and runs SQL for report definitions kept in three tables, one each for reports, their
 * fields and their filters. Each table's name starts with the session's Rfc and Sucursal values.
 * The list, select, add, modify and delete methods join caller-supplied SQL fragments into
 * statements and pass them to clsAccesoDatos. Each method stores the statement it builds in the
 * shared Instruccion field, which ConsultaSQL returns. ReporteResultante loads a report row plus
 * the sub-report and union report it names, and assembles SELECT, FROM, WHERE and GROUP BY text
 * with NombreCampos, NombreTablas, CondicionesReporte and ValorTexto. It then fills a DataSet with
 * the tables SubReporte, ReportePrincipal and Empresas.
 */
using System;
using System.Web.UI;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Microsoft.Reporting.WebForms;

/// <summary>
/// Clase para las operaciones de reportes
/// </summary>
/// 
namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Inherits Page so it can read Session. Every report table name and the company id are taken
    /// from the current request's session, so an instance needs session state to build any
    /// statement.
    /// </summary>
    public class clsReportes : Page
    {
        /// <summary>
        /// Last SQL text built by any method of this instance, overwritten on every call.
        /// NombreCampos also writes it, and during ReporteResultante the last assignment is the
        /// Empresas query, so that is what ConsultaSQL returns afterwards.
        /// </summary>
        private string Instruccion;

        #region Operaciones en Reportes

        /// <summary>
        /// Condicion is raw SQL placed after WHERE, and only an exact empty string skips it. Rows
        /// come newest first by Id.
        /// </summary>
        public DataTable Listar(string Condicion, int Limite)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportes";

            if (Condicion != "")
            {
                Instruccion += " WHERE " + Condicion;
            }

            Instruccion += " ORDER BY Id DESC";

            // A Limite of zero or less adds no row limit, so every matching row is returned.
            if (Limite > 0){Instruccion += " LIMIT " + Limite;}

            try
            {
                return clsAcceso.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                // Only the message is kept: callers receive a plain Exception without the original
                // exception type or stack trace.
                throw new Exception(ex.Message);
            }
            finally
            { 
            }
        }

        /// <summary>
        /// Same pattern as Listar, but reads the report fields table.
        /// </summary>
        public DataTable ListarCampos(string Condicion, int Limite)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportescampos";

            if (Condicion != "")
            {
                Instruccion += " WHERE " + Condicion;
            }

            Instruccion += " ORDER BY Id DESC";

            if (Limite > 0) { Instruccion += " LIMIT " + Limite; }

            try
            {
                return clsAcceso.RegistroConsultado(Instruccion);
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
        /// Same pattern as Listar, but reads the report filters table.
        /// </summary>
        public DataTable ListarFiltros(string Condicion, int Limite)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportesfiltros";

            if (Condicion != "")
            {
                Instruccion += " WHERE " + Condicion;
            }

            Instruccion += " ORDER BY Id DESC";

            if (Limite > 0) { Instruccion += " LIMIT " + Limite; }

            try
            {
                return clsAcceso.RegistroConsultado(Instruccion);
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
        /// Campos is the select list inserted verbatim. For Limite=10 and Campos "Id,Nombre" the
        /// text is "SELECT TOP 10 Id,Nombre FROM &lt;Rfc&gt;&lt;Sucursal&gt;reportes". There is no
        /// ORDER BY, so the query does not fix which rows TOP picks.
        /// </summary>
        public DataTable ListadoAutocompletar(string Campos, string Condicion, int Limite)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();

            if (Limite > 0)
            {
                Instruccion = "SELECT TOP " + Limite + " " + Campos + " FROM " + Session["Rfc"] + Session["Sucursal"] + "reportes";
            }
            else
            {
                Instruccion = "SELECT " + Campos + " FROM " + Session["Rfc"] + Session["Sucursal"] + "reportes";
            }

            // Unlike Listar, no ordering is added after the condition.
            if (Condicion != "") Instruccion += " WHERE " + Condicion;
            
            try
            {
                return clsAcceso.RegistroConsultado(Instruccion);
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
        /// Same as ListadoAutocompletar, applied to the report fields table.
        /// </summary>
        public DataTable ListadoAutocompletarCampos(string Campos, string Condicion, int Limite)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();

            if (Limite > 0)
            {
                Instruccion = "SELECT TOP " + Limite + " " + Campos + " FROM " + Session["Rfc"] + Session["Sucursal"] + "reportescampos";
            }
            else
            {
                Instruccion = "SELECT " + Campos + " FROM " + Session["Rfc"] + Session["Sucursal"] + "reportescampos";
            }

            if (Condicion != "")
            {
                Instruccion += " WHERE " + Condicion;
            }

            try
            {
                return clsAcceso.RegistroConsultado(Instruccion);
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
        /// Same as ListadoAutocompletar, applied to the report filters table.
        /// </summary>
        public DataTable ListadoAutocompletarFiltros(string Campos, string Condicion, int Limite)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();

            if (Limite > 0)
            {
                Instruccion = "SELECT TOP " + Limite + " " + Campos + " FROM " + Session["Rfc"] + Session["Sucursal"] + "reportesfiltros ";
            }
            else
            {
                Instruccion = "SELECT " + Campos + " FROM " + Session["Rfc"] + Session["Sucursal"] + "reportesfiltros ";
            }

            if (Condicion != "") Instruccion += " WHERE " + Condicion;

            try
            {
                return clsAcceso.RegistroConsultado(Instruccion);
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
            clsAccesoDatos clsAcceso = new clsAccesoDatos();

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportes WHERE Id=@Id";

            try
            {
                return clsAcceso.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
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
        /// Looks up one field row by its own Id, not by the report it belongs to.
        /// </summary>
        public DataTable SeleccionarCampos(string Id)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportescampos WHERE Id=@Id";

            try
            {
                return clsAcceso.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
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
        /// Looks up one filter row by its own Id.
        /// </summary>
        public DataTable SeleccionarFiltros(string Id)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportesfiltros WHERE Id=@Id";

            try
            {
                return clsAcceso.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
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
        /// Valores must carry the whole tail of the INSERT, such as a column list followed by
        /// VALUES. It is appended directly after the table name and a space. There is no try/catch,
        /// so errors from RegistroModificado reach the caller unchanged.
        /// </summary>
        public string Agregar(string Valores)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            Instruccion = "INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "reportes " + Valores;
            return clsAcceso.RegistroModificado(Instruccion, "");
        }

        /// <summary>
        /// Same as Agregar, for the report fields table.
        /// </summary>
        public string AgregarCampos(string Valores)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            Instruccion = "INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "reportescampos " + Valores;
            return clsAcceso.RegistroModificado(Instruccion, "");
        }

        /// <summary>
        /// Same as Agregar, for the report filters table.
        /// </summary>
        public string AgregarFiltros(string Valores)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            Instruccion = "INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "reportesfiltros " + Valores;
            return clsAcceso.RegistroModificado(Instruccion, "");
        }

        /// <summary>
        /// Valores becomes the SET list and Consiciones the WHERE text. Both are inserted verbatim,
        /// and WHERE is always written, so a condition is required.
        /// </summary>
        public string Modificar(string Valores, string Consiciones)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "reportes SET " + Valores +" WHERE " + Consiciones;
            return clsAcceso.RegistroModificado(Instruccion, "");
        }

        /// <summary>
        /// Same as Modificar, for the report fields table.
        /// </summary>
        public string ModificarCampos(string Valores, string Condiciones)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "reportescampos SET " + Valores +" WHERE " + Condiciones;
            return clsAcceso.RegistroModificado(Instruccion, "");
        }

        /// <summary>
        /// Same as Modificar, for the report filters table.
        /// </summary>
        public string ModificarFiltros(string Valores, string Condiciones)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "reportesfiltros SET " + Valores + " WHERE " + Condiciones;
            return clsAcceso.RegistroModificado(Instruccion, "");
        }

        /// <summary>
        /// Deletes a report together with its fields and filters, which are matched through
        /// IdReporte. The child rows go first, then the report row, and only the last call's result
        /// is returned. Each DELETE is a separate call, so if a later one throws, this method does
        /// not undo the earlier deletions.
        /// </summary>
        public string Eliminar(string Id)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();

            try
            {
                // A fresh SqlParameter is created for each call because an ADO.NET parameter can
                // belong to only one command's parameter collection at a time.
                Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "reportescampos WHERE IdReporte=@Id";
                clsAcceso.RegistroModificado(Instruccion, "", new SqlParameter("@Id", Id));

                Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "reportesfiltros WHERE IdReporte=@Id";
                clsAcceso.RegistroModificado(Instruccion, "", new SqlParameter("@Id", Id));

                Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "reportes WHERE Id=@Id";
                return clsAcceso.RegistroModificado(Instruccion, "", new SqlParameter("@Id", Id));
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
        /// Removes a single field row by its own Id, leaving the report and its other fields in
        /// place.
        /// </summary>
        public string ELiminarCampos(string Id)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "reportescampos WHERE Id=@Id";

            try
            {
                return clsAcceso.RegistroModificado(Instruccion, "", new SqlParameter("@Id", Id));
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
        /// Removes a single filter row by its own Id.
        /// </summary>
        public string EliminarFiltros(string Id)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "reportesfiltros WHERE Id=@Id";

            try
            {
                return clsAcceso.RegistroModificado(Instruccion, "", new SqlParameter("@Id", Id));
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
        /// Runs a stored report definition with the user's date range, up to two extra filters and
        /// an optional ordering. It returns a DataSet with the main result, the optional sub-report
        /// result and a company header row. SubReporte receives the sub-report name stored on the
        /// report. IdReporte must match a row: Rows[0] is read before any check, so an unknown or
        /// empty id throws, and the error is rethrown as a plain Exception.
        /// </summary>
        public DataSet ReporteResultante(string IdReporte, string CondicionFecha, string FechaInicio, string FechaFin,
                                            string Condicion1, string Criterio1, string Valor1a, string Valor1b, string TipoCampo1,
                                            string Condicion2, string Criterio2, string Valor2a, string Valor2b, string TipoCampo2,
                                            string OrdenarPor, string FormaOrdenar, 
                                            string NombreReporte, out string SubReporte)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            Microsoft.Reporting.WebForms.ReportDataSource MyRDS = new Microsoft.Reporting.WebForms.ReportDataSource();
            DataTable dtConsulta = new DataTable();
            DataTable dtSubReporte = new DataTable();
            DataTable dtUnionReporte = new DataTable();
            DataTable dtConsulta2 = new DataTable();
            DataSet dset = new DataSet();
            string ConsultaSubReporte = "";
            string ConsultaUnionReporte = "";
            string TablaPrin = "";
            string TablaSub = "";
            string TablaUnion = "";
            string CampoPrin = "";
            string CampoSub = "";
            string CampoUnion = "";
            string CondicionesPrin = "";
            string CondicionesSub = "";
            string CondicionesUnion = "";
            string Agrupado = "";
            string AgrupadoSub = "";
            string AgrupadoUnion = "";
            string Orden = "";
            string ConsultaPrincipal = "";
            string SentenciaSubReporte = "";
            string SentenciaUnionReporte = "";
            string CondicionesUsuario = "";
            string CondicionesMostrar = "";
            
            try
            {
                // Reads the main report, then looks up the sub-report and union report by the
                // names stored in its SubReporte and UnionReporte columns. When no row matches,
                // the matching Id variable below stays empty and that part is skipped.
                Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportes WHERE Id=@IdReporte";
                dtConsulta = clsAcceso.RegistroConsultado(Instruccion, new SqlParameter("@IdReporte", IdReporte));

                Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportes WHERE Nombre=@Nombre";
                dtSubReporte = clsAcceso.RegistroConsultado(Instruccion, new SqlParameter("@Nombre", dtConsulta.Rows[0]["SubReporte"].ToString()));

                Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportes WHERE Nombre=@Nombre";
                dtUnionReporte = clsAcceso.RegistroConsultado(Instruccion, new SqlParameter("@Nombre", dtConsulta.Rows[0]["UnionReporte"].ToString()));

                // The caller gets the stored name even when no report with that name exists.
                SubReporte = dtConsulta.Rows[0]["SubReporte"].ToString();

                if (dtSubReporte.Rows.Count >0)
                ConsultaSubReporte = dtSubReporte.Rows[0]["Id"].ToString();

                if (dtUnionReporte.Rows.Count > 0)
                ConsultaUnionReporte = dtUnionReporte.Rows[0]["Id"].ToString();

                // Table and field text may hold placeholders such as [Valor1a]. Here they are
                // always replaced with ValorTexto("=", value), so they become quoted literals
                // whatever Criterio is chosen. For example, x'y becomes 'x''y'.
                if (IdReporte != "")
                {
                    TablaPrin = NombreTablas(dtConsulta.Rows[0]["Tablas"].ToString());
                    TablaPrin = TablaPrin.Replace("[FechaInicio]", ValorTexto("=", FechaInicio));
                    TablaPrin = TablaPrin.Replace("[FechaFin]", ValorTexto("=", FechaFin));
                    TablaPrin = TablaPrin.Replace("[Valor1a]", ValorTexto("=", Valor1a));
                    TablaPrin = TablaPrin.Replace("[Valor1b]", ValorTexto("=", Valor1b));
                    TablaPrin = TablaPrin.Replace("[Valor2a]", ValorTexto("=", Valor2a));
                    TablaPrin = TablaPrin.Replace("[Valor2b]", ValorTexto("=", Valor2b));

                    CampoPrin = NombreCampos(IdReporte);
                    CampoPrin = CampoPrin.Replace("[FechaInicio]", ValorTexto("=", FechaInicio));
                    CampoPrin = CampoPrin.Replace("[FechaFin]", ValorTexto("=", FechaFin));
                    CampoPrin = CampoPrin.Replace("[Valor1a]", ValorTexto("=", Valor1a));
                    CampoPrin = CampoPrin.Replace("[Valor1b]", ValorTexto("=", Valor1b));
                    CampoPrin = CampoPrin.Replace("[Valor2a]", ValorTexto("=", Valor2a));
                    CampoPrin = CampoPrin.Replace("[Valor2b]", ValorTexto("=", Valor2b));

                    // Stored conditions and grouping are kept raw at this point; their
                    // placeholders are filled further down depending on which filters the user
                    // set.
                    CondicionesPrin = dtConsulta.Rows[0]["Condiciones"].ToString();
                    Agrupado = dtConsulta.Rows[0]["Agrupado"].ToString();
                }

                // The sub-report gets the same placeholder treatment, but its field list comes
                // from its own Id.
                if (ConsultaSubReporte != "")
                {
                    TablaSub = NombreTablas(dtSubReporte.Rows[0]["Tablas"].ToString());
                    TablaSub = TablaSub.Replace("[FechaInicio]", ValorTexto("=", FechaInicio));
                    TablaSub = TablaSub.Replace("[FechaFin]", ValorTexto("=", FechaFin));
                    TablaSub = TablaSub.Replace("[Valor1a]", ValorTexto("=", Valor1a));
                    TablaSub = TablaSub.Replace("[Valor1b]", ValorTexto("=", Valor1b));
                    TablaSub = TablaSub.Replace("[Valor2a]", ValorTexto("=", Valor2a));
                    TablaSub = TablaSub.Replace("[Valor2b]", ValorTexto("=", Valor2b));

                    CampoSub = NombreCampos(ConsultaSubReporte);
                    CampoSub = CampoSub.Replace("[FechaInicio]", ValorTexto("=", FechaInicio));
                    CampoSub = CampoSub.Replace("[FechaFin]", ValorTexto("=", FechaFin));
                    CampoSub = CampoSub.Replace("[Valor1a]", ValorTexto("=", Valor1a));
                    CampoSub = CampoSub.Replace("[Valor1b]", ValorTexto("=", Valor1b));
                    CampoSub = CampoSub.Replace("[Valor2a]", ValorTexto("=", Valor2a));
                    CampoSub = CampoSub.Replace("[Valor2b]", ValorTexto("=", Valor2b));

                    CondicionesSub = dtSubReporte.Rows[0]["Condiciones"].ToString();
                    AgrupadoSub = dtSubReporte.Rows[0]["Agrupado"].ToString();
                }

                // The union report is prepared exactly like the sub-report, using its own Id for
                // fields.
                if (ConsultaUnionReporte != "")
                {
                    TablaUnion = NombreTablas(dtUnionReporte.Rows[0]["Tablas"].ToString());
                    TablaUnion = TablaUnion.Replace("[FechaInicio]", ValorTexto("=", FechaInicio));
                    TablaUnion = TablaUnion.Replace("[FechaFin]", ValorTexto("=", FechaFin));
                    TablaUnion = TablaUnion.Replace("[Valor1a]", ValorTexto("=", Valor1a));
                    TablaUnion = TablaUnion.Replace("[Valor1b]", ValorTexto("=", Valor1b));
                    TablaUnion = TablaUnion.Replace("[Valor2a]", ValorTexto("=", Valor2a));
                    TablaUnion = TablaUnion.Replace("[Valor2b]", ValorTexto("=", Valor2b));

                    CampoUnion = NombreCampos(ConsultaUnionReporte);
                    CampoUnion = CampoUnion.Replace("[FechaInicio]", ValorTexto("=", FechaInicio));
                    CampoUnion = CampoUnion.Replace("[FechaFin]", ValorTexto("=", FechaFin));
                    CampoUnion = CampoUnion.Replace("[Valor1a]", ValorTexto("=", Valor1a));
                    CampoUnion = CampoUnion.Replace("[Valor1b]", ValorTexto("=", Valor1b));
                    CampoUnion = CampoUnion.Replace("[Valor2a]", ValorTexto("=", Valor2a));
                    CampoUnion = CampoUnion.Replace("[Valor2b]", ValorTexto("=", Valor2b));

                    CondicionesUnion = dtUnionReporte.Rows[0]["Condiciones"].ToString();
                    AgrupadoUnion = dtUnionReporte.Rows[0]["Agrupado"].ToString();
                }

                // The date filter works in one of two modes. If any stored condition contains
                // [FechaInicio], both date placeholders are substituted into all three condition
                // texts. Otherwise CondicionFecha is treated as a column name and a CAST(... AS
                // DATE) BETWEEN clause is built for it.
                if (FechaInicio != "")
                {
                    if (CondicionesPrin.Contains("[FechaInicio]") || CondicionesSub.Contains("[FechaInicio]") || CondicionesUnion.Contains("[FechaInicio]"))
                    {
                        CondicionesPrin = CondicionesPrin.Replace("[FechaInicio]", ValorTexto("=", FechaInicio));
                        CondicionesSub = CondicionesSub.Replace("[FechaInicio]", ValorTexto("=", FechaInicio));
                        CondicionesUnion = CondicionesUnion.Replace("[FechaInicio]", ValorTexto("=", FechaInicio));
                        CondicionesPrin = CondicionesPrin.Replace("[FechaFin]", ValorTexto("=", FechaFin));
                        CondicionesSub = CondicionesSub.Replace("[FechaFin]", ValorTexto("=", FechaFin));
                        CondicionesUnion = CondicionesUnion.Replace("[FechaFin]", ValorTexto("=", FechaFin));
                        // This assignment starts the readable summary, so anything added to it
                        // before this point would be lost.
                        CondicionesMostrar ="ENTRE LA FECHA: " + ValorTexto("=", FechaInicio) + " Y " + ValorTexto("=", FechaFin);
                    }
                    else
                    {
                        // The user clause is validated against the main report's filters only.
                        // When DatoTablas answers "Error" for that lookup, CondicionesReporte
                        // returns the text unchanged.
                        CondicionesUsuario = CondicionesReporte(CondicionesUsuario, "Fecha", "", CondicionFecha, FechaInicio, FechaFin, IdReporte);

                        // A stored condition text gets the clause only when it already mentions
                        // the column. Each part is validated against its own report id.
                        if (CondicionesPrin.Contains(CondicionFecha))
                            CondicionesPrin = CondicionesReporte(CondicionesPrin, "Fecha", "", CondicionFecha, FechaInicio, FechaFin, IdReporte);

                        if (CondicionesSub.Contains(CondicionFecha))
                            CondicionesSub = CondicionesReporte(CondicionesSub, "Fecha", "", CondicionFecha, FechaInicio, FechaFin, ConsultaSubReporte);

                        if (CondicionesUnion.Contains(CondicionFecha))
                            CondicionesUnion = CondicionesReporte(CondicionesUnion, "Fecha", "", CondicionFecha, FechaInicio, FechaFin, ConsultaUnionReporte);
                    }
                }

                // A value of "0" or empty means no first filter was chosen.
                if (Condicion1 != "0" && Condicion1 != "")
                {
                    if (CondicionesPrin.Contains("[Valor1a]") || CondicionesSub.Contains("[Valor1a]") || CondicionesUnion.Contains("[Valor1a]"))
                    {
                        // The values are overwritten with their formatted form, so the summary
                        // shows the quoted values. The table and field substitutions above already
                        // used the raw values.
                        Valor1a = ValorTexto(Criterio1, Valor1a);
                        Valor1b = ValorTexto(Criterio1, Valor1b);

                        CondicionesPrin = CondicionesPrin.Replace("[Valor1a]", Valor1a);
                        CondicionesSub = CondicionesSub.Replace("[Valor1a]", Valor1a);
                        CondicionesUnion = CondicionesUnion.Replace("[Valor1a]", Valor1a);
                        CondicionesPrin = CondicionesPrin.Replace("[Valor1b]", Valor1b);
                        CondicionesSub = CondicionesSub.Replace("[Valor1b]", Valor1b);
                        CondicionesUnion = CondicionesUnion.Replace("[Valor1b]", Valor1b);
                        CondicionesMostrar += " VALOR: " + Valor1a + " - " + Valor1b;
                    }
                    else
                    {
                        // Otherwise Condicion1 is a column name, and TipoCampo1 picks date, text
                        // or other formatting inside CondicionesReporte.
                        CondicionesUsuario = CondicionesReporte(CondicionesUsuario, TipoCampo1, Criterio1, Condicion1, Valor1a, Valor1b, IdReporte);

                        if (CondicionesPrin.Contains(Condicion1))
                            CondicionesPrin = CondicionesReporte(CondicionesPrin, TipoCampo1, Criterio1, Condicion1, Valor1a, Valor1b, IdReporte);

                        if (CondicionesSub.Contains(Condicion1))
                            CondicionesSub = CondicionesReporte(CondicionesSub, TipoCampo1, Criterio1, Condicion1, Valor1a, Valor1b, ConsultaSubReporte);

                        if (CondicionesUnion.Contains(Condicion1))
                            CondicionesUnion = CondicionesReporte(CondicionesUnion, TipoCampo1, Criterio1, Condicion1, Valor1a, Valor1b, ConsultaUnionReporte);
                    }
                }

                // Same two modes as the first filter, applied to the second filter's values and
                // column.
                if (Condicion2 != "0" && Condicion2 != "")
                {
                    if (CondicionesPrin.Contains("[Valor2a]") || CondicionesSub.Contains("[Valor2a]") || CondicionesUnion.Contains("[Valor2a]"))
                    {
                        Valor2a = ValorTexto(Criterio2, Valor2a);
                        Valor2b = ValorTexto(Criterio2, Valor2b);

                        CondicionesPrin = CondicionesPrin.Replace("[Valor2a]", Valor2a);
                        CondicionesSub = CondicionesSub.Replace("[Valor2a]", Valor2a);
                        CondicionesUnion = CondicionesUnion.Replace("[Valor2a]", Valor2a);
                        CondicionesPrin = CondicionesPrin.Replace("[Valor2b]", Valor2b);
                        CondicionesSub = CondicionesSub.Replace("[Valor2b]", Valor2b);
                        CondicionesUnion = CondicionesUnion.Replace("[Valor2b]", Valor2b);
                        CondicionesMostrar += " VALOR: " + Valor2a + " - " + Valor2b;
                    }
                    else
                    {
                        CondicionesUsuario = CondicionesReporte(CondicionesUsuario, TipoCampo2, Criterio2, Condicion2, Valor2a, Valor2b, IdReporte);

                        if (CondicionesPrin.Contains(Condicion2))
                            CondicionesPrin = CondicionesReporte(CondicionesPrin, TipoCampo2, Criterio2, Condicion2, Valor2a, Valor2b, IdReporte);

                        if (CondicionesSub.Contains(Condicion2))
                            CondicionesSub = CondicionesReporte(CondicionesSub, TipoCampo2, Criterio2, Condicion2, Valor2a, Valor2b, ConsultaSubReporte);

                        if (CondicionesUnion.Contains(Condicion2))
                            CondicionesUnion = CondicionesReporte(CondicionesUnion, TipoCampo2, Criterio2, Condicion2, Valor2a, Valor2b, ConsultaUnionReporte);
                    }
                }

                // User conditions are ANDed onto the main query's stored conditions. For example,
                // stored "Activo=1" and user "Total > '5'" give "WHERE Activo=1 AND Total > '5'".
                if (CondicionesPrin != "")
                {
                    CondicionesPrin = "WHERE " + CondicionesPrin;

                    if (CondicionesUsuario != "")
                        CondicionesPrin += " AND " + CondicionesUsuario;
                }
                else
                {
                    if (CondicionesUsuario != "")
                        CondicionesPrin += "WHERE " + CondicionesUsuario;
                }

                // The sub-report gets only its own stored conditions, with no user conditions
                // added.
                if (CondicionesSub != "")
                    CondicionesSub = "WHERE " + CondicionesSub;

                // The union query receives the same user conditions as the main query, so both
                // halves of the UNION are filtered alike.
                if (CondicionesUnion != "")
                {
                    CondicionesUnion = "WHERE " + CondicionesUnion;

                    if (CondicionesUsuario != "")
                        CondicionesUnion += " AND " + CondicionesUsuario;
                }
                else
                {
                    if (CondicionesUsuario != "")
                        CondicionesUnion += "WHERE " + CondicionesUsuario;
                }

                // Adds the user clauses to the readable summary that goes into the Empresas table.
                CondicionesMostrar = CondicionesMostrar + " " + CondicionesUsuario;

                if (Agrupado != "")
                    Agrupado = " GROUP BY " + Agrupado + " ";

                if (AgrupadoSub != "")
                    AgrupadoSub = " GROUP BY " + AgrupadoSub + " ";

                if (AgrupadoUnion != "")
                    AgrupadoUnion = " GROUP BY " + AgrupadoUnion + " ";

                // An OrdenarPor of "0" means no ordering was chosen. A "Tabla." prefix is turned
                // into the session table prefix, just as in table and field text.
                if (OrdenarPor != "0")
                {
                    Orden = OrdenarPor + " " + FormaOrdenar;
                    Orden = Orden.Replace("Tabla.", Session["Rfc"].ToString() + Session["Sucursal"].ToString());
                    Orden = " ORDER BY " + Orden;
                }

                // NombreCampos returns "SELECT ... " and NombreTablas returns "FROM ... ", each
                // with a trailing space, and Agrupado starts with a space. The pieces can
                // therefore be joined directly.
                ConsultaPrincipal = CampoPrin + TablaPrin + CondicionesPrin + Agrupado;
                SentenciaSubReporte = CampoSub + TablaSub + CondicionesSub + AgrupadoSub;
                SentenciaUnionReporte = CampoUnion + TablaUnion + CondicionesUnion + AgrupadoUnion;

                // Turns SQL text into the Spanish wording shown on the report. For example,
                // "CAST(Fecha AS DATE) BETWEEN 'a' AND 'b'" becomes "Fecha ENTRE ''a'' Y ''b''".
                // Inside the literal at the Empresas query this reads back as Fecha ENTRE 'a' Y
                // 'b'.
                CondicionesMostrar = CondicionesMostrar.Replace("WHERE","");
                CondicionesMostrar = CondicionesMostrar.Replace("BETWEEN", "ENTRE");
                CondicionesMostrar = CondicionesMostrar.Replace("AND", "Y");
                CondicionesMostrar = CondicionesMostrar.Replace("OR", "O");
                CondicionesMostrar = CondicionesMostrar.Replace("LIKE", "=");
                CondicionesMostrar = CondicionesMostrar.Replace("%", "");
                // Single quotes are doubled because CondicionesMostrar is embedded inside a quoted
                // string literal in the Empresas query.
                CondicionesMostrar = CondicionesMostrar.Replace("'", "''");
                CondicionesMostrar = CondicionesMostrar.Replace("CAST(", "");
                CondicionesMostrar = CondicionesMostrar.Replace(" AS DATE)", "");

                // The sub-report runs as its own query, on a connection from ConexionBD, into the
                // table SubReporte.
                if (ConsultaSubReporte != "")
                {
                    SqlDataAdapter daSub = new SqlDataAdapter(SentenciaSubReporte, clsAcceso.ConexionBD());
                    daSub.Fill(dset, "SubReporte");
                }

                // The UNION is added before ORDER BY, so the ordering applies to the combined
                // rows. Both SELECT lists must agree in column count and compatible types.
                if (ConsultaUnionReporte != "")
                    ConsultaPrincipal = ConsultaPrincipal + " UNION " + SentenciaUnionReporte;

                ConsultaPrincipal = ConsultaPrincipal + Orden;

                // The main result goes into the table ReportePrincipal, the name the report's data
                // source is expected to read.
                SqlDataAdapter daEscritorio = new SqlDataAdapter(ConsultaPrincipal, clsAcceso.ConexionBD());
                daEscritorio.Fill(dset, "ReportePrincipal");
                // Builds the header row: user name, summary and report name as literal columns,
                // followed by every column of the company row. This query uses the
                // l15ConexionBDGeneral connection string rather than ConexionBD.
                Instruccion = "SELECT '" + Convert.ToString(Session["Usuario"]).Replace("'", "''") + "' AS Usuario, '" + CondicionesMostrar + "' AS Condiciones, " +
                              "'" + (NombreReporte ?? "").Replace("'", "''") + "' AS NombreReporte, * FROM empresas WHERE Id=" + Session["IdEmpresa"];
                SqlDataAdapter daEmpresa = new SqlDataAdapter(Instruccion, ConfigurationManager.ConnectionStrings["l15ConexionBDGeneral"].ConnectionString);
                daEmpresa.Fill(dset, "Empresas");

                return dset;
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
        /// Prefixes "FROM " and maps the logical "Tabla." prefix onto the session's tables. With
        /// Rfc "ABC" and Sucursal "01", "Tabla.ventas" becomes "FROM ABC01ventas ". Empty input
        /// stays empty.
        /// </summary>
        protected string NombreTablas(string Tabla)
        {
            string Tablas = Tabla;
            if (Tablas != "") Tablas = "FROM " + Tablas + " ";
            Tablas = Tablas.Replace("Tabla.", Session["Rfc"].ToString() + Session["Sucursal"].ToString());

            return Tablas;
        }

        /// <summary>
        /// Joins each field row as "Campo AS Alias", separated by commas. Rows (Tabla.ventas.Total,
        /// Total) and (Nombre, Cliente) give "SELECT ABC01ventas.Total AS Total,Nombre AS Cliente
        /// ". There is no ORDER BY, so column order follows the order the rows come back in. No
        /// rows gives an empty string.
        /// </summary>
        protected string NombreCampos(string IdReporte)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            DataTable dtConsulta = new DataTable();
            string Campos = "";

            Instruccion = "SELECT Campo,Alias FROM " + Session["Rfc"] + Session["Sucursal"] + "reportescampos WHERE IdReporte=@IdReporte";
            dtConsulta = clsAcceso.RegistroConsultado(Instruccion, new SqlParameter("@IdReporte", IdReporte));

            foreach (DataRow row in dtConsulta.Rows)
            {
                if (Campos != "") Campos += ",";
                Campos += row["Campo"] + " AS " + row["Alias"]; 
            }

            Campos = Campos.Replace("Tabla.", Session["Rfc"].ToString() + Session["Sucursal"].ToString());
            if (Campos != "") Campos = "SELECT " + Campos + " ";

            return Campos;
        }

        /// <summary>
        /// Appends one clause for column Condicion to the given text, joined with AND. The column
        /// must first be found among the filters registered for IdReporte. Text with the LIKE OR
        /// criterion, column Nombre and value "a b" adds "(Nombre LIKE '%a%' OR Nombre LIKE
        /// '%b%')".
        /// </summary>
        protected string CondicionesReporte(string CondicionesUsuario, string TipoCampo, string Criterio, string Condicion, string Valora, string Valorb, string IdReporte)
        {
            clsAccesoDatos clsAcceso = new clsAccesoDatos();
            string Consulta; 
            string Verificar;

            Consulta = "SELECT Campo FROM " + Session["Rfc"] +  Session["Sucursal"]  + "reportesfiltros WHERE Campo=@Campo AND IdReporte=@IdReporte"; 
            // Passes an empty string instead of null so the @Campo parameter always carries a
            // value.
            Verificar = clsAcceso.DatoTablas(Consulta, new SqlParameter("@Campo", Condicion ?? ""), new SqlParameter("@IdReporte", IdReporte));
            if (Verificar == "Error") return CondicionesUsuario;
 

             if (CondicionesUsuario!="") CondicionesUsuario+=" AND ";

             if(TipoCampo=="Fecha")
             {
                 // Date fields ignore Criterio and always use BETWEEN on the date part of the
                 // column with both values.
                 CondicionesUsuario = CondicionesUsuario + "CAST(" + Condicion + " AS DATE) BETWEEN " + ValorTexto("=", Valora) + " AND " + ValorTexto("=", Valorb);
             }
             else if(TipoCampo=="Texto")
             {
                 if(Criterio=="BETWEEN")
                 {
                     CondicionesUsuario=CondicionesUsuario+Condicion+" "+Criterio+" "+ValorTexto(Criterio,Valora)+" AND "+ValorTexto(Criterio,Valorb);
                 }
                 else if(Criterio=="LIKE OR" || Criterio == "LIKE AND")
                 {
                     // ValorTexto writes [] where the column goes, and this replaces it with the
                     // column name.
                     CondicionesUsuario = CondicionesUsuario + ValorTexto(Criterio, Valora).Replace("[]", Condicion );
                 }
                 else
                 {
                      CondicionesUsuario = CondicionesUsuario + Condicion + " " + Criterio + " " + ValorTexto(Criterio, Valora);
                 }
             }
             else
             {
                 // Any other field type is formatted like text without the LIKE OR/AND cases, so a
                 // number is still written as a quoted literal, for example Total > '5'.
                 if(Criterio=="BETWEEN")
                 {
                     CondicionesUsuario = CondicionesUsuario + Condicion + " " + Criterio + " " + ValorTexto(Criterio, Valora) + " AND " + ValorTexto(Criterio, Valorb);
                 }
                 else
                 {
                      CondicionesUsuario = CondicionesUsuario + Condicion + " " + Criterio + " " + ValorTexto(Criterio, Valora);
                 }
             }

             return CondicionesUsuario;
        }

        /// <summary>
        /// Doubles single quotes and then shapes the value for the criterion. IN with "a b c" gives
        /// "('a','b','c')", LIKE gives '%v%', and any other criterion gives 'v'. Spaces split the
        /// value into items for IN and LIKE OR/AND. With a null Valor, the default case yields ''
        /// and the IN and LIKE OR/AND cases throw NullReferenceException.
        /// </summary>
        protected string ValorTexto(string Criterio, string Valor)
        {
            string CondicionCampo = "";

            if (Valor != null) Valor = Valor.Replace("'", "''");

            if (Criterio == "IN")
                CondicionCampo = "('" + Valor.Replace(" ", "','") + "')";
            else if (Criterio == "LIKE")
                CondicionCampo = "'%" + Valor + "%'";
            else if (Criterio == "LIKE OR")
                CondicionCampo = "([] LIKE '%" + Valor.Replace(" ", "%' OR [] LIKE '%") + "%')";
            else if (Criterio == "LIKE AND")
                CondicionCampo = "([] LIKE '%" + Valor.Replace(" ", "%' AND [] LIKE '%") + "%')";
            else
                CondicionCampo = "'" + Valor + "'";

            return CondicionCampo;
        }

        /// <summary>
        /// Returns the last statement built, with every single quote removed. It throws if no
        /// method has set Instruccion yet.
        /// </summary>
        public string ConsultaSQL()
        {
            return Instruccion.Replace("'", ""); ;
        }

        #endregion 
    }
}

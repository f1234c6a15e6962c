/*
 * Shows a document or report in a ReportViewer, chosen by query-string values read on the first
 * request only. Mostrar=false has clsImprimirReporte create a PDF, and Mostrar=true binds a report
 * definition supplied as bytes. Otherwise Reportes=true runs a user-built report through
 * clsReportes. Mostrar=ZIP is checked separately and sends a file table kept in session to
 * DescargaArchivo. Report tables are held in a field so the subreport handler can reach the
 * SubReporte table.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using BririRen.galnorel.sistema.clases ;
using System.Net.Mail;
using Microsoft.Reporting.WebForms;


namespace BririRen.galnorel.sistema
{
    public partial class imprimirpantalla : System.Web.UI.Page
    {
        /// <summary>
        /// Shared between the custom-report branch and LlenarSubreportProcessingEventHandler.
        /// </summary>
        private DataSet TablasReporte = new DataSet();

        protected void Page_Load(object sender, EventArgs e)
        {
			if (!IsPostBack)
                this.MostrarDatos();
        }

        protected void MostrarDatos()
        {
            clsImprimirReporte nImprimirReporte = new clsImprimirReporte();
            clsMostrarCFDI nMostrarCFDI = new clsMostrarCFDI();
            String wError = "";
            
            String wDocumento = Request.QueryString["Documento"];
            String wId = Request.QueryString["Id"];
            String wIdCuenta = Request.QueryString["IdCuenta"];
            String wFormato = Request.QueryString["Formato"];
            String wTipoDts = Request.QueryString["TipoDts"];
            String wMostrar = Request.QueryString["Mostrar"];

            String wReportes = Request.QueryString["Reportes"];

            Byte[] wArregloReporte;

            DataSet Registros = new DataSet();

            try
            {
                if (wMostrar == "false")
                    nImprimirReporte.CrearPDF(wDocumento, wId, wTipoDts, wIdCuenta, wFormato, "");
                else if (wMostrar == "true")
                {
                    // Invoices and credit notes, capitalized or not, go through clsMostrarCFDI,
                    // and other documents go through clsImprimirReporte. Both return data tables
                    // and the definition bytes in wArregloReporte.
                    if (wDocumento == "Factura" || wDocumento == "factura" || wDocumento == "Credito" || wDocumento == "credito")
                        Registros = nMostrarCFDI.Mostrar(out wError, wId, out wArregloReporte, wDocumento, wFormato, "");
                    else
                        Registros = nImprimirReporte.Mostrar(out wError, wId, out wArregloReporte, wDocumento, wTipoDts, wIdCuenta, wFormato);
                    // The definition loads from memory, and the sources are cleared first so each
                    // returned table is bound once under its TableName, which the definition's
                    // datasets must match.
                    MemoryStream reportDefinition = new MemoryStream(wArregloReporte);
                    this.ReportViewer1.LocalReport.LoadReportDefinition(reportDefinition);

                    this.ReportViewer1.LocalReport.DataSources.Clear();
                    this.ReportViewer1.LocalReport.DisplayName = wDocumento;

                    foreach (DataTable Registro in Registros.Tables)
                    {
                        this.ReportViewer1.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource(Registro.TableName, Registro));
                    }
                }
                else if (wReportes == "true")
                {
                    // Reached only when Mostrar is neither 'false' nor 'true'; the date range, two
                    // filters, ordering and list values pass to clsReportes unchanged.
                    String Lista = "";
                    String wRId = Request.QueryString["RId"];
                    String wCFecha = Request.QueryString["CFecha"];
                    String wFechaI= Request.QueryString["FechaI"];
                    String wFechaF= Request.QueryString["FechaF"];
                    String wCampo1 = Request.QueryString["Campo1"];
                    String wCriterio1 = Request.QueryString["Criterio1"];
                    String wValor1a = Request.QueryString["Valor1a"];
                    String wValor1b = Request.QueryString["Valor1b"];
                    String wTCampo1 = Request.QueryString["TCampo1"];
                    String wCampo2 = Request.QueryString["Campo2"];
                    String wCriterio2 = Request.QueryString["Criterio2"];
                    String wValor2a = Request.QueryString["Valor2a"];
                    String wValor2b = Request.QueryString["Valor2b"];
                    String wTCampo2 = Request.QueryString["TCampo2"];
                    String wCampoO = Request.QueryString["CampoO"];
                    Lista = Request.QueryString["Lista"];

                    String wRReporte = Request.QueryString["RReporte"];
                    String wFormaO = Request.QueryString["FormaO"];

                    clsReportes nReportes = new clsReportes();

                    String wSubReporte = "";

                    try
                    {
                        this.ReportViewer1.LocalReport.DataSources.Clear();
                        // Here the definition is a path taken from RReporte.
                        this.ReportViewer1.LocalReport.ReportPath = wRReporte;
                        TablasReporte = nReportes.ReporteResultante(wRId, wCFecha,
                            wFechaI, wFechaF, wCampo1, wCriterio1, wValor1a, wValor1b, wTCampo1,
                            wCampo2, wCriterio2, wValor2a, wValor2b, wTCampo2, wCampoO, wFormaO, Lista, out wSubReporte);
                        // The handler is attached only when ReporteResultante names a subreport.
                        if (wSubReporte != "")
                            this.ReportViewer1.LocalReport.SubreportProcessing += LlenarSubreportProcessingEventHandler;

                        foreach (DataTable Registro in TablasReporte.Tables)
                        {
                            this.ReportViewer1.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource(Registro.TableName, Registro));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failure messages are matched by substring to add a hint: a quoted '<'
                        // suggests missing dates or filters, 'ORDER' an unusable ordering, and
                        // 'Referencia a objeto' no report chosen. The raw message always follows
                        // the hint.
                        if (ex.Message.Contains("'<'"))
                            LblError.Text = "No indico las Fechas o un filtro para este reporte. " + ex.Message;
                        else if (ex.Message.Contains("ORDER"))
                            LblError.Text = "Elija otra opcion de ordenamiento para este reporte. " + ex.Message;
                        else if (ex.Message.Contains("Referencia a objeto"))
                            LblError.Text = "Seleccione el reporte que desea ver. " + ex.Message;
                        else
                            LblError.Text = ex.Message;
                    }
                }
                // Runs whenever Mostrar is 'ZIP'. The TablaZIP session entry must exist, and it is
                // cleared right after being read so a later request cannot reuse it.
                if (wMostrar == "ZIP")
                {
                    DataTable TablaArchivos = nImprimirReporte.DeserializarTablaArchivos(out wError, Session["TablaZIP"].ToString());
                    Session["TablaZIP"] = null;
                    nImprimirReporte.DescargaArchivo(out wError, TablaArchivos);
                }
            }
            catch (Exception ex)
            {
                // Other failures, such as a missing TablaZIP entry or missing definition bytes,
                // end up as text in LblError rather than an error page.
                LblError.Text = ex.Message;
            }
        }

        /// <summary>
        /// Gives each subreport the SubReporte table under the name ReportePrincipal. If
        /// TablasReporte has no such table, the indexer returns null and a null source is added.
        /// </summary>
        private void LlenarSubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e)
        {
            DataTable TablaReportePrincipal = TablasReporte.Tables["SubReporte"];
            e.DataSources.Add(new ReportDataSource("ReportePrincipal", TablaReportePrincipal));
        }
    }
}

/*
 * Shows a report built from criteria that an earlier page leaves in session, and exports it on
 * postback. The first request reads those values, runs Validar, points ReportViewer1 at the report
 * file, asks clsReportes.ReporteResultante for a DataSet and binds each of its tables to the
 * viewer. Later postbacks skip that step and use the posted event target to pick an XML, PDF or
 * Excel export. TablasReporte is the state shared between building the report and the subreport
 * callback.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Microsoft.Reporting.WebForms;

using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    public partial class reportesejecutar : System.Web.UI.Page
    {
        /// <summary>
        /// Filled by ReporteEjecutar and read by the subreport handler while the report renders.
        /// Each request gets a new page instance, so on postbacks this DataSet stays empty because
        /// ReporteEjecutar is not called then.
        /// </summary>
        private DataSet TablasReporte = new DataSet();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ReporteEjecutar();
            }
            else
            {
                // Compares the posted __EVENTTARGET field (the Page constant postEventSourceID)
                // with the three export names; any other postback exports nothing.
                if (Request.Form[postEventSourceID] == "Xml")
                {
                    CrearXml();
                }
                else if (Request.Form[postEventSourceID] == "Pdf")
                {
                    CrearPdf();
                }
                else if (Request.Form[postEventSourceID] == "Excel")
                {
                    CrearExcel();
                }
                // Runs on every postback, whether or not an export ran.
                InstruccionJavaScript.Text = "";
            }
        }

        protected void ReporteEjecutar()
        {
            string SubReporte = "";
            string FechaInicio="";
            string FechaFin = "";
            string Campo1="";
            string TipoCampo1 = "";
            string Criterio1 = "";
            string Valor1a = "";
            string Valor1b = "";
            string Campo2 = "";
            string TipoCampo2 = "";
            string Criterio2 = "";
            string Valor2a = "";
            string Valor2b = "";
            string CampoOrdenamiento = "";
            string FormaOrdenamiento = "";
            string IdReporte = "";
            string NombreReporte = "";
            string RutaFisica = "";
            string CampoFecha = "";

            try
            {
                // A missing session key makes ToString throw. The catch below then reports the
                // error and stops before any report is built.
                FechaInicio = Session["ReporteFechaInicio"].ToString();
                FechaFin = Session["ReporteFechaFin"].ToString();
                Campo1 = Session["ReporteCampo1"].ToString();
                TipoCampo1 = Session["ReporteTipoCampo1"].ToString();
                Criterio1 = Session["ReporteCriterio1"].ToString();
                Valor1a = Session["ReporteValor1a"].ToString();
                Valor1b = Session["ReporteValor1b"].ToString();
                Campo2 = Session["ReporteCampo2"].ToString();
                TipoCampo2 = Session["ReporteTipoCampo2"].ToString();
                Criterio2 = Session["ReporteCriterio2"].ToString();
                Valor2a = Session["ReporteValor2a"].ToString();
                Valor2b = Session["ReporteValor2b"].ToString();
                CampoOrdenamiento = Session["ReporteCampoOrdenamiento"].ToString();
                FormaOrdenamiento = Session["ReporteFormaOrdenamiento"].ToString();
                IdReporte = Session["ReporteIdReporte"].ToString();
                NombreReporte = Session["ReporteNombreReporte"].ToString();
                RutaFisica = Session["ReporteRutaFisica"].ToString();
                CampoFecha = Session["ReporteCampoFecha"].ToString();
                
            }
            catch (Exception ex)
            {
                LblError.Text = "Una variable no pudo ser asignada. " + ex.Message;
                return;
            }
            

            // Validar gets copies of the strings. Its change of empty numeric values to "0" does
            // not reach the values passed on to ReporteResultante, which still receives the empty
            // strings.
            if (Validar(RutaFisica, FechaInicio, FechaFin, Campo1, TipoCampo1, Valor1a, Valor1b, Campo2, TipoCampo2, Valor2a, Valor2b))
            {
                clsReportes Reportes = new clsReportes();

                try
                {
                    ReportViewer1.LocalReport.DataSources.Clear();
                    // The session holds only the file name: "x.rdlc" becomes
                    // "galnorel\sistema\reportes\x.rdlc".
                    RutaFisica = "galnorel\\sistema\\reportes\\" + RutaFisica;
                    ReportViewer1.LocalReport.ReportPath = RutaFisica;                    

                    TablasReporte = Reportes.ReporteResultante(IdReporte, CampoFecha, FechaInicio, FechaFin, 
                        Campo1, Criterio1, Valor1a, Valor1b, TipoCampo1, Campo2, Criterio2, Valor2a, Valor2b, TipoCampo2,
                        CampoOrdenamiento, FormaOrdenamiento, NombreReporte, out SubReporte);

                    // The handler is attached only when ReporteResultante returns a non-empty
                    // subreport name through its out parameter. The handler never uses that name
                    // and always reads the table "SubReporte".
                    if (SubReporte != "")
                        ReportViewer1.LocalReport.SubreportProcessing += new SubreportProcessingEventHandler(LlenarSubreportProcessingEventHandler);

                    // Each data source is named after its table, so the table names must match the
                    // dataset names declared in the report definition.
                    foreach( DataTable MiTabla in TablasReporte.Tables)
                        ReportViewer1.LocalReport.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource(MiTabla.TableName, MiTabla));                    

                }
                catch (Exception ex)
                {
                    // Sorts errors by substrings of the exception text; the last test matches the
                    // Spanish runtime's null-reference message. The original message is always
                    // appended to the hint.
                    if (ex.Message.Contains("'<'"))
                        LblError.Text = "No indico las Fechas o un filtro para este reporte. " + ex.Message;
                    else if (ex.Message.Contains("ORDER"))
                        LblError.Text = "Elija otra opcion de ordenamiento para este reporte. " + ex.Message;
                    else if (ex.Message.Contains("Referencia a objeto"))
                        LblError.Text = "Seleccione el reporte que desea ver. " + ex.Message;
                    else          
                        LblError.Text = ex.Message;
                }
                finally
                {
                }
            }
        }

        private void LlenarSubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e)
        {            
            // The DataTableCollection name indexer returns null when there is no "SubReporte"
            // table, so a null source would then be added. "ReportePrincipal" must match the
            // dataset name inside the subreport.
            DataTable TablaSubReporte = TablasReporte.Tables["SubReporte"];
            e.DataSources.Add(new ReportDataSource("ReportePrincipal", TablaSubReporte));
        }

        protected bool Validar(string RutaFisica, string FechaInicio, string FechaFin, string Campo1, string TipoCampo1, string Valor1a, string Valor1b, string Campo2, string TipoCampo2, string Valor2a, string Valor2b)
        {
            LblError.Text = "";
            // Dates must be given as a pair: both empty or both set.
            if (RutaFisica == "")
            {
                LblError.Text = "No seleccionaste un reporte, regresa a la ventana anterior y seleccionalo";
                return false;
            }
            else if (FechaInicio == "" && FechaFin != "")
            {
                LblError.Text = "Indica la primera fecha tambien.";
                return false;
            }
            else if (FechaInicio != "" && FechaFin == "")
            {
                LblError.Text = "Indica la segunda fecha tambien.";
                return false;
            }

            int ValorNumerico;
            // Numeric checks run only when a field other than "0" is chosen and its type is
            // "Numero"; empty values count as 0. int.TryParse rejects "12.5" and values outside
            // the int range, so either one fails validation.
            if (Campo1 != "0" && TipoCampo1 == "Numero")
            {
                if (Valor1a == "")
                    Valor1a = "0";

                if (!int.TryParse(Valor1a, out ValorNumerico))
                {
                    LblError.Text = "El valor indicado en la condicion debe ser numerico.";
                    return false;
                }

                if (Valor1b == "")
                    Valor1b = "0";

                if (!int.TryParse(Valor1b, out ValorNumerico))
                {
                    LblError.Text = "El valor indicado en la condicion debe ser numerico.";
                    return false;
                }
            }

            if (Campo2 != "0" && TipoCampo2 == "Numero")
            {
                if (Valor2a == "")
                    Valor2a = "0";

                if (!int.TryParse(Valor2a, out ValorNumerico))
                {
                    LblError.Text = "El valor indicado en la condicion debe ser numerico.";
                    return false;
                }

                if (Valor2b == "")
                    Valor2b = "0";

                if (!int.TryParse(Valor2b, out ValorNumerico))
                {
                    LblError.Text = "El valor indicado en la condicion debe ser numerico.";
                    return false;
                }
            }
            // Text or date conditions reach this point without any check of their values.
            return true;
        }

        /// <summary>
        /// Ejecuta la Descarga del documento en formato xml cuando el objeto Descargarxml es detectado en la pagina
        /// </summary>
        protected void CrearXml()
        {
            string APP_MensajeInterno = "";
            string PK_id = Session["ReporteIdReporte"].ToString();
            clsExportarDatos ExportarDatos = new clsExportarDatos();
            // The message returned by Exportar is discarded here, unlike the PDF and Excel
            // exports, which show theirs in LblError.
            ExportarDatos.Exportar(out APP_MensajeInterno, "reportes", PK_id, "");
        }

        /// <summary>
        /// Ejecuta la Descarga del documento en formato pdf cuando el objeto Descargarpdf es detectado en la pagina
        /// </summary>
        protected void CrearPdf()
        {
            string APP_MensajeInterno = "";
            string NombreReporte = Session["ReporteNombreReporte"].ToString();

            clsImprimir Ejecutor = new clsImprimir();
            // Passes the viewer's LocalReport as it stands on this postback; ReporteEjecutar is
            // not run again first.
            Ejecutor.DescargarPDF(out APP_MensajeInterno, ReportViewer1.LocalReport, NombreReporte);            
            LblError.Text = APP_MensajeInterno;
        }

        /// <summary>
        /// Ejecuta la Descarga del documento en formato Excel cuando el objeto Descargarxls es detectado en la pagina
        /// </summary>
        protected void CrearExcel()
        {
            string APP_MensajeInterno = "";
            string NombreReporte = Session["ReporteNombreReporte"].ToString();

            clsImprimir Ejecutor = new clsImprimir();
            // Same as CrearPdf except that it calls DescargarXLS; the report name from session is
            // passed to it with the report.
            Ejecutor.DescargarXLS(out APP_MensajeInterno, ReportViewer1.LocalReport, NombreReporte);
            LblError.Text = APP_MensajeInterno;
        }
    }
}

/*
 * Shows a document chosen by the Id and Listado query values in a report viewer, then prints it,
 * exports it to PDF, opens it in a separate window or emails it. MostrarDocumento loads the data
 * and report definition; Imprimir, Enviar and Impresoras run on later postbacks. The page reads
 * and writes per-user configuration keys such as "Impresora.u1.Factura" to remember the chosen
 * printer and print type. It also keeps the issuer's RFC in Session for Enviar. The "Corte"
 * listing follows its own path throughout and cannot be emailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Printing;
using Microsoft.Reporting.WebForms;
using System.Data;
using System.IO;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    public partial class mostrar : System.Web.UI.Page
    {
        /// <summary>
        /// On the first request it asks the client for its printer list and renders the document.
        /// Later postbacks are routed by the form value stored under postEventSourceID.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
            string Listado = Request.QueryString["Listado"];
            //Si es la primera vez que se carga la página...            
            if (!(IsPostBack))
            {
                // Registers a startup call to the client function ListaImpresoras; the printer
                // names are read later by Impresoras from VarListaImpresoras.
                InicializarLista();
                MostrarDocumento();
                // The key is built as "Impresora." + user + "." + listing, so each user keeps a
                // separate printer for each listing.
                string ImpresoraPredeterminada = Acceso.DatoConfiguracion("Impresora." + Session["Usuario"].ToString() + "." + Listado);
                for (int i=0;i<CmbImpresora.Items.Count;i++)
                {
                    // The saved name is matched against item text. Items added by Impresoras have
                    // the same text and value, so setting SelectedValue to the name selects that
                    // item.
                    if (ImpresoraPredeterminada == CmbImpresora.Items[i].Text)
                        CmbImpresora.SelectedValue = ImpresoraPredeterminada;
                }
            }
            //Si es un postback, es porque se va a imprimir o en su defecto a enviar el email...
            else
            {
                // A postback whose event source is none of these three names only rebuilds the
                // page, with no extra action.
                if (Request.Form[postEventSourceID] == "ListarImpresoras")
                    Impresoras();
                else if (Request.Form[postEventSourceID] == "Imprimir")
                    Imprimir();
                else if (Request.Form[postEventSourceID] == "Enviar")
                    Enviar();
            }
        }

        /// <summary>
        /// Función que consulta a la base de datos el documento correspondiente y genera su gráfico
        /// </summary>
        protected void MostrarDocumento(string Previa = "")
        {
            // Previa is passed unchanged to the report builder; the vista previa button passes
            // "Previa".
            clsImprimirReporte Mostrar = new clsImprimirReporte();
            clsAccesoDatos Acceso = new clsAccesoDatos();
            clsMostrarCFDI Reporte = new clsMostrarCFDI();
            ReportDataSource Fuente = new ReportDataSource();
            DataSet TablasReporte = new DataSet();
            string Id = Request.QueryString["Id"];
            string Listado = Request.QueryString["Listado"];
            VarListado.Value = Request.QueryString["Listado"];
            string Error;
            byte[] DefinicionReporte;
            //Visualizamos la página para imprimir la página en cuestión            
            string ImpresoraPredeterminada = Acceso.DatoConfiguracion("Impresora." + 
                                                                       Session["Usuario"].ToString() + "." +
                                                                       Listado);
            for (int i=0; i<CmbImpresora.Items.Count; i++)
            {
                if (ImpresoraPredeterminada == CmbImpresora.Items[i].Text)
                    CmbImpresora.SelectedValue = ImpresoraPredeterminada;
            }
            // Restores the saved print type before building the report, because the report is
            // built with CmbTipoImpresion.SelectedValue.
            string PredeterminadoImpresion = Acceso.DatoConfiguracion("Impresion." +
                                                                       Session["Usuario"].ToString() + "." +
                                                                       Listado);
            for (int i=0; i<CmbTipoImpresion.Items.Count; i++)
            {
                if (CmbTipoImpresion.Items[i].Value == PredeterminadoImpresion)
                    CmbTipoImpresion.SelectedValue = PredeterminadoImpresion;
            }
            // Regular listings go through clsMostrarCFDI. "Corte" goes through clsImprimirReporte
            // with the fixed report name "CorteCaja".
            if (Listado != "Corte")
                TablasReporte = Reporte.Mostrar(out Error, Id, out DefinicionReporte, Listado, CmbTipoImpresion.SelectedValue, Previa);
            else
            {
                TablasReporte = Mostrar.Mostrar(out Error, Id, out DefinicionReporte, "CorteCaja", "Corte", "", CmbTipoImpresion.SelectedValue);
                // A cash cut cannot be emailed, so the send row is hidden.
                PnlEnviar.Visible = false;
            }
            //Si no hubo errores al extraer los datos necesarios, se procede a poner el resultado en el reporteador
            if (Error == "")
            {                
                try
                {
                    // DefinicionReporte holds the report definition as bytes; it is loaded from
                    // memory, not from a file path.
                    MemoryStream MemoriaReporte = new MemoryStream(DefinicionReporte);
                    ReportViewer1.LocalReport.LoadReportDefinition(MemoriaReporte);
                    // The sources are cleared first so that tables from an earlier render, for
                    // example after a print type change, do not stay attached.
                    ReportViewer1.LocalReport.DataSources.Clear();
                    // Each DataTable is registered under its own TableName, so table names must
                    // match the dataset names in the report definition.
                    foreach (DataTable Tabla in TablasReporte.Tables)
                            ReportViewer1.LocalReport.DataSources.Add(
                                new Microsoft.Reporting.WebForms.ReportDataSource(Tabla.TableName, Tabla));
                    // The issuer RFC is taken from the first row of the "Emisor" table and kept in
                    // Session, because Enviar reads it on a later postback.
                    if (Listado != "Corte")
                        Session["RfcEmisor"] = TablasReporte.Tables["Emisor"].Rows[0]["Rfc"].ToString();
                }
                catch (Exception ex)
                {
                    LblError.Text = ex.Message + ex.InnerException;
                }
                if (Listado != "Corte")
                {
                    try
                    {
                        // Prefills the recipient from DatosAddenda. If that table, row or column
                        // is missing, the exception is swallowed and the textbox keeps its current
                        // text.
                        TxtCorreo.Text = TablasReporte.Tables["DatosAddenda"].Rows[0]["CorreoEnvio"].ToString();
                    }
                    catch 
                    {
                        // No mostrar el correo predeterminado
                    }
                }
            }
            else
            {
                // Builder errors are HTML-encoded before they are shown in the label.
                LblError.Text = HttpUtility.HtmlEncode(Error);
            }
        }

        /// <summary>
        /// Función que solicita el envío del documento por medio del correo electrónico. Solo funciona
        /// con documentos tipo CFDI
        /// </summary>
        protected void BtnEnviar_Click(object sender, EventArgs e)
        {
            Enviar();
        }

        /// <summary>
        /// Función que solicita el envío del documento por medio del correo electrónico. Solo funciona
        /// con documentos tipo CFDI
        /// </summary>
        protected void Enviar(string Previa = "") 
        {
            clsMostrarCFDI Mostrar = new clsMostrarCFDI();
            clsAccesoDatos Acceso = new clsAccesoDatos();            
            string Id = Request.QueryString["Id"];
            string Listado = Request.QueryString["Listado"];
            string Error;
            string Cadena = "";
            string QRCodeImagePath = "";
            byte[] ReporteCorreo = null;
            byte[] ReporteAdenda=null;
            if (Listado != "Corte")
            {
                // Passes the viewer's current LocalReport and Session["RfcEmisor"], so
                // MostrarDocumento must already have run for a non-Corte listing in this session.
                // TxtCorreo.Text is the recipient, and Previa is forwarded unchanged.
                Mostrar.Enviar(out Error, Id, ReportViewer1.LocalReport, Session["RfcEmisor"].ToString(), Listado, CmbTipoImpresion.SelectedValue, out QRCodeImagePath, out Cadena, out ReporteCorreo, out ReporteAdenda, TxtCorreo.Text, "", Previa);
                // A "Corte" listing skips this whole block and shows no message.
                if (Error != "")
                    LblError.Text = HttpUtility.HtmlEncode(Error);
                else
                    LblExito.Text = "El correo fue enviado con éxito";
            }
        }

        /// <summary>
        /// Botón que realiza la imprimir el documento
        /// </summary>
        protected void BtnImprimir_Click(object sender, EventArgs e) 
        {
            Imprimir();
        }

        /// <summary>
        /// Función que realiza la impresión del documento
        /// </summary>
        protected void Imprimir() 
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
            string Listado = Request.QueryString["Listado"];
            string Id = Request.QueryString["Id"];
            string Error = "";
            //Si el usuario tiene en su configuración que se imprima en formato PDF entonces llama a la función de formato PDF.
            if (CmbImpresora.SelectedValue == "Guardar en PDF")
            {   
                string Formato = "PDF";
                try
                {
                    Microsoft.Reporting.WebForms.Warning[] Advertencia;                    
                    string Tipo;
                    string Extension;
                    string Encoding;
                    string[] Streamids;
                    // Renders the report already loaded in the viewer to PDF bytes with no device
                    // settings.
                    byte[] bytes = ReportViewer1.LocalReport.Render(Formato,null,out Tipo,out Encoding,out Extension, out Streamids,out Advertencia);
                    MemoryStream PDF = new MemoryStream(bytes);
                    // Sent as an attachment named Documento.pdf, so the browser downloads the file
                    // instead of replacing the page.
                    Response.AppendHeader("content-disposition", "attachment; filename=Documento.pdf");
                    Response.ContentType = "Application/pdf";
                    Response.BinaryWrite(PDF.ToArray());
                    Response.End();
                }
                catch (Exception ex)
                {
                    LblError.Text = "Crear Pdf: " + ex.Message + ex.Message + ex.InnerException;
                }
            }
            //Si el usuario tiene en su configuración que se imprima en pantalla entonces se abre la ventana para mostrar el reporte.
            else if (CmbImpresora.SelectedValue == "Mostrar en pantalla")
            {
                if (Listado == "Corte")
                {
                    // "Caja" is appended after the encoded listing. For Listado=Corte and Id=15
                    // the URL becomes
                    // imprimirpantalla.aspx?Documento=CorteCaja&Id=15&TipoDts=Corte&Formato=…&Mostrar=true.
                    Response.Write("<script type='text/javascript'>window.open('imprimirpantalla.aspx?Documento=" + HttpUtility.UrlEncode(Listado) 
                                                            + "Caja&Id=" + HttpUtility.UrlEncode(Id) + "&TipoDts=" + HttpUtility.UrlEncode(Listado) + "&Formato=" + CmbTipoImpresion.SelectedValue +
                                    "&Mostrar=true');</script>");
                }
                else
                {
                     Response.Write("<script type='text/javascript'>window.open('imprimirpantalla.aspx?Documento=" + HttpUtility.UrlEncode(Listado) 
                                                            + "&Id=" + HttpUtility.UrlEncode(Id) + "&Formato=" + CmbTipoImpresion.SelectedValue +
                                    "&Mostrar=true');</script>");
                }
            }
            //Si se eligió la impresora de tickets, el corte se envía directamente al puerto configurado.
            else if (CmbImpresora.SelectedValue == "ImpresoraTicket")
            {
                // Only the cash cut is sent to the ticket printer. Other listings with this option
                // do nothing, and Error stays empty.
                if (Listado == "Corte")
                {
                    clsImpresionDirecta IUsb = new clsImpresionDirecta();
                    // An empty copies box is sent as "0".
                    if (TxtCopias.Text=="")
                        TxtCopias.Text="0";
                    // The port comes from the global "PuertoImpresora" key, not from a per-user
                    // key.
                    string Puerto = Acceso.DatoConfiguracion("PuertoImpresora");
                    // Returns an error text that is shown through LblError at the end of the
                    // method.
                    Error = IUsb.ImpresionDirecta(Puerto, "corte", Id, CmbTipoImpresion.SelectedValue, TxtCopias.Text);
                }
            }
            //Si el formato a imprimir no es PDF, ni mostrar en pantalla, ni para el ticket de corte, entonces le muestra la ventana para imprimir el documento.
            else
            {
                clsImprimirReporte Mostrar = new clsImprimirReporte();
                // The cash cut is requested as "CorteCaja" with the "Corte" type, matching the
                // name MostrarDocumento uses.
                if (Listado == "Corte")
                    VarDatosSerializado.Value = Mostrar.DocumentoImprimir(out Error, Listado + "Caja", Id, "Corte", "", CmbTipoImpresion.SelectedValue);
                else
                    VarDatosSerializado.Value = Mostrar.DocumentoImprimir(out Error, Listado, Id, "", "", CmbTipoImpresion.SelectedValue);
                // Each backslash is doubled. For example, the network printer \\srv\hp is stored
                // as \\\\srv\\hp.
                VarImpresora.Value = CmbImpresora.SelectedValue.Replace("\\", "\\\\");
                VarCopias.Value = TxtCopias.Text;
                string Javascript;            
                Javascript = "<script type='text/javascript'> ImprimirJS();</script>";
                // The client function ImprimirJS runs after the page loads and reads the document,
                // printer and copies from the hidden fields set above.
                ScriptManager.RegisterStartupScript(this, typeof(Page), "invocarfuncion", Javascript, false);
            }
            // Shows any error from the ticket or printer-dialog branch, HTML-encoded.
            LblError.Text = HttpUtility.HtmlEncode(Error);
        }

        /// <summary>
        /// Rebuilds the printer list on every call. Inserting at index 0 leaves the fixed entries
        /// as Guardar en PDF, Mostrar en pantalla, ImpresoraTicket. Client printers [A, B] then
        /// come first in reverse order: B, A.
        /// </summary>
        public void Impresoras() 
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
            string Listado = Request.QueryString["Listado"];
            clsImprimirReporte Imprimir = new clsImprimirReporte();
            string Error = "";
            List<string> Impresoras = Imprimir.DeserializarLista(out Error, VarListaImpresoras.Value);
            CmbImpresora.Items.Clear();
            CmbImpresora.Items.Insert(0, new ListItem("ImpresoraTicket", "ImpresoraTicket"));
            CmbImpresora.Items.Insert(0, new ListItem("Mostrar en pantalla", "Mostrar en pantalla"));
            CmbImpresora.Items.Insert(0, new ListItem("Guardar en PDF", "Guardar en PDF"));
            // If the list cannot be deserialized, only the three fixed entries stay available.
            if (Error == "" && Impresoras != null)
            {
                for (int i=0; i<Impresoras.Count;i++)
                    CmbImpresora.Items.Insert(0, new ListItem(Impresoras[i], Impresoras[i]));
            }
            // The saved printer is selected again after the rebuild, because Items.Clear drops the
            // previous selection.
            string ImpresoraPredeterminada = Acceso.DatoConfiguracion("Impresora." + Session["Usuario"].ToString() + "." + Listado);
            for (int i=0;i<CmbImpresora.Items.Count;i++)
            {
                if (ImpresoraPredeterminada == CmbImpresora.Items[i].Text)
                    CmbImpresora.SelectedValue = ImpresoraPredeterminada;
            }
        }
        
        private void InicializarLista() 
        {
            string Javascript;            
            Javascript = "<script type='text/javascript'> ListaImpresoras();</script>";
            // Uses the same script key "invocarfuncion" as the print call in Imprimir.
            ScriptManager.RegisterStartupScript(this, typeof(Page), "invocarfuncion", Javascript, false);
        }

        protected void CmbImpresora_SelectedIndexChanged(object sender, EventArgs e) 
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
            string Listado = Request.QueryString["Listado"];
            // Saves the choice under the same per-user, per-listing key that Page_Load,
            // MostrarDocumento and Impresoras read.
            Acceso.GuardarenConfiguraciones("Impresora." + Session["Usuario"].ToString() + "." + Listado, 
                                         CmbImpresora.SelectedValue, "Indica el nombre de la impresora que usara el sistema para imprimir");
        }

        protected void CmbTipoImpresion_SelectedIndexChanged(object sender, EventArgs e) 
        {
            clsAccesoDatos Acceso=new clsAccesoDatos();
            string Listado = Request.QueryString["Listado"];
            Acceso.GuardarenConfiguraciones("Impresion." + Session["Usuario"].ToString() + "." + Listado, 
                CmbTipoImpresion.SelectedValue, "Indica el tipo de impresion que realizara el sistema");
            // The report is rebuilt so that the viewer reflects the new print type, which
            // MostrarDocumento reads back from configuration.
            MostrarDocumento();
        }

        protected void BtnRegresar_Click(object sender, EventArgs e)
        {
            string Listado = Request.QueryString["Listado"];
            try
            {
                // If Session["UrlAnterior"] is missing, ToString throws, and the catch sends the
                // user to the listing page for the current Listado instead.
                Response.Redirect(Session["UrlAnterior"].ToString());
            }
            catch
            {
                Response.Redirect("listados.aspx?listado=" + Listado);
            }
        }

        protected void BtnPrevia_Click(object sender, EventArgs e)
        {
            // Sends the email in preview mode by passing "Previa" to clsMostrarCFDI.Enviar.
            Enviar("Previa");
        }

        protected void BtnVistaPrevia_Click(object sender, EventArgs e)
        {
            // Re-renders the document in preview mode without sending anything.
            MostrarDocumento("Previa");
        }
    }
}

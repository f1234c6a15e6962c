/*
 * Renders RDLC reports with the ReportViewer LocalReport class into PDF or Excel bytes, then
 * either streams them to the browser as a download or mails the PDF as an attachment.
 * CrearLocalReport and Reporte find the .rdlc file by looking up the print format and document
 * type in the formatoimpresion table. They fill it with a DataSet from clsImprimirReporte when the
 * document is "Corte", and from clsMostrarCFDI for any other document. Methods with an out Error
 * parameter report the failures they catch through it: an empty string means success, and a failed
 * step leaves a null stream or an unbound report, so callers test Error before using the result.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Net.Mail;
using Microsoft.Reporting.WebForms;
using System.Drawing.Imaging;


namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Inherits Page so that EnviarPDF can read the user and company name through the page's own
    /// Session property.
    /// </summary>
    public class clsImprimir:Page
    {
        /// <summary>
        /// Renders the report as PDF through CrearPDF and writes it as the whole HTTP response with
        /// an attachment header, so the browser offers a file download; when rendering fails it
        /// returns with CrearPDF's error and leaves the response untouched.
        /// </summary>
        public void DescargarPDF(out string Error, LocalReport rptDocumento, string NombreDocumento = "")
        {
            Error = "";
            MemoryStream Archivo = CrearPDF(out Error, rptDocumento);

            if (Error != "")
                return;
            else
            {
                try
                {
                    // An empty name falls back to Documento, so the download is called
                    // Documento.pdf; any other name is used as given, e.g. Corte gives Corte.pdf.
                    if (NombreDocumento == "")
                        NombreDocumento = "Documento";
                    HttpContext context = HttpContext.Current;
                    // The three clears drop any page markup and headers already buffered, so the
                    // body holds only the PDF bytes and not HTML mixed with them.
                    context.Response.Clear();
                    context.Response.ClearContent();
                    context.Response.ClearHeaders();
                    context.Response.ContentType = "Application/pdf";
                    context.Response.AppendHeader("content-disposition", "attachment; filename=" + NombreDocumento + ".pdf");
                    context.Response.BinaryWrite(Archivo.ToArray());
                    context.Response.Flush();
                    // Response.End stops the page after the flush, so nothing rendered later in
                    // the request is appended to the file.
                    context.Response.End();
                }
                catch (Exception EX)
                {
                    Error = "Crear Pdf: " + EX.Message + EX.InnerException;
                }
            }
        }
        /// <summary>
        /// Same flow as DescargarPDF, but renders through CrearXLS and sends the bytes with the
        /// Excel MIME type and an .xls file name.
        /// </summary>
        public void DescargarXLS(out string Error, LocalReport rptDocumento, string NombreDocumento = "")
        {
            Error = "";
            MemoryStream Archivo = CrearXLS(out Error, rptDocumento);

            if (Error != "")
                return;
            else
            {
                try
                {
                    if (NombreDocumento == "")
                        NombreDocumento = "Documento";
                    HttpContext context = HttpContext.Current;
                    context.Response.Clear();
                    context.Response.ClearContent();
                    context.Response.ClearHeaders();
                    context.Response.ContentType = "Application/vnd.ms-excel";
                    context.Response.AppendHeader("content-disposition", "attachment; filename=" + NombreDocumento + ".xls");
                    context.Response.BinaryWrite(Archivo.ToArray());
                    context.Response.Flush();
                    context.Response.End();
                }
                catch (Exception EX)
                {
                    Error = "Crear xls: " + EX.Message + EX.InnerException;
                }
            }
        }
        /// <summary>
        /// Renders the report to a byte array in the "PDF" format with default device settings
        /// (null device info) and wraps it in a MemoryStream positioned at 0; the mime type,
        /// extension, stream and warning outputs are discarded.
        /// </summary>
        protected MemoryStream CrearPDF(out string Error, LocalReport rptDocumento)
        {
            Warning[] warnings;
            string mimeType;
            string encoding;
            string filenameExtension;
            string[] streams;

            string tipodearchivo = "PDF";

            Error = "";
            try
            {
                Byte[] mybytes = rptDocumento.Render(tipodearchivo, null, out mimeType, out encoding, out filenameExtension, out streams, out  warnings);
                MemoryStream Archivo = new MemoryStream(mybytes);
                return Archivo;
            }
            catch (Exception ex)
            {
                // Concatenation turns the inner exception into its ToString text, or adds nothing
                // when there is none.
                Error = "Crear Pdf: " + ex.Message + ex.InnerException;
                return null;
            }
        }
        /// <summary>
        /// Identical to CrearPDF except for the format name; the "Excel" renderer of ReportViewer
        /// produces the binary .xls workbook that matches the .xls name DescargarXLS gives it.
        /// </summary>
        protected MemoryStream CrearXLS(out string Error, LocalReport rptDocumento)
        {
            Warning[] warnings;
            string mimeType;
            string encoding;
            string filenameExtension;
            string[] streams;

            string tipodearchivo = "Excel";

            Error = "";
            try
            {
                Byte[] mybytes = rptDocumento.Render(tipodearchivo, null, out mimeType, out encoding, out filenameExtension, out streams, out  warnings);
                MemoryStream Archivo = new MemoryStream(mybytes);
                return Archivo;
            }
            catch (Exception ex)
            {
                Error = "Crear xls: " + ex.Message + ex.InnerException;
                return null;
            }
        }
        /// <summary>
        /// Builds the report, renders it to PDF and mails it as Corte.pdf over SMTP with SSL on
        /// port 587. The emailPara argument is replaced by the company contact address read from
        /// DatosEmpresa for the session user, so the mail goes there. Error is set to a
        /// stage-specific message before each stage, so if a stage throws, the catch reports which
        /// one it was; on success Error ends empty.
        /// </summary>
        public void EnviarPDF(out string Error, string Registro, string Documento, string TipoImpresion, string emailPara, string Previa)
        {
            clsAccesoDatos Catalogo = new clsAccesoDatos();
            clsMostrarCFDI Mostrar = new clsMostrarCFDI();
            string Mensaje = "";
            string NombreArchivo = "Corte.pdf";
            string Servicio = Session["ServicioContratado"].ToString();

            // A failed report build stops here, before any mail objects are used.
            LocalReport rptDocumento = CrearLocalReport(out Error, Registro, Documento, TipoImpresion, Previa);

            if (Error != "")
                return;

            DataTable Datos = new DataTable();
            MailMessage Mail = new MailMessage();
            SmtpClient ConexionMail = new SmtpClient();
            MemoryStream ArchivoXML = new MemoryStream();

            // Rendering sets Error afresh; a failed render returns before anything is attached.
            MemoryStream ArchivoPDF = CrearPDF(out Error, rptDocumento);
            if (Error != "")
            {
                return;
            }
            else
            {
                try
                {
                    Error = "Error al llenar informacion. El correo NO fue enviado.";

                    string Recipiente = "";
                    string RegistroContacto = "";
                    Datos = Catalogo.DatosEmpresa(Session["Usuario"].ToString());
                    // Only the first row of the company data is read; an empty table makes Rows[0]
                    // throw, reported under the first staged message.
                    RegistroContacto = Datos.Rows[0]["CorreoContacto"].ToString();
                    emailPara = RegistroContacto;
                    // The same contact address is quoted in the body as the place to send
                    // questions.
                    Mensaje = Mensaje + "Cualquier aclaración o comentario, a la direccion de correo: " + RegistroContacto + "\r\n\r\n Se anexan los archivos XML y PDF de su Factura Electrónica (CFDI)\r\n\r\n";


                    string Servidor = "mail.kelp.arvixe.com";
                    string EmailEmisor = "cfdi001@empresa.example";
                    // The SMTP password comes from appSettings under the key ContrasenaCorreo:
                    // followed by the sender account.
                    string EmailPassword = System.Configuration.ConfigurationManager.AppSettings["ContrasenaCorreo:" + EmailEmisor];
                    Error = "Una direccion de correo electronico esta mal escrita, verifiquela.";
                    // Splits the address list on semicolons, drops every space, and passes each
                    // piece to To.Add; the loop runs one step past the last character so the final
                    // piece is added too. Example: "uno; dos" passes "uno" at the semicolon and
                    // "dos" at the end. An empty piece, as from a trailing semicolon, makes To.Add
                    // throw, reported as a misspelled address.
                    for (int c = 0; c <= emailPara.Length; c++)
                    {
                        if (c == emailPara.Length)
                        {
                            Mail.To.Add(Recipiente);
                            Recipiente = "";
                        }
                        else if (emailPara.Substring(c, 1) == ";")
                        {
                            Mail.To.Add(Recipiente);
                            Recipiente = "";
                        }
                        else if (emailPara.Substring(c, 1) != " ")
                            Recipiente = Recipiente + emailPara.Substring(c, 1);
                    }
                    Error = "Error al agregar datos al correo. El correo NO fue enviado.";
                    //Datos emisor de correo y asunto
                    Mail.From = new MailAddress("cfdi@empresa.example", Session["RazonSocial"].ToString(), System.Text.Encoding.UTF8);
                    // The subject carries the current date as returned by
                    // clsAccesoDatos.FechaActual.
                    Mail.Subject = "Corte Caja " + Catalogo.FechaActual() + " ";
                    Mail.SubjectEncoding = System.Text.Encoding.UTF8;
                    // Mail body
                    Mail.Body = Mensaje;
                    Mail.BodyEncoding = System.Text.Encoding.UTF8;
                    Mail.IsBodyHtml = false;

                    Error = "Error al agregar archivo adjunto. El correo NO fue enviado.";
                    // The attachment reads the PDF stream when Send runs, so the stream must still
                    // be open at that point.
                    Attachment ArchivoAdjuntoPDF = new Attachment(ArchivoPDF, NombreArchivo.Trim());
                    Mail.Attachments.Add(ArchivoAdjuntoPDF);

                    //Configuracion del SMTP
                    Error = "Error en las propiedades de conexion. El correo NO fue enviado.";
                    ConexionMail.Credentials = new System.Net.NetworkCredential(EmailEmisor, EmailPassword);
                    ConexionMail.Port = 587;
                    ConexionMail.Host = Servidor;
                    ConexionMail.EnableSsl = true;
                    //Enviar email
                    Error = "Error al enviar el correo. El correo NO fue enviado.";
                    ConexionMail.Send(Mail);
                    Error = "";
                }
                catch (Exception ex)
                {
                    // Appending keeps the staged stage message in front of the exception text.
                    Error = Error + " " + ex.Message;
                }
            }
        }
        /// <summary>
        /// Looks up the .rdlc file name for the print format and document, loads the report data,
        /// and binds each table of the DataSet as a data source named after the table; the .rdlc
        /// must declare a dataset with that name to find it. On a data error it returns a
        /// LocalReport with no path and no sources, so callers must check Error.
        /// </summary>
        public LocalReport CrearLocalReport(out string Error, string Registro, string Documento, string TipoImpresion, string Previa)
            {
            clsImprimirReporte Corte = new clsImprimirReporte();
            clsAccesoDatos Datos = new clsAccesoDatos();
            clsMostrarCFDI Mostrar = new clsMostrarCFDI();
            Error = "";

            // Escapar doubles quotes in both values so they stay inside their SQL string literals.
            string NombreArchivo = Datos.DatoTablas("SELECT Archivo FROM [Tabla]formatoimpresion WHERE Formato='" + Escapar(TipoImpresion) + "' AND Documento='" + Escapar(Documento) + "'");
            // The relative path is resolved against the folder of the current request, so callers
            // from pages in different folders map to different impresiones folders.
            string RutaArchivo = HttpContext.Current.Server.MapPath("impresiones\\" + NombreArchivo);

            LocalReport rptDocumento = new LocalReport();
            DataSet Registros = new DataSet();

            // A Corte gets its data from clsImprimirReporte with fixed CorteCaja and Corte
            // arguments plus the print type; every other document comes from clsMostrarCFDI with
            // the caller's arguments.
            if (Documento != "Corte")
                Registros = Mostrar.Mostrarvistaprevia(out Error, Registro, Documento, TipoImpresion, Previa);
            else
            {
                Registros = Corte.Mostrarvistaprevia(out Error, Registro, "CorteCaja", "Corte", "", TipoImpresion);
            }

            if (Error != "")
                return rptDocumento;

            rptDocumento.ReportPath = RutaArchivo;
            foreach (DataTable dt in Registros.Tables)
                rptDocumento.DataSources.Add(new Microsoft.Reporting.WebForms.ReportDataSource(dt.TableName, dt));
            return rptDocumento;
            }
        
        /// <summary>
        /// Does the same lookup and data load as CrearLocalReport but hands the .rdlc path and
        /// DataSet back to the caller instead of binding them; RutaRDLC is set even when loading
        /// the data fails.
        /// </summary>
        public void Reporte(out string Error, out string RutaRDLC, out DataSet Datos, string Registro, string Documento, string TipoImpresion, string Previa)
        {
            clsAccesoDatos Catalogo = new clsAccesoDatos();
            clsImprimirReporte Corte = new clsImprimirReporte();
            clsMostrarCFDI Mostrar = new clsMostrarCFDI();
            Error = "";

            string NombreArchivo = Catalogo.DatoTablas("SELECT Archivo FROM [Tabla]formatoimpresion WHERE Formato='" + Escapar(TipoImpresion) + "' AND Documento='" + Escapar(Documento) + "'");
            RutaRDLC = HttpContext.Current.Server.MapPath("impresiones\\" + NombreArchivo);

            if(Documento != "Corte")
                Datos = Mostrar.Mostrarvistaprevia(out Error, Registro, Documento, TipoImpresion, Previa);
            else
            {
                Datos = Corte.Mostrarvistaprevia(out Error, Registro, "CorteCaja", "Corte", "", TipoImpresion);
            }
        }


        /// <summary>
        /// Asks clsMostrarCFDI.CrearXml for the document's XML bytes and wraps them in a stream. If
        /// no bytes come back, the MemoryStream constructor throws on null, and the method returns
        /// null with a Crear Xml error that replaces any error CrearXml set. Otherwise CrearXml's
        /// own Error is passed through.
        /// </summary>
        protected MemoryStream CrearXML(out string Error, string IdDocumento,string Documento, string TipoImpresion)
        {
            clsMostrarCFDI Mostrar = new clsMostrarCFDI();
            Byte[] mybytes = null;
            Error = "";
            Mostrar.CrearXml(out Error, IdDocumento, out mybytes, Documento, TipoImpresion);
            
            try
            {
                MemoryStream Archivo = new MemoryStream(mybytes);
                return Archivo;
            }
            catch (Exception ex)
            {
                Error = "Crear Xml: " + ex.Message + ex.InnerException;
                return null;
            }
        }

        /// <summary>
        /// Doubles each single quote, e.g. a'b becomes a''b, so the value can sit between quotes in
        /// a SQL statement without ending the literal; null is returned as null.
        /// </summary>
        private static string Escapar(string Valor)
        {
            if (Valor == null)
                return null;
            return Valor.Replace("'", "''");
        }
    }
}

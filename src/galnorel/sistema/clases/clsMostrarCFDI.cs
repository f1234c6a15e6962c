/*
 * Builds the data behind a printed tax document, renders it to PDF and optionally e-mails it.
 * Mostrar and Mostrarvistaprevia call CrearDataSet. CrearDataSet calls CrearXml, which loads the
 * stored XML bytes and resolves the report template path into the ArchivoRDLC field. It then calls
 * DatosXmlTimbrado, which injects an Addenda built from database rows and reads the result into a
 * DataSet. CrearDataSet then draws a QR code into the Imagen field and adds the tables and columns
 * the report binds to. Enviar renders a caller-bound LocalReport, adds the XML when the session's
 * contracted service contains "CFDI", and sends both by SMTP unless a download was requested.
 * Failures travel through an out string that is empty on success, and each caller returns early
 * when it is not.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using System.Net.Mail;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Drawing;
using System.Linq;
using System.Text;
using ThoughtWorks.QRCode.Codec;
using Microsoft.Reporting.WebForms;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Derives from Page so its methods can read Session. The public fields carry state between
    /// calls on one instance: CrearXml sets ArchivoRDLC before Mostrar reads it, and CrearDataSet
    /// creates Imagen and disposes it after copying it into the dataset.
    /// </summary>
    public class clsMostrarCFDI : System.Web.UI.Page
    {
        public string Ruta;
        /// <summary>
        /// Physical path of the report template, set by CrearXml through Server.MapPath from the
        /// file name stored for the current Listado and Formato.
        /// </summary>
        public string ArchivoRDLC;
        /// <summary>
        /// QR bitmap encoded in CrearDataSet; it is converted to BMP bytes for the DatosAddenda row
        /// and then disposed, so it cannot be reused afterwards.
        /// </summary>
        public System.Drawing.Image Imagen;

        /// <summary>
        /// Returns the report dataset and the raw template bytes. Reporte stays null whenever
        /// CrearDataSet reports an error, and the dataset itself is null when the stored XML could
        /// not be loaded.
        /// </summary>
        public DataSet Mostrar(out string Error,string IdDocumento,out Byte[] Reporte
            ,string Listado,string Formato,string Previa = "")
        {
            Reporte = null;
            
            DataSet ds = this.CrearDataSet(out Error,IdDocumento,Listado,Formato,Previa);
            if (Error != "") return ds;

            // ArchivoRDLC was filled inside CrearDataSet by CrearXml, so this read only works
            // after that call; an exception from opening the file propagates to Mostrar's caller.
            Reporte = this.CargarRDLC(ArchivoRDLC);
            return ds;
        }

        /// <summary>
        /// Fills the file names and bytes so the caller can offer them for download. With Descargar
        /// equal to "true", it stops after building the files and sends no mail. The caller must
        /// pass a LocalReport whose data sources are already set, because this method only renders
        /// it.
        /// </summary>
        public void Enviar(out string Error,string IdDocumento,LocalReport ReporteLocal,string RfcEmisor
            , string Listado, string Formato, out string NombreXml,out string NombrePdf,out byte[] ArchivoXml,out byte[] ArchivoPdf,string CorreoEnvio = "",string Descargar = "",string Previa = "")
        {
            NombreXml = "";
            NombrePdf = "";
            ArchivoXml = null;
            ArchivoPdf = null;

            // Session returns null for a missing key, so calling ToString throws when
            // ServicioContratado was never stored.
            string ServicioContratado = Session["ServicioContratado"].ToString();

            // Files are named Serie_Folio_RfcEmisor_RfcReceptor; for example Serie "A", Folio
            // "15", emitter "E1" and receiver "R1" give "A_15_E1_R1.pdf". A missing document row
            // throws here, outside any catch.
            string Nombre = this.NombreArchivos(IdDocumento, Listado);
            NombrePdf = Nombre + ".pdf";

            this.CrearPdf(out Error,ReporteLocal,out ArchivoPdf);
            if (Error != "") return;

            // Without "CFDI" in the service, NombreXml stays "" and ArchivoXml null;
            // EnviarPorCorreo reads the empty name to switch to the PDF-only subject and body.
            if (ServicioContratado.Contains("CFDI"))
            {
                NombreXml = Nombre + ".xml";
                // Besides returning the XML bytes, this call sets ArchivoRDLC again as a side
                // effect.
                this.CrearXml(out Error,IdDocumento,out ArchivoXml, Listado, Formato);
                if (Error != "") return;
            }

            // The flag is compared as the exact text "true"; any other value, including "True",
            // continues to mailing.
            if (Descargar == "true")
            {
                return;
            }

            clsAccesoDatos objDatos = new clsAccesoDatos();
            // An address list that fails this check ends the method without an error message,
            // since Error is still empty from the earlier steps.
            if (!objDatos.CorreoValido1(CorreoEnvio)) return;
            
            EnviarPorCorreo(out Error, RfcEmisor, CorreoEnvio, NombreXml, NombrePdf, ArchivoXml, ArchivoPdf, ServicioContratado, Previa);
            if (Error != "") return;
        }

        /// <summary>
        /// Reads the whole template into an array sized from the stream length, using a single Read
        /// call. It throws if the path does not exist.
        /// </summary>
        private byte[] CargarRDLC(string RutaRDLC)
        {
            FileStream fs = new FileStream(RutaRDLC, FileMode.Open, FileAccess.Read);

            byte[] Archivo = new byte[fs.Length];
            fs.Read(Archivo, 0, Archivo.Length);

            return Archivo;
        }

        /// <summary>
        /// Assembles the report dataset in order: stored XML and template path, addenda-augmented
        /// dataset, QR image, placeholder tables, columns for non-3.2 documents, amount in words,
        /// per-concept Iva and PrecioPublico, and image bytes. It returns null only when CrearXml
        /// fails; otherwise it returns the dataset, possibly with Error set.
        /// </summary>
        private DataSet CrearDataSet(out string Error,string IdDocumento, string Listado, string Formato,string Previa = "")
        {
            string ServicioContratado = Session["ServicioContratado"].ToString();
            
            Byte[] ArchivoXml;
            this.CrearXml(out Error,IdDocumento, out ArchivoXml, Listado, Formato);
            if (Error != "") return null;

            // ReadXml names tables after element local names, which is why Comprobante, Emisor,
            // Receptor, Concepto, TimbreFiscalDigital and DatosAddenda are looked up by those
            // names below.
            DataSet ds = this.DatosXmlTimbrado(out Error, IdDocumento,ArchivoXml, Listado,Previa);
            if (Error != "") return ds;
        
            string ImagenQRCode = "";
            string Rfc = "";
            DataTable dtEmpresa = new DataTable();
            try
            {
                Rfc = ds.Tables["Emisor"].Rows[0]["rfc"].ToString().Trim();

                string RfcReceptor = ds.Tables["Receptor"].Rows[0]["rfc"].ToString().Trim();

                string Total = ds.Tables["Comprobante"].Rows[0]["total"].ToString().Trim();
                // Pads the total to 10 integer digits and 6 decimals; for example 1160.5 becomes
                // "0000001160.500000". Parsing uses the current culture.
                Total = String.Format("{0:0000000000.000000}", Convert.ToDouble(Total));


                clsAccesoDatos objDatosEmpresa = new clsAccesoDatos();
                // The company row supplies Logotipo and CedulaFiscal further down; if no row
                // exists, those later casts fail inside empty catches and the columns stay null.
                dtEmpresa = objDatosEmpresa.DatosEmpresa(Rfc);

                // For CFDI the QR text is a query string of emitter, receiver, padded total and
                // UUID. For example, it reads "?re=E1&rr=R1&tt=0000001160.500000&id=" followed by
                // the UUID. When neither service matches, an empty string is encoded.
                if (ServicioContratado.Contains("CFDI"))
                {
                    string UUID = ds.Tables["TimbreFiscalDigital"].Rows[0]["UUID"].ToString().Trim();

                    ImagenQRCode = "?re=" + Rfc + "&rr=" + RfcReceptor + "&tt=" + Total + "&id=" + UUID;
                }
                else if (ServicioContratado.Contains("CBB"))
                {
                    // These attributes come from the addenda written by AgregarAddenda, which maps
                    // the document's Certificado column to CadenaAprobacion and Sello to
                    // FechaAprobacion.
                    string CadenaAprovacion = ds.Tables["DatosAddenda"].Rows[0]["CadenaAprobacion"].ToString().Trim();
                    string FechaAprovacion = ds.Tables["DatosAddenda"].Rows[0]["FechaAprobacion"].ToString().Trim();

                    ImagenQRCode = GenerarCFCBB(CadenaAprovacion, Convert.ToDateTime(FechaAprovacion));
                }

                //Llenar el Imagen con el código QR
                QRCodeEncoder QREnc = new QRCodeEncoder();
                // Byte mode, 9 pixels per module, error correction level M and a fixed version 7,
                // so the symbol size does not vary with the text. Any exception in this block is
                // reported with the "Crear QRcode" prefix.
                QREnc.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                QREnc.QRCodeScale = 9;
                QREnc.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;

                QREnc.QRCodeVersion = 7;
                Imagen = QREnc.Encode(ImagenQRCode, System.Text.Encoding.UTF8);
            }
            catch (Exception err)
            {
                // On failure the partial dataset is returned with Error set, and Imagen may be
                // left from an earlier call or unset.
                Error = "Crear QRcode: " + err.Message;
                
                return ds;
            }

            try
            {
                // Probes the Retencion table; when it is missing, the lookup throws and an empty
                // table of that name is added, so the report always finds one.
                string Retencion = ds.Tables["Retencion"].Rows[0][0].ToString();
            }
            catch
            {
                ds.Tables.Add("Retencion");
            }

            try
            {
                // Same probe for TimbreFiscalDigital, which holds the UUID used above for CFDI
                // documents.
                string TimbreFiscalDigital = ds.Tables["TimbreFiscalDigital"].Rows[0][0].ToString();
            }
            catch
            {
                ds.Tables.Add("TimbreFiscalDigital");
            }


            //////////////////////////////////////////////////////////
            // Columnas agregadas cuando version 3.3 //
            //////////////////////////////////////////////////////////
            try
            {
                // The version is read through the lowercase column "version"; if that column or
                // the first row is missing, the lookup throws and the catch runs instead of adding
                // the columns.
                string VersionCFDI = ds.Tables["Comprobante"].Rows[0]["version"].ToString();

                // For any version other than "3.2", empty columns and an empty RegimenFiscal table
                // with a Regimen column are added so a report laid out with them still binds.
                if (VersionCFDI != "3.2")
                { 
                    ds.Tables["Comprobante"].Columns.Add("LugarExpedicion");
                    ds.Tables["Comprobante"].Columns.Add("NumCtaPago");
                    ds.Tables["Comprobante"].Columns.Add("FolioFiscalOrig");
                    ds.Tables["Comprobante"].Columns.Add("SerieFolioFiscalOrig");
                    ds.Tables["Comprobante"].Columns.Add("FechaFolioFiscalOrig",typeof(System.DateTime));
                    ds.Tables["Comprobante"].Columns.Add("MontoFolioFiscalOrig");
                    
                    ds.Tables.Add("RegimenFiscal");
                    ds.Tables["RegimenFiscal"].Columns.Add("Regimen");
                }
            }
            catch
            {
                ds.Tables.Add("TimbreFiscalDigital");
            }

            clsAccesoDatosGeneral objDatosGeneral = new clsAccesoDatosGeneral();
            clsAccesoDatos objDatos = new clsAccesoDatos();

            try
            {
                // DatosAddenda normally exists with one row, because AgregarAddenda always injects
                // that element. TotalEnLetra holds the total spelled out by CantidadEnLetra for
                // the document's Moneda.
                ds.Tables["DatosAddenda"].Columns.Add("TotalEnLetra");

                ds.Tables["DatosAddenda"].Rows[0]["TotalEnLetra"] = objDatosGeneral.CantidadEnLetra(Convert.ToDouble(ds.Tables["Comprobante"].Rows[0]["total"].ToString()), ds.Tables["Comprobante"].Rows[0]["Moneda"].ToString());

                // Typed byte-array columns let the report show the QR, the cedula and the logo as
                // images.
                ds.Tables["DatosAddenda"].Columns.Add("CBBQR", typeof(Byte[]));
                ds.Tables["DatosAddenda"].Columns.Add("CEDULA", typeof(Byte[]));
                ds.Tables["DatosAddenda"].Columns.Add("CFCBB", typeof(Byte[]));
                ds.Tables["DatosAddenda"].Columns.Add("Logotipo", typeof(Byte[]));
                ds.Tables["Concepto"].Columns.Add("Iva", typeof(decimal));
                ds.Tables["Concepto"].Columns.Add("PrecioPublico", typeof(decimal));

                // For each Concepto row, Iva and PrecioPublico are read from the document's detail
                // rows that match on description and quantity. A value is converted only when the
                // lookup is neither "Error" nor ""; so each query runs up to three times per row.
                for (int Fila = 0; Fila < ds.Tables["Concepto"].Rows.Count; Fila++)
                {
                    if 
                        (
                        objDatos.DatoTablas("SELECT Iva FROM [Tabla]desglosefactura WHERE IdDocumento=@Id" 
                        + " AND Descripcion ='" + TextoSql(ds.Tables["Concepto"].Rows[Fila]["Descripcion"].ToString())
                        + "' AND Cantidad=" + ds.Tables["Concepto"].Rows[Fila]["Cantidad"].ToString(), new SqlParameter("@Id", IdDocumento)) != "Error"

                        && objDatos.DatoTablas("SELECT Iva FROM [Tabla]desglosefactura WHERE IdDocumento=@Id"
                        + " AND Descripcion ='" + TextoSql(ds.Tables["Concepto"].Rows[Fila]["Descripcion"].ToString())
                        + "' AND Cantidad=" + ds.Tables["Concepto"].Rows[Fila]["Cantidad"].ToString(), new SqlParameter("@Id", IdDocumento)) != ""

                        )
                    {
                        ds.Tables["Concepto"].Rows[Fila]["Iva"] = Convert.ToDecimal(objDatos.DatoTablas("SELECT Iva FROM [Tabla]desglosefactura WHERE IdDocumento=@Id"
                        + " AND Descripcion ='" + TextoSql(ds.Tables["Concepto"].Rows[Fila]["Descripcion"].ToString())
                        + "' AND Cantidad=" + ds.Tables["Concepto"].Rows[Fila]["Cantidad"].ToString(), new SqlParameter("@Id", IdDocumento)));
                    }
                    else
                    {
                        // Otherwise zero is stored; the text "0.00" is converted to decimal by the
                        // typed column.
                        ds.Tables["Concepto"].Rows[Fila]["Iva"] = "0.00";
                    }


                    if
                        (
                        objDatos.DatoTablas("SELECT PrecioPublico FROM [Tabla]desglosefactura WHERE IdDocumento=@Id"
                        + " AND Descripcion ='" + TextoSql(ds.Tables["Concepto"].Rows[Fila]["Descripcion"].ToString())
                        + "' AND Cantidad=" + ds.Tables["Concepto"].Rows[Fila]["Cantidad"].ToString(), new SqlParameter("@Id", IdDocumento)) != "Error"

                        && objDatos.DatoTablas("SELECT PrecioPublico FROM [Tabla]desglosefactura WHERE IdDocumento=@Id"
                        + " AND Descripcion ='" + TextoSql(ds.Tables["Concepto"].Rows[Fila]["Descripcion"].ToString())
                        + "' AND Cantidad=" + ds.Tables["Concepto"].Rows[Fila]["Cantidad"].ToString(), new SqlParameter("@Id", IdDocumento)) != ""

                        )
                    {
                        ds.Tables["Concepto"].Rows[Fila]["PrecioPublico"] = Convert.ToDecimal(objDatos.DatoTablas("SELECT PrecioPublico FROM [Tabla]desglosefactura WHERE IdDocumento=@Id"
                        + " AND Descripcion ='" + TextoSql(ds.Tables["Concepto"].Rows[Fila]["Descripcion"].ToString())
                        + "' AND Cantidad=" + ds.Tables["Concepto"].Rows[Fila]["Cantidad"].ToString(), new SqlParameter("@Id", IdDocumento)));
                    }
                    else
                    {
                        ds.Tables["Concepto"].Rows[Fila]["PrecioPublico"] = "0.00";
                    }
                }

                // CFDI documents put the QR into CBBQR and CBB documents into CFCBB. Failures such
                // as a missing company row or a DBNull logo are swallowed, which leaves those
                // columns null.
                if (ServicioContratado.Contains("CFDI"))
                {
                    try
                    {
                        // ImageToByte overwrites Error, so a failed conversion is still returned
                        // to the caller at the end despite the empty catch; a successful one
                        // resets it to "".
                        ds.Tables["DatosAddenda"].Rows[0]["CBBQR"] = ImageToByte(out Error, Imagen);

                        Imagen.Dispose();

                        ds.Tables["DatosAddenda"].Rows[0]["Logotipo"] = (byte[])dtEmpresa.Rows[0]["Logotipo"];
                    }
                    catch
                    {
                    }
                }
                else if (ServicioContratado.Contains("CBB"))
                {
                    try
                    {
                        ds.Tables["DatosAddenda"].Rows[0]["CFCBB"] = ImageToByte(out Error, Imagen);

                        Imagen.Dispose();

                        ds.Tables["DatosAddenda"].Rows[0]["CEDULA"] = (byte[])dtEmpresa.Rows[0]["CedulaFiscal"];

                        ds.Tables["DatosAddenda"].Rows[0]["Logotipo"] = (byte[])dtEmpresa.Rows[0]["Logotipo"];
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                // Fallback used when any step above throws, for example when DatosAddenda is
                // absent. It builds DatosAddenda with one row, the image, TotalEnLetra and
                // CorreoEnvio columns, and an empty ImpuestoDesglozado table.
                ds.Tables.Add("DatosAddenda");
                ds.Tables["DatosAddenda"].Columns.Add("CBBQR", typeof(Byte[]));
                ds.Tables["DatosAddenda"].Columns.Add("CEDULA", typeof(Byte[]));
                ds.Tables["DatosAddenda"].Columns.Add("CFCBB", typeof(Byte[]));
                ds.Tables["DatosAddenda"].Columns.Add("Logotipo", typeof(Byte[]));
                ds.Tables["DatosAddenda"].Columns.Add("TotalEnLetra");
                ds.Tables.Add("ImpuestoDesglozado");
                ds.Tables["DatosAddenda"].Columns.Add("CorreoEnvio");
                ds.Tables["DatosAddenda"].Rows.Add();
                // Recomputes the amount in words here because the fallback row is new.
                ds.Tables["DatosAddenda"].Rows[0]["TotalEnLetra"] = objDatosGeneral.CantidadEnLetra(Convert.ToDouble(ds.Tables["Comprobante"].Rows[0]["total"].ToString()), ds.Tables["Comprobante"].Rows[0]["Moneda"].ToString());

                if (ServicioContratado.Contains("CFDI"))
                {
                    try
                    {
                        ds.Tables["DatosAddenda"].Rows[0]["CBBQR"] = ImageToByte(out Error,Imagen);

                        Imagen.Dispose();

                        ds.Tables["DatosAddenda"].Rows[0]["Logotipo"] = (byte[])dtEmpresa.Rows[0]["Logotipo"];
                    }
                    catch
                    {
                    }
                }
                else if (ServicioContratado.Contains("CBB"))
                {
                    try
                    {
                        ds.Tables["DatosAddenda"].Rows[0]["CFCBB"] = ImageToByte(out Error, Imagen);

                        Imagen.Dispose();

                        ds.Tables["DatosAddenda"].Rows[0]["CEDULA"] = (byte[])dtEmpresa.Rows[0]["CedulaFiscal"];

                        ds.Tables["DatosAddenda"].Rows[0]["Logotipo"] = (byte[])dtEmpresa.Rows[0]["Logotipo"];
                    }
                    catch
                    {
                    }
                }
            }

            // Returns the dataset even when Error was set by the image conversion.
            return ds;
        }

        /// <summary>
        /// Renders the caller's report as PDF with no device info; warnings, MIME type, encoding
        /// and stream ids are discarded. Any exception leaves ArchivoPdf null and builds Error from
        /// the message plus the inner exception, which adds nothing when the inner exception is
        /// null.
        /// </summary>
        public void CrearPdf(out string Error, LocalReport Impresiones, out byte[] ArchivoPdf)
        {
            Warning[] warnings;
            string mimeType = "PDF";
            Error = "";
            ArchivoPdf = null;

            try
            {
                string mimeTypeSalida, encoding, filenameExtension;
                string[] streamids;

                ArchivoPdf = Impresiones.Render(mimeType, null, out mimeTypeSalida, out encoding, out filenameExtension, out streamids, out warnings);
            }
            catch (Exception err)
            {
                Error = "Crear Pdf: " + err.Message + err.InnerException;
            }
        }

        //Metodo que regresa el nombre la combinacion Serie_Folio_RfcEmisor_RfcReceptor
        public string NombreArchivos(string IdDocumento, string Listado)
        {
            // Builds the table name from the "[Tabla]documento" prefix plus Listado, with double
            // quotes doubled, so the name stays inside one quoted identifier. The Id goes in as a
            // parameter. Rows[0] throws when no document matches.
            DataTable dt;
            clsAccesoDatos objDatos = new clsAccesoDatos();
            string Nombre;

            dt = objDatos.RegistroConsultado("SELECT Serie,Folio,RfcEmisor,RfcReceptor FROM \"[Tabla]documento" + Listado.Replace("\"", "\"\"") + "\" WHERE Id=@Id", new SqlParameter("@Id", IdDocumento));

            Nombre = dt.Rows[0]["Serie"].ToString() + "_" + dt.Rows[0]["Folio"].ToString() + "_" + dt.Rows[0]["RfcEmisor"].ToString() + "_" + dt.Rows[0]["RfcReceptor"].ToString();

            return Nombre;
        }

        /// <summary>
        /// Does two things that later steps depend on: it loads the ArchivoXml blob for the
        /// document, and it sets ArchivoRDLC from the formatoimpresion table. That table is named
        /// from the session Rfc and Sucursal and keyed by Listado and Formato. Any failure,
        /// including no row or a DBNull blob, becomes "Crear Xml:" plus the message.
        /// </summary>
        public void CrearXml(out string Error, string IdDocumento, out Byte[] ArchivoXml, string Listado, string Formato)
        {
            DataTable dt;
            clsAccesoDatos objDatos = new clsAccesoDatos();
            Error = "";
            ArchivoXml = null;

            try
            {
                dt = objDatos.RegistroConsultado("SELECT RfcEmisor,ArchivoXml FROM \"[Tabla]documento" + Listado.Replace("\"", "\"\"") + "\" WHERE Id=@Id", new SqlParameter("@Id", IdDocumento));

                ArchivoXml = (byte[])dt.Rows[0]["ArchivoXml"];

                // MapPath resolves the folder against the current request, so this needs a live
                // HttpContext.
                ArchivoRDLC = HttpContext.Current.Server.MapPath("impresiones\\" + objDatos.DatoTablas("SELECT Archivo FROM " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion WHERE Documento='" + TextoSql(Listado) + "' AND Formato='" + TextoSql(Formato) + "'"));
            }
            catch (Exception err)
            {
                Error = "Crear Xml: " + err.Message;
            }
        }

        //AnexarCamposAddenda - inicio
        private string AgregarAddenda(MemoryStream XmlTimbrado,out MemoryStream XmlAddenda, DataTable dtDatos, string Listado,string Previa="")
        {
            // Rebuilds the stored XML with an appended cfdi:Addenda/cfdi:DatosAddenda node, filled
            // from the document row dtDatos, the company's Curp and a grouped tax breakdown, and
            // returns it as a new UTF-8 stream. The only return statement yields "", so failures
            // surface as exceptions caught by DatosXmlTimbrado.
            clsAccesoDatos objDatos = new clsAccesoDatos();

            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities referenced by the
            // stored XML.
            doc.XmlResolver = null;

            XmlNode elDocCFDI;
            XmlNode nAddenda;
            XmlNode nDatosAddenda;
            XmlNode nImpuestoDesglozado;

            String EspaciodeNombres = "http://www.sat.gob.mx/cfd/3";
            String prefixIdentificador = "cfdi";

            /////////////////////   Datos del Emisor  /////////////////////////////////////
            DataTable dtEmpresa = objDatos.DatosEmpresa(dtDatos.Rows[0]["RfcEmisor"].ToString());
            ////////////////////////////////////////////////////////////////////////////////

            XmlTimbrado.Position = 0;
            // The stream position was reset just before this call, so Load reads from the start
            // even if the stream was read before.
            doc.Load(XmlTimbrado);

            elDocCFDI = doc.DocumentElement;
            // Forcing the root prefix to "cfdi" makes the serialized root match the prefix given
            // to the new Addenda nodes.
            elDocCFDI.Prefix = prefixIdentificador;

            //Crear la Addenda
            nAddenda = doc.CreateNode(XmlNodeType.Element, "Addenda", EspaciodeNombres);
            // The new nodes use the CFDI 3 namespace, so ReadXml treats them like the rest of the
            // document.
            nAddenda.Prefix = prefixIdentificador;

            //Datos Addenda
            nDatosAddenda = doc.CreateNode(XmlNodeType.Element, "DatosAddenda", EspaciodeNombres);
            nDatosAddenda.Prefix = prefixIdentificador;
            // Every attribute is passed as optional ("N") text ("C"), so values that are empty
            // after cleaning are left out. ReadXml only infers columns for attributes that appear,
            // so an empty field can mean a missing DatosAddenda column.
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "TipoCliente", dtDatos.Rows[0]["TipoCliente"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "TipoDescuento", dtDatos.Rows[0]["TipoDescuento"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "PrecioPreferente", dtDatos.Rows[0]["PrecioPreferente"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "CorreoEnvio", dtDatos.Rows[0]["CorreoEnvio"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "EstadoDocumento", dtDatos.Rows[0]["EstadoDocumento"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "CampoAdicional1", dtDatos.Rows[0]["CampoAdicional1"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "CampoAdicional2", dtDatos.Rows[0]["CampoAdicional2"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "CampoAdicional3", dtDatos.Rows[0]["CampoAdicional3"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "CampoAdicional4", dtDatos.Rows[0]["CampoAdicional4"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "CampoAdicional5", dtDatos.Rows[0]["CampoAdicional5"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "TelefonoEmisor", dtDatos.Rows[0]["TelefonoEmisor"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "TipoReceptor", dtDatos.Rows[0]["TipoReceptor"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "TelefonoReceptor", dtDatos.Rows[0]["TelefonoReceptor"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "TipoDestinatario", dtDatos.Rows[0]["TipoDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "RfcDestinatario", dtDatos.Rows[0]["RfcDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "RazonSocialDestinatario", dtDatos.Rows[0]["RazonSocialDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "CalleDestinatario", dtDatos.Rows[0]["CalleDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "NoExteriorDestinatario", dtDatos.Rows[0]["NoExteriorDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "NoInteriorDestinatario", dtDatos.Rows[0]["NoInteriorDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "ColoniaDestinatario", dtDatos.Rows[0]["ColoniaDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "LocalidadDestinatario", dtDatos.Rows[0]["LocalidadDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "ReferenciaDestinatario", dtDatos.Rows[0]["ReferenciaDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "MunicipioDestinatario", dtDatos.Rows[0]["MunicipioDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "EstadoDestinatario", dtDatos.Rows[0]["EstadoDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "PaisDestinatario", dtDatos.Rows[0]["PaisDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "CodigoPostalDestinatario", dtDatos.Rows[0]["CodigoPostalDestinatario"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "TelefonoDestinatario", dtDatos.Rows[0]["TelefonoDestinatario"].ToString());

            // Datos del Emisor
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "CadenaAprobacion", dtDatos.Rows[0]["Certificado"].ToString());
            // Certificado, Sello and NoCertificado are written under CadenaAprobacion,
            // FechaAprobacion and NumeroAprobacion; CrearDataSet reads the first two to build the
            // CBB QR text.
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "FechaAprobacion", dtDatos.Rows[0]["Sello"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "NumeroAprobacion", dtDatos.Rows[0]["NoCertificado"].ToString());
            AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "Curp", dtEmpresa.Rows[0]["Curp"].ToString());

            // The Previa attribute is set when the caller passes "Previa" or when CampoAdicional5
            // contains that word.
            if (Previa == "Previa" || dtDatos.Rows[0]["CampoAdicional5"].ToString().Contains("Previa"))
            {
                AgregaAtributo("N", "C", ref doc, ref nDatosAddenda, "Previa", "Previa");
            }

            // Unions four grouped queries over the document's detail rows. IEPS by rate where
            // Ieps>0; IVA by rate on Importe+IepsTotal, including zero rates; IVA retained where
            // Retencion>0; ISR retained where Isr>0. For example, two rows at Iva 0.16 with
            // Importe 100 and 50 and no IEPS yield one IVA row with Importe 150.
            DataTable dt = objDatos.RegistroConsultado(
                "SELECT 'Trasladado' AS TipoImpuesto,'IEPS' AS Impuesto,Ieps AS Tasa,SUM(Importe) AS Importe,SUM(IepsTotal) AS TotalImpuestos FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado 
                +      " WHERE Ieps>0 AND IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Ieps" 
                + " UNION " 
                + "SELECT 'Trasladado' AS TipoImpuesto,'IVA' AS Impuesto,Iva AS Tasa,SUM(IepsTotal+Importe) AS Importe,SUM(IvaTotal) AS TotalImpuestos FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado 
                +      " WHERE IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Iva"
                + " UNION "
                + "SELECT 'Retenido' AS TipoImpuesto,'IVA' AS Impuesto,Retencion AS Tasa,SUM(Importe) AS Importe,SUM(RetencionTotal) AS TotalImpuestos FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado 
                +      " WHERE Retencion>0 AND IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Retencion"
                + " UNION " 
                + "SELECT 'Retenido' AS TipoImpuesto,'ISR' AS Impuesto,Isr AS Tasa,SUM(Importe) AS Importe,SUM(IsrTotal) AS TotalImpuestos FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado 
                +      " WHERE Isr>0 AND IdDocumento=" + dtDatos.Rows[0]["Id"] + " GROUP BY Isr");

            // Each result row becomes one ImpuestoDesglozado child of DatosAddenda, which ReadXml
            // turns into a nested table related to DatosAddenda.
            for (int Registros = 0; Registros <= dt.Rows.Count - 1; Registros++)
            {
                nImpuestoDesglozado = doc.CreateNode(XmlNodeType.Element, "ImpuestoDesglozado", EspaciodeNombres);
                nImpuestoDesglozado.Prefix = prefixIdentificador;

                AgregaAtributo("N", "C", ref doc, ref nImpuestoDesglozado, "TipoImpuesto", dt.Rows[Registros]["TipoImpuesto"].ToString());
                AgregaAtributo("N", "C", ref doc, ref nImpuestoDesglozado, "Impuesto", dt.Rows[Registros]["Impuesto"].ToString());
                AgregaAtributo("N", "C", ref doc, ref nImpuestoDesglozado, "Tasa", dt.Rows[Registros]["Tasa"].ToString());
                // The "$" type formats amounts to two decimals, for example "150" to "150.00".
                // Zero amounts are dropped by Agregar, so a zero-rate IVA row can lack
                // TotalImpuestos.
                AgregaAtributo("N", "$", ref doc, ref nImpuestoDesglozado, "Importe", dt.Rows[Registros]["Importe"].ToString());
                AgregaAtributo("N", "$", ref doc, ref nImpuestoDesglozado, "TotalImpuestos", dt.Rows[Registros]["TotalImpuestos"].ToString());

                nDatosAddenda.AppendChild(nImpuestoDesglozado);
            }

            //ELEMENTO DatosAddenda
            nAddenda.AppendChild(nDatosAddenda);

            // The Addenda is appended as the last child of the root, after the existing content.
            elDocCFDI.AppendChild(nAddenda);

            Byte[] docBuffer;
            // The whole document is re-encoded as UTF-8 from OuterXml, and a fresh stream starting
            // at position 0 is handed back.
            docBuffer = System.Text.Encoding.UTF8.GetBytes(doc.OuterXml);

            MemoryStream memXmlAddenda;
            memXmlAddenda = new MemoryStream(docBuffer);
            XmlAddenda = memXmlAddenda;
            return "";
        }

        /// <summary>
        /// Loads the full document row, merges the addenda into the stored XML and lets ReadXml
        /// infer the tables. On failure it returns an empty or partial dataset with the message
        /// prefixed by "Datos Xml Timbrado:".
        /// </summary>
        public DataSet DatosXmlTimbrado(out string Error, string Id, Byte[] ArchivoXml, string Listado,string Previa="")
        {
            clsAccesoDatos objDatos = new clsAccesoDatos();
            DataTable dt = new DataTable();

            DataSet ds = new DataSet();
            Error = "";

            try
            {
                System.IO.MemoryStream memArchivoXml;
                memArchivoXml = new System.IO.MemoryStream(ArchivoXml);

                dt = objDatos.RegistroConsultado("SELECT * FROM \"[Tabla]documento" + Listado.Replace("\"", "\"\"") + "\" WHERE Id=@Id", new SqlParameter("@Id", Id));

                MemoryStream XmlAddenda;
                Error = AgregarAddenda(memArchivoXml, out XmlAddenda, dt, Listado,Previa);
                if (Error != "") return ds;

                // The dataset schema is inferred from this XML alone, so tables and columns depend
                // on which elements and attributes the document contains.
                ds.ReadXml(XmlAddenda);
            }
            catch (Exception err)
            {
                Error = "Datos Xml Timbrado: " + err.Message;
            }

            return ds;
        }

        /// <summary>
        /// Encodes the image as BMP into a memory stream and returns its internal buffer. On any
        /// exception, including a null image, it returns null with Error set.
        /// </summary>
        public Byte[] ImageToByte(out string Error, System.Drawing.Image pImagen)
        {
            Byte[] returnValue = null;

            System.IO.MemoryStream memImage;
            memImage = new System.IO.MemoryStream();

            Error = "";
            try
            {
                pImagen.Save(memImage,System.Drawing.Imaging.ImageFormat.Bmp);
                returnValue = memImage.GetBuffer();
                memImage.Close();
            }
            catch (Exception err)
            {
                Error = "Image to Byte: " + err.Message;
            }

            return returnValue;
        }

        /// <summary>
        /// Sends the PDF, and the XML for CFDI without preview, to the addresses in DireccionEnvio.
        /// The company's contact address is the sender and a blind copy. While the message is
        /// built, Error holds the current stage name, so an SmtpException is reported as stage plus
        /// message. Only SmtpException is caught; other exceptions leave this method.
        /// </summary>
        private static void EnviarPorCorreo(out string Error, string Rfc, string DireccionEnvio, string NombreXml, string NombrePdf, Byte[] ArchivoXml, Byte[] ArchivoPdf
            , String ServicioContratado,string Previa="")
        {
            clsAccesoDatos objDatos = new clsAccesoDatos();
            DataTable dtEmpresa = new DataTable();
            MailMessage msg = new MailMessage();
            SmtpClient smtpclient = new SmtpClient();
            Error = "";

            try
            {
                dtEmpresa = objDatos.DatosEmpresa(Rfc);

                // An empty recipient list falls back to the company's own contact address.
                if (DireccionEnvio == "") DireccionEnvio = dtEmpresa.Rows[0]["CorreoContacto"].ToString();

                string DireccionReply = dtEmpresa.Rows[0]["CorreoContacto"].ToString();
                string To = "";
                string Bcc = dtEmpresa.Rows[0]["CorreoContacto"].ToString() + " ";
                string Subject = "Factura Electronica - " + dtEmpresa.Rows[0]["RazonSocial"].ToString() + " ";
                string Body = "Cualquier aclaración o comentario, a la direccion de correo: " + DireccionReply
                    + "\r\n\r\n Se anexan los archivos XML y PDF de su Factura Electrónica (CFDI)\r\n\r\n";

                string NombreArchivoX = NombreXml;
                string NombreArchivoP = NombrePdf;

                string stpservidor = "mail.correo-facturas.example";
                string stpmail = "cfdi@correo-facturas.example";
                // The SMTP password comes from appSettings under "ContrasenaCorreo:" plus the
                // account name; a missing key yields null.
                string stppswd = System.Configuration.ConfigurationManager.AppSettings["ContrasenaCorreo:" + stpmail];

                // An empty XML name means no XML was produced, so the wording switches to a
                // PDF-only message.
                if (NombreXml == "")
                {
                    Subject = "Factura - " + dtEmpresa.Rows[0]["RazonSocial"].ToString() + " ";
                    Body = "Cualquier aclaración o comentario, a la direccion de correo: " + DireccionReply
                            + "\r\n\r\n Se anexa el archivo PDF de la factura para su impresion. ";
                }

                // Error is cleared only after Send succeeds.
                Error = "Llenar mensaje";

                int cont = 0;
                // Walks one position past the end and splits on ";", dropping every space,
                // flushing the collected text at each ";" and at the end. For example "uno ; dos"
                // adds "uno" and then "dos".
                while (cont <= DireccionEnvio.Length)
                {
                    if (cont == DireccionEnvio.Length)
                    {
                        msg.To.Add(To);
                        To = "";
                    }
                    else
                    {

                        if (DireccionEnvio.Substring(cont, 1) == ";")
                        {
                            msg.To.Add(To);
                            To = "";
                        }
                        else
                        {
                            if (DireccionEnvio.Substring(cont, 1) != " ") To = To + DireccionEnvio.Substring(cont, 1);
                        }
                    }
                    cont = cont + 1;
                }

                msg.Bcc.Add(Bcc);

                // The reply address is used as the sender with a fixed display name; the retry
                // below replaces it if the server refuses it.
                msg.From = new MailAddress(DireccionReply, "Selvenix Factura Electronica" + "", System.Text.Encoding.UTF8);
                msg.Subject = Subject;
                msg.SubjectEncoding = System.Text.Encoding.UTF8;

                msg.Body = Body;
                msg.BodyEncoding = System.Text.Encoding.UTF8;
                msg.IsBodyHtml = false;

                
                Error = "Convertir Ajuntos";
                // The XML is attached only for CFDI services and when no preview was requested;
                // the PDF is always attached.
                if (ServicioContratado.Contains("CFDI") && Previa =="")
                {
                    System.IO.MemoryStream memXml;
                    memXml = new System.IO.MemoryStream(ArchivoXml);
                    Attachment AnexoXml = new Attachment(memXml, NombreArchivoX.Trim());
                    msg.Attachments.Add(AnexoXml);
                }
                
                System.IO.MemoryStream memPdf;
                memPdf = new System.IO.MemoryStream(ArchivoPdf);
                Attachment AnexoPdf = new Attachment(memPdf, NombreArchivoP.Trim());
                Error = "Agregar Adjuntos";
                msg.Attachments.Add(AnexoPdf);

                Error = "Crear Credenciales";
                smtpclient.Credentials = new System.Net.NetworkCredential(stpmail, stppswd);
                // Port 587 with EnableSsl, so the connection is upgraded to TLS after connecting.
                smtpclient.Port = 587;
                smtpclient.Host = stpservidor;
                smtpclient.EnableSsl = true;

                Error = "Envio";
                smtpclient.Send(msg);
                Error = "";
            }

            catch (SmtpException SmtpEx)
            {
                Error = Error + SmtpEx.Message;
            }

            // When the failure text contains "remitente", the same message is sent once more from
            // the fixed account address. Error then starts with "Reenviando. ", so a second
            // failure reads as that prefix plus the new message.
            if (Error.Contains("remitente"))
            {
                try
                    {
                    Error = "Reenviando. ";

                    msg.From = new MailAddress("cfdi@correo-facturas.example", "Selvenix Factura Electronica", System.Text.Encoding.UTF8);
                    smtpclient.Send(msg);
                    Error = "";
                }
                catch (SmtpException SmtpEx)
                {
                    Error = Error + SmtpEx.Message;
                }
            }
        }

        //Metodo que genera la cadena del CBB para cuando el cliente tiene contratado el servicio de CBB y no el de CFDI
        public string GenerarCFCBB(string CadenaAprobacion, DateTime fAprobacion)
        {
            // Splits CadenaAprobacion on "|", with Inicio counting separators; the text before the
            // separator numbered k+1 is field k. Fields 1, 5, 6, 7 and 8 are kept, and text after
            // the last "|" is ignored. For example "|A|B|C|D|E|F|G|H|" gives "|A|G|E|F||H|"
            // followed by the date two years after fAprobacion as dd/MM/yyyy and a closing "|".
            int Inicio = 0;
            string InformacionCBB = "";
            string NumeroSerieCertificados = "";
            string ValorPosicion7 = "";
            string DigestValorC = "";
            string TotalcadenaCBB = "";
            string ValorPosicion8 = "";

            DateTime VigenciaCBB = fAprobacion.AddYears(2);

            for (int Letra = 0; Letra <= CadenaAprobacion.Length - 1; Letra++)
            {
                if (CadenaAprobacion.Substring(Letra, 1) == "|")
                {
                    if (Inicio == 1) NumeroSerieCertificados = InformacionCBB;
                    if (Inicio == 5) DigestValorC = InformacionCBB;
                    if (Inicio == 6) TotalcadenaCBB = InformacionCBB;
                    if (Inicio == 7) ValorPosicion7 = InformacionCBB;
                    if (Inicio == 8) ValorPosicion8 = InformacionCBB;
                    Inicio++;

                    InformacionCBB = "";
                }
                else
                {
                    InformacionCBB = InformacionCBB + CadenaAprobacion.Substring(Letra, 1);
                }
            }

            InformacionCBB = "|" + NumeroSerieCertificados + "|" + ValorPosicion7 + "|" + DigestValorC + "|" + TotalcadenaCBB
                + "||" + ValorPosicion8 + "|" + VigenciaCBB.ToString("dd/MM/yyyy") + "|";

            return InformacionCBB;
        }

        //Metodo que agrega los atributos a la addenda
        private static void AgregaAtributo(string obligatorio, string tipo, ref XmlDocument CCXml, ref XmlNode nodo, string atributo, string valor, string EspacioDeNombres = "")
        {
            // "$" values are formatted to two decimals before cleaning, and non-numeric text
            // throws a FormatException. Only the name "xsi:schemaLocation" gets a namespaced
            // attribute; every other name is created without a namespace.
            if (tipo == "$") valor = String.Format("{0:0.00}", Convert.ToDouble(valor));
            valor = QuitarCharInvalidos(valor);

            // The attribute is written only when Agregar answers "SI", so optional empty or zero
            // values leave no attribute at all.
            if (Agregar(obligatorio, tipo, valor) == "SI")
            {
                XmlAttribute nAtributo;
                if (atributo == "xsi:schemaLocation")
                {
                    nAtributo = CCXml.CreateAttribute("xsi","schemaLocation", EspacioDeNombres);
                }
                else
                {
                    nAtributo = CCXml.CreateAttribute(atributo);
                }
                nAtributo.Value = valor;
                nodo.Attributes.Append(nAtributo);
            }
        }

        //Metodo que valida el campo no sea nulo
        private static string Agregar(string obligatorio, string tipo, string valor)
        {
            // "S" always adds. Otherwise "C" and "D" skip empty values, "N" and "$" skip empty or
            // zero values, and any other type adds. For example "$" with "0.00" is skipped.
            // Numeric types throw on text that is not a number.
            string Resultado = "SI";

            if (obligatorio == "S")
                Resultado = "SI";
            else
            {
                switch (tipo)
                {
                    case "C":
                        if (valor.Length == 0) Resultado = "NO";
                        break;
                    case "N":
                        if (valor.Length == 0) { Resultado = "NO"; }
                        else
                        { if (Convert.ToDouble(valor) == 0) { Resultado = "NO"; } }
                        break;
                    case "D":
                        if (valor.Length == 0) { Resultado = "NO"; }
                        break;
                    case "$":
                        if (valor.Length == 0) { Resultado = "NO"; }
                        else
                        { if (Convert.ToDouble(valor) == 0) { Resultado = "NO"; } }
                        break;
                }
            }

            return Resultado;
        }

        //Metodo que quita caracteres extraños a los datos a insertar en la addenda
        private static string QuitarCharInvalidos(string dato)
        {
            // Trims the value, removes characters 0 to 31 and 127, and collapses runs of spaces
            // into one. A removed character resets the previous letter to "", so "a \t b" keeps
            // two spaces and becomes "a  b", while "a   b" becomes "a b".
            string AnteriorLetra="";
            string Letra = "";
            string Datos = "";

            dato = dato.Trim();

            for (int Cont = 0; Cont <= dato.Length - 1; Cont++)
            {
                Letra = dato.Substring(Cont, 1);

                switch (Letra)
                {
                    default:
                        char LetraChar = Convert.ToChar(Letra);
                        switch ((int)LetraChar)
                        {
                            case 127:
                                Letra = "";
                                break;

                            default:
                                if (LetraChar >= 0 && LetraChar <= 31)
                                {
                                    Letra = "";
                                }
                                break;
                        }

                        break;
                }

                if (AnteriorLetra != " " || Letra != " ") Datos += Letra;

                AnteriorLetra = Letra;
            }

            return Datos;
        }

        //Metodo que duplica las comillas simples de un valor que va entre comillas en una consulta
        private static string TextoSql(string valor)
        {
            // Doubles single quotes so the value stays inside a '...' literal, for example "a'b"
            // becomes "a''b"; null becomes "".
            if (valor == null) return "";

            return valor.Replace("'", "''");
        }

        /// <summary>
        /// Returns the same dataset as Mostrar but without reading the template bytes; the dataset
        /// is returned whether or not Error is set, and Previa reaches AgregarAddenda's preview
        /// flag.
        /// </summary>
        public DataSet Mostrarvistaprevia(out string Error, string IdDocumento, string Listado, string Formato, string Previa = "")
        {
            DataSet ds = this.CrearDataSet(out Error, IdDocumento, Listado, Formato, Previa);

            if (Error != "") return ds;

            return ds;
        }

    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using Microsoft.Reporting.WebForms;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Arma los datos y el formato (.rdlc) de los documentos que no son CFDI y del corte de caja
    /// para mostrarlos, descargarlos en PDF o enviarlos a imprimir
    /// </summary>
    public class clsImprimirReporte : System.Web.UI.Page
    {
        /// <summary>
        /// Obtiene los datos del documento y el archivo .rdlc del formato de impresion indicado
        /// </summary>
        /// <returns>DataSet con las tablas del documento; en Reporte el contenido del .rdlc</returns>
        public DataSet Mostrar(out string Error, string Id, out byte[] Reporte, string Documento, string TipoDts, string IdCuenta, string Formato)
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
            Reporte = null;

            DataSet Datos = Mostrarvistaprevia(out Error, Id, Documento, TipoDts, IdCuenta, Formato);
            // If the data fails, the format is not looked for and Reporte stays null.
            if (Error != "")
                return Datos;

            //El formato del corte esta registrado como 'corte' en formatoimpresion
            string NombreDocumento = EsCorte(Documento, TipoDts) ? "corte" : Documento;
            string Archivo = Acceso.DatoTablas("SELECT Archivo FROM [Tabla]formatoimpresion WHERE Documento='" + Escapar(NombreDocumento) + "' AND Formato='" + Escapar(Formato) + "'");
            // A returned value of "Error" is handled the same as no format found.
            if (Archivo == "Error" || Archivo.Trim() == "")
            {
                Error = "No existe un formato de impresion " + Formato + " para el documento " + NombreDocumento + ".";
                return Datos;
            }

            try
            {
                // Only the file name part of Archivo is used, so the format is always read from
                // the impresiones folder.
                Reporte = File.ReadAllBytes(HttpContext.Current.Server.MapPath("~/galnorel/sistema/impresiones/" + Path.GetFileName(Archivo.Trim())));
            }
            catch (Exception ex)
            {
                Error = "No se pudo leer el formato de impresion " + Archivo + ": " + ex.Message;
            }
            return Datos;
        }

        /// <summary>
        /// Obtiene los datos del documento: el corte de caja con las sumas de sus cobros y pagos (tabla CorteCaja),
        /// o el encabezado y desglose del documento (tablas Documento y Desglose), mas la empresa (tabla Empresas)
        /// </summary>
        public DataSet Mostrarvistaprevia(out string Error, string Id, string Documento, string TipoDts, string IdCuenta, string Formato)
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
            DataSet Datos = new DataSet();
            DataTable Tabla;
            Error = "";

            try
            {
                if (EsCorte(Documento, TipoDts))
                {
                    clsCorteCaja Caja = new clsCorteCaja();
                    Tabla = Caja.Seleccionar(Id);
                    if (Tabla.Rows.Count == 0)
                    {
                        Error = "No existe el corte de caja " + Id + ".";
                        return Datos;
                    }
                    // The prefixes keep the two sets of sums apart, so Efectivo becomes
                    // CobrosEfectivo and PagosEfectivo. Adding a column name that already exists
                    // throws.
                    AgregarSumas(Tabla, Caja.SeleccionarValores(Id), "Cobros");
                    AgregarSumas(Tabla, Acceso.RegistroConsultado("SELECT SUM(Efectivo) AS Efectivo, SUM(Vale) AS Vale, SUM(Tarjeta) AS Tarjeta,SUM(Cheque) AS Cheque, SUM(Deposito) AS Deposito, SUM(Dolar) AS CantidadDolar, SUM(Dolar*TipoCambio) AS Dolares,AVG(TipoCambio) AS TipoCambio FROM [Tabla]pagos WHERE IdCaja=@Id", new SqlParameter("@Id", Id)), "Pagos");
                    // ImpresionDirecta reads the table by this name, and the report binds it by
                    // name as well.
                    Tabla.TableName = "CorteCaja";
                    Datos.Tables.Add(Tabla);
                }
                else
                {
                    // The table name is built from Documento, so venta reads documentoventa and
                    // desgloseventa. Double quotes are doubled so the name stays one quoted
                    // identifier.
                    Tabla = Acceso.RegistroConsultado("SELECT * FROM \"[Tabla]documento" + Documento.Replace("\"", "\"\"") + "\" WHERE Id=@Id", new SqlParameter("@Id", Id));
                    if (Tabla.Rows.Count == 0)
                    {
                        Error = "No existe el documento " + Documento + " " + Id + ".";
                        return Datos;
                    }
                    Tabla.TableName = "Documento";
                    Datos.Tables.Add(Tabla);

                    Tabla = Acceso.RegistroConsultado("SELECT * FROM \"[Tabla]desglose" + Documento.Replace("\"", "\"\"") + "\" WHERE IdDocumento=@Id ORDER BY Id", new SqlParameter("@Id", Id));
                    // The detail table is added even when empty, so the report always has its data
                    // source.
                    Tabla.TableName = "Desglose";
                    Datos.Tables.Add(Tabla);
                }

                //Datos de la empresa
                Tabla = Acceso.DatosEmpresa(Session["Usuario"].ToString());
                Tabla.TableName = "Empresas";
                Datos.Tables.Add(Tabla);
            }
            catch (Exception ex)
            {
                // Tables loaded before the failure remain in Datos.
                Error = "Datos del documento: " + ex.Message;
            }
            return Datos;
        }

        /// <summary>
        /// Crea el LocalReport con el formato y los datos del documento
        /// </summary>
        public LocalReport LocalReporte(out string Error, string Documento, string Id, string TipoDts, string IdCuenta, string Formato, string Previa)
        {
            LocalReport Reporte = new LocalReport();
            byte[] Definicion;

            DataSet Datos = Mostrar(out Error, Id, out Definicion, Documento, TipoDts, IdCuenta, Formato);
            if (Error != "")
                return Reporte;

            // An empty Error here means Mostrar has read the definition.
            Reporte.LoadReportDefinition(new MemoryStream(Definicion));
            Reporte.DisplayName = Documento;
            foreach (DataTable Tabla in Datos.Tables)
                Reporte.DataSources.Add(new ReportDataSource(Tabla.TableName, Tabla));
            return Reporte;
        }

        /// <summary>
        /// Genera el PDF del documento y lo envia como descarga
        /// </summary>
        /// <returns>Cadena vacia, o el error si no se pudo generar</returns>
        public string CrearPDF(string Documento, string Id, string TipoDts, string IdCuenta, string Formato, string Previa)
        {
            string Error;
            byte[] Archivo = GenerarPDF(out Error, Documento, Id, TipoDts, IdCuenta, Formato, Previa);
            if (Error != "")
                return Error;

            HttpContext context = HttpContext.Current;
            // Any page output already buffered is discarded, so only the PDF is sent.
            context.Response.Clear();
            context.Response.ClearHeaders();
            context.Response.ContentType = "Application/pdf";
            // The file name is Documento followed by Id, so venta and 15 give venta15.pdf.
            context.Response.AppendHeader("content-disposition", "attachment; filename=" + Documento + Id + ".pdf");
            context.Response.BinaryWrite(Archivo);
            context.Response.Flush();
            // Response.End ends the request, so callers do not continue after a successful
            // download.
            context.Response.End();
            return "";
        }

        /// <summary>
        /// Genera el PDF del documento para que la pagina lo mande a imprimir (ImprimirJS)
        /// </summary>
        /// <returns>El PDF en base64</returns>
        public string DocumentoImprimir(out string Error, string Documento, string Id, string TipoDts, string IdCuenta, string Formato)
        {
            // The print path is built with an empty Previa.
            byte[] Archivo = GenerarPDF(out Error, Documento, Id, TipoDts, IdCuenta, Formato, "");
            if (Error != "")
                return "";
            return Convert.ToBase64String(Archivo);
        }

        /// <summary>
        /// Convierte la lista de impresoras que envia la pagina (arreglo JSON) en una lista
        /// </summary>
        public List<string> DeserializarLista(out string Error, string Serializado)
        {
            List<string> Lista = new List<string>();
            Error = "";
            // Null or empty input gives an empty list without an error.
            if (string.IsNullOrEmpty(Serializado))
                return Lista;
            try
            {
                // A JSON null deserializes to null and is replaced by an empty list.
                Lista = new JavaScriptSerializer().Deserialize<List<string>>(Serializado) ?? new List<string>();
            }
            catch (Exception ex)
            {
                Error = "La lista de impresoras no es valida: " + ex.Message;
            }
            return Lista;
        }

        /// <summary>
        /// Convierte la tabla de archivos serializada (DataTable.WriteXml con esquema; columnas Nombre y Archivo) en una tabla
        /// </summary>
        public DataTable DeserializarTablaArchivos(out string Error, string Serializado)
        {
            DataTable Archivos = new DataTable();
            Error = "";
            try
            {
                // DataTable.ReadXml needs the inline schema to build its columns. Null or
                // schema-less input fails and is reported through Error.
                Archivos.ReadXml(new StringReader(Serializado));
            }
            catch (Exception ex)
            {
                Error = "La tabla de archivos no es valida: " + ex.Message;
            }
            return Archivos;
        }

        /// <summary>
        /// Descarga en un solo zip los archivos de la tabla (Nombre, Archivo)
        /// </summary>
        public void DescargaArchivo(out string Error, DataTable Archivos)
        {
            HttpContext context = HttpContext.Current;
            byte[] Zip;
            Error = "";
            try
            {
                using (MemoryStream Memoria = new MemoryStream())
                {
                    using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                    {
                        foreach (DataRow Fila in Archivos.Rows)
                        {
                            // Archivo may hold bytes or text, and text is stored as UTF-8.
                            byte[] Contenido = Fila["Archivo"] as byte[];
                            if (Contenido == null)
                                Contenido = Encoding.UTF8.GetBytes(Fila["Archivo"].ToString());
                            zip.AddEntry(Fila["Nombre"].ToString(), Contenido);
                        }
                        // The zip must be saved before the stream is copied out.
                        zip.Save(Memoria);
                    }
                    Zip = Memoria.ToArray();
                }
            }
            catch (Exception ex)
            {
                Error = "Descarga de archivos: " + ex.Message;
                // On failure nothing is written to the response.
                return;
            }

            context.Response.Clear();
            context.Response.ClearHeaders();
            context.Response.ContentType = "application/zip";
            context.Response.AppendHeader("content-disposition", "attachment; filename=Archivos.zip");
            context.Response.BinaryWrite(Zip);
            context.Response.Flush();
            context.Response.End();
        }

        //Genera el PDF del documento con su formato
        private byte[] GenerarPDF(out string Error, string Documento, string Id, string TipoDts, string IdCuenta, string Formato, string Previa)
        {
            Warning[] warnings;
            string mimeType;
            string encoding;
            string filenameExtension;
            string[] streams;

            LocalReport Reporte = LocalReporte(out Error, Documento, Id, TipoDts, IdCuenta, Formato, Previa);
            if (Error != "")
                return null;
            try
            {
                return Reporte.Render("PDF", null, out mimeType, out encoding, out filenameExtension, out streams, out warnings);
            }
            catch (Exception ex)
            {
                // The inner exception, when present, is appended as text.
                Error = "Crear Pdf: " + ex.Message + ex.InnerException;
                return null;
            }
        }

        //Agrega al registro del corte las sumas indicadas, con el prefijo en el nombre de cada columna
        private static void AgregarSumas(DataTable Corte, DataTable Sumas, string Prefijo)
        {
            foreach (DataColumn Columna in Sumas.Columns)
            {
                object Valor = Sumas.Rows.Count > 0 ? Sumas.Rows[0][Columna] : DBNull.Value;
                Corte.Columns.Add(Prefijo + Columna.ColumnName, typeof(decimal));
                // This writes into the corte's first row, which Mostrarvistaprevia has already
                // checked exists. A sum with no cobros or pagos, or a NULL sum, is stored as 0.
                Corte.Rows[0][Prefijo + Columna.ColumnName] = Valor == DBNull.Value ? 0m : Convert.ToDecimal(Valor);
            }
        }

        private static bool EsCorte(string Documento, string TipoDts)
        {
            // Either marker alone makes the document a corte.
            return string.Equals(TipoDts, "Corte", StringComparison.OrdinalIgnoreCase) || string.Equals(Documento, "CorteCaja", StringComparison.OrdinalIgnoreCase);
        }

        private static string Escapar(string Valor)
        {
            if (Valor == null)
                return "";
            return Valor.Replace("'", "''");
        }
    }
}

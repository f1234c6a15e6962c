/*
 * Streams company data to the browser as downloads. Exportar sends one table and its related
 * detail tables as XML with schema. ExportarTodo and ExportarTablas wrap XML in an AES-256 zip
 * whose password comes from the Empresas row of Session["IdEmpresa"]. Physical table names are
 * Session["Rfc"] and Session["Sucursal"] joined, then the logical name. Each export clears the
 * current response, writes the file and calls Response.End, so code after the call in the caller
 * does not run. Exportar and ExportarTablas instead set Error and return early when their numeric
 * arguments do not parse.
 */
using System;
using System.Data;
using System.Web;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Inherits Page, whose Session property supplies the Rfc, Sucursal and IdEmpresa values used
    /// in every query.
    /// </summary>
    public class clsExportarDatos : System.Web.UI.Page
    {
        ///<summary>
        /// Exporta la tabla indicada en xml
        /// </summary>
        public void Exportar(out string Error, string Tabla, string Id = "", string Condicion = "")
        {
            string SQL = "";
            Error = "";

            // Id must be empty or a whole number in long range: "15" passes, while "15a" or "1.5"
            // sets Error before any query runs.
            long IdNumerico;
            if (Id != "" && !long.TryParse(Id, out IdNumerico))
            { Error = "El Id indicado no es valido."; return; }

            clsAccesoDatos ObjAcceso = new clsAccesoDatos();
            DataSet DatoSet = new DataSet();
            DataTable DatoTabla = new DataTable();
            HttpContext context = HttpContext.Current;

            // An empty Id exports every row, otherwise only the row with that Id; a non-empty
            // Condicion is appended after its own WHERE keyword.
            if (Id == "")
            { SQL = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla; }
            else
            { SQL = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Id=" + Id; }
            if (Condicion != "") { SQL += " WHERE " + Condicion; }

            DatoTabla = ObjAcceso.RegistroConsultado(SQL);
            // Inside the XML the table keeps the logical name, without the Rfc/Sucursal prefix.
            DatoTabla.TableName = Tabla;
            DatoSet.Tables.Add(DatoTabla);
            // Condicion is reset and reused as the child-table filter built from Id, so a caller's
            // Condicion never reaches the child queries.
            Condicion = "";
            // "reportes" adds reportescampos and reportesfiltros filtered by IdReporte. Any name
            // containing "documento" adds the matching desglose table filtered by IdDocumento, for
            // example "documentoventas" adds "desgloseventas". "articulos" adds
            // complementoarticulo. The checks run in that order and only the first match applies.
            if (Tabla == "reportes")
            {
                if (Id != "") { Condicion = " WHERE IdReporte=" + Id; }

                SQL = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportescampos" + Condicion;
                DatoTabla = ObjAcceso.RegistroConsultado(SQL);
                DatoTabla.TableName = "reportescampos";
                DatoSet.Tables.Add(DatoTabla);

                SQL = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "reportesfiltros" + Condicion;
                DatoTabla = ObjAcceso.RegistroConsultado(SQL);
                DatoTabla.TableName = "reportesfiltros";
                DatoSet.Tables.Add(DatoTabla);
            }
            else
                if (Tabla.Contains("documento"))
                {
                    if (Id != "") { Condicion = " WHERE IdDocumento=" + Id; }

                    SQL = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Tabla.Replace("documento", "") + Condicion;
                    DatoTabla = ObjAcceso.RegistroConsultado(SQL);
                    DatoTabla.TableName = "desglose" + Tabla.Replace("documento", "");
                    DatoSet.Tables.Add(DatoTabla);
                }
                else
                    if (Tabla == "articulos")
                    {
                        if (Id != "") { Condicion = " WHERE Id=" + Id; }

                        SQL = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "complementoarticulo" + Condicion;
                        DatoTabla = ObjAcceso.RegistroConsultado(SQL);
                        DatoTabla.TableName = "complementoarticulo";
                        DatoSet.Tables.Add(DatoTabla);
                    }
            
            context.Response.Clear();
            context.Response.ContentType = "text/xml; charset=utf-8";
            // The file name is the table name followed by Id: articulos with Id 15 gives
            // "articulos15.xml", and with no Id "articulos.xml".
            context.Response.AppendHeader("Content-Disposition", "attachment; filename=" + Tabla + Id + ".xml");
            // WriteSchema embeds the XSD, so column types travel with the rows.
            DatoSet.WriteXml(context.Response.OutputStream, XmlWriteMode.WriteSchema);
            context.Response.End(); //Exportar
        }

        ///<summary>
        /// Exporta la base de datos completa en zip
        /// </summary>
        public void ExportarTodo(out string Error)
        {
            clsAccesoDatos ObjAcceso = new clsAccesoDatos();
            clsAccesoDatosGeneral ObjGenerales = new clsAccesoDatosGeneral();
            string SQL = "";
            Error = "";
            
            DataSet DatoSet = new DataSet();
            DataTable DatoTabla = new DataTable();
            HttpContext context = HttpContext.Current;
            byte[] bytes = null;
            // Matches any table whose name contains the Rfc+Sucursal text anywhere, returned as
            // NombreTabla.
            SQL = "SELECT CAST(table_name AS VARCHAR(50)) AS NombreTabla FROM INFORMATION_SCHEMA.TABLES WHERE table_name LIKE '%" + Session["Rfc"] + Session["sucursal"] + "%'";
            DataTable DatoTablaNombre = ObjAcceso.RegistroConsultado(SQL);

            // Each table is read whole and stored under its full prefixed name, unlike Exportar.
            for (int i = 0; i < DatoTablaNombre.Rows.Count; i++)
            {
                //Llena todos los Resultados de Todas las Tablas.
                SQL = "SELECT * FROM " + DatoTablaNombre.Rows[i]["NombreTabla"].ToString();
                DatoTabla = ObjAcceso.RegistroConsultado(SQL);
                DatoTabla.TableName = DatoTablaNombre.Rows[i]["NombreTabla"].ToString();
                DatoSet.Tables.Add(DatoTabla);
            }

            // FechaCreacion holds the server's current UTC offset in ticks, not a timestamp; for
            // UTC-6 that is -216,000,000,000 (6 hours x 36,000,000,000 ticks).
            DatoSet.ExtendedProperties.Add("FechaCreacion", (TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Ticks));
           

            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                DatoSet.WriteXml(stream, XmlWriteMode.WriteSchema); // Change WriteSchema to IgnoreSchema to not include schema in the output file
                stream.Capacity++;
                bytes = stream.GetBuffer(); // This returns the internal byte buffer
                stream.Close();
            }
            
            // The short date uses the current culture's pattern, so its separators appear in the
            // file name.
            string FileName = Session["Sucursal"].ToString() + "_" + DateTime.Now.ToString("d") + ".zip";
            
            context.Response.Clear();
            context.Response.ClearHeaders();
            context.Response.ContentType = "application/zip";
            context.Response.AddHeader("Content-Disposition", "inline; filename=" + FileName);
            context.Response.BufferOutput = false;

            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                zip.Password = ObjGenerales.DatoTablas(out Error, "SELECT ContrasenaCertificado FROM Empresas WHERE Id=" + Session["IdEmpresa"]);
                // Password and encryption are set before AddEntry; in this zip library they apply
                // to entries added after they are set.
                zip.Encryption = Ionic.Zip.EncryptionAlgorithm.WinZipAes256;
                zip.AddEntry("respaldo.xml", bytes);
                context.Response.Cache.SetCacheability(HttpCacheability.Private);
                zip.Save(context.Response.OutputStream);
            }
            context.Response.End();
            
        } //ExportarTodo
        ///<summary>
        /// Exporta la tabla indicada en zip
        /// </summary>
        public void ExportarTablas(out string Error, string NombreTabla, string Limite1, string Limite2)
        {
            clsAccesoDatos ObjAcceso = new clsAccesoDatos();
            clsAccesoDatosGeneral ObjGenerales = new clsAccesoDatosGeneral();
            string SQL = "";
            Error = "";

            long LimiteNumerico;
            // Both limits must parse as long, and LimiteNumerico serves only this check: "1" and
            // "100" pass, while "" or "a" sets Error before any output.
            if (!long.TryParse(Limite1, out LimiteNumerico) || !long.TryParse(Limite2, out LimiteNumerico))
            { Error = "Los limites indicados no son validos."; return; }

            DataSet DatoSet = new DataSet();
            DataTable DatoTabla = new DataTable();
            HttpContext context = HttpContext.Current;

            DatoSet.ExtendedProperties.Add("FechaCreacion", (TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Ticks));
            byte[] bytes = null;
            // The Rfc+Sucursal prefix is stripped for the file name, so the prefixed clientes
            // table yields Sucursal_clientes_ followed by the short date and ".zip".
            string FileName = Session["Sucursal"].ToString() + "_" + NombreTabla.Replace(Session["Rfc"].ToString() + Session["Sucursal"].ToString(), "") + "_" + DateTime.Now.ToString("d") + ".zip";
            context.Response.Clear();
            context.Response.ClearHeaders();
            context.Response.ContentType = "application/zip";
            context.Response.AddHeader("Content-Disposition", "inline; filename=" + FileName);
            context.Response.BufferOutput = false;
            

            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                zip.Password = ObjGenerales.DatoTablas(out Error, "SELECT ContrasenaCertificado FROM Empresas WHERE Id=" + Session["IdEmpresa"]);
                zip.Encryption = Ionic.Zip.EncryptionAlgorithm.WinZipAes256;
                // The exact strings "0" and "0" export the whole table; any other pair keeps Ids
                // BETWEEN them inclusive, so 1 and 100 take Ids 1 through 100.
                if (Limite1 == "0" && Limite2 == "0")
                { SQL = "SELECT * FROM " + NombreTabla; }
                else
                { SQL = "SELECT * FROM " + NombreTabla + " WHERE Id BETWEEN " + Limite1 + " AND " + Limite2; }

                DatoTabla = ObjAcceso.RegistroConsultado(SQL);
                DatoTabla.TableName = NombreTabla;
                DatoSet.Tables.Add(DatoTabla);

                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    DatoSet.WriteXml(stream, XmlWriteMode.WriteSchema); // Change WriteSchema to IgnoreSchema to not include schema in the output file
                    stream.Capacity++;
                    bytes = stream.GetBuffer(); // This returns the internal byte buffer
                    stream.Close();
                }

                // The entry is named after the full prefixed table name, with no extension.
                zip.AddEntry(NombreTabla, bytes);
                // The XML already sits in bytes, so clearing the tables does not change the zip
                // entry.
                DatoTabla.Clear();
                DatoSet.Clear();
                context.Response.Cache.SetCacheability(HttpCacheability.Private);
                zip.Save(context.Response.OutputStream);
            }
            context.Response.End();
            
            
        } //ExportarTablas
    } //clsExportarDatos
}

/*
 * Loads uploaded data files from the application's arc folder into SQL Server tables whose names
 * start with the session's Rfc and Sucursal values, and copies records between databases. Importar
 * handles one table per call. It reads either an XML DataSet, filling linked child tables with the
 * identity just generated, or one spreadsheet sheet read row by row. ImportarTodo and
 * ImportarTablas read password-protected zip backups of XML DataSets, shift their DateTime values,
 * and replace whole tables while keeping the file's identity values. Migrar copies articles,
 * clients and invoices from another database, and ListarCampos and ListarDatos return a table's
 * column metadata and newest rows. Every method relies on HttpContext.Current and Session.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Web.UI.WebControls;
using Ionic.Zip;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Derives from Page so its methods can read Session. Rfc and Sucursal build each table prefix,
    /// while Usuario and IdEmpresa supply the user and the zip password.
    /// </summary>
    public class clsImportarExcel: System.Web.UI.Page
    {
        /// <summary>
        /// Returns an empty string on success or the exception message on failure. Tabla is the
        /// unprefixed table name. RutaCompleta is an optional subfolder of arc, and when it is
        /// given the XML file is kept after the import.
        /// </summary>
        public string Importar(string NombreArchivo, string Extension, string Hoja, string Tabla, bool EliminarAnteriores, string IdRelacion, string RutaCompleta = "")
        {
            clsAccesoDatos cnn = new clsAccesoDatos();
            string HojaLibro = Hoja + "$";
            // NombreArchivo is appended straight to this path, so a non-empty RutaCompleta must
            // end with a separator. For example, "plantillas\\" plus "datos.xml" gives
            // arc\plantillas\datos.xml.
            string PathConexion = HttpContext.Current.Server.MapPath("arc\\" + RutaCompleta);
            string CadenaConexion = cnn.ConexionBD(); //Cadena de conexion
            string StringConexion = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + PathConexion + NombreArchivo + ";Extended Properties=" + '"' + "Excel 8.0;HDR=YES" + '"';
            string IdEntrada = "";
            string TipoDescuento = "";
            // Only ".xml" takes the DataSet branch below, and that branch returns in every case.
            // Any other extension, ".xlsx" included, falls through to the spreadsheet reader after
            // it.
            if (Extension == ".xlsx")
                StringConexion = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=[" + PathConexion + NombreArchivo + "];Extended Properties=\"Excel 12.0 Xml;HDR=YES;IMEX=1\"";
            else if (Extension ==".xml")
            {
                DataSet datos = new DataSet();
                try
                {
                    // Each XML table becomes a DataSet table that the code below looks up by name.
                    // A missing table gives null, the access throws, and the catch turns it into
                    // the returned message.
                    datos.ReadXml(PathConexion + NombreArchivo);
                    // With no ColumnMappings, SqlBulkCopy maps columns by position, so the order
                    // of each XML table's columns must match the destination table.
                    SqlBulkCopy InsercionMasiva = new SqlBulkCopy(CadenaConexion);
                    InsercionMasiva.DestinationTableName = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + Tabla;

                    // The delete is a separate statement from the bulk copy, so a later failure
                    // leaves the table already emptied.
                    if (EliminarAnteriores)
                        cnn.RegistroModificado("DELETE FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + Tabla, "");

                    // A pedido is not bulk-copied. Its first row becomes a new entry document
                    // through clsDocumentos.Agregar with a fresh "documentoentrada" folio, and
                    // IdEntrada receives the id that the detail lines below are attached to.
                    if (Tabla == "documentopedido")
                    {
                        clsDocumentos Documento = new clsDocumentos();
                        clsFolios Folios = new clsFolios();

                        // Kept so every detail line added below uses the same discount type as its
                        // header.
                        TipoDescuento = datos.Tables["documentopedido"].Rows[0]["TipoDescuento"].ToString();
                        string FolioDocumento = Folios.FolioDocumento("documentoentrada", "");
                        Documento.Agregar(out IdEntrada, FolioDocumento, "Entrada", datos.Tables["documentopedido"].Rows[0]["CondicionPago"].ToString(), datos.Tables["documentopedido"].Rows[0]["PorcentajeIntereses"].ToString(), Convert.ToInt32(datos.Tables["documentopedido"].Rows[0]["DiasCredito"].ToString()), datos.Tables["documentopedido"].Rows[0]["TipoDescuento"].ToString(), datos.Tables["documentopedido"].Rows[0]["PrecioPreferente"].ToString(), "", datos.Tables["documentopedido"].Rows[0]["DesglosarPrecio"].ToString(), datos.Tables["documentopedido"].Rows[0]["Vendedor"].ToString(), datos.Tables["documentopedido"].Rows[0]["Ruta"].ToString(), Session["Usuario"].ToString(), datos.Tables["documentopedido"].Rows[0]["Observaciones"].ToString(), datos.Tables["documentopedido"].Rows[0]["IdReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["CodigoReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["RfcReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["RazonSocialReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["NombreEmpresaReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["CalleReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["NoExteriorReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["NoInteriorReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["ColoniaReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["LocalidadReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["ReferenciaReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["MunicipioReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["EstadoReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["PaisReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["CodigoPostalReceptor"].ToString(), datos.Tables["documentopedido"].Rows[0]["TelefonoReceptor"].ToString(), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["SubImporte"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["Descuentos"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["Importe"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["IepsTotal"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["IvaTotal"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["RetencionTotal"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["IsrTotal"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["Total"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["Abonos"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["Devoluciones"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["Intereses"].ToString()), Convert.ToDouble(datos.Tables["documentopedido"].Rows[0]["Saldo"].ToString()), datos.Tables["documentopedido"].Rows[0]["Adicional1"].ToString(), datos.Tables["documentopedido"].Rows[0]["Adicional2"].ToString(), datos.Tables["documentopedido"].Rows[0]["Adicional3"].ToString(), datos.Tables["documentopedido"].Rows[0]["adicional4"].ToString(), datos.Tables["documentopedido"].Rows[0]["Adicional5"].ToString(), cnn.FechaActual(), "DocumentoEntrada", "", "0");
                    }
                    else if (Tabla == "formatoticket")
                    {
                        // Replaces only the format whose Formulario matches the first row. Single
                        // quotes are doubled so the value stays inside the SQL literal.
                        cnn.RegistroModificado("DELETE FROM [Tabla]formatoticket WHERE Formulario='" + datos.Tables["formatoticket"].Rows[0]["Formulario"].ToString().Replace("'", "''") + "'", "");
                        InsercionMasiva.WriteToServer(datos.Tables[Tabla]);
                    }
                    else
                        InsercionMasiva.WriteToServer(datos.Tables[Tabla]);

                    // Child tables are linked only when exactly one parent row was read. With
                    // several rows, one current identity cannot tell which parent each child
                    // belongs to, so the children are not written.
                    string IdInsertado = "";
                    if (datos.Tables[Tabla].Rows.Count == 1)
                    {
                        // IDENT_CURRENT returns the last identity generated for that table, which
                        // is taken as the id of the row just copied.
                        IdInsertado = cnn.DatoTablas("SELECT IDENT_CURRENT('" + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + Tabla + "')");
                        // Both child tables of a report receive the new report id before they are
                        // copied to their own prefixed tables.
                        if (Tabla == "reportes")
                        {
                            foreach (DataRow fil in datos.Tables["reportescampos"].Rows)
                                fil["IdReporte"] = IdInsertado;

                            foreach (DataRow fil in datos.Tables["reportesfiltros"].Rows)
                                fil["IdReporte"] = IdInsertado;

                            InsercionMasiva.DestinationTableName = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "reportescampos";
                            InsercionMasiva.WriteToServer(datos.Tables["reportescampos"]);

                            InsercionMasiva.DestinationTableName = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "reportesfiltros";
                            InsercionMasiva.WriteToServer(datos.Tables["reportesfiltros"]);
                        }
                        else if (Tabla.Contains("documento") && Tabla != "documentopedido")
                        {
                            // The child table name is derived from Tabla. For example,
                            // "documentofactura" becomes "desglosefactura", and each of its rows
                            // gets IdDocumento set to the new id.
                            foreach (DataRow fil in datos.Tables["desglose" + Tabla.Replace("documento", "")].Rows)
                                fil["IdDocumento"] = IdInsertado;

                            InsercionMasiva.DestinationTableName = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "desglose" + Tabla.Replace("documento", "");
                            InsercionMasiva.WriteToServer(datos.Tables["desglose"+Tabla.Replace("documento","")]);
                        }
                        else if (Tabla == "documentopedido")
                        {
                            clsDesgloseDocumentos DesgloseDocumento = new clsDesgloseDocumentos();
                            // Each pedido line is added through clsDesgloseDocumentos to the entry
                            // detail table under IdEntrada, so no bulk copy is used here.
                            foreach (DataRow fil in datos.Tables["desglosepedido"].Rows)
                                DesgloseDocumento.Agregar(IdEntrada, fil["IdArticulo"].ToString(), Convert.ToDouble(fil["Cantidad"]), fil["UnidadMedida"].ToString(), fil["NoIdentificacion"].ToString(), fil["Descripcion"].ToString(), Convert.ToDouble(fil["ValorUnitario"]), Convert.ToDouble(fil["Descuento"]), Convert.ToDouble(fil["Ieps"]), Convert.ToDouble(fil["Iva"]), Convert.ToDouble(fil["Retencion"]), Convert.ToDouble(fil["Isr"]), Convert.ToDouble(fil["SubImporte"]), Convert.ToDouble(fil["Descuentos"]), Convert.ToDouble(fil["Importe"]), Convert.ToDouble(fil["IepsTotal"]), Convert.ToDouble(fil["IvaTotal"]), Convert.ToDouble(fil["RetencionTotal"]), Convert.ToDouble(fil["IsrTotal"]), Convert.ToDouble(fil["Cantidad"]), TipoDescuento, Convert.ToDouble(fil["Costo"]), "desgloseentrada", "", "");

                            // Adds the entry lines' Actualizados values to Existencias of the
                            // articles matched by Descripcion. An article whose description
                            // differs is left unchanged.
                            string Consulta = "UPDATE a SET a.Existencias = a.Existencias + d.Actualizados FROM [Tabla]articulos a INNER JOIN [Tabla]DesgloseEntrada d ON a.Descripcion = d.Descripcion WHERE d.IdDocumento =" + IdEntrada;
                            cnn.RegistroModificado(Consulta,"articulos");
                        }
                    }
                    // Runs for any number of article rows, not only when a single row was read.
                    if (Tabla == "articulos")
                    {
                        // Assumes the new articles took consecutive identities ending at the
                        // current one. For example, 50 rows with a current identity of 150 give a
                        // first id of 150 − 50 + 1 = 101.
                        Int32 IniciaComplementoArticulo = Convert.ToInt32(cnn.DatoTablas("SELECT IDENT_CURRENT('" + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + Tabla + "')")) - datos.Tables["articulos"].Rows.Count +1;
                        try
                        {
                            // Complement rows are paired with the articles in file order. If the
                            // XML has no complementoarticulo table, the exception is swallowed and
                            // the import continues.
                            foreach (DataRow fil in datos.Tables["complementoarticulo"].Rows)
                                fil["IdArticulo"] = IniciaComplementoArticulo++;
                        }
                        catch (Exception) { }
                          
                        //LLenar Complemento del articulo.
                        if (EliminarAnteriores)
                            cnn.RegistroModificado("DELETE FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "complementoarticulo", "");

                        InsercionMasiva.DestinationTableName = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "complementoarticulo";
                        // Errors here are swallowed, so a failing complement copy still leaves the
                        // method returning success.
                        try
                        {
                            InsercionMasiva.WriteToServer(datos.Tables["complementoarticulo"]);
                        }
                        catch (Exception) { }

                    }

                    // An empty string is the success value that callers test for.
                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
                finally
                {
                    // The uploaded file is deleted only when it sits directly in arc. A file under
                    // a RutaCompleta subfolder is kept.
                    datos.Dispose();
                    if (RutaCompleta == "") //Elimina el archivo que se guarda en la carpeta arc
                        File.Delete(PathConexion + NombreArchivo);
                }
            }
            //Jala los datos de la hoja de excel con ExcelDataReader (los proveedores OLEDB de Jet/ACE solo existen en Windows)
            FileStream ArchivoExcel = File.OpenRead(PathConexion + NombreArchivo);
            // Starts as null so the finally block can tell whether a reader was ever created.
            ExcelDataReader.IExcelDataReader LectorExcel = null;

            // From here on, failures come back as the returned message. Opening the file just
            // above happens outside this try, so an error there reaches the caller as an
            // exception.
            try
            {
                // ExcelDataReader detects the workbook format from the file content, so the
                // extension is not consulted.
                LectorExcel = ExcelDataReader.ExcelReaderFactory.CreateReader(ArchivoExcel);
                while (LectorExcel.Name != Hoja && LectorExcel.NextResult()) ;
                // The loop before this line advances sheet by sheet until Name equals Hoja exactly
                // or no sheets remain. This check tells those two outcomes apart.
                if (LectorExcel.Name != Hoja)
                    throw new Exception("No existe la hoja " + Hoja + " en el archivo.");
                // Old rows are deleted before any sheet rows are read, so a later error leaves the
                // table empty.
                if (EliminarAnteriores)
                    cnn.RegistroModificado("DELETE FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + Tabla, "");

                // The columns are unnamed and of the default string type. The bulk copy therefore
                // maps them by position, and SQL Server converts the text to each destination
                // type.
                DataTable datos = new DataTable();
                // The header row's names are discarded, so sheet column order must match the
                // table's column order.
                LectorExcel.Read(); //HDR=YES: la primera fila es el encabezado
                for (int i = 0; i < LectorExcel.FieldCount; i++) datos.Columns.Add();
                // Each row copies every field's raw value, so a sheet with N columns gives N-wide
                // rows until the reader is exhausted.
                while (LectorExcel.Read()) { object[] Fila = new object[LectorExcel.FieldCount]; for (int i = 0; i < Fila.Length; i++) Fila[i] = LectorExcel.GetValue(i); datos.Rows.Add(Fila); }
                //Destino en base de datos
                SqlBulkCopy InsercionMasiva = new SqlBulkCopy(CadenaConexion);
                // Only the sheet table itself is written. The XML-only handling of child tables
                // and article complements does not apply to spreadsheets.
                InsercionMasiva.DestinationTableName = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + Tabla;
                InsercionMasiva.WriteToServer(datos);//Manda a la base de datos
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                // The uploaded spreadsheet is always deleted, whatever RutaCompleta holds.
                ArchivoExcel.Close();
                ArchivoExcel.Dispose();
                if (LectorExcel != null) LectorExcel.Dispose();
                File.Delete(PathConexion + NombreArchivo); //Elimina el archivo que se guarda en la carpeta arc
            }
        }

        /// <summary>
        /// Copies data from BDorigen tables named with the Rfc prefix into BDdestino. Error ends
        /// with a success message or the exception text.
        /// </summary>
        public void Migrar(out string Error,string Rfc, string BDorigen, string BDdestino)
        {
            string Resultado;
            clsAccesoDatos cnn = new clsAccesoDatos();
            clsFolios folio =new clsFolios();
            DataTable Datos = new DataTable();
            try
            {
                // Uses database..table names, which resolve to the default schema. The destination
                // keeps the literal [Tabla] prefix that is passed on to RegistroModificado.
                string Query = "INSERT INTO " + BDdestino + "..[Tabla]articulos (CodigoBarras,Descripcion,UnidadMedida,Precio1,Precio2,Precio3,Precio4,Precio5,Descuento,TasaIva,TasaIeps,TasaRetenido,TasaIsr,Estado) SELECT CodigoBarras,Descripcion,UnidadMedida,Precio1,Precio2,Precio3,Precio4,Precio5,Descuento,TasaIva,TasaIeps,TasaRetenido,TasaIsr,Estado FROM " + BDorigen + ".." + Rfc + "articulos";
                // Error is overwritten by later steps, so only the final message or the exception
                // text reaches the caller.
                Error = cnn.RegistroModificado(Query, "");

                Query = "INSERT INTO " + BDdestino + "..[Tabla]clientes (NombreEmpresa,Rfc,RazonSocial,Calle,NoExterior,NoInterior,Colonia,Localidad,Referencia,Municipio,Estado,Pais,CodigoPostal,Telefono,CondicionPago,PrecioPreferente,Correo,NumCtaPago) SELECT NombreEmpresa,Rfc,RazonSocial,Calle,NoExterior,NoInterior,Colonia,Localidad,Referencia,Municipio,Estado,Pais,CodigoPostal,Telefono,CondicionPago,PrecioPreferente,Correo,NumCtaPago FROM " + BDorigen + ".." + Rfc + "clientes";
                Error = cnn.RegistroModificado(Query, "");

                // Invoices are copied one at a time so each new document can be paired with its
                // own concept rows.
                Datos = cnn.RegistroConsultado("SELECT Id,TipoDeComprobante FROM " + BDorigen + ".." + Rfc + "facturas");
                foreach (DataRow fil in Datos.Rows)
                {
                    Query = "INSERT INTO " + BDdestino + "..[Tabla]documentofactura (TipoCliente,TipoDescuento,PrecioPreferente,CorreoEnvio,EstadoDocumento,CampoAdicional1,CampoAdicional2,CampoAdicional3,CampoAdicional4,CampoAdicional5,ArchivoXml,Version,Serie,Folio,Fecha,Sello,FormaDePago,NoCertificado,Certificado,CondicionesDePago,Subtotal,Descuento,MotivoDescuento,TipoCambio,Moneda,Total,MetodoDePago,TipoDeComprobante,RfcEmisor,RazonSocialEmisor,CalleEmisor,NoExteriorEmisor,NoInteriorEmisor,ColoniaEmisor,LocalidadEmisor,ReferenciaEmisor,MunicipioEmisor,EstadoEmisor,PaisEmisor,CodigoPostalEmisor,TelefonoEmisor,CalleExpedidoEn,NoExteriorExpedidoEn,NoInteriorExpedidoEn,ColoniaExpedidoEn,LocalidadExpedidoEn,ReferenciaExpedidoEn,MunicipioExpedidoEn,EstadoExpedidoEn,PaisExpedidoEn,CodigoPostalExpedidoEn,TipoReceptor,RfcReceptor,RazonSocialReceptor,CalleReceptor,NoExteriorReceptor,NoInteriorReceptor,ColoniaReceptor,LocalidadReceptor,ReferenciaReceptor,MunicipioReceptor,EstadoReceptor,PaisReceptor,CodigoPostalReceptor,TelefonoReceptor,TipoDestinatario,RfcDestinatario,RazonSocialDestinatario,CalleDestinatario,NoExteriorDestinatario,NoInteriorDestinatario,ColoniaDestinatario,LocalidadDestinatario,ReferenciaDestinatario,MunicipioDestinatario,EstadoDestinatario,PaisDestinatario,CodigoPostalDestinatario,TelefonoDestinatario,TotalImpuestosRetenidos,TotalImpuestosTrasladados,LugarExpedicion,NumCtaPago,RegimenFiscal,FolioFiscalOrig,SerieFolioFiscalOrig,FechaFolioFiscalOrig,MontoFolioFiscalOrig) SELECT TipoCliente,TipoDescuento,PrecioPreferente,CorreoEnvio,EstadoDocumento,CampoAdicional1,CampoAdicional2,CampoAdicional3,CampoAdicional4,CampoAdicional5,ArchivoXml,Version,Serie,Folio,Fecha,Sello,FormaDePago,NoCertificado,Certificado,CondicionesDePago,Subtotal,Descuento,MotivoDescuento,TipoCambio,Moneda,Total,MetodoDePago,TipoDeComprobante,RfcEmisor,RazonSocialEmisor,CalleEmisor,NoExteriorEmisor,NoInteriorEmisor,ColoniaEmisor,LocalidadEmisor,ReferenciaEmisor,MunicipioEmisor,EstadoEmisor,PaisEmisor,CodigoPostalEmisor,TelefonoEmisor,CalleExpedidoEn,NoExteriorExpedidoEn,NoInteriorExpedidoEn,ColoniaExpedidoEn,LocalidadExpedidoEn,ReferenciaExpedidoEn,MunicipioExpedidoEn,EstadoExpedidoEn,PaisExpedidoEn,CodigoPostalExpedidoEn,TipoReceptor,RfcReceptor,RazonSocialReceptor,CalleReceptor,NoExteriorReceptor,NoInteriorReceptor,ColoniaReceptor,LocalidadReceptor,ReferenciaReceptor,MunicipioReceptor,EstadoReceptor,PaisReceptor,CodigoPostalReceptor,TelefonoReceptor,TipoDestinatario,RfcDestinatario,RazonSocialDestinatario,CalleDestinatario,NoExteriorDestinatario,NoInteriorDestinatario,ColoniaDestinatario,LocalidadDestinatario,ReferenciaDestinatario,MunicipioDestinatario,EstadoDestinatario,PaisDestinatario,CodigoPostalDestinatario,TelefonoDestinatario,TotalImpuestosRetenidos,TotalImpuestosTrasladados,LugarExpedicion,NumCtaPago,RegimenFiscal,FolioFiscalOrig,SerieFolioFiscalOrig,FechaFolioFiscalOrig,MontoFolioFiscalOrig FROM " + BDorigen + ".." + Rfc + "facturas WHERE Id=" + fil["Id"];
                    // The returned value is spliced into the next query as IdDocumento, which
                    // links the copied concepts to this invoice.
                    Resultado = cnn.RegistroModificado(Query, "documentofactura");

                    Query = "INSERT INTO " + BDdestino + "..[Tabla]desglosefactura (IdArticulo,IdDocumento,Cantidad,UnidadMedida,NoIdentificacion,Descripcion,ValorUnitario,InformacionAduaneraNumero,InformacionAduaneraFecha,InformacionAduaneraAduana,CuentaPredialNumero,ComplementoConcepto,ParteCantidad,ParteUnidadMedida,ParteNoIdentificacion,ParteDescripcion,ParteValorUnitario,ParteImporte,ParteInformacionAduaneraNumero,ParteInformacionAduaneraFecha,ParteInformacionAduaneraAduana,Descuento,Ieps,Iva,Retencion,Isr,SubImporte,Descuentos,Importe,IepsTotal,IvaTotal,RetencionTotal,IsrTotal,Total) SELECT IdArticulo," + Resultado + ",Cantidad,UnidadMedida,NoIdentificacion,Descripcion,ValorUnitario,InformacionAduaneraNumero,InformacionAduaneraFecha,InformacionAduaneraAduana,CuentaPredialNumero,ComplementoConcepto,ParteCantidad,ParteUnidadMedida,ParteNoIdentificacion,ParteDescripcion,ParteValorUnitario,ParteImporte,ParteInformacionAduaneraNumero,ParteInformacionAduaneraFecha,ParteInformacionAduaneraAduana,Descuento,Ieps,Iva,Retencion,Isr,SubImporte,Descuentos,Importe,IepsTotal,IvaTotal,RetencionTotal,IsrTotal,Total FROM " + BDorigen + ".." + Rfc + "facturasconceptos WHERE IdFactura=" + fil["Id"];
                    cnn.RegistroModificado(Query, "");

                    // Every invoice except "egreso" also produces a sale document with a new
                    // folio.
                    if (fil["TipoDeComprobante"].ToString() != "egreso")
                    {
                        string FolioVenta = folio.FolioDocumento("documentoventa","");
                        // Fecha fills the document, due and interest dates, DiasCredito is fixed
                        // at 1, and Saldo starts equal to Total. For example, Subtotal 1000 and
                        // Descuento 100 give an Importe of 900.
                        Query = "INSERT INTO " + BDdestino + "..[Tabla]documentoventa (Folio,Documento,FechaDocumento,FechaVencimiento,FechaIntereses,CondicionPago,DiasCredito,EstadoDocumento,RfcReceptor,RazonSocialReceptor,NombreEmpresaReceptor,CalleReceptor,NoExteriorReceptor,NoInteriorReceptor,ColoniaReceptor,LocalidadReceptor,ReferenciaReceptor,MunicipioReceptor,EstadoReceptor,PaisReceptor,CodigoPostalReceptor,TelefonoReceptor,SubImporte,Descuentos,Importe,IvaTotal,RetencionTotal,Total,Saldo) SELECT '"+FolioVenta+"','venta',Fecha,Fecha,Fecha,CondicionesDePago,1,EstadoDocumento,RfcReceptor,RazonSocialReceptor,RazonSocialReceptor,CalleReceptor,NoExteriorReceptor,NoInteriorReceptor,ColoniaReceptor,LocalidadReceptor,ReferenciaReceptor,MunicipioReceptor,EstadoReceptor,PaisReceptor,CodigoPostalReceptor,TelefonoReceptor,Subtotal,Descuento,Subtotal-Descuento,TotalImpuestosTrasladados,TotalImpuestosRetenidos,Total,Total FROM " + BDorigen + ".." + Rfc + "facturas WHERE Id=" + fil["Id"];
                        cnn.RegistroModificado(Query, "");
                    }
                }
                Error = "Migracion de Datos Realizada con exito.";
            }
            catch (Exception ex)
            {
                // Rows inserted before the failure are not undone by this method.
                Error = ex.Message;
            }
        }

        /// <summary>
        /// Returns the column name, nullability, type and maximum length of the prefixed table. On
        /// failure it returns null, with the message in Error.
        /// </summary>
        public DataTable ListarCampos(out string Error, string Tabla)
        {
            clsAccesoDatos cnn = new clsAccesoDatos();
            string SQL = "SELECT COLUMN_NAME, IS_NULLABLE, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH FROM Information_Schema.Columns WHERE TABLE_NAME = '"+ Session["Rfc"]+Session["Sucursal"]+ Tabla + "'";
            Error = "";
            try { return cnn.RegistroConsultado(SQL); } catch (Exception ex) { Error = ex.Message; return null; }
        }
        /// <summary>
        /// Returns up to 100 rows, newest Id first, so the table must have an Id column.
        /// </summary>
        public DataTable ListarDatos(out string Error, string Tabla)
        {
            clsAccesoDatos cnn = new clsAccesoDatos();
            string SQL = "SELECT TOP 100 * FROM " +Session["Rfc"] + Session["Sucursal"]+ Tabla+" ORDER BY Id DESC";
            Error = "";
            try { return cnn.RegistroConsultado(SQL); } catch (Exception ex) { Error = ex.Message; return null; }
        }

        /// <summary>
        /// Restores every prefixed table found in a zip backup. It returns an empty string on
        /// success, a format message when no table matched, or the exception text.
        /// </summary>
        public string ImportarTodo(string NombreArchivo)
        {
            clsAccesoDatos cnn = new clsAccesoDatos();
            clsAccesoDatosGeneral gnn = new clsAccesoDatosGeneral();
            String path = HttpContext.Current.Server.MapPath("arc\\"); //Ruta del archivo a importar
            string CadenaConexion = cnn.ConexionBD(); //Cadena de conexion
            DataTable tablas = new DataTable();
            DataSet datos = new DataSet();
            ZipFile Zip = new ZipFile();
            MemoryStream memoryStream = new MemoryStream();
            string error = "";
            try
            {
                Zip = Ionic.Zip.ZipFile.Read(path + NombreArchivo);
                foreach (ZipEntry entry in Zip)
                {
                    // Every entry gets the password stored for the session's company in Empresas.
                    entry.Password = gnn.DatoTablas(out error, "SELECT ContrasenaCertificado FROM Empresas WHERE Id=" + Session["IdEmpresa"]);
                    memoryStream.Capacity = Convert.ToInt32(entry.UncompressedSize) * 2;
                    // All entries are extracted into the same stream one after another. A
                    // single-entry archive therefore yields one XML document.
                    entry.Extract(memoryStream);
                }
                // Rewinds after extraction, otherwise ReadXml would start at the end and read
                // nothing.
                memoryStream.Position = 0;
                datos.ReadXml(memoryStream);

                // The FechaCreacion extended property must be present and hold an integer tick
                // count, otherwise the method returns the exception message.
                string timeStampString = datos.ExtendedProperties["FechaCreacion"].ToString();

                // timeStampString Contains the number of ticks of the time when the file was created!....We need to convert it from UTC   
                long timestamp = Int64.Parse(timeStampString);

                //Convert this timstamp to local timezone
                DateTime currentDate = System.DateTime.Now;
                long UTCOffSetTicks = System.TimeZone.CurrentTimeZone.GetUtcOffset(currentDate).Ticks;
                // Subtracting the server's current UTC offset from the stored ticks gives the
                // shift. For example, a stored value of 36,000,000,000 ticks (one hour) on a UTC−6
                // server (−216,000,000,000) gives 252,000,000,000 ticks, or seven hours.
                long localTimestamp = timestamp - UTCOffSetTicks;
                //Create a TimeSpan from the ticks comming from timestamp
                TimeSpan ts = new TimeSpan(localTimestamp);

                //Aqui recorremos cada tabla.
                int indiceDeColArchivos = 0;
                foreach (DataTable dt in datos.Tables)
                {
                    DataColumnCollection columns = dt.Columns;
                    // The array is sized for the worst case where every column is a date.
                    // indiceDeColArchivos counts how many slots are used and is reset for each
                    // table.
                    int[] indices = new int[columns.Count];
                    indiceDeColArchivos = 0;

                    for (int i = 0; i < columns.Count; i++)
                    {
                        DataColumn col = columns[i];
                        // Only columns that ReadXml typed as DateTime are shifted. That requires
                        // the XML to carry its schema, because inferred columns are strings and
                        // stay untouched.
                        if (col.DataType == typeof(DateTime))
                        {
                            // Record the ith column index...we need it
                            indices[indiceDeColArchivos] = i;
                            indiceDeColArchivos++;
                        }
                    }

                    foreach (DataRow row in dt.Rows)
                    {
                        // Convert the values
                        for (int i = 0; i < indiceDeColArchivos; i++)
                        {
                            int indexOfDateTimeColumn = indices[i];
                            // A null cell holds DBNull, so this cast throws and the whole restore
                            // ends with that message.
                            DateTime value = (DateTime)row[indexOfDateTimeColumn];
                            DateTime serverTime = value.Add(ts);
                            row[indexOfDateTimeColumn] = serverTime;
                        }
                    }
                }



                // KeepIdentity writes the backup's own Id values instead of letting the server
                // assign new ones, which keeps the links between tables intact.
                SqlBulkCopy InsercionMasiva = new SqlBulkCopy(CadenaConexion, SqlBulkCopyOptions.KeepIdentity);

                // Lists the database tables whose names contain the session's Rfc and Sucursal
                // values.
                string SQL = "SELECT CAST(table_name AS VARCHAR(50)) AS NombreTabla FROM INFORMATION_SCHEMA.TABLES WHERE table_name LIKE '%" + Session["Rfc"] + Session["sucursal"] + "%'";
                tablas = cnn.RegistroConsultado(SQL);
                int Check = 0;
                for (int i = 0; i < tablas.Rows.Count; i++)
                {
                    for (int j = 0; j < datos.Tables.Count; j++)
                    {
                        // A match means the backup table's name contains the database table's
                        // name, compared without regard to case.
                        if (datos.Tables[j].ToString().ToLower().Contains(tablas.Rows[i]["NombreTabla"].ToString().ToLower()))
                        {
                            cnn.RegistroModificado("DELETE FROM " + tablas.Rows[i]["NombreTabla"].ToString(), "");
                            // After the delete, TRUNCATE also resets the identity seed before the
                            // kept identities are written.
                            cnn.RegistroModificado("TRUNCATE TABLE " + tablas.Rows[i]["NombreTabla"].ToString(), "");
                            InsercionMasiva.DestinationTableName = tablas.Rows[i]["NombreTabla"].ToString();
                            // The source DataSet table is looked up by the database table's name,
                            // not by index j.
                            InsercionMasiva.WriteToServer(datos.Tables[tablas.Rows[i]["NombreTabla"].ToString()]);
                            Check++;
                        }
                    }
                }
                // Check counts the tables copied, so zero means nothing in the file matched the
                // session's tables.
                if (Check == 0)
                    error = "El archivo no contiene un sistema de recuperacion de datos o no tiene el formato correcto.";

                InsercionMasiva.Close();

                // error still holds the last out value from the password lookup, so any text set
                // by that query is returned even when tables were copied.
                return error;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                memoryStream.Dispose();
                memoryStream.Close();
                Zip.Dispose();
                // The uploaded zip is always deleted, whether the restore succeeded or failed.
                File.Delete(path + NombreArchivo); //Elimina el archivo que se guarda en la carpeta arc
            }
        }

        /// <summary>
        /// Restores only NombreTabla from a zip backup. Each entry is read into its own DataSet,
        /// with the same password and date shift as ImportarTodo.
        /// </summary>
        public string ImportarTablas(string NombreArchivo,string NombreTabla)
        {
            clsAccesoDatos cnn = new clsAccesoDatos();
            clsAccesoDatosGeneral gnn = new clsAccesoDatosGeneral();
            String path = HttpContext.Current.Server.MapPath("arc\\"); //Ruta del archivo a importar
            string CadenaConexion = cnn.ConexionBD(); //Cadena de conexion
            ZipFile Zip = new ZipFile();
            string Err = "";
            try
            {
                int Check = 0;
                Zip = Ionic.Zip.ZipFile.Read(path + NombreArchivo);
                foreach (ZipEntry entry in Zip)
                {
                    DataSet datos = new DataSet();
                    MemoryStream memoryStream = new MemoryStream();
                    entry.Password = gnn.DatoTablas(out Err, "SELECT ContrasenaCertificado FROM Empresas WHERE Id=" + Session["IdEmpresa"]);
                    memoryStream.Capacity = Convert.ToInt32(entry.UncompressedSize) * 2;
                    entry.Extract(memoryStream);
                    memoryStream.Position = 0;
                    datos.Clear();
                    datos.ReadXml(memoryStream);

                    string timeStampString = datos.ExtendedProperties["FechaCreacion"].ToString();

                    // timeStampString Contains the number of ticks of the time when the file was created!....We need to convert it from UTC   
                    long timestamp = Int64.Parse(timeStampString);

                    //Convert this timstamp to local timezone
                    DateTime currentDate = System.DateTime.Now;
                    long UTCOffSetTicks = System.TimeZone.CurrentTimeZone.GetUtcOffset(currentDate).Ticks;
                    long localTimestamp = timestamp - UTCOffSetTicks;
                    //Create a TimeSpan from the ticks comming from timestamp
                    TimeSpan ts = new TimeSpan(localTimestamp);

                    //Aqui recorremos cada tabla.
                    int indiceDeColArchivos = 0;
                    foreach (DataTable dt in datos.Tables)
                    {
                        DataColumnCollection columns = dt.Columns;
                        int[] indices = new int[columns.Count];
                        indiceDeColArchivos = 0;

                        for (int i = 0; i < columns.Count; i++)
                        {
                            DataColumn col = columns[i];
                            if (col.DataType == typeof(DateTime))
                            {
                                // Record the ith column index...we need it
                                indices[indiceDeColArchivos] = i;
                                indiceDeColArchivos++;
                            }
                        }

                        foreach (DataRow row in dt.Rows)
                        {
                            // Convert the values
                            for (int i = 0; i < indiceDeColArchivos; i++)
                            {
                                int indexOfDateTimeColumn = indices[i];
                                DateTime value = (DateTime)row[indexOfDateTimeColumn];
                                DateTime serverTime = value.Add(ts);
                                row[indexOfDateTimeColumn] = serverTime;
                            }
                        }
                    }

                    SqlBulkCopy InsercionMasiva = new SqlBulkCopy(CadenaConexion, SqlBulkCopyOptions.KeepIdentity);

                    // Only the last table of each entry's DataSet decides whether that entry holds
                    // NombreTabla, compared without regard to case.
                    if (datos.Tables[datos.Tables.Count-1].ToString().ToLower().Contains(NombreTabla.ToLower()))
                    {
                        Check++;
                        // NombreTabla is used as given, with no session prefix added, so the
                        // caller passes the full table name.
                        cnn.RegistroModificado("DELETE FROM " + NombreTabla, "");
                        cnn.RegistroModificado("TRUNCATE TABLE " + NombreTabla, "");
                        InsercionMasiva.DestinationTableName = NombreTabla;
                        InsercionMasiva.WriteToServer(datos.Tables[NombreTabla]);
                        datos.Tables.Clear();
                        datos.Clear();
                    }
                    // The bulk copy object is created and closed once per entry.
                    InsercionMasiva.Close();
                }
                if (Check == 0)
                    Err = "El archivo no contiene un sistema de recuperacion de datos o no tiene el formato correcto.";

                // As in ImportarTodo, Err may still carry the password lookup's out value after a
                // successful copy.
                return Err;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                Zip.Dispose();
                // The uploaded zip is always deleted, whether the restore succeeded or failed.
                File.Delete(path + NombreArchivo); //Elimina el archivo que se guarda en la carpeta arc
            }
        }
    } 
}

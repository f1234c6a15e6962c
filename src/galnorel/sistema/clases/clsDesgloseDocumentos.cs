/*
 * Keeps the line items of sales, purchases, orders, returns and transfer documents and the totals
 * that depend on them, using SQL built against tables named from the session's Rfc and Sucursal
 * values. Writing methods such as Agregar, AgregarIdArticulo and EliminarArtiuculo change detail
 * rows, then call CalcularImportes to recompute each row's amounts and taxes, and
 * CalcularTotalesVenta to sum the rows into the matching "documento" header. The transfer methods
 * move stock between two branches and keep the counterpart document in the other branch in step.
 * Every method stores its last SQL text in the shared Instruccion field, which ConsultaSQL returns
 * for logging.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Derives from Page so that its methods can read Session values ("Rfc", "Sucursal",
    /// "Usuario"), which they combine into table names and activity-log entries; it needs a live
    /// session, and a missing key throws at the ToString call or yields an empty name part.
    /// </summary>
    public class clsDesgloseDocumentos : System.Web.UI.Page            
    {
        /// <summary>
        /// Holds the most recent SQL statement built by any method. Methods that call other methods
        /// leave the callee's statement here, so after Agregar this holds the header UPDATE from
        /// CalcularTotalesVenta, not the INSERT.
        /// </summary>
        private string Instruccion;
        /// <summary>
        /// Activity logger shared by AgregarIdArticulo and Agregar; EliminarArtiuculo creates its
        /// own instance instead.
        /// </summary>
        private clsRegistroActividades RActividades = new clsRegistroActividades();

        /// <summary>
        /// Returns every detail row of one document joined to its header row, newest detail first.
        /// Failures are not thrown: Error gets the message and Lista stays null, so callers must
        /// check Error before using Lista.
        /// </summary>
        public void ListarArticulos(out string Error, out System.Data.DataTable Lista, string IdDocumento, string Documento)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            Error = "";
            Lista = null;
            // Any "]" in Documento is doubled so it stays inside the bracketed table name. For
            // example, "Venta" gives [[Tabla]desgloseVenta] joined to [[Tabla]documentoVenta].
            // Only IdDocumento is sent as a parameter.
            Instruccion = "SELECT * FROM [[Tabla]desglose" + Documento.Replace("]", "]]") + "] ds INNER JOIN [[Tabla]documento"+ Documento.Replace("]", "]]") + "] dv ON  dv.Id=ds.IdDocumento  WHERE dv.Id=@IdDocumento ORDER BY ds.Id DESC ";
            try
            {
                Lista = BaseDatos.RegistroConsultado(Instruccion, new SqlParameter("@IdDocumento", IdDocumento));
            }
            catch (Exception Ex)
            {
                Error = Ex.Message;
            }
        }

        /// <summary>
        /// Deletes one detail row by Id, logs the deletion under the user in Session["Usuario"],
        /// then re-sums the remaining rows into the document header. Any failure, including a
        /// missing session user, ends up in Error rather than being thrown.
        /// </summary>
        public void EliminarArtiuculo(out string Error,string Id, string IdDocumento, string Documento)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            clsRegistroActividades registros = new clsRegistroActividades();
            Error = "";
            // Here Documento is joined in as it is, with no bracket escaping, so the name takes
            // the form [Tabla]desglose plus the document name.
            Instruccion = "DELETE FROM [Tabla]desglose" + Documento + " WHERE Id=" + Id;
            try
            {
                BaseDatos.RegistroModificado(Instruccion, "desgloseventa");
                // The logged SQL has its single quotes removed before it is stored.
                registros.Agregar(Id, Documento, "Eliminar", Session["Usuario"].ToString(), Instruccion.Replace("'",""));
                // Only the header totals are recalculated here, because the remaining rows keep
                // their own amounts; the deleted row simply drops out of the SUMs.
                CalcularTotalesVenta("desglose" + Documento, IdDocumento);
            }
            catch (Exception Ex)
            {
                Error = Ex.Message;
            }
        }

        /// <summary>
        /// Adds an article to a document by Id. If the article is already on the document, the
        /// existing row's Cantidad is increased instead of adding a second row. Line amounts and
        /// header totals are then recalculated. It returns an empty string on success, or otherwise
        /// the exception message.
        /// </summary>
        public string AgregarIdArticulo(string IdArticulo, string IdDocumento, string Tabla, string Cantidad, string PrecioPreferente, string TipoDescuento, string Desglosar, string UnidadMedida)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            string Error = "";
            System.Data.DataTable Registro = BaseDatos.RegistroConsultado("SELECT * FROM [Tabla]articulos where Id="+IdArticulo);

            // The string "Error" is the value the code treats as "no existing row". A row is
            // matched on both IdArticulo and IdDocumento, so the same article can appear once per
            // document.
            string IdDetalle = BaseDatos.DatoTablas("SELECT Id FROM [Tabla]" + Tabla + " WHERE IdArticulo = " + IdArticulo + " AND IdDocumento =" + IdDocumento);
            if(IdDetalle=="Error")
            {
                if (UnidadMedida == "")
                {
                    // The new row is filled with INSERT…SELECT from the articles table:
                    // description, barcode, tax rates and last cost are copied, ValorUnitario
                    // takes PrecioPreferente, and Actualizados starts equal to Cantidad. With an
                    // empty UnidadMedida, the article's own unit is used.
                    Instruccion = "INSERT INTO [Tabla]" + Tabla + " (IdDocumento, IdArticulo, Cantidad, UnidadMedida, NoIdentificacion, Descripcion, ValorUnitario, Ieps, Iva, Retencion, Isr,  Actualizados, Costo,  FechaReferencia) SELECT " + IdDocumento + ",Id," + Cantidad + ",UnidadMedida, CodigoBarras,Descripcion," + PrecioPreferente + ",TasaIeps,TasaIva,TasaRetenido,TasaIsr," + Cantidad + ",UltimoCosto,'" + BaseDatos.FechaActual() + "' FROM [Tabla]articulos WHERE Id=" + IdArticulo;
                }
                else
                {
                    Instruccion = "INSERT INTO [Tabla]" + Tabla + " (IdDocumento, IdArticulo, Cantidad, UnidadMedida, NoIdentificacion, Descripcion, ValorUnitario, Ieps, Iva, Retencion, Isr,  Actualizados, Costo,  FechaReferencia) SELECT " + IdDocumento + ",Id," + Cantidad + ",'" + UnidadMedida + "', CodigoBarras,Descripcion," + PrecioPreferente + ",TasaIeps,TasaIva,TasaRetenido,TasaIsr," + Cantidad + ",UltimoCosto,'" + BaseDatos.FechaActual() + "' FROM [Tabla]articulos WHERE Id=" + IdArticulo;
                }

            }
            else
            {
                if (UnidadMedida == "")
                {
                    // For a repeat add the quantity is accumulated: an existing Cantidad of 2 plus
                    // a Cantidad of 3 gives 5. The price, taxes and Actualizados of the row stay
                    // as they were.
                    Instruccion = "UPDATE [Tabla]" + Tabla + " SET Cantidad += " + Cantidad + "  WHERE Id=" + IdDetalle;
                }
                else
                {
                    Instruccion = "UPDATE [Tabla]" + Tabla + " SET Cantidad += " + Cantidad + ", UnidadMedida='" + UnidadMedida + "' WHERE Id=" + IdDetalle;
                }
            }

            try
            {
                BaseDatos.RegistroModificado(Instruccion, Tabla);
                // The log entry's table name has "desglose" removed, so "desgloseVenta" is logged
                // as "Venta".
                RActividades.Agregar(IdDocumento, Tabla.Replace("desglose",""), "Agregar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));
                // CalcularImportes must run before CalcularTotalesVenta, because the header sums
                // read the SubImporte, Importe, tax and Total columns that CalcularImportes
                // writes.
                CalcularImportes(Tabla, TipoDescuento, Desglosar, IdDocumento);
                CalcularTotalesVenta(Tabla, IdDocumento);
            }
            catch (Exception Ex)
            {
                Error = Ex.Message;
            }
            return Error;
        }

        /// <summary>
        /// Sums a document's detail rows through CalcularTotales and writes the sums into the
        /// header table, whose name is Tabla with "desglose" replaced by "documento". Saldo is also
        /// reset to the new Total.
        /// </summary>
        public void CalcularTotalesVenta(string Tabla, string IdDocumento)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();

            // An aggregate query with no GROUP BY always returns one row, so Rows[0] exists even
            // for a document with no lines. In that case each SUM is NULL, ToString gives "", and
            // the checks below turn it into "0" so the UPDATE stays valid SQL.
            System.Data.DataTable Registro = CalcularTotales(Tabla, IdDocumento);
            if (Registro.Rows[0]["Importes"].ToString() == "") Registro.Rows[0]["Importes"] = "0";
            if (Registro.Rows[0]["Descuento"].ToString() == "") Registro.Rows[0]["Descuento"] = "0";
            if (Registro.Rows[0]["SubTotal"].ToString() == "") Registro.Rows[0]["SubTotal"] = "0";
            if (Registro.Rows[0]["Total"].ToString() == "") Registro.Rows[0]["Total"] = "0";
            if (Registro.Rows[0]["IepsTotal"].ToString() == "") Registro.Rows[0]["IepsTotal"] = "0";
            if (Registro.Rows[0]["IvaTotal"].ToString() == "") Registro.Rows[0]["IvaTotal"] = "0";
            if (Registro.Rows[0]["RetencionTotal"].ToString() == "") Registro.Rows[0]["RetencionTotal"] = "0";
            if (Registro.Rows[0]["IsrTotal"].ToString() == "") Registro.Rows[0]["IsrTotal"] = "0";

            string NombreDocumento = Tabla.Replace("desglose", "documento");
            // Column mapping: the summed SubImporte (Importes) goes to SubImporte, the summed
            // Descuentos goes to Descuentos, and the summed Importe (SubTotal) goes to the
            // header's Importe.
            Instruccion = "UPDATE [Tabla]" + NombreDocumento + " SET SubImporte = " + Registro.Rows[0]["Importes"].ToString() + ",Descuentos = " + Registro.Rows[0]["Descuento"].ToString() + ",Importe = " + Registro.Rows[0]["SubTotal"].ToString() + ",Total = " + Registro.Rows[0]["Total"].ToString() + ",IepsTotal = " + Registro.Rows[0]["IepsTotal"].ToString() + ",IvaTotal = " + Registro.Rows[0]["IvaTotal"].ToString() + ",RetencionTotal = " + Registro.Rows[0]["RetencionTotal"].ToString() + ",IsrTotal = " + Registro.Rows[0]["IsrTotal"].ToString() + ",Saldo = " + Registro.Rows[0]["Total"].ToString() + " WHERE Id=" + IdDocumento;
            try
            {
                BaseDatos.RegistroModificado(Instruccion, NombreDocumento);
            }
            catch (Exception Ex)
            {
                // Errors are rethrown as a new Exception that carries only the original message.
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// Does the same as CalcularTotalesVenta except that Saldo is left untouched, for callers
        /// that must keep an existing balance.
        /// </summary>
        public void CalcularTotalesV(string Tabla, string IdDocumento)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();

            System.Data.DataTable Registro = CalcularTotales(Tabla, IdDocumento);
            if (Registro.Rows[0]["Importes"].ToString() == "") Registro.Rows[0]["Importes"] = "0";
            if (Registro.Rows[0]["Descuento"].ToString() == "") Registro.Rows[0]["Descuento"] = "0";
            if (Registro.Rows[0]["SubTotal"].ToString() == "") Registro.Rows[0]["SubTotal"] = "0";
            if (Registro.Rows[0]["Total"].ToString() == "") Registro.Rows[0]["Total"] = "0";
            if (Registro.Rows[0]["IepsTotal"].ToString() == "") Registro.Rows[0]["IepsTotal"] = "0";
            if (Registro.Rows[0]["IvaTotal"].ToString() == "") Registro.Rows[0]["IvaTotal"] = "0";
            if (Registro.Rows[0]["RetencionTotal"].ToString() == "") Registro.Rows[0]["RetencionTotal"] = "0";
            if (Registro.Rows[0]["IsrTotal"].ToString() == "") Registro.Rows[0]["IsrTotal"] = "0";

            string NombreDocumento = Tabla.Replace("desglose", "documento");
            Instruccion = "UPDATE [Tabla]" + NombreDocumento + " SET SubImporte = " + Registro.Rows[0]["Importes"].ToString() + ",Descuentos = " + Registro.Rows[0]["Descuento"].ToString() + ",Importe = " + Registro.Rows[0]["SubTotal"].ToString() + ",Total = " + Registro.Rows[0]["Total"].ToString() + ",IepsTotal = " + Registro.Rows[0]["IepsTotal"].ToString() + ",IvaTotal = " + Registro.Rows[0]["IvaTotal"].ToString() + ",RetencionTotal = " + Registro.Rows[0]["RetencionTotal"].ToString() + ",IsrTotal = " + Registro.Rows[0]["IsrTotal"].ToString() + " WHERE Id=" + IdDocumento;
            try
            {
                BaseDatos.RegistroModificado(Instruccion, NombreDocumento);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
        }

        /// <summary>
        /// Validates a line before it is inserted. It returns a message for the user, or "" when
        /// the line may be saved. The checks run in this order: empty description, the "No hay
        /// dispositivo conectado." text passed through unchanged, a non-positive price, and finally
        /// stock.
        /// </summary>
        public string Comprobacion(string Descripcion, double Cantidad, double Precio, string IdArticulo,string Tabla, double Actualizados)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            double Existencias = 0;

            if (Descripcion == "")
                return "Debe indicar la descripcion del artículo.";
            else if (Descripcion == "No hay dispositivo conectado.")
                return Descripcion;
            else if (Precio <= 0)
                return "Especifique el precio del articulo.";
            else
            {
                // Stock is checked only when Actualizados is positive, an article Id is given, and
                // the article's Categoria is "Producto". Manual lines with an Id of "" or "0"
                // always pass.
                if (Actualizados > 0 && IdArticulo != "" && IdArticulo != "0")
                {
                    if (BaseDatos.DatoTablas("SELECT Categoria FROM  " + Session["Rfc"] + Session["Sucursal"] + "Articulos WHERE Id=" + IdArticulo) == "Producto")
                    {
                        Existencias = Convert.ToDouble(BaseDatos.DatoTablas("SELECT Existencias FROM " + Session["Rfc"] + Session["Sucursal"] + "Articulos WHERE Id=" + IdArticulo));
                        // For example, with Existencias 2 and Cantidad 5 a sale gets "Solo tiene 2
                        // existencias de este articulo.", while desgloseDevolucion and
                        // desgloseCompra rows pass, because those tables are exempt from the
                        // shortage rule.
                        if (Existencias < Cantidad)
                        {
                            if (Tabla == "desgloseDevolucion" || Tabla == "desgloseCompra")
                                return "";
                           
                            return "Solo tiene " + Existencias + " existencias de este articulo.";
                        }
                    }
                }
                return "";

            }
        }

        /// <summary>
        /// Lists a detail table's rows for display, newest first. The price column is Costo for
        /// purchase, rejection and "Pago" tables, and ValorUnitario (as PrecioUnitario) for all
        /// others. Extra columns come from configuration.
        /// </summary>
        public System.Data.DataTable Listar(string Condicion, int Limite, string Tabla, string Documento)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            string Campos = "";

            // Instruccion is used here briefly to hold only the price column expression, and is
            // then overwritten with the full SELECT.
            if (Tabla == "desgloseCompra" || Tabla == "desgloseRechazo" || Tabla == "Pago")
                Instruccion = "Costo";
            else
                Instruccion = "ValorUnitario AS PrecioUnitario";

            // The configured field list is appended directly after "Total", so a non-empty value
            // has to begin with its own comma for the SELECT to parse.
            Campos = BaseDatos.DatoConfiguracion("CamposListado" + Documento + "Articulos");
            Instruccion = "SELECT Id,Descripcion,Cantidad," + Instruccion + ",SubImporte,Descuento,Total" + Campos + " FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla;
            if (Condicion != "")
            {
                // Condicion is inserted as raw SQL, so callers pass a complete WHERE expression
                // without the keyword.
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion += " ORDER BY Id DESC ";
            if (Limite > 0)
            {
                Instruccion += "LIMIT " + Limite;
            }
            try
            {
                return BaseDatos.RegistroConsultado(Instruccion);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
            finally
            {
            }

        }

        /// <summary>
        /// Returns the row with the given Id from the named table in the session's branch. If no
        /// row matches, the table is empty.
        /// </summary>
        public System.Data.DataTable Seleccionar(string Id, string Tabla)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Id = " + Id;
            try
            {
                return BaseDatos.RegistroConsultado(Instruccion);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Overwrites every column of one detail row with the values passed in and stamps
        /// FechaReferencia with the current date. Unlike Agregar, it runs no validation and no
        /// recalculation, so callers must call CalcularImportes and a totals method afterwards if
        /// the amounts changed.
        /// </summary>
        public void Modificar(string Id, string IdDocumento, string IdArticulo, double Cantidad, string UnidadMedida, string NoIdentificacion, string Descripcion, double ValorUnitario, double Descuento, double Ieps, double Iva, double Retencion, double Isr, double SubImporte, double Descuentos, double Importe, double IepsTotal, double IvaTotal, double RetencionTotal, double IsrTotal, double Actualizados, string TipoDescuento, double Costo, string Tabla)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET IdDocumento = '" + IdDocumento + "',IdArticulo = '" + IdArticulo + "', Cantidad = " + Cantidad + ",UnidadMedida = '" + UnidadMedida + "',NoIdentificacion = '" + NoIdentificacion + "',Descripcion = '" + Descripcion + "',ValorUnitario = " + ValorUnitario + ",Descuento = " + Descuento + ",Ieps = " + Ieps + ",Iva = " + Iva + ",Retencion = " + Retencion + ",Isr = " + Isr + ",SubImporte = " + SubImporte + ",Descuentos = " + Descuentos + ",Importe = " + Importe + ",IepsTotal = " + IepsTotal + ",IvaTotal = " + IvaTotal + ",RetencionTotal = " + RetencionTotal + ",IsrTotal = " + IsrTotal + ",Actualizados = " + Actualizados + ",TipoDescuento= " + TipoDescuento + ",Costo = " + Costo + ", FechaReferencia = '" + BaseDatos.FechaActual() + "' WHERE Id = '" + Id + "'";
            try
            {
                BaseDatos.RegistroModificado(Instruccion, Tabla);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Inserts one fully specified detail row after validating it with Comprobacion, then logs
        /// it and recalculates the document. It returns Comprobacion's message, which is "" on
        /// success; in that case nothing is inserted and nothing is thrown. Database errors are
        /// rethrown.
        /// </summary>
        public string Agregar(string IdDocumento, string IdArticulo, double Cantidad, string UnidadMedida, string NoIdentificacion, string Descripcion, double ValorUnitario, double Descuento, double Ieps, double Iva, double Retencion, double Isr, double SubImporte, double Descuentos, double Importe, double IepsTotal, double IvaTotal, double RetencionTotal, double IsrTotal, double Actualizados, string TipoDescuento, double Costo, string Tabla, string Desglosar, string Sucursal = "")
        { 
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            string Error = "";

            // Sucursal only selects the branch table for the INSERT. The later recalculations call
            // CalcularImportes and CalcularTotalesVenta without it, so they use
            // Session["Sucursal"].
            if (Sucursal == "") Sucursal = Session["Sucursal"].ToString();

            Error = Comprobacion(Descripcion, Cantidad, ValorUnitario,IdArticulo,Tabla, Actualizados);

            // The stock check above sees the caller's Actualizados. After it, the value is zeroed
            // for every table except the exact name "desgloseentrada", so only those rows keep it.
            if (Tabla != "desgloseentrada")
                Actualizados = 0;
            if (Error == "")
            {
                Instruccion = "INSERT INTO " + Session["Rfc"] + Sucursal + Tabla + " (IdDocumento, IdArticulo, Cantidad, UnidadMedida, NoIdentificacion, Descripcion, ValorUnitario, Descuento, Ieps, Iva, Retencion, Isr, SubImporte, Descuentos, Importe, IepsTotal, IvaTotal, RetencionTotal, IsrTotal, Actualizados, Costo,  FechaReferencia) VALUES (@IdDocumento,@IdArticulo," + Cantidad + ",@UnidadMedida,@NoIdentificacion,@Descripcion," + ValorUnitario + "," + Descuento + "," + Ieps + "," + Iva + "," + Retencion + "," + Isr + "," + SubImporte + "," + Descuentos + "," + Importe + "," + IepsTotal + "," + IvaTotal + "," + RetencionTotal + "," + IsrTotal + "," + Actualizados + "," + Costo + ",'" + BaseDatos.FechaActual() + "')";
                try
                {
                    BaseDatos.RegistroModificado(Instruccion, Tabla, new SqlParameter("@IdDocumento", IdDocumento), new SqlParameter("@IdArticulo", IdArticulo),
                        new SqlParameter("@UnidadMedida", UnidadMedida), new SqlParameter("@NoIdentificacion", NoIdentificacion), new SqlParameter("@Descripcion", Descripcion));
                    // The activity is logged with action "Modificar", and the table name has
                    // "desglose" shortened to "desg".
                    RActividades.Agregar(IdDocumento, Tabla.Replace("desglose","desg"), "Modificar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));
                    CalcularImportes(Tabla, TipoDescuento, Desglosar,IdDocumento);
                    CalcularTotalesVenta(Tabla, IdDocumento);
                }
                catch (Exception Ex)
                {
                    throw new Exception(Ex.Message);
                }
            }
            
            return Error;
        }

        /// <summary>
        /// Deletes a detail row by Id from the given branch, or from the session branch when
        /// Sucursal is empty. It does not recalculate any totals.
        /// </summary>
        public void Eliminar(string Id, string Tabla, string Sucursal="")
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            if (Sucursal == "") Sucursal = Session["Sucursal"].ToString();
            Instruccion = "DELETE FROM " + Session["Rfc"] + Sucursal + Tabla + " WHERE Id = " + "'"+Id+"'";  
            try
            {
                BaseDatos.RegistroModificado(Instruccion, Tabla);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Recomputes the amount columns of every row of one document in a fixed order: SubImporte,
        /// then Importe = SubImporte − Descuentos, then taxes, then Total. Each step reads the
        /// columns written by the one before it. The existing Descuentos value is used as stored.
        /// </summary>
        public void CalcularImportes(string Tabla, string TipoDescuento,string Desglosar,string IdDocumento,string Sucursal="")
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos(); 
            if (Sucursal == "") Sucursal = Session["Sucursal"].ToString();
            // When the configuration is "Redondeo" the amounts are stored unrounded; any other
            // value rounds each one to 2 decimals. For example, 3 × 10.333 stores 30.999 in the
            // first case and 31.00 in the second.
            string CalculoFactura = BaseDatos.DatoConfiguracion("CalculoFactura");

            try
            {
                if (CalculoFactura == "Redondeo")
                {
                    Instruccion = "UPDATE [Tabla]" + Tabla + " SET SubImporte=(Cantidad*ValorUnitario) WHERE IdDocumento=" + IdDocumento;
                    BaseDatos.RegistroModificado(Instruccion, "");
               
                    Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET Importe=SubImporte-Descuentos WHERE IdDocumento=" + IdDocumento;
                    BaseDatos.RegistroModificado(Instruccion, "");

                    // An empty Desglosar means no tax breakdown: all four tax totals are zeroed,
                    // so Total ends up equal to Importe.
                    if (Desglosar == "")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET IepsTotal=0,RetencionTotal=0,IsrTotal=0 WHERE IdDocumento=" + IdDocumento;
                        BaseDatos.RegistroModificado(Instruccion, "");

                        Instruccion = "UPDATE  " + Session["Rfc"] + Sucursal + Tabla + " SET IvaTotal=0 WHERE IdDocumento=" + IdDocumento;
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }
                    else
                    {
                        // With a breakdown, IEPS, withholding and ISR are percentages of Importe.
                        // IVA is applied to Importe plus IEPS, so IepsTotal has to be written
                        // first. For example, Importe 100, Ieps 8 and Iva 16 give IepsTotal 8 and
                        // IvaTotal (108 × 16)/100 = 17.28.
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET IepsTotal=((Importe*Ieps)/100),RetencionTotal=((Importe*Retencion)/100),IsrTotal=((Importe*Isr)/100) WHERE IdDocumento=" + IdDocumento;
                        BaseDatos.RegistroModificado(Instruccion, "");

                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET IvaTotal=(((Importe+IepsTotal)*Iva)/100) WHERE IdDocumento=" + IdDocumento;
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }

                    // Continuing the example with no withholdings, Total = 100 + 8 + 17.28 − 0 − 0
                    // = 125.28.
                    Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET Total=Importe + IepsTotal + IvaTotal - RetencionTotal - IsrTotal WHERE IdDocumento=" + IdDocumento;
                    BaseDatos.RegistroModificado(Instruccion, "");

                }
                else
                {
                    // These are the same steps as above, with each amount rounded to 2 decimals
                    // before the next step reads it.
                    Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET SubImporte=ROUND(Cantidad*ValorUnitario,2) WHERE IdDocumento=" + IdDocumento;
                    BaseDatos.RegistroModificado(Instruccion, "");

                    Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET Importe=SubImporte-Descuentos WHERE IdDocumento=" + IdDocumento;
                    BaseDatos.RegistroModificado(Instruccion, "");

                    if (Desglosar == "")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET IepsTotal=0,RetencionTotal=0,IsrTotal=0 WHERE IdDocumento=" + IdDocumento;
                        BaseDatos.RegistroModificado(Instruccion, "");

                        Instruccion = "UPDATE  " + Session["Rfc"] + Sucursal + Tabla + " SET IvaTotal=0 WHERE IdDocumento=" + IdDocumento;
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }
                    else
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET IepsTotal=ROUND((Importe*Ieps)/100,2),RetencionTotal=ROUND((Importe*Retencion)/100,2),IsrTotal=ROUND((Importe*Isr)/100,2) WHERE IdDocumento=" + IdDocumento;
                        BaseDatos.RegistroModificado(Instruccion, "");

                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET IvaTotal=ROUND(((Importe+IepsTotal)*Iva)/100,2) WHERE IdDocumento=" + IdDocumento;
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }

                    Instruccion = "UPDATE " + Session["Rfc"] + Sucursal  + Tabla + " SET Total=Importe + IepsTotal + IvaTotal - RetencionTotal - IsrTotal WHERE IdDocumento=" + IdDocumento;
                    BaseDatos.RegistroModificado(Instruccion, "");

                }
            }
            catch { }

            finally { }

        }

        /// <summary>
        /// Recomputes the amounts of one article's rows within a document. Unlike CalcularImportes,
        /// it also derives Descuentos from Descuento, so it suits a per-line discount edit. It
        /// always uses the session branch.
        /// </summary>
        public void CalcularImportesIndividual(string Tabla, string TipoDescuento,string Desglosar, string IdDocumento, string IdArticulo)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            string Sucursal = "";

            if (Sucursal == "") Sucursal = Session["Sucursal"].ToString();
            string CalculoFactura = BaseDatos.DatoConfiguracion("CalculoFactura");

            try
            {
                if (CalculoFactura == "Redondeo")
                {
                    Instruccion = "UPDATE [Tabla]" + Tabla + " SET SubImporte=(Cantidad*ValorUnitario) WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                    BaseDatos.RegistroModificado(Instruccion, "");

                    // With "Porcentaje", Descuento is a percentage of SubImporte: a SubImporte of
                    // 200 with Descuento 10 gives Descuentos 20. Any other value takes Descuento
                    // as a fixed amount.
                    if (TipoDescuento == "Porcentaje")
                    {
                        Instruccion = "UPDATE  " + Session["Rfc"] + Sucursal + Tabla + " SET Descuentos=((SubImporte*Descuento)/100) WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }
                    else
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal  + Tabla + " SET Descuentos=Descuento WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }


                    // Importe must be computed after Descuentos, because it subtracts the value
                    // just written.
                    Instruccion = "UPDATE " + Session["Rfc"] + Sucursal  + Tabla + " SET Importe=SubImporte-Descuentos WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                    BaseDatos.RegistroModificado(Instruccion, "");

                    if (Desglosar == "")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET IepsTotal=0,RetencionTotal=0,IsrTotal=0 WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");

                        Instruccion = "UPDATE  " + Session["Rfc"] + Sucursal  + Tabla + " SET IvaTotal=0 WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }
                    else
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal  + Tabla + " SET IepsTotal=((Importe*Ieps)/100),RetencionTotal=((Importe*Retencion)/100),IsrTotal=((Importe*Isr)/100) WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");

                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET IvaTotal=(((Importe+IepsTotal)*Iva)/100) WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }

                    Instruccion = "UPDATE " + Session["Rfc"] + Sucursal  + Tabla + " SET Total=Importe + IepsTotal + IvaTotal - RetencionTotal - IsrTotal WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                    BaseDatos.RegistroModificado(Instruccion, "");

                }
                else
                {
                    Instruccion = "UPDATE " + Session["Rfc"] + Sucursal  + Tabla + " SET SubImporte=ROUND(Cantidad*ValorUnitario,2) WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                    BaseDatos.RegistroModificado(Instruccion, "");
                    if (TipoDescuento == "Porcentaje")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET Descuentos=ROUND((SubImporte*Descuento)/100,2) WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }
                    else
                    {
                        // In the rounded mode a fixed discount is also rounded to 2 decimals, for
                        // example 12.345 becomes 12.35 under SQL ROUND.
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET Descuentos=ROUND(Descuento,2) WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }


                    Instruccion = "UPDATE " + Session["Rfc"] + Sucursal  + Tabla + " SET Importe=SubImporte-Descuentos WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                    BaseDatos.RegistroModificado(Instruccion, "");

                    if (Desglosar == "")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET IepsTotal=0,RetencionTotal=0,IsrTotal=0 WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");

                        Instruccion = "UPDATE  " + Session["Rfc"] + Sucursal + Tabla + " SET IvaTotal=0 WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");

                    }
                    else
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal  + Tabla + " SET IepsTotal=ROUND((Importe*Ieps)/100,2),RetencionTotal=ROUND((Importe*Retencion)/100,2),IsrTotal=ROUND((Importe*Isr)/100,2) WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");

                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal  + Tabla + " SET IvaTotal=ROUND(((Importe+IepsTotal)*Iva)/100,2) WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                        BaseDatos.RegistroModificado(Instruccion, "");
                    }

                    Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + Tabla + " SET Total=Importe + IepsTotal + IvaTotal - RetencionTotal - IsrTotal WHERE IdDocumento=" + IdDocumento + " AND IdArticulo=" + IdArticulo + " ";
                    BaseDatos.RegistroModificado(Instruccion, "");
                }
            }
            catch { }

            finally { }

        }

        /// <summary>
        /// Returns a single row of sums over one document's detail rows in the chosen branch: gross
        /// amount, discounts, net amount, transferred and withheld tax groups, total, net before
        /// tax, item count, and each tax separately. When the document has no rows, each sum is
        /// DBNull.
        /// </summary>
        public System.Data.DataTable CalcularTotales(string Tabla, string IdDocumento, string Sucursal="")
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            if (Sucursal == "") Sucursal = Session["Sucursal"].ToString();
            Instruccion = "SELECT SUM(SubImporte) AS Importes,SUM(Descuentos) AS Descuento,SUM(Importe) AS Subtotal,SUM(IepsTotal+IvaTotal) AS ImpuestosTrasladados,SUM(RetencionTotal+IsrTotal) AS ImpuestosRetenidos, SUM(Total) AS Total, SUM(SubImporte-Descuentos) AS TotalSinImpuesto, SUM(Cantidad) AS Articulos, SUM(IepsTotal) AS IepsTotal, SUM(IvaTotal) AS IvaTotal, SUM(RetencionTotal) AS RetencionTotal, SUM(IsrTotal) AS IsrTotal FROM " + Session["Rfc"] + Sucursal + Tabla + " WHERE IdDocumento= " + IdDocumento;
            try
            {
                return BaseDatos.RegistroConsultado(Instruccion);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Changing the discount type only triggers a full recalculation of the document's lines,
        /// with the type passed through to CalcularImportes.
        /// </summary>
        public void TipoDescuento(string TipoDescuento, string Tabla,string Desglosar, string IdDocumento)
        {
            CalcularImportes(Tabla, TipoDescuento,Desglosar,IdDocumento);
        }

        /// <summary>
        /// Checks that a return or rejection line can be added. The article must appear on the
        /// original document, and the quantity already returned plus the new quantity must not
        /// exceed what was originally recorded. IdDocumento is the original document; Id is the
        /// return document being built.
        /// </summary>
        public string ConsultarArticulos(string IdDocumento, string Descripcion, string Documento, string Cantidad, string Id)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            clsDocumentos registros = new clsDocumentos();
            string Datos = "";
            string Satisfactorio = "";
            double CantidadOrigen = 0;
            string Tabla = "";
            string Cantidad2 = "";
            double CanTot = 0;
            // "Rechazo" is checked against purchase lines and "Devolucion" against sale lines. Any
            // other Documento leaves Tabla empty.
            if (Documento == "Rechazo")
                Tabla = "desgloseCompra";
            else if (Documento == "Devolucion")
                Tabla = "desgloseVenta";
            // This is the quantity of the same description already on the return document; a
            // missing row ("Error") counts as 0.
            Cantidad2 = BaseDatos.DatoTablas("SELECT Cantidad FROM " + Session["Rfc"] + Session["Sucursal"]  + "desglose" + Documento + " WHERE Descripcion= @Descripcion AND IdDocumento=@Id", new SqlParameter("@Descripcion", Descripcion), new SqlParameter("@Id", Id));
            Datos = BaseDatos.DatoTablas("SELECT Descripcion FROM " + Session["Rfc"] +  Session["Sucursal"] + Tabla + " WHERE Descripcion= @Descripcion AND IdDocumento=@IdDocumento", new SqlParameter("@Descripcion", Descripcion), new SqlParameter("@IdDocumento", IdDocumento));
           Satisfactorio = BaseDatos.DatoTablas("SELECT Cantidad FROM " +Session["Rfc"] +  Session["Sucursal"] + Tabla + " WHERE Descripcion= @Descripcion AND IdDocumento=@IdDocumento", new SqlParameter("@Descripcion", Descripcion), new SqlParameter("@IdDocumento", IdDocumento));
            if (Satisfactorio == "Error")
                CantidadOrigen = 0;
            else
                CantidadOrigen = Convert.ToDouble(Satisfactorio);

            if (Cantidad2 == "Error")
                Cantidad2 = "0";
            // For example, with 5 sold, 2 already returned and 4 requested, CanTot is 6, which
            // exceeds 5, so the message is returned. A request for 3 gives 5, which passes.
            CanTot = Convert.ToDouble(Cantidad) + Convert.ToDouble(Cantidad2);
            if (CanTot > CantidadOrigen || Datos == "Error")

                return "El articulo seleccionado no figura en la nota, <br />o la cantidad supera a la especificada";
            else
                return "";
        }

        /// <summary>
        /// Turns an order into sale lines by copying each order line into the most recent sale
        /// document through Agregar. Each copy is therefore validated, logged and recalculated, and
        /// the header totals are refreshed after every line.
        /// </summary>
        public void EntregarPedido(string Id, string TipoDescuento, string Desglosar)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            System.Data.DataTable Lista = new System.Data.DataTable();

            // The target sale is the documentoVenta header with the highest Id, so the sale header
            // must already be created before this is called.
            string IdNota = BaseDatos.DatoTablas("SELECT TOP 1 Id FROM " + Session["Rfc"] + Session["Sucursal"]  +  "documentoVenta ORDER BY Id DESC");

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] +  "desglosePedido WHERE IdDocumento=" + Id;
            try
            {
                Lista = BaseDatos.RegistroConsultado(Instruccion);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
            finally
            {
            }
            for (int i = 0; i < Lista.Rows.Count; i++)
            {
                // Agregar's returned message is not examined, so a line that fails Comprobacion
                // (for example, for low stock) is simply not copied and the loop continues.
                Agregar(IdNota, Lista.Rows[i]["IdArticulo"].ToString(), Convert.ToDouble(Lista.Rows[i]["Cantidad"]), Lista.Rows[i]["UnidadMedida"].ToString(), Lista.Rows[i]["NoIdentificacion"].ToString(), Lista.Rows[i]["Descripcion"].ToString(), Convert.ToDouble(Lista.Rows[i]["ValorUnitario"]), Convert.ToDouble(Lista.Rows[i]["Descuento"]), Convert.ToDouble(Lista.Rows[i]["Ieps"]), Convert.ToDouble(Lista.Rows[i]["Iva"]), Convert.ToDouble(Lista.Rows[i]["Retencion"]), Convert.ToDouble(Lista.Rows[i]["Isr"]), Convert.ToDouble(Lista.Rows[i]["SubImporte"]), Convert.ToDouble(Lista.Rows[i]["Descuentos"]), Convert.ToDouble(Lista.Rows[i]["Importe"]), Convert.ToDouble(Lista.Rows[i]["IepsTotal"]), Convert.ToDouble(Lista.Rows[i]["IvaTotal"]), Convert.ToDouble(Lista.Rows[i]["RetencionTotal"]), Convert.ToDouble(Lista.Rows[i]["IsrTotal"]), Convert.ToDouble(Lista.Rows[i]["Actualizados"]), TipoDescuento, Convert.ToDouble(Lista.Rows[i]["Costo"]), "desgloseVenta", Desglosar);
            }
        }

        /// <summary>
        /// Validates an article for a transfer between branches. For "Entrada" the given branch is
        /// the source: the article must exist in the session branch and in the source branch, and
        /// the source must hold at least Cantidad. For other documents it only checks that the
        /// article exists in the given branch.
        /// </summary>
        public string ExistenciasSucursal(double Cantidad, string Codigo, string Descripcion , string Sucursal,string Documento)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            double Existencia = 0;
            string Sucursal2 = "";

            // Swap for inbound transfers: Sucursal2 keeps the source branch and Sucursal becomes
            // the session branch, so the first lookup checks the receiving side.
            if (Documento == "Entrada") { Sucursal2 = Sucursal; Sucursal = Session["Sucursal"].ToString(); }

            // Articles are matched across branches by barcode and description, not by Id, because
            // each branch table has its own Ids.
            string Errores = BaseDatos.DatoTablas("SELECT Existencias FROM " + Session["Rfc"] + Sucursal + "articulos WHERE CodigoBarras='" + Codigo +"' AND Descripcion='"+Descripcion+ "'");
            if (Errores == "Error")
                return "Este artículo no esta registrado en la sucursal seleccionada.";
            else
                if (Documento == "Entrada")
                {
                    Errores = BaseDatos.DatoTablas("SELECT Existencias FROM " + Session["Rfc"] + Sucursal2 + "articulos WHERE CodigoBarras='" + Codigo +"' AND Descripcion='"+Descripcion+ "'");
                    if (Errores == "Error")
                    {
                        return "Este artículo no esta registrado en la sucursal seleccionada.";
                    }
                    else
                    {
                        Existencia = Convert.ToDouble(Errores);
                        if (Existencia < Cantidad)
                        {
                            return "La cantidad rebasa las existencias del artículo en la sucursal seleccionada.";
                        }
                        else
                            return "";
                    }
                }
                else
                    return "";
        }

        /// <summary>
        /// Applies or reverses the stock movement of a transfer line, then rewrites the totals of
        /// the counterpart document stored in the other branch.
        /// </summary>
        public void ActualizarExistenciaSucursal(string Cantidad, string Descripcion, string Sucursal, string Codigo, string Documento, string IdDocumento,string Tabla, string Accion)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
           if (Accion== "Agregar")
            {
                    // Adding an "Entrada" line moves stock: it subtracts from the other branch and
                    // adds to the session branch. For example, Cantidad 3 takes the source from 10
                    // to 7 and the session branch from 4 to 7.
                    if (Documento == "Entrada")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + "articulos SET Existencias=Existencias-" + Cantidad + " WHERE CodigoBarras='" + Codigo +"' AND Descripcion='"+Descripcion+ "'";
                        BaseDatos.RegistroModificado(Instruccion,"");
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] .ToString() + "articulos SET Existencias=Existencias+" + Cantidad + " WHERE CodigoBarras='" + Codigo +"' AND Descripcion='"+Descripcion+ "'";
                        BaseDatos.RegistroModificado(Instruccion,"");
                    }
                    // Adding a "Salida" line only increases the other branch here.
                    if (Documento == "Salida")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + "articulos SET Existencias=Existencias+" + Cantidad + " WHERE CodigoBarras='" + Codigo +"' AND Descripcion='"+Descripcion+ "'";
                        BaseDatos.RegistroModificado(Instruccion,"");
                    }
            }
                // "Borrar" applies the opposite signs of "Agregar" for the same document type, so
                // adding a line and then removing it leaves stock unchanged.
                if (Accion == "Borrar")
                {
                    if (Documento == "Entrada")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + "articulos SET Existencias=Existencias+" + Cantidad + " WHERE CodigoBarras='" + Codigo +"' AND Descripcion='"+Descripcion+ "'";
                        BaseDatos.RegistroModificado(Instruccion,"");
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"]  + "articulos SET Existencias=Existencias-" + Cantidad + " WHERE CodigoBarras='" + Codigo +"' AND Descripcion='"+Descripcion+ "'";
                        BaseDatos.RegistroModificado(Instruccion,"");
                    }
                    if (Documento == "Salida")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + "articulos SET Existencias=Existencias-" + Cantidad + " WHERE CodigoBarras='" + Codigo +"' AND Descripcion='"+Descripcion+ "'";
                        BaseDatos.RegistroModificado(Instruccion,"");
                    }
                }

                // The counterpart header is the opposite document type: an "Entrada" here is a
                // "Salida" in the other branch, and the reverse.
                string NomDoc="";
                if(Documento=="Entrada")  NomDoc="documentoSalida";
                if(Documento=="Salida") NomDoc="documentoEntrada";

                // Tabla and IdDocumento must name the counterpart detail table and document in the
                // other branch, because the sums are read from that branch.
                System.Data.DataTable Registro = CalcularTotales(Tabla, IdDocumento, Sucursal);
                Instruccion = "UPDATE " + Session["Rfc"] + Sucursal + NomDoc + " SET SubImporte=" + Registro.Rows[0]["Importes"] + ",Descuentos=" + Registro.Rows[0]["Descuento"] + ",Importe=" + Registro.Rows[0]["Subtotal"] + ",IepsTotal=" + Registro.Rows[0]["IepsTotal"] + ",IvaTotal=" + Registro.Rows[0]["IvaTotal"] + ",RetencionTotal=" + Registro.Rows[0]["RetencionTotal"] + ",IsrTotal=" + Registro.Rows[0]["IsrTotal"] + ",Total=" + Registro.Rows[0]["Total"] + " WHERE Id=" + IdDocumento;
                BaseDatos.RegistroModificado(Instruccion,"");
    
        }

        /// <summary>
        /// Creates, in the destination branch, a copy of an article read from the source branch.
        /// For "Entrada" it copies from the given branch into the session branch; for "Salida" it
        /// copies from the session branch into the given branch. It returns "" or the error
        /// message.
        /// </summary>
        public string TrasladarArticulo(string IdArticulo, string Sucursal, string Documento)
        {
            clsArticulos Articulo = new clsArticulos();
            string Suc = "";

            if (Documento == "Entrada") { Suc = Sucursal; Sucursal = Session["Sucursal"].ToString(); }
            else if (Documento == "Salida") Suc = Session["Sucursal"].ToString();

            // This lookup runs outside the try, so its errors propagate. An empty result only
            // fails at Rows[0] inside the try, and that failure comes back as a message.
            System.Data.DataTable Datos = Articulo.Seleccionar(IdArticulo,Suc);

            try
            {

                // Prices, costs, tax rates and extra fields are copied as they are, and a literal
                // zero is passed in the slot after Categoria instead of a copied value.
                Articulo.Agregar(Datos.Rows[0]["CodigoBarras"].ToString(), Datos.Rows[0]["Descripcion"].ToString(), Datos.Rows[0]["UnidadMedida"].ToString(), Convert.ToDouble(Datos.Rows[0]["UltimoCosto"]), Convert.ToDouble(Datos.Rows[0]["CostoPromedio"]), Convert.ToDouble(Datos.Rows[0]["Precio1"]), Convert.ToDouble(Datos.Rows[0]["Precio2"]), Convert.ToDouble(Datos.Rows[0]["Precio3"]), Convert.ToDouble(Datos.Rows[0]["Precio4"]), Convert.ToDouble(Datos.Rows[0]["Precio5"]), Convert.ToDouble(Datos.Rows[0]["Descuento"]), Convert.ToDecimal(Datos.Rows[0]["TasaIva"]), Convert.ToDecimal(Datos.Rows[0]["TasaIeps"]), Convert.ToDecimal(Datos.Rows[0]["TasaRetenido"]), Convert.ToDecimal(Datos.Rows[0]["TasaIsr"]), Datos.Rows[0]["Categoria"].ToString(), Convert.ToDecimal(0), Convert.ToDecimal(Datos.Rows[0]["ExistenciasOptimas"]), Datos.Rows[0]["Estado"].ToString(), Datos.Rows[0]["Adicional1"].ToString(), Datos.Rows[0]["Adicional2"].ToString(), Datos.Rows[0]["Adicional3"].ToString(), Datos.Rows[0]["Adicional4"].ToString(), Datos.Rows[0]["Adicional5"].ToString(),"",null,"0",Sucursal);
                }
                catch (Exception Ex)
                {
                    return Ex.Message;
                }
                finally
                {
                }
                return "";
             }
    
        /// <summary>
        /// Removes a transfer line from the other branch's counterpart document and reverses its
        /// stock. The local grid row is only read here, not deleted.
        /// </summary>
        public void BorrarArticuloSucursal(string Sucursal,string Documento,string IdDocumento,string IdGrilla)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            string Tabla = "";
            if (Documento == "Entrada") Tabla = "desgloseSalida";
            if (Documento == "Salida") Tabla = "desgloseEntrada";
            string Codigo, Cantidad, ValorUnitario, Cantidad2, Id, Descripcion;

            // The row selected in the grid is read from the session branch to get the barcode,
            // quantity, price and description used to find its counterpart.
            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] +  "desglose" + Documento + " WHERE Id=" + IdGrilla;
            System.Data.DataTable Datos = BaseDatos.RegistroConsultado(Instruccion);

            Codigo = Datos.Rows[0]["NoIdentificacion"].ToString();
            Cantidad = Datos.Rows[0]["Cantidad"].ToString();
            ValorUnitario = Datos.Rows[0]["Valorunitario"].ToString();
            Descripcion = Datos.Rows[0]["Descripcion"].ToString();
            Cantidad2 = BaseDatos.DatoTablas("SELECT Cantidad FROM " + Session["Rfc"] + Sucursal + Tabla + " WHERE NoIdentificacion=" + Codigo + " AND IdDocumento=" + IdDocumento);
            // The counterpart row is matched on barcode, document, quantity and unit price, so two
            // identical lines on one document map to whichever row DatoTablas returns.
            Id = BaseDatos.DatoTablas("SELECT Id FROM " + Session["Rfc"] + Sucursal + Tabla + " WHERE NoIdentificacion=" + Codigo + " AND IdDocumento=" + IdDocumento + " AND Cantidad=" + Cantidad + " AND ValorUnitario=" + ValorUnitario);

            // Stock is reversed with the counterpart's quantity before its row is deleted.
            // Eliminar has no recalculation of its own, so the totals rewritten inside
            // ActualizarExistenciaSucursal still include the row being removed.
            ActualizarExistenciaSucursal(Cantidad2, Descripcion, Sucursal, Codigo, Documento, IdDocumento, Tabla, "Borrar");
            Eliminar(Id, Tabla,Sucursal);
        }

        /// <summary>
        /// Sets the quantity of the order lines that match a description, recalculates the lines,
        /// and rewrites the order header. When Actualizado is true, Actualizados is set to the same
        /// quantity.
        /// </summary>
        public void GuardarMulticaptura(out string Error, string Cantidad, string IdDocumento, string Descripcion, string TipoDescuento, string Desglosar, bool Actualizado)
        {
            clsAccesoDatos BaseDatos = new clsAccesoDatos();
            Error = "";

            if (Actualizado)
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "desglosePedido SET Cantidad=@Cantidad, Actualizados=@Cantidad WHERE IdDocumento=@IdDocumento AND Descripcion=@Descripcion";
            else
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "desglosePedido SET Cantidad=@Cantidad WHERE IdDocumento=@IdDocumento AND Descripcion=@Descripcion";
            // An update failure is only recorded in Error. The recalculation below still runs on
            // the unchanged rows.
            try
            {
                BaseDatos.RegistroModificado(Instruccion, "desglosePedido", new SqlParameter("@Cantidad", Cantidad), new SqlParameter("@IdDocumento", IdDocumento), new SqlParameter("@Descripcion", Descripcion));
            }
            catch (Exception Ex)
            {
                Error = Ex.Message;
            }
            finally
            {
            }

            CalcularImportes("desglosePedido", TipoDescuento, Desglosar,IdDocumento);

            System.Data.DataTable Registro = CalcularTotales("desglosePedido", IdDocumento);

            // "Desglosar" and "Aumentar" write the tax totals into the header. Both are non-empty,
            // so CalcularImportes has already computed the taxes for them.
            if (Desglosar == "Desglosar" || Desglosar == "Aumentar")
            {
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoPedido SET SubImporte=" + Registro.Rows[0]["Importes"] + ", Descuentos=" + Registro.Rows[0]["Descuento"] + ",RetencionTotal=" + Registro.Rows[0]["RetencionTotal"] + ",IepsTotal=" + Registro.Rows[0]["IepsTotal"] + ",IvaTotal=" + Registro.Rows[0]["IvaTotal"] + ",IsrTotal=" + Registro.Rows[0]["IsrTotal"] + ",Total=" + Registro.Rows[0]["Total"] + ",Saldo=" + Registro.Rows[0]["Total"] + " WHERE Id=" + IdDocumento;
            }
            else if (Desglosar == "")
            {
                // Without a breakdown the header gets TotalSinImpuesto as Total. CalcularImportes
                // has zeroed every line tax, so the summed Total written to Saldo is the same
                // figure: lines with Importe 90 and 10 give 100 for both.
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoPedido SET SubImporte=" + Registro.Rows[0]["Importes"] + ",Descuentos=" + Registro.Rows[0]["Descuento"] + ",Total=" + Registro.Rows[0]["TotalSinImpuesto"] + ",Saldo=" + Registro.Rows[0]["Total"] + " WHERE Id=" + IdDocumento;
            }
            BaseDatos.RegistroModificado(Instruccion, "documentoPedido");
        }

        /// <summary>
        /// Returns the last SQL statement built by any method, with single quotes removed, so it
        /// must be called right after the operation of interest.
        /// </summary>
        public string ConsultaSQL()
        {
            return Instruccion.Replace("'", "");
        }
    }
}

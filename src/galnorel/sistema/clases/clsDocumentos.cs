/*
 * Creates, closes, updates, cancels and lists sales, purchase, order, quote, return and rejection
 * documents, together with their detail lines, payments and stock. Each method builds SQL text,
 * stores it in the shared Instruccion field and runs it through clsAccesoDatos. As a result, the
 * last statement executed is what ConsultaSQL returns and what several methods write to the
 * activity log. Documents are chained through the Grupo column: a quote stores its order's Id, an
 * order its sale's Id and a sale its invoice's Id, and the cancel and release methods walk that
 * chain backwards. Session values supply the user, the cash box and the Rfc plus Sucursal prefix
 * used in most table names. Some methods report failures through an out Error string, while others
 * rethrow them as new exceptions.
 */
using System;
using System.Data;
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
    /// Inheriting from Page gives every method the Session property it reads for the user, branch,
    /// cash box, company and table prefix. The only instance state is Instruccion.
    /// </summary>
    public class clsDocumentos : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the last SQL text built by any method of the instance, and every call overwrites
        /// it. ConsultaSQL and the log entries read it right after the statement they describe, so
        /// putting another call in between changes what gets logged or, in CancelarVenta, what gets
        /// executed.
        /// </summary>
        private string Instruccion = "";

        /// <summary>
        /// Inserts a new document header into the table named by Tabla and returns an error
        /// message, empty on success. Receptor fields, texts and Grupo travel as SQL parameters,
        /// while DiasCredito, amounts, dates and NumDocumento are written into the statement text.
        /// On success IdAgregado takes whatever RegistroModificado returns and the insert is
        /// logged. When Comprobacion fails nothing is written and IdAgregado stays empty.
        /// </summary>
        public string Agregar(out string IdAgregado, string Folio, string Documento, string CondicionPago, string PorcentajeIntereses, int DiasCredito, string TipoDescuento, string PrecioPreferente, string EstadoDocumento, string DesglosarPrecio, string Vendedor, string Ruta, string Usuario, string Observaciones, string IdReceptor, string CodigoReceptor, string RfcReceptor, string RazonSocialReceptor, string NombreEmpresaReceptor, string CalleReceptor, string NoExteriorReceptor, string NoInteriorReceptor, string ColoniaReceptor, string LocalidadReceptor, string ReferenciaReceptor, string MunicipioReceptor, string EstadoReceptor, string PaisReceptor, string CodigoPostalReceptor, string TelefonoReceptor, double SubImporte, double Descuentos, double Importe, double IepsTotal, double IvaTotal, double RetencionTotal, double IsrTotal, double Total, double Abonos, double Devoluciones, double Intereses, double Saldo, string Adicional1, string Adicional2, string Adicional3, string Adicional4, string Adicional5, string FechaDocumento, string Tabla, string Sucursal = "", string Grupo = "0")
        {
            // Only a sale ("Venta", exact case) may arrive without a business name. It then gets
            // the counter-sale name in both name fields, which the next block recognises to skip
            // the credit dates.
            if (Documento == "Venta")
            {
                if (RazonSocialReceptor == "")
                {
                    RazonSocialReceptor = "VENTAS DE MOSTRADOR";
                    NombreEmpresaReceptor = "VENTAS DE MOSTRADOR";
                }
            }
            var objeto = new clsAccesoDatos();
            var bitacora = new clsRegistroActividades();
            string Error = "";
            IdAgregado = "";
            string FechaVencimiento = "";
            string FechaInteres = "";

            //validación de fechas

            FechaDocumento = Convert.ToDateTime(FechaDocumento).ToString(objeto.DatoConfiguracion("FormatoFecha"));
            // Credit dates apply to every receptor except the counter sale. Example: with
            // DiasCredito 30, a document on day D gets FechaVencimiento D+30 and FechaIntereses
            // D+31, both formatted with the configured FormatoFecha. For the counter sale both
            // dates stay empty text and IdReceptor is forced to 0.
            if (RazonSocialReceptor != "VENTAS DE MOSTRADOR")
            {
                var Fecha = Convert.ToDateTime(FechaDocumento);
                Fecha = Fecha.AddDays(DiasCredito);
                FechaVencimiento = Fecha.ToString(objeto.DatoConfiguracion("FormatoFecha"));
                // Fecha is parsed again from FechaDocumento instead of being reused, because at
                // this point it already carries the added credit days.
                Fecha = Convert.ToDateTime(FechaDocumento);
                Fecha = Fecha.AddDays(DiasCredito + 1);
                FechaInteres = Fecha.ToString(objeto.DatoConfiguracion("FormatoFecha"));
            }
            else { IdReceptor = "0"; }

            // A receptor chosen without an Id is stored as 0, the same value the counter sale
            // gets.
            if (IdReceptor == "") { IdReceptor = "0"; }
            if (Sucursal == "") { Sucursal = Session["Sucursal"].ToString(); }
            string NumDocumento = "";
            // Only a "Venta" draws a NumDocumento from clsFolios for the target table; every other
            // document inserts empty text in that column.
            if (Documento == "Venta")
            {
                clsFolios objFolio = new clsFolios();
                NumDocumento = objFolio.FolioCampoDocumento(Tabla, "NumDocumento");
            }
            //comprobaciones
            Error = Comprobacion(RazonSocialReceptor, Tabla);

            // Comprobacion returns a message when the table needs a customer or supplier name and
            // none was given. In that case the insert and the log entry are both skipped and that
            // message is returned.
            if (Error == "")
            {

                Instruccion = "INSERT INTO [Tabla]" + Tabla + " (Grupo, Folio, Documento, CondicionPago, PorcentajeIntereses, DiasCredito, TipoDescuento, PrecioPreferente, EstadoDocumento, DesglosarPrecio, Vendedor, Ruta, Usuario, " +
                    " Observaciones, IdReceptor, CodigoReceptor, RfcReceptor, RazonSocialReceptor, NombreEmpresaReceptor, CalleReceptor, NoExteriorReceptor, " +
                    " NoInteriorReceptor, ColoniaReceptor, LocalidadReceptor, ReferenciaReceptor, MunicipioReceptor, EstadoReceptor, PaisReceptor, CodigoPostalReceptor, TelefonoReceptor, SubImporte, Descuentos, Importe, IepsTotal, IvaTotal, RetencionTotal, IsrTotal, Total, Abonos, Devoluciones, Intereses, Saldo, Adicional1, Adicional2, Adicional3, Adicional4, Adicional5, FechaDocumento, FechaVencimiento, FechaIntereses,NumDocumento) " +
                    " VALUES (@Grupo,@Folio,@Documento,@CondicionPago,@PorcentajeIntereses,'" + DiasCredito + "',@TipoDescuento,@PrecioPreferente,@EstadoDocumento,@DesglosarPrecio,@Vendedor," + "@Ruta,@Usuario,@Observaciones,@IdReceptor,@CodigoReceptor,@RfcReceptor,@RazonSocialReceptor,@NombreEmpresaReceptor,@CalleReceptor,@NoExteriorReceptor,@NoInteriorReceptor," + "@ColoniaReceptor,@LocalidadReceptor,@ReferenciaReceptor, " +
                    " @MunicipioReceptor,@EstadoReceptor,@PaisReceptor, " +
                    " @CodigoPostalReceptor,@TelefonoReceptor," + SubImporte + "," + Descuentos +
                    ", " + Importe + ", " + IepsTotal + ", " + IvaTotal + ", " + RetencionTotal + ", " + IsrTotal + ", "
                    + Total + ", " + Abonos + ", " + Devoluciones + ", " + Intereses + ", " + Saldo + " ,@Adicional1,@Adicional2,@Adicional3,@Adicional4,@Adicional5, '" + FechaDocumento + "', '" + FechaVencimiento + "', '" + FechaInteres + "','" + NumDocumento + "')";
                try
                {
                    // This parameter list must name every @ placeholder used in the statement
                    // above, so a new column has to be added in both places. Any exception from
                    // the insert or from the log entry is caught and its message becomes the
                    // return value.
                    IdAgregado = objeto.RegistroModificado(Instruccion, Tabla, new SqlParameter("@Grupo", Grupo), new SqlParameter("@Folio", Folio), new SqlParameter("@Documento", Documento),
                        new SqlParameter("@CondicionPago", CondicionPago), new SqlParameter("@PorcentajeIntereses", PorcentajeIntereses), new SqlParameter("@TipoDescuento", TipoDescuento),
                        new SqlParameter("@PrecioPreferente", PrecioPreferente), new SqlParameter("@EstadoDocumento", EstadoDocumento), new SqlParameter("@DesglosarPrecio", DesglosarPrecio),
                        new SqlParameter("@Vendedor", Vendedor), new SqlParameter("@Ruta", Ruta), new SqlParameter("@Usuario", Usuario),
                        new SqlParameter("@Observaciones", Observaciones), new SqlParameter("@IdReceptor", IdReceptor), new SqlParameter("@CodigoReceptor", CodigoReceptor),
                        new SqlParameter("@RfcReceptor", RfcReceptor), new SqlParameter("@RazonSocialReceptor", RazonSocialReceptor), new SqlParameter("@NombreEmpresaReceptor", NombreEmpresaReceptor),
                        new SqlParameter("@CalleReceptor", CalleReceptor), new SqlParameter("@NoExteriorReceptor", NoExteriorReceptor), new SqlParameter("@NoInteriorReceptor", NoInteriorReceptor),
                        new SqlParameter("@ColoniaReceptor", ColoniaReceptor), new SqlParameter("@LocalidadReceptor", LocalidadReceptor), new SqlParameter("@ReferenciaReceptor", ReferenciaReceptor),
                        new SqlParameter("@MunicipioReceptor", MunicipioReceptor), new SqlParameter("@EstadoReceptor", EstadoReceptor), new SqlParameter("@PaisReceptor", PaisReceptor),
                        new SqlParameter("@CodigoPostalReceptor", CodigoPostalReceptor), new SqlParameter("@TelefonoReceptor", TelefonoReceptor), new SqlParameter("@Adicional1", Adicional1),
                        new SqlParameter("@Adicional2", Adicional2), new SqlParameter("@Adicional3", Adicional3), new SqlParameter("@Adicional4", Adicional4),
                        new SqlParameter("@Adicional5", Adicional5));
                    // The log receives the full INSERT text with apostrophes removed, which is the
                    // same text ConsultaSQL would return right now.
                    bitacora.Agregar(IdAgregado, Documento, "Agregar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));

                }
                catch (Exception ex) { Error = ex.Message; }
                finally { }
            }
            return Error;
        }

        /// <summary>
        /// Returns in TablaArticulos the distinct Grupo values of complementoarticulo. On failure
        /// the table stays null and Error holds the exception message. ListarGrupos runs the same
        /// query.
        /// </summary>
        public void ListarTablaArticulos(out string Error, out DataTable TablaArticulos)
        {
            var objeto = new clsAccesoDatos();
            Error = "";
            TablaArticulos = null;
            Instruccion = "SELECT DISTINCT Grupo FROM [Tabla]complementoarticulo";
            try { TablaArticulos = objeto.RegistroConsultado(Instruccion); }
            catch (Exception ex) { Error = ex.Message; }
        }

        /// <summary>
        /// Lists the Id and Descripcion of articles linked to Grupo through complementoarticulo.
        /// Results are ordered by Ordenamiento and then by newest Id first. When the query throws,
        /// the method returns null and Error is set.
        /// </summary>
        public DataTable ArticulosGrupo(out string Error, string Grupo)
        {
            var objeto = new clsAccesoDatos();
            Error = "";
            DataTable TablaArticulo = null;
            Instruccion = "SELECT a.Id, a.Descripcion " +
            " FROM [Tabla]articulos a " +
            " INNER JOIN [Tabla]complementoarticulo c ON a.Id = c.IdArticulo " +
            " WHERE c.Grupo = '" + Grupo + "'" +
            " ORDER BY a.Ordenamiento ASC, a.Id DESC";
            try { TablaArticulo = objeto.RegistroConsultado(Instruccion); }
            catch (Exception ex) { Error = ex.Message; }
            return TablaArticulo;
        }

        /// <summary>
        /// Looks up a document Id by its Id or by its Folio in the tables whose names end in
        /// Documento. The inner join with the detail table means a document without detail lines
        /// yields no Id. When both arguments are given, the Folio query overwrites the Id query and
        /// is the one executed.
        /// </summary>
        public void ConsultarDocumento(out string Error, out string Id, string Documento, string IdDocumento, string Folio)
        {
            var objeto = new clsAccesoDatos();
            Id = "";
            Error = "";
            if (IdDocumento != "")
            {
                Instruccion = "SELECT dc.Id FROM [Tabla]desglose" + Documento
                    + " ds INNER JOIN [Tabla]Documento" + Documento + " dc ON dc.Id = ds.IdDocumento WHERE dc.Id=" + IdDocumento;
            }

            if (Folio != "")
            {
                Instruccion = "SELECT dc.Id FROM [Tabla]desglose" + Documento
                    + " ds INNER JOIN [Tabla]Documento" + Documento + " dc ON dc.Id = ds.IdDocumento WHERE dc.Folio=" + Folio;
            }

            try { Id = objeto.DatoTablas(Instruccion); }
            catch (Exception ex) { Error = ex.Message; }
        }

        /// <summary>
        /// Cancels a document. One without a Folio is removed physically, detail lines first and
        /// header second. One with a Folio stays in the table and is marked Cancelado. The log
        /// entry under "Eliminar" records only the last statement built, so for a removed document
        /// it is the header DELETE.
        /// </summary>
        public void CancelarVent(out string Error, string IdDocumento, string Documento)
        {
            var objeto = new clsAccesoDatos();
            var bitacora = new clsRegistroActividades();
            Error = "";
            string Sentencia = "";
            try
            {
                // The Folio lookup decides which path runs. Any exception from it or from the
                // statements ends up in Error and skips the log entry.
                string Folio = objeto.DatoTablas("SELECT Folio FROM [Tabla]documento" + Documento + " WHERE Id = " + IdDocumento);
                if (Folio == "")
                {
                    Sentencia = "DELETE FROM [Tabla]desglose" + Documento + " WHERE IdDocumento = " + IdDocumento;
                    objeto.RegistroModificado(Sentencia, "desglose" + Documento);
                    Sentencia = "DELETE FROM [Tabla]documento" + Documento + " WHERE Id=" + IdDocumento;
                    objeto.RegistroModificado(Sentencia, "documento" + Documento);
                }
                else
                {
                    Sentencia = "UPDATE [Tabla]documento" + Documento + " SET EstadoDocumento='Cancelado' WHERE IdDocumento=" + IdDocumento;
                    objeto.RegistroModificado(Sentencia, "documento" + Documento);
                }
                bitacora.Agregar(IdDocumento, Documento, "Eliminar", Session["Usuario"].ToString(), Sentencia.Replace("'", ""));
            }
            catch (Exception ex) { Error = ex.Message; }
        }

        /// <summary>
        /// Same distinct Grupo query as ListarTablaArticulos, with the statement assignment also
        /// inside the try block; on failure TablaGrupos is null and Error holds the message.
        /// </summary>
        public void ListarGrupos(out string Error, out DataTable TablaGrupos)
        {
            var objeto = new clsAccesoDatos();
            Error = "";
            TablaGrupos = null;
            try
            {
                Instruccion = "SELECT DISTINCT Grupo FROM [Tabla]complementoarticulo";
                TablaGrupos = objeto.RegistroConsultado(Instruccion);
            }
            catch (Exception ex) { Error = ex.Message; }
        }

        /// <summary>
        /// Closes an open sale or purchase: it checks stock, assigns the definitive folio and date,
        /// freezes the detail quantities, records the payment, lowers the balance and moves stock.
        /// Cambio returns the change computed from the received amount. Error collects stock
        /// shortages, caught exceptions, or the message returned by clsCobros.Agregar. The order of
        /// steps matters because InventarioDocumento moves stock by the Actualizados column that
        /// this method fills first.
        /// </summary>
        public void CerrarVenta(out string Error, out double Cambio, string IdDocumento, bool ActualizarInventario, string Documento, string FormaPago, string TipoCambio, bool Imprimir, string Observaciones, string EfectivoRecibido, string TipoDescuento, string Desglosar)
        {
            var objeto = new clsAccesoDatos();
            var Desglose = new clsDesgloseDocumentos();
            var Bitacora = new clsRegistroActividades();
            var objetoFolio = new clsFolios();
            var cobro = new clsCobros();
            var DtsDesglose = new DataTable();
            var DesgloseTemp = new DataTable();

            Error = ""; Cambio = 0;

            try
            {
                // Stock is checked only for lowercase "venta" when inventory is to be updated.
                // Every line whose Cantidad exceeds its article's Existencias adds a message
                // ending in <br>, so all shortages are reported together. Any message stops the
                // closing before anything is written.
                if (ActualizarInventario)
                {
                    if (Documento == "venta")
                    {
                        DtsDesglose = objeto.RegistroConsultado("SELECT * FROM [Tabla]desglose" + Documento + "  WHERE IdDocumento=" + IdDocumento);
                        for (int i = 0; i < DtsDesglose.Rows.Count; i = i + 1)
                        {
                            var dts = objeto.RegistroConsultado("SELECT Descripcion, Existencias FROM [Tabla]articulos WHERE Id= " + DtsDesglose.Rows[i]["IdArticulo"]);
                            // A line whose article row is not found is not checked and does not
                            // block the closing.
                            if (dts.Rows.Count > 0)
                            {
                                if (Convert.ToDouble(DtsDesglose.Rows[i]["Cantidad"]) > Convert.ToDouble(dts.Rows[0]["Existencias"]))
                                    Error = Error + "Solo tiene " + dts.Rows[0]["Existencias"] + " existencias del articulo " + dts.Rows[0]["Descripcion"] + "<br>";
                            }
                        };
                    }
                }
                if (Error == "")
                {

                    // The folio comes from the series of this document table. NumDocumento is
                    // reset to 0 and FechaDocumento becomes the current date from FechaActual,
                    // while Observaciones and the Id travel as parameters.
                    var folio = objetoFolio.FolioDocumento("documento" + Documento);
                    Instruccion = "UPDATE [Tabla]documento" + Documento + " SET Folio='" + folio + "', NumDocumento='0', Observaciones=@Observaciones" +
                        ", FechaDocumento='" + objeto.FechaActual() + "' WHERE Id=@IdDocumento";
                    objeto.RegistroModificado(Instruccion, "documento" + Documento, new SqlParameter("@Observaciones", Observaciones), new SqlParameter("@IdDocumento", IdDocumento));
                    // Copying Cantidad into Actualizados fixes the quantities that
                    // InventarioDocumento, InventarioG and Inventario later read to move stock.
                    Instruccion = "UPDATE [Tabla]desglose" + Documento + " SET Actualizados = Cantidad WHERE IdDocumento=" + IdDocumento;
                    objeto.RegistroModificado(Instruccion, "desglose" + Documento);
                    Bitacora.Agregar(IdDocumento, Documento, "Modificar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));
                    
                    //agregar abono
                    if (EfectivoRecibido == "") EfectivoRecibido = "0";
                    double Efectivo = Convert.ToDouble(EfectivoRecibido);
                    double TotalDoc = Convert.ToDouble(objeto.DatoTablas("SELECT Total FROM [Tabla]documento" + Documento + " WHERE Id=" + IdDocumento));
                    double AbonoEfectivo = 0; double AbonoVale = 0; double AbonoTarjeta = 0; double AbonoCheque = 0; double AbonoDeposito = 0;
                    double AbonoDolar = 0;
                    Cambio = 0;
                    double AbonoTotal = 0;
                    string AbonoTotalLetra = "";


                    // The whole received amount goes into the single bucket matching FormaPago. An
                    // unknown form leaves every bucket at 0 but still passes Efectivo as the
                    // received total.
                    if (FormaPago == "EFECTIVO") AbonoEfectivo = Efectivo;
                    if (FormaPago == "VALE") AbonoVale = Efectivo;
                    if (FormaPago == "TARJETA") AbonoTarjeta = Efectivo;
                    if (FormaPago == "CHEQUE") AbonoCheque = Efectivo;
                    if (FormaPago == "DEPOSITO") AbonoDeposito = Efectivo;
                    if (FormaPago == "DOLAR") AbonoDolar = Efectivo;
                    // Change is computed differently for dollars. Pesos example: Total 100 and 150
                    // received give Cambio 50. Dollar example: Total 100, TipoCambio 20 and 1500
                    // received give 100*20-1500 = 500. A negative result is clamped to 0.
                    if (FormaPago == "DOLAR")
                    {
                        var TotalConvertido = TotalDoc * Convert.ToDouble(TipoCambio);
                        Cambio = TotalConvertido - Efectivo;
                    }
                    else
                    {
                        Cambio = Efectivo - TotalDoc;
                    }
                    if (Cambio < 0) Cambio = 0;

                    string AbonoCredito = "";
                    string tabla = "";
                    // Sales record their payment in Cobros and purchases in Pagos, with the folio
                    // taken from that table's series. Any other Documento leaves the table name
                    // empty.
                    if (Documento == "venta") tabla = "Cobros";
                    else if (Documento == "compra") tabla = "Pagos";
                    string Folio = objetoFolio.FolioDocumento(tabla);
                    string IdCobro = "";
                    // The payment is registered against IdDocumento with the current date, session
                    // user and cash box. Its returned text is treated as an error message, and the
                    // balance is reduced only when that text is empty.
                    AbonoCredito = cobro.Agregar(out IdCobro, IdDocumento, Folio, objeto.FechaActual(), Session["Usuario"].ToString(), Cambio, Efectivo, AbonoEfectivo, AbonoVale, AbonoTarjeta, AbonoCheque, AbonoDeposito, AbonoDolar, Convert.ToDouble(TipoCambio),
                        tabla, 0, "0", Session["IdCaja"].ToString(), Observaciones);
                    // In pesos the balance drops by the amount actually kept, received minus
                    // change: 150-50 = 100 in the example above. In dollars it drops by the full
                    // received amount. ActualizarSaldo is called without its Abono argument, so it
                    // also subtracts the document's Descuentos.
                    if (AbonoCredito == "") ActualizarSaldo((FormaPago == "DOLAR" ? Efectivo : Efectivo - Cambio).ToString(), "documento" + Documento, IdDocumento);
                    // Sales subtract and purchases add the Actualizados set above.
                    // InventarioDocumento's Error output replaces the current value, and only when
                    // it is empty does the payment message become the result.
                    if (ActualizarInventario)
                    {
                        if (Documento == "venta") InventarioDocumento(out Error, IdDocumento, "desglose" + Documento, "restar");
                        else if (Documento == "compra") InventarioDocumento(out Error, IdDocumento, "desglose" + Documento, "sumar");
                    }
                    if (Error == "") Error = AbonoCredito;

                }

            }
            catch (Exception ex) { Error = ex.Message; }
        }

        /// <summary>
        /// Moves stock for every detail line of a document in one UPDATE that joins articulos with
        /// the detail table named by Documento. Accion "restar" subtracts and "sumar" adds each
        /// line's Actualizados to Existencias, and Accion must be one of these two. Failures are
        /// returned in Error.
        /// </summary>
        public void InventarioDocumento(out string Error, string IdDocumento, string Documento, string Accion)
        {
            var objeto = new clsAccesoDatos();
            Error = "";
            var Operacion = "";
            if (Accion == "restar") Operacion = "-"; else if (Accion == "sumar") Operacion = "+"; ;
            try
            {

                Instruccion = "UPDATE a SET a.Existencias = a.Existencias " + Operacion + " d.Actualizados " +
                " FROM [Tabla]articulos a INNER JOIN [Tabla]" + Documento + " d ON a.Id = d.IdArticulo WHERE d.IdDocumento =" + IdDocumento;
                objeto.RegistroModificado(Instruccion, "articulos");

            }
            catch (Exception ex) { Error = ex.Message; }
        }

        public void EntradaSalidaCaja(out string Error, out string IdDocumento, string Tabla, string Cantidad, string TipoCambio, string Observaciones)
        {
            var objeto = new clsAccesoDatos();
            var cobro = new clsCobros();
            var objetoFolio = new clsFolios();
            Error = "";
            var folio = objetoFolio.FolioDocumento(Tabla);
            Error = cobro.Agregar(out IdDocumento, "0", folio, objeto.FechaActual(), Session["Usuario"].ToString(), 0, Convert.ToDouble(Cantidad), Convert.ToDouble(Cantidad), 0, 0, 0, 0, 0, Convert.ToDouble(TipoCambio), Tabla, 0, "0", Session["IdCaja"].ToString(), Observaciones);
        }

        /// <summary>
        /// Replaces the receptor data of a document and sets Usuario to the session user.
        /// NombreEmpresaReceptor is read from clientes, or from proveedores when Documento is
        /// "compra". Failures of the UPDATE are returned in Error.
        /// </summary>
        public void ActualizarVenta(out string Error, string IdDocumento, string IdReceptor, string RazonSocialReceptor, string RfcReceptor, string CodigoReceptor, string CalleReceptor, string NoExteriorReceptor, string NoInteriorReceptor, string ReferenciaReceptor, string ColoniaReceptor, string MunicipioReceptor, string LocalidadReceptor, string EstadoReceptor, string PaisReceptor, string CodigoPostalReceptor, string TelefonoReceptor, string Documento, string Observaciones)
        {
            var objeto = new clsAccesoDatos();
            Error = "";

            string tabla = "clientes";
            if (Documento == "compra") tabla = "proveedores";
            string NombreEmpresa = objeto.DatoTablas("SELECT NombreEmpresa FROM [Tabla]" + tabla + " WHERE Id=@IdReceptor", new SqlParameter("@IdReceptor", IdReceptor));
            // When the receptor lookup yields empty text or "Error", the business name given by
            // the caller is stored as the company name.
            if (NombreEmpresa == "" || NombreEmpresa == "Error") NombreEmpresa = RazonSocialReceptor;
            Instruccion = "UPDATE [Tabla]documento" + Documento + " SET IdReceptor=@IdReceptor,RazonSocialReceptor=@RazonSocialReceptor,RfcReceptor=@RfcReceptor,CodigoReceptor=@CodigoReceptor, CalleReceptor=@CalleReceptor,NoExteriorReceptor=@NoExteriorReceptor,NoInteriorReceptor=@NoInteriorReceptor,ReferenciaReceptor=@ReferenciaReceptor,ColoniaReceptor=@ColoniaReceptor," +
                "MunicipioReceptor=@MunicipioReceptor,LocalidadReceptor=@LocalidadReceptor,EstadoReceptor=@EstadoReceptor," +
                "PaisReceptor=@PaisReceptor,Usuario='" + Session["Usuario"].ToString() +
                "',CodigoPostalReceptor=@CodigoPostalReceptor,TelefonoReceptor=@TelefonoReceptor," +
                " NombreEmpresaReceptor=@NombreEmpresa,Observaciones=@Observaciones WHERE Id=@IdDocumento";
            try { objeto.RegistroModificado(Instruccion, "documentoventa", new SqlParameter("@IdReceptor", IdReceptor), new SqlParameter("@RazonSocialReceptor", RazonSocialReceptor), new SqlParameter("@RfcReceptor", RfcReceptor),
                new SqlParameter("@CodigoReceptor", CodigoReceptor), new SqlParameter("@CalleReceptor", CalleReceptor), new SqlParameter("@NoExteriorReceptor", NoExteriorReceptor),
                new SqlParameter("@NoInteriorReceptor", NoInteriorReceptor), new SqlParameter("@ReferenciaReceptor", ReferenciaReceptor), new SqlParameter("@ColoniaReceptor", ColoniaReceptor),
                new SqlParameter("@MunicipioReceptor", MunicipioReceptor), new SqlParameter("@LocalidadReceptor", LocalidadReceptor), new SqlParameter("@EstadoReceptor", EstadoReceptor),
                new SqlParameter("@PaisReceptor", PaisReceptor), new SqlParameter("@CodigoPostalReceptor", CodigoPostalReceptor), new SqlParameter("@TelefonoReceptor", TelefonoReceptor),
                new SqlParameter("@NombreEmpresa", NombreEmpresa), new SqlParameter("@Observaciones", Observaciones), new SqlParameter("@IdDocumento", IdDocumento)); }
            catch (Exception ex) { Error = ex.Message; }
        }

        /// <summary>
        /// Checks that a receptor name is present. Sale-side tables (Pedido, Venta, Devolucion,
        /// Cotizacion) ask for the customer, and purchase-side tables (Compra, Rechazo) ask for the
        /// supplier. Table names are compared exactly, so a differently cased name is not checked.
        /// Returns empty text when the name is present or the table is not listed.
        /// </summary>
        public string Comprobacion(string Cliente, string Tabla)
        {
            //comprobacion de cliente
            if (Tabla == "documentoPedido" || Tabla == "documentoVenta" || Tabla == "documentoDevolucion" || Tabla == "documentoCotizacion")
            {
                if (Cliente == "") return "Necesita poner el nombre del cliente.";
            }
            if (Tabla == "documentoCompra" || Tabla == "documentoRechazo")
            {
                if (Cliente == "") return "Necesita poner el nombre del proveedor.";
            }
            return "";
        }

        /// <summary>
        /// Returns the receptor's documents that still have a positive Saldo and are not Cancelado,
        /// with Saldo exposed as Informacion. IdCliente "0" yields an empty table without querying.
        /// Errors are rethrown as new exceptions carrying only the original message.
        /// </summary>
        public DataTable ListarNotasCredito(string IdCliente, string Tabla)
        {
            var DtsDocumento = new DataTable();
            if (IdCliente != "0")
            {
                var objeto = new clsAccesoDatos();
                //documentoventa o documentocompra
                Instruccion = "SELECT Id,Saldo AS Informacion " + "FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                    " WHERE IdReceptor=" + IdCliente + " AND Saldo>0 AND EstadoDocumento<>'Cancelado'";
                try { return objeto.RegistroConsultado(Instruccion); }
                catch (Exception ex) { throw new Exception(ex.Message); }
                finally { }
            }
            return DtsDocumento;
        }
        /// <summary>
        /// Lists documents with Id, receptor code, a name column titled Cliente or Proveedor
        /// depending on the table, and the extra columns configured under CamposListadoDocumentos.
        /// Condicion goes verbatim after WHERE, so callers pass complete SQL conditions such as
        /// "Grupo=" plus an Id. OrdenPor "Nombre" sorts by receptor name, and anything else,
        /// including empty text, sorts newest Id first. A positive Limite appends a LIMIT clause.
        /// </summary>
        public DataTable Listar(string Condicion, int Limite, string Tabla, string OrdenPor)
        {
            var objeto = new clsAccesoDatos();
            Instruccion = "";

            string Ordenamiento = "";
            if (OrdenPor == "Nombre") Ordenamiento = " ORDER BY NombreEmpresaReceptor ASC ";
            else Ordenamiento = " ORDER BY Id DESC ";
            // Tables outside both lists get no name column. The configured fields are appended
            // right after, so when that setting is not empty it has to start with its own comma.
            if (Tabla == "documentoPedido" || Tabla == "documentoVenta" || Tabla == "documentoDevolucion" || Tabla == "documentoCotizacion"
                || Tabla == "documentoEntrada") Instruccion = ",NombreEmpresaReceptor AS Cliente";
            else if (Tabla == "documentoCompra" || Tabla == "documentoRechazo") Instruccion = ",NombreEmpresaReceptor AS Proveedor";
            Instruccion = Instruccion + objeto.DatoConfiguracion("CamposListadoDocumentos");
            Instruccion = "SELECT Id, CodigoReceptor AS CodCliente " + Instruccion + " FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " ";
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion = Instruccion + Ordenamiento;

            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try { return objeto.RegistroConsultado(Instruccion); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }

        }
        /// <summary>
        /// Applies the same condition, ordering and limit rules as Listar but returns every column
        /// of the table.
        /// </summary>
        public DataTable ListarTodo(string Condicion, int Limite, string Tabla, string OrdenPor)
        {
            var objeto = new clsAccesoDatos();
            Instruccion = "";

            string Ordenamiento = "";
            if (OrdenPor == "Nombre") Ordenamiento = " ORDER BY NombreEmpresaReceptor ASC ";
            else Ordenamiento = " ORDER BY Id DESC ";

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " ";
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion = Instruccion + Ordenamiento;

            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try { return objeto.RegistroConsultado(Instruccion); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }

        }
        /// <summary>
        /// Returns every column of the print-format table filtered by the raw Condicion, newest Id
        /// first, with an optional LIMIT.
        /// </summary>
        public DataTable ListarFormatosImpresion(string Condicion, int Limite, string Tabla)
        {
            var objeto = new clsAccesoDatos();

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " ";
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion = Instruccion + " ORDER BY Id DESC ";

            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try { return objeto.RegistroConsultado(Instruccion); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }
        }
        /// <summary>
        /// Returns the full row with the given Id, passed as a parameter. An unknown Id yields an
        /// empty table, and callers such as EntregarPedido read Rows[0] directly.
        /// </summary>
        public DataTable Seleccionar(string Id, string Tabla)
        {
            var objeto = new clsAccesoDatos();

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                " WHERE Id = @Id";
            try { return objeto.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id)); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }
        }
        /// <summary>
        /// Overwrites every header column of document Id, normalising FechaDocumento to the
        /// configured format and rebuilding TotalLetra from Total with CantidadEnLetra. All values
        /// are written into the statement text, texts between apostrophes. Error is never set, so
        /// the method always returns empty text, and database failures arrive as exceptions
        /// carrying only the original message.
        /// </summary>
        public string Modificar(string Id, string Folio, string Documento, string CondicionPago, string PorcentajeIntereses, int DiasCredito, string TipoDescuento, string PrecioPreferente, string EstadoDocumento, string DesglosarPrecio, string Vendedor, string Ruta, string Usuario, string Observaciones, string IdReceptor, string CodigoReceptor, string RfcReceptor, string RazonSocialReceptor, string NombreEmpresaReceptor, string CalleReceptor, string NoExteriorReceptor, string NoInteriorReceptor, string ColoniaReceptor, string LocalidadReceptor, string ReferenciaReceptor, string MunicipioReceptor, string EstadoReceptor, string PaisReceptor, string CodigoPostalReceptor, string TelefonoReceptor, double SubImporte, double Descuentos, double Importe, double IepsTotal, double IvaTotal, double RetencionTotal, double IsrTotal, double Total, double Abonos, double Devoluciones, double Intereses, double Saldo, string Adicional1, string Adicional2, string Adicional3, string Adicional4, string Adicional5, string FechaDocumento, string Tabla)
        {
            var objeto = new clsAccesoDatos();
            string Error = "";
            FechaDocumento = Convert.ToDateTime(FechaDocumento).ToString(objeto.DatoConfiguracion("FormatoFecha"));

            if (Error == "")
            {
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Folio = '" + Folio + "', Documento = '" + Documento + "', CondicionPago = '" + CondicionPago +
            "',PorcentajeIntereses= " + PorcentajeIntereses + ", DiasCredito = '" + DiasCredito + "',TipoDescuento = '" + TipoDescuento + "', PrecioPreferente = '" + PrecioPreferente +
            "',EstadoDocumento = '" + EstadoDocumento + "',DesglosarPrecio = '" + DesglosarPrecio + "',Vendedor = '" + Vendedor + "',Ruta = '" + Ruta + "',Usuario = '" + Usuario +
            "',Observaciones = '" + Observaciones + "', IdReceptor = '" + IdReceptor + "', CodigoReceptor='" + CodigoReceptor + "',RfcReceptor = '" + RfcReceptor + "',RazonSocialReceptor = '" + RazonSocialReceptor + "',NombreEmpresaReceptor = '" + NombreEmpresaReceptor + "',CalleReceptor = '" + CalleReceptor +
            "',NoExteriorReceptor = '" + NoExteriorReceptor + "',NoInteriorReceptor = '" + NoInteriorReceptor + "',ColoniaReceptor = '" + ColoniaReceptor + "',LocalidadReceptor = '" + LocalidadReceptor +
            "',ReferenciaReceptor = '" + ReferenciaReceptor + "',MunicipioReceptor = '" + MunicipioReceptor + "',EstadoReceptor = '" + EstadoReceptor + "',PaisReceptor = '" + PaisReceptor + "',CodigoPostalReceptor = '" + CodigoPostalReceptor +
            "',TelefonoReceptor = '" + TelefonoReceptor + "',SubImporte = " + SubImporte + ",Descuentos = " + Descuentos + ",Importe = " + Importe + ",IepsTotal = " + IepsTotal +
            ",IvaTotal = " + IvaTotal + ",RetencionTotal = " + RetencionTotal + ",IsrTotal = " + IsrTotal + ",Total = " + Total + ",Abonos = " + Abonos + ",Devoluciones = " + Devoluciones +
            ",Intereses = " + Intereses + ",Saldo = " + Saldo + ",TotalLetra = '" + objeto.CantidadEnLetra(Total) + "',Adicional1 = '" + Adicional1 + "',Adicional2 = '" + Adicional2 + "',Adicional3 = '" + Adicional3 + "',Adicional4 = '" + Adicional4 + "',Adicional5 = '" + Adicional5 + "',FechaDocumento = '" + FechaDocumento + "' WHERE Id =" + Id;
                try { objeto.RegistroModificado(Instruccion, Tabla); }
                catch (Exception ex) { throw new Exception(ex.Message); }
                finally { }
                return Error;
            }
            else return Error;
        }

        /// <summary>
        /// Updates only the five Adicional columns of one document. Failures return their message
        /// in Error.
        /// </summary>
        public void ModificarAdicionales(out string Error, string Adicional1, string Adicional2, string Adicional3, string Adicional4, string Adicional5, string Tabla, string Id)
        {
            var objeto = new clsAccesoDatos();
            Error = "";
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Adicional1 = '" + Adicional1 + "',Adicional2 = '" + Adicional2 + "',Adicional3 = '" + Adicional3 + "',Adicional4 = '" + Adicional4 + "',Adicional5 = '" + Adicional5 + "' WHERE Id = " + Id;
            try { objeto.RegistroModificado(Instruccion, Tabla); }
            catch (Exception ex) { Error = ex.Message; }
        }

        /// <summary>
        /// Updates the Documento, Formato and Archivo columns of a print-format row through SQL
        /// parameters. Failures return their message in Error.
        /// </summary>
        public void ModificarFormatosImpresion(out string Error, string Documento, string Formato, string Archivo, string Tabla, string Id)
        {
            var objeto = new clsAccesoDatos();
            Error = "";
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Documento=@Documento, Formato=@Formato, Archivo=@Archivo WHERE Id=@Id";
            try { objeto.RegistroModificado(Instruccion, Tabla, new SqlParameter("@Documento", Documento), new SqlParameter("@Formato", Formato), new SqlParameter("@Archivo", Archivo), new SqlParameter("@Id", Id)); }
            catch (Exception ex) { Error = ex.Message; }
        }

        /// <summary>
        /// Does not delete anything: it marks the row Cancelado and leaves its detail lines,
        /// payments and stock untouched. CancelarPedido and CancelarVenta call it and then log its
        /// statement through ConsultaSQL.
        /// </summary>
        public void Eliminar(string Id, string Tabla)
        {
            var objeto = new clsAccesoDatos();

            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET EstadoDocumento='Cancelado' WHERE Id=" + Id;
            try { objeto.RegistroModificado(Instruccion, Tabla); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }

        }

        /// <summary>
        /// Returns the last statement built by this instance with apostrophes removed, for
        /// activity-log entries. It reflects only the most recent method that set Instruccion.
        /// </summary>
        public string ConsultaSQL()
        {
            return Instruccion.Replace("'", "");
        }

        /// <summary>
        /// Reads the EstadoDocumento of one row. LiberarPedido compares the result with "En
        /// Proceso" and "Entregado".
        /// </summary>
        public string EstadoDocumento(string Id, string Tabla)
        {
            var objeto = new clsAccesoDatos();
            return objeto.DatoTablas("SELECT EstadoDocumento FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                " WHERE Id=" + Id);
        }

        /// <summary>
        /// Returns the next folio from clsFolios for the table and optional branch. Any exception
        /// yields "1".
        /// </summary>
        public string FolioDocumento(string Tabla, string Sucursal = "")
        {
            var objetoFolio = new clsFolios();
            string Folio;
            try { Folio = objetoFolio.FolioDocumento(Tabla, Sucursal); return Folio; }
            catch { return "1"; }
        }
        /// <summary>
        /// Returns the series of the "pedidos" sequence from clsFolios, or "1" when that call
        /// throws.
        /// </summary>
        public string SerieDocumento()
        {
            var objetoSerie = new clsFolios();
            string Serie;
            try { Serie = objetoSerie.SerieDocumento("pedidos"); return Serie; }
            catch { return "1"; }
        }
        /// <summary>
        /// Adjusts Existencias of one article, limited to category Producto. For "Sumar" and
        /// "SumarD", Id is a detail-line Id in Tabla: the article and that line's Actualizados are
        /// read from it. For "Restar" and "RestarD", Id is the article Id itself and Cantidad is
        /// the amount. An empty Id does nothing, and failures are rethrown with only their message.
        /// </summary>
        public void Inventario(string Id, string Cantidad, string Accion, string Tabla)
        {
            var objeto = new clsAccesoDatos();
            string IdArticulo = "";
            if (Id != "")
            {
                // Example: for a detail line with Actualizados 5, "SumarD" subtracts 5 from its
                // article and "Sumar" adds 5. With Cantidad 3, "RestarD" adds 3 and "Restar"
                // subtracts 3.
                if (Accion == "SumarD")
                {
                    IdArticulo = objeto.DatoTablas("SELECT IdArticulo FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                     " WHERE Id=" + Id);
                    var Actualizados = Convert.ToDouble(objeto.DatoTablas("SELECT Actualizados FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                        " WHERE Id=" + Id + " AND IdArticulo=" + IdArticulo));
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET Existencias= Existencias - " + Actualizados +
                        " WHERE Id=" + IdArticulo + " AND Categoria = 'Producto'";
                }
                else if (Accion == "Sumar")
                {
                    IdArticulo = objeto.DatoTablas("SELECT IdArticulo FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                     " WHERE Id=" + Id);
                    var Actualizados = Convert.ToDouble(objeto.DatoTablas("SELECT Actualizados FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                        " WHERE Id=" + Id + " AND IdArticulo=" + IdArticulo));
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET Existencias= Existencias + " + Actualizados +
                        " WHERE Id=" + IdArticulo + " AND Categoria = 'Producto'";
                }
                else if (Accion == "RestarD")
                {
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET Existencias= Existencias + " + Cantidad +
                    " WHERE Id=" + Id + " AND Categoria = 'Producto'";
                }
                else if (Accion == "Restar")
                {
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET Existencias= Existencias - " + Cantidad +
                    " WHERE Id=" + Id + " AND Categoria = 'Producto'";
                }
                try { objeto.RegistroModificado(Instruccion, "Articulos"); }
                catch (Exception ex) { throw new Exception(ex.Message); }
                finally { }
            }
        }
        /// <summary>
        /// Applies or reverses the stock of a whole document. Each article in TablaDesglose for
        /// document Id moves by its Actualizados, added under "Sumar" and subtracted under
        /// "Restar", restricted to category Producto. For sales and purchases it then finds the
        /// return or rejection note used as payment (IdCredito in cobros or pagos). It moves that
        /// note's lines the opposite way, without the category filter.
        /// </summary>
        public void InventarioG(string Id, string Accion, string TablaDesglose, string TablaDocumento)
        {
            var objeto = new clsAccesoDatos();
            var Desglose = new clsDesgloseDocumentos();
            var objetoComplemento = new clsAccesoDatos();
            var DtsDesgloseDocumento = new DataTable();
            var vale = new DataTable();

            string IdArticulo = "";
            int Total;
            double Cantidad = 0;
            string IdVale, IdValeD;
            string IdDocumentoVale = "";
            int Cancelado = 0;
            if (Cancelado == 0)
            {
                // The quantity for each listed article is read with a separate query on
                // IdDocumento and IdArticulo rather than taken from the listed row.
                DtsDesgloseDocumento = ListarIdArticulo("IdDocumento=" + Id, 0, TablaDesglose, "IdArticulo");
                Total = DtsDesgloseDocumento.Rows.Count;
                for (int i = 0; i < Total; i++)
                {
                    IdArticulo = DtsDesgloseDocumento.Rows[i]["IdArticulo"].ToString();
                    Cantidad = Convert.ToDouble(objeto.DatoTablas("SELECT Actualizados FROM " + Session["Rfc"] + Session["Sucursal"] + TablaDesglose +
                     " WHERE IdDocumento=" + Id + " AND IdArticulo=" + IdArticulo));
                    if (Accion == "Sumar")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET Existencias = Existencias + " + Cantidad +
                            " WHERE Id=" + IdArticulo + " AND Categoria = 'Producto'";
                    }
                    else if (Accion == "Restar")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET Existencias = Existencias - " + Cantidad +
                            " WHERE Id=" + IdArticulo + " AND Categoria = 'Producto'";
                    }
                    try { objeto.RegistroModificado(Instruccion, "Articulos"); }
                    catch (Exception ex) { throw new Exception(ex.Message); }
                    finally { }
                }
            }
            if (TablaDocumento == "documentoVenta")
            {
                // A single IdCredito is read for the sale. A result of "Error" is treated as no
                // linked note, and the return part is skipped.
                IdVale = objetoComplemento.DatoTablas("SELECT IdCredito FROM [Tabla]cobros WHERE IdCuenta=" + Id);
                if (IdVale != "Error")
                {
                    vale = ListarIdArticulo("Id=" + IdVale, 0, "documentodevolucion", "Id");
                    for (int j = 0; j < vale.Rows.Count; j++)
                    {
                        IdDocumentoVale = vale.Rows[j]["Id"].ToString();
                        DtsDesgloseDocumento= ListarIdArticulo("IdDocumento=" + IdDocumentoVale, 0, "desglosedevolucion", "Id");
                        for (int k = 0; k < DtsDesgloseDocumento.Rows.Count; k++)
                        {
                            IdValeD = DtsDesgloseDocumento.Rows[k]["Id"].ToString();
                            //articulo
                            IdArticulo = objeto.DatoTablas("SELECT IdArticulo FROM " + Session["Rfc"] + Session["Sucursal"] + "desglosedevolucion WHERE Id=" + IdValeD);
                            // The sum covers only the one return detail row selected by IdValeD
                            // and its article.
                            Cantidad = Convert.ToDouble(objeto.DatoTablas("SELECT SUM(Actualizados) FROM " + Session["Rfc"] + Session["Sucursal"] + "desgloseDevolucion WHERE Id=" + IdValeD + " AND IdArticulo=" + IdArticulo));

                            // Example: cancelling a sale of 10 units with "Sumar" puts 10 back,
                            // then a linked return line of 3 is taken out again, leaving a net
                            // change of +7.
                            if (Accion == "Sumar")
                            {
                                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET Existencias = Existencias - " + Cantidad +
                                    " WHERE Id=" + IdArticulo;
                            }
                            else if (Accion == "Restar")
                            {
                                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET Existencias = Existencias + " + Cantidad +
                                    " WHERE Id=" + IdArticulo;
                            }
                            try { objeto.RegistroModificado(Instruccion, "Articulos"); }
                            catch (Exception ex) { throw new Exception(ex.Message); }
                            finally { }
                        }
                    }
                }
            }
            // Purchases mirror the sales branch, using pagos, documentorechazo and
            // desgloserechazo.
            if (TablaDocumento == "documentoCompra")
            {
                IdVale = objetoComplemento.DatoTablas("SELECT IdCredito FROM [Tabla]pagos WHERE IdCuenta=" + Id);
                if (IdVale != "Error")
                {
                    vale = ListarIdArticulo("Id=" + IdVale, 0, "documentorechazo", "Id");
                    for (int i = 0; i < vale.Rows.Count; i++)
                    {
                        IdDocumentoVale = vale.Rows[i]["Id"].ToString();
                        DtsDesgloseDocumento = ListarIdArticulo("IdDocumento=" + IdDocumentoVale, 0, "desgloserechazo", "Id");
                        for (int j = 0; j < DtsDesgloseDocumento.Rows.Count; j++)
                        {
                            IdValeD = DtsDesgloseDocumento.Rows[j]["Id"].ToString();
                            IdArticulo = objeto.DatoTablas("SELECT IdArticulo FROM " + Session["Rfc"] + Session["Sucursal"] + "desgloserechazo WHERE Id=" + IdValeD);
                            Cantidad = Convert.ToDouble(objeto.DatoTablas("SELECT SUM(Actualizados) FROM " + Session["Rfc"] + Session["Sucursal"] + "desgloserechazo WHERE Id=" + IdValeD
                                + " AND IdArticulo=" + IdArticulo));
                            if (Accion == "Sumar")
                            {
                                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET Existencias = Existencias - " + Cantidad +
                                    " WHERE Id=" + IdArticulo;
                            }
                            else if (Accion == "Restar")
                            {
                                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET Existencias = Existencias + " + Cantidad +
                                    " WHERE ID=" + IdArticulo;
                            }
                            try { objeto.RegistroModificado(Instruccion, "Articulos"); }
                            catch (Exception ex) { throw new Exception(ex.Message); }
                            finally { }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Generic SELECT of the given Campos from a prefixed table, with a raw WHERE condition, an
        /// optional LIMIT and no ORDER BY. Despite its name, it is also used here for cobros, pagos
        /// and document tables.
        /// </summary>
        public DataTable ListarIdArticulo(string Condicion, int Limite, string Tabla, string Campos)
        {
            var objeto = new clsAccesoDatos();

            Instruccion = "SELECT " + Campos + " FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
            " ";
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }

            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try { return objeto.RegistroConsultado(Instruccion); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }
        }
        /// <summary>
        /// Charges one period of interest on a document whose FechaIntereses has been reached. The
        /// result is 0 when Id is "0" or empty or Tasa is empty. When no charge is due, Interes is
        /// returned unchanged. When interest is charged, this method updates the document itself,
        /// not only its return value.
        /// </summary>
        public double CalcularIntereses(string Id, string Tabla, string Tasa, string Interes)
        {
            var objeto = new clsAccesoDatos();
            // Interes is parsed first, so it must be numeric even when Id or Tasa turn the result
            // into 0.
            double Interesado = Convert.ToDouble(Interes);
            if (Id == "0" || Id == "" || Tasa == "") Interesado = 0;
            else
            {
                var Saldo = Convert.ToDouble(objeto.DatoTablas("SELECT Saldo FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                  " WHERE Id= " + Id));

                if (Saldo > 0)
                {
                    var FechaIntereses = Convert.ToDateTime(objeto.DatoTablas("SELECT FechaIntereses FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                  " WHERE Id= " + Id));
                    var FechaActual = objeto.Fecha();
                    if (FechaActual >= FechaIntereses)
                    {
                        // Example: Saldo 1000 and Tasa 2 give 20. Intereses grows by 20, and Saldo
                        // then gains the whole Intereses column. From Intereses 0 that gives Saldo
                        // 1020; if Intereses already held 20, it becomes 40 and Saldo becomes
                        // 1040. TotalLetra is then rewritten from the new Saldo.
                        Interesado = Saldo * Convert.ToDouble(Tasa) / 100;
                        // FechaIntereses moves 30 days ahead before the amounts change, so the
                        // next call charges again only once that new date is reached.
                        FechaIntereses = FechaIntereses.AddDays(30);

                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET FechaIntereses='" + FechaIntereses.ToString(objeto.DatoConfiguracion("FormatoFecha")) +
                            "' WHERE Id=" + Id;
                        objeto.RegistroModificado(Instruccion, Tabla);

                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Intereses = Intereses + " + Interesado +
                            " WHERE Id = " + Id;
                        objeto.RegistroModificado(Instruccion, Tabla);

                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                            " SET Saldo = Saldo + Intereses WHERE Id = " + Id;
                        objeto.RegistroModificado(Instruccion, Tabla);
                        var TotalLetra = objeto.CantidadEnLetra(Convert.ToDouble(objeto.DatoTablas("SELECT Saldo FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                            " WHERE Id= " + Id)));
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla +
                            " SET TotalLetra = '" + TotalLetra + "' WHERE Id=" + Id;
                        objeto.RegistroModificado(Instruccion, Tabla);
                    }
                }
            }
            return Interesado;
        }
        /// <summary>
        /// Undoes the links left by EntregarPedido when a document is cancelled. For an order, it
        /// finds the quote whose Grupo is the order Id and, if that quote is "En Proceso", clears
        /// its state and Grupo. For a sale, it reopens the order grouped under the sale if that
        /// order is "Entregado", and returns the order's quote from "Entregado" to "En Proceso".
        /// For an invoice, it clears the state and Grupo of every sale grouped under it.
        /// </summary>
        public void LiberarPedido(string IdDocumento,string Documento)
        {
            var objeto = new clsAccesoDatos();
            var IdCotizacion = "";
            var IdPedido = "";
            //busca la cotizacion al cancelar el pedido
            if (Documento == "Pedido")
            {
                IdCotizacion = objeto.DatoTablas("SELECT Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documentocotizacion WHERE Grupo=" + IdDocumento);
                if (IdCotizacion != "Error" && IdPedido!="0")
                    if (EstadoDocumento(IdCotizacion, "documentocotizacion") == "En Proceso")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoCotizacion SET EstadoDocumento='', Grupo=0 WHERE Id=" + IdCotizacion;
                        objeto.RegistroModificado(Instruccion, "documentoCotizacion");
                    }
            }
            //busca el pedido al cancelar la venta
            if (Documento == "Venta")
            {
                IdPedido = objeto.DatoTablas("SELECT Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoPedido WHERE Grupo=" + IdDocumento);
                // The quote is looked up by the order Id found just before, and both lookups run
                // before any update.
                IdCotizacion = objeto.DatoTablas("SELECT Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documentocotizacion WHERE Grupo=" + IdPedido);
                if (IdPedido != "Error" && IdPedido != "0")
                    if (EstadoDocumento(IdPedido, "documentopedido") == "Entregado")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoPedido SET EstadoDocumento='', Grupo=0 WHERE Id=" + IdPedido;
                        objeto.RegistroModificado(Instruccion, "documentoPedido");
                    }
                if (IdCotizacion != "Error" && IdPedido != "0")
                    if (EstadoDocumento(IdCotizacion, "documentocotizacion") == "Entregado")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoCotizacion SET EstadoDocumento='En Proceso' WHERE Id=" + IdCotizacion;
                        objeto.RegistroModificado(Instruccion, "documentoCotizacion");
                    }
            }
            else if (Documento == "Factura")
            {
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoVenta SET EstadoDocumento='', Grupo=0 WHERE Grupo=" + IdDocumento;
                objeto.RegistroModificado(Instruccion,"documentoVenta");
            }
        }
        
        /// <summary>
        /// Sums AbonoTotal over every payment row whose IdCuenta is the document, from Cobros for
        /// "Venta" and pagos for "Compra", with exact case. Example: rows of 50 and 30 give 80. An
        /// empty Id returns 0.
        /// </summary>
        public double CalcularAbonos(string Id, string Documento)
        {
            var objeto = new clsAccesoDatos();
            DataTable Cobro = new DataTable();
            string Tabla = "";
            double Dinero = 0;
            if (Documento == "Venta") Tabla = "Cobros";
            else if (Documento == "Compra") Tabla = "pagos";
            if (Id != "")
            {
                Cobro = ListarIdArticulo("IdCuenta=" + Id, 0, Tabla, "AbonoTotal");
                for (int i = 0; i < Cobro.Rows.Count; i++)
                {
                    Dinero = Dinero + Convert.ToDouble(Cobro.Rows[i]["AbonoTotal"]);
                }
            }
            return Dinero;
        }
        /// <summary>
        /// Turns a quote into an order, or an order into a sale, by copying the source header
        /// through Agregar, and returns the new document Id. Orders carry their totals over, while
        /// quotes pass zero totals, so a new order starts with every amount at 0. The new document
        /// gets a fresh folio, empty EstadoDocumento, the session branch and Grupo "0".
        /// </summary>
        public string EntregarPedido(string Id, string Listado)
        {
            var objeto = new clsAccesoDatos();
            var Desglose = new clsDesgloseDocumentos();
            var Documento = new DataTable();
            var Bitacora = new clsRegistroActividades();

            string Documentos = "";
            string IdGenerado = "";
            double SubImporte = 0;
            double Descuentos = 0;
            double Importe = 0;
            double IepsTotal = 0;
            double IvaTotal = 0;
            double RetenciionTotal = 0;
            double IsrTotal = 0;
            double Total = 0;
            double Abonos = 0;
            double Devoluciones = 0;
            double Intereses = 0;
            double Saldo = 0;
            string Error = "";
            // Seleccionar must find the source row, because every later step reads Rows[0].
            Documento = Seleccionar(Id, "documento" + Listado);
            if (Listado == "Pedido")
            {
                Documentos = "Venta";
                SubImporte = Convert.ToDouble(Documento.Rows[0]["SubImporte"]);
                Descuentos = Convert.ToDouble(Documento.Rows[0]["Descuentos"]);
                Importe = Convert.ToDouble(Documento.Rows[0]["Importe"]);
                IepsTotal = Convert.ToDouble(Documento.Rows[0]["IepsTotal"]);
                IvaTotal = Convert.ToDouble(Documento.Rows[0]["IvaTotal"]);
                RetenciionTotal = Convert.ToDouble(Documento.Rows[0]["RetencionTotal"]);
                IsrTotal = Convert.ToDouble(Documento.Rows[0]["IsrTotal"]);
                Total = Convert.ToDouble(Documento.Rows[0]["Total"]);
                Abonos = Convert.ToDouble(Documento.Rows[0]["Abonos"]);
                Devoluciones = Convert.ToDouble(Documento.Rows[0]["Devoluciones"]);
                Intereses = Convert.ToDouble(Documento.Rows[0]["Intereses"]);
                Saldo = Convert.ToDouble(Documento.Rows[0]["Saldo"]);
            }
            if (Listado == "Cotizacion") Documentos = "Pedido";

            // For a new sale, Agregar also applies the counter-sale default and draws a
            // NumDocumento.
            Agregar(out Error, FolioDocumento("Documento" + Documentos), Documentos, Documento.Rows[0]["CondicionPago"].ToString(),
                Documento.Rows[0]["PorcentajeIntereses"].ToString(), Convert.ToInt32(Documento.Rows[0]["DiasCredito"]), Documento.Rows[0]["TipoDescuento"].ToString(),
                Documento.Rows[0]["PrecioPreferente"].ToString(),"", Documento.Rows[0]["DesglosarPrecio"].ToString(),
                Documento.Rows[0]["Vendedor"].ToString(), Documento.Rows[0]["Ruta"].ToString(), Documento.Rows[0]["Usuario"].ToString(),
                Documento.Rows[0]["Observaciones"].ToString(), Documento.Rows[0]["IdReceptor"].ToString(), Documento.Rows[0]["CodigoReceptor"].ToString(), 
                Documento.Rows[0]["RfcReceptor"].ToString(), Documento.Rows[0]["RazonSocialReceptor"].ToString(), Documento.Rows[0]["NombreEmpresaReceptor"].ToString(),
                Documento.Rows[0]["CalleReceptor"].ToString(), Documento.Rows[0]["NoExteriorReceptor"].ToString(), Documento.Rows[0]["NoInteriorReceptor"].ToString(),
                Documento.Rows[0]["ColoniaReceptor"].ToString(), Documento.Rows[0]["LocalidadReceptor"].ToString(), Documento.Rows[0]["ReferenciaReceptor"].ToString(),
                Documento.Rows[0]["MunicipioReceptor"].ToString(), Documento.Rows[0]["EstadoReceptor"].ToString(), Documento.Rows[0]["PaisReceptor"].ToString(),
                Documento.Rows[0]["CodigoPostalReceptor"].ToString(), Documento.Rows[0]["TelefonoReceptor"].ToString(),
                SubImporte, Descuentos, Importe, IepsTotal, IvaTotal, RetenciionTotal, IsrTotal, Total, Abonos, Devoluciones, Intereses,
                Saldo, Documento.Rows[0]["Adicional1"].ToString(), Documento.Rows[0]["Adicional2"].ToString(), Documento.Rows[0]["Adicional3"].ToString(),
                Documento.Rows[0]["Adicional4"].ToString(), Documento.Rows[0]["Adicional5"].ToString(), Documento.Rows[0]["FechaDocumento"].ToString(),"documento"+Documentos,"" );

            if (Listado == "Pedido")
            {
                // The new Id is taken as the highest Id in the target table right after the
                // insert.
                IdGenerado = objeto.DatoTablas("SELECT TOP 1 Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documento" + Documentos + " ORDER BY Id DESC");
                // This log entry uses the order Id and the statement text ConsultaSQL holds at
                // this point.
                Bitacora.Agregar(Id, "Venta", "Crear", Session["Usuario"].ToString(), ConsultaSQL());
                // clsDesgloseDocumentos.EntregarPedido handles the order's lines with its
                // TipoDescuento and DesglosarPrecio. Then the order is marked "Entregado" with
                // Grupo pointing at the new sale, and its quote (Grupo equal to the order Id) is
                // marked "Entregado" too. LiberarPedido reverses both.
                Desglose.EntregarPedido(Id, Documento.Rows[0]["TipoDescuento"].ToString(), Documento.Rows[0]["DesglosarPrecio"].ToString());
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoPedido SET EstadoDocumento='Entregado', Grupo=" + IdGenerado + " WHERE Id=" + Id;
                objeto.RegistroModificado(Instruccion, "documentoPedido");
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoCotizacion SET EstadoDocumento='Entregado' WHERE Grupo=" + Id;
                objeto.RegistroModificado(Instruccion, "documentoCotizacion");
                Bitacora.Agregar(Id, "Pedido", "Modificar", Session["Usuario"].ToString(), ConsultaSQL());
            }
            if (Listado == "Cotizacion")
            {
                IdGenerado = objeto.DatoTablas("SELECT TOP 1 Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documento" + Documentos + " ORDER BY Id DESC");
                Bitacora.Agregar(IdGenerado, "Pedido", "Crear", Session["Usuario"].ToString(), ConsultaSQL());
                // The quote is only set "En Proceso" here; nothing in this branch writes its
                // Grupo.
                CambiarEstadoDocumento(Id, Listado, "En Proceso");
            }
            return IdGenerado;
                
        }
        /// <summary>
        /// Sets EstadoDocumento of document Id in the table "documento" plus Documento. It has no
        /// error handling, so failures propagate to the caller.
        /// </summary>
        public void CambiarEstadoDocumento(string Id, string Documento, string Estado)
        {
            var objeto = new clsAccesoDatos();
            Instruccion = "UPDATE "+ Session["Rfc"] + Session["Sucursal"] +"documento" + Documento + " SET EstadoDocumento='" + Estado +
                "' WHERE Id=" + Id;
            objeto.RegistroModificado(Instruccion, "documento" + Documento);
        }

        /// <summary>
        /// Records a payment on a document. Abonos grows by the amount, and Saldo is recomputed in
        /// C# from the stored value and clamped at 0. With Abono "cobro" the computed Saldo is
        /// stored as is; otherwise the document's Descuentos is subtracted from it in SQL. Example:
        /// Saldo 500 and a payment of 200 give 300, or 300 minus Descuentos. A payment of 600 gives
        /// 0, or minus Descuentos.
        /// </summary>
        public void ActualizarSaldo(string Abonos, string Tabla, string Id, string Abono = "")
        {
            var objeto = new clsAccesoDatos();
            double Saldo = 0;
            string TotalLetra;
            if (Abono == "cobro")
            {
                Saldo = Convert.ToDouble(objeto.DatoTablas("SELECT Saldo FROM [Tabla]" + Tabla + " WHERE Id=" + Id));
                Saldo = Saldo - Convert.ToDouble(Abonos);
                if (Saldo < 0) Saldo = 0;
                Instruccion = "UPDATE [Tabla]" + Tabla + " SET Abonos = Abonos + " + Abonos +
                    ",Saldo = " + Saldo + "  WHERE Id=" + Id;
            }
            else
            {
                Saldo = Convert.ToDouble(objeto.DatoTablas("SELECT Saldo FROM [Tabla]" + Tabla + " WHERE Id=" + Id));
                Saldo = Saldo - Convert.ToDouble(Abonos);
                if (Saldo < 0) Saldo = 0;
                Instruccion = "UPDATE [Tabla]" + Tabla + " SET Abonos = Abonos + " + Abonos +
                    ",Saldo = " + Saldo + " - Descuentos  WHERE Id=" + Id;
            }
            objeto.RegistroModificado(Instruccion, Tabla);
            // TotalLetra is rebuilt from the document's Total, not from the new Saldo.
            TotalLetra = objeto.CantidadEnLetra(Convert.ToDouble(objeto.DatoTablas("SELECT Total FROM [Tabla]" + Tabla + " WHERE Id = " + Id)));
            Instruccion = "UPDATE [Tabla]" + Tabla + " SET TotalLetra = '" + TotalLetra + "' WHERE Id=" + Id;
            objeto.RegistroModificado(Instruccion, Tabla);
        }
        /// <summary>
        /// Applies a credit amount in one statement: Abonos grows and Saldo shrinks by the same
        /// amount without clamping, and EstadoDocumento becomes AplicadoA. Example: Saldo 100 with
        /// an amount of 30 becomes 70 while Abonos gains 30. Failures are rethrown with only their
        /// message.
        /// </summary>
        public void AplicarNotaCredito(string Abonos, string Tabla, string Id, string AplicadoA)
        {
            var objeto = new clsAccesoDatos();
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Abonos = Abonos + " + Abonos + ", Saldo = Saldo - " + Abonos +
                ", EstadoDocumento = '" + AplicadoA + "' WHERE Id=" + Id;
            try { objeto.RegistroModificado(Instruccion, Tabla); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }
        }
        /// <summary>
        /// Keeps Devoluciones and Saldo of the sale or purchase behind a return ("Devolucion") or
        /// rejection ("Rechazo") in step. "Agregar" adds the amount to Devoluciones and takes it
        /// off Saldo, and "Borrar" reverses that. "Listado" does the same reversal but reads the
        /// amount from the return's Total and the parent Id from its Grupo. Afterwards the parent's
        /// TotalLetra is rewritten from its Saldo.
        /// </summary>
        public void ActualizarDevoluciones(string Devoluciones, string Documento, string Id, string Accion)
        {
            var objeto = new clsAccesoDatos();
            string DocumentoVale = "";
            if (Documento == "Devolucion") DocumentoVale = "DocumentoVenta";
            else if (Documento == "Rechazo") DocumentoVale = "DocumentoCompra";
            // Id "0" stands for no parent document, and nothing is touched.
            if (Id != "0")
            {
                string TotalLetra;
                if (Accion == "Listado")
                {
                    Devoluciones =
                        objeto.DatoTablas("SELECT Total FROM " + Session["Rfc"] + Session["Sucursal"] + "documento" + Documento +
                            " WHERE Id=" + Id);
                    Id =
                        objeto.DatoTablas("SELECT Grupo FROM " + Session["Rfc"] + Session["Sucursal"] + "documento" + Documento +
                            " WHERE Id=" + Id);
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + DocumentoVale +
                        " SET Devoluciones = Devoluciones - " + Devoluciones + " WHERE Id=" + Id;
                    objeto.RegistroModificado(Instruccion, DocumentoVale);
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + DocumentoVale + " SET Saldo = Saldo + " + Devoluciones +
                        " WHERE Id = " + Id;
                    objeto.RegistroModificado(Instruccion, DocumentoVale);

                }
                else if (Accion == "Agregar")
                {
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + DocumentoVale +
                        " SET Devoluciones = Devoluciones + " + Devoluciones + " WHERE Id=" + Id;
                    objeto.RegistroModificado(Instruccion, DocumentoVale);
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + DocumentoVale + " SET Saldo = Saldo - " + Devoluciones +
                        " WHERE Id = " + Id;
                    objeto.RegistroModificado(Instruccion, DocumentoVale);
                }
                else if (Accion == "Borrar")
                {
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + DocumentoVale +
                        " SET Devoluciones = Devoluciones - " + Devoluciones + " WHERE Id=" + Id;
                    objeto.RegistroModificado(Instruccion, DocumentoVale);
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + DocumentoVale + " SET Saldo = Saldo + " + Devoluciones +
                        " WHERE Id=" + Id;
                    objeto.RegistroModificado(Instruccion, DocumentoVale);
                }
                // Checked again because the "Listado" branch replaces Id with the return's Grupo,
                // which can be 0.
                if (Id != "0")
                {
                    TotalLetra = objeto.DatoTablas("SELECT Saldo FROM " + Session["Rfc"] + Session["Sucursal"] + DocumentoVale +
                            " WHERE Id=" + Id);
                    // An empty Saldo leaves TotalLetra as empty text instead of converting it.
                    if (TotalLetra != "") TotalLetra = objeto.CantidadEnLetra(Convert.ToDouble(TotalLetra));

                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + DocumentoVale + " SET TotalLetra='" + TotalLetra +
                        "' WHERE Id=" + Id;
                    objeto.RegistroModificado(Instruccion, DocumentoVale);
                }
            }
        }
        /// <summary>
        /// Copies every detail line of sale Id into the temporary invoice table TablaTemp under
        /// FolioTemp through clsFacturas.AgregarArticuloNota. Quantities, discounts, taxes, totals
        /// and unit of measure of each line are passed along.
        /// </summary>
        public void FacturarNotas(string Id, string TablaTemp, string FolioTemp,string Desglosar)
        {
            var objeto = new clsAccesoDatos();
            var DesgloseVenta = new clsDesgloseDocumentos();
            var Factura = new clsFacturas();
            var DtsDesglose = new DataTable();

            //totales del documento 
            double ValorUnitario = 0;
            decimal Iva = 16;
            string Desglose = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "desgloseVenta WHERE IdDocumento=" + Id;
            try { DtsDesglose = objeto.RegistroConsultado(Desglose); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }
            // Worked value for "Desglosar": ValorUnitario 116 with Iva 16 gives 100, and with Ieps
            // 8 that becomes 92.5926 after rounding to four places. The loop below then assigns
            // each row's own ValorUnitario before every call.
            if (Desglosar == "Desglosar")
            {
                decimal ValorSinIva = Convert.ToDecimal(DtsDesglose.Rows[0]["ValorUnitario"]) / (1 + Convert.ToDecimal(DtsDesglose.Rows[0]["Iva"]) / 100);
                decimal ValorSinIeps = ValorSinIva / (1 + Convert.ToDecimal(DtsDesglose.Rows[0]["Ieps"]) / 100);
                ValorSinIeps = decimal.Round(ValorSinIeps, 4);
                ValorUnitario = Convert.ToDouble(ValorSinIeps);
            }
            //registrar articulos de venta a temp
            for (int i = 0; i < DtsDesglose.Rows.Count; i++)
            {
                ValorUnitario = Convert.ToDouble(DtsDesglose.Rows[i]["ValorUnitario"]);
                // Iva starts at 16 and keeps the last non-zero rate seen. A row with Iva 0 is
                // passed the previous row's rate, or 16 when none came before.
                if (Convert.ToDecimal(DtsDesglose.Rows[i]["Iva"]) != 0) Iva = Convert.ToDecimal(DtsDesglose.Rows[i]["Iva"]);
                Factura.AgregarArticuloNota(TablaTemp, FolioTemp, Convert.ToInt32(DtsDesglose.Rows[i]["IdArticulo"]), DtsDesglose.Rows[i]["NoIdentificacion"].ToString(), DtsDesglose.Rows[i]["Descripcion"].ToString(), Convert.ToDecimal(DtsDesglose.Rows[i]["Cantidad"]), ValorUnitario, Convert.ToDouble(DtsDesglose.Rows[i]["Descuento"]), Iva, Convert.ToDecimal(DtsDesglose.Rows[i]["Retencion"]), Convert.ToDecimal(DtsDesglose.Rows[i]["Ieps"]), Convert.ToDecimal(DtsDesglose.Rows[i]["Isr"]), Convert.ToDouble(DtsDesglose.Rows[i]["SubImporte"]), Convert.ToDouble(DtsDesglose.Rows[i]["Descuentos"]), Convert.ToDouble(DtsDesglose.Rows[i]["Importe"]), Convert.ToDouble(DtsDesglose.Rows[i]["Total"]), DtsDesglose.Rows[i]["UnidadMedida"].ToString(), Convert.ToInt32(Id));
            }
        }
        /// <summary>
        /// Cancels an order. It returns its stock with InventarioG unless Inventario is non-empty,
        /// marks it Cancelado and logs that. It also marks Cancelado the quote whose Grupo is this
        /// order. CancelarVenta passes "NO", so that only the sale's own lines go back to stock.
        /// </summary>
        public void CancelarPedido(string Id, string Inventario = "")
        {
            var objeto = new clsAccesoDatos();
            var Bitacora = new clsRegistroActividades();
            if (Inventario == "") InventarioG(Id, "Sumar", "desglosePedido", "documentoPedido");
            Eliminar(Id, "documentoPedido");
            // ConsultaSQL is read right after Eliminar, so the log holds the Cancelado update
            // rather than the stock statements.
            Bitacora.Agregar(Id, "Pedido", "Cancelar", Session["Usuario"].ToString(), ConsultaSQL());
            string IdCotizacion = objeto.DatoTablas("SELECT Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documentocotizacion WHERE Grupo=" + Id);
            if (IdCotizacion != "0" && IdCotizacion != "Error")  CambiarEstadoDocumento(IdCotizacion, "Cotizacion", "Cancelado"); 
        }
        /// <summary>
        /// Cancels a sale. It reads the linked order before anything changes, then returns stock
        /// for the sale and its linked returns via InventarioG and marks the sale Cancelado with a
        /// log entry. Next it cancels the order without touching stock again, and removes the
        /// sale's payments and credit-note abonos through CancelarAbonos.
        /// </summary>
        public void CancelarVenta(string Id)
        {
            var objeto = new clsAccesoDatos();
            var Bitacora = new clsRegistroActividades();
            string IdPedido = objeto.DatoTablas("SELECT Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documentopedido WHERE Grupo=" + Id); 
            InventarioG(Id, "Sumar", "desgloseVenta", "documentoVenta");
            Eliminar(Id, "documentoVenta");
            Bitacora.Agregar(Id, "Venta", "Cancelar", Session["Usuario"].ToString(), ConsultaSQL());
            if (IdPedido != "0" && IdPedido != "Error")  CancelarPedido(IdPedido, "NO"); 
            // After CancelarAbonos, Instruccion holds its DELETE of the Cobros rows for this sale,
            // and the following statement runs that text once more.
            CancelarAbonos(Id, "Venta");
            //eliminar cartera venta
            objeto.RegistroModificado(Instruccion, "");
        }
        /// <summary>
        /// Cancels an invoice by undoing each sale grouped under it and then deleting the invoice
        /// through clsFacturas.Eliminar. For every sale it first gives back to the linked returns
        /// what the sale's payments took from them, and refreshes the text amount of those
        /// payments. It then deletes payment rows with AbonoTotal at or below 0 and runs
        /// CancelarVenta.
        /// </summary>
        public void CancelarFactura(string Id)
        {
            var objeto = new clsAccesoDatos();
            var Factura = new clsFacturas();

            var DtsVenta = new DataTable();
            string Error = "";
            //Obtiene ventas entre 1 a N relacion 
            //0 - N notas de venta
            
            DtsVenta = Listar("Grupo=" + Id, 0, "documentoVenta", "");
            for (int i = 0; i < DtsVenta.Rows.Count; i++)
            {
                    // T-SQL evaluates every SET expression with the row's values from before the
                    // update, so both CASE tests use the old Abonos. Example with Vale 50: Abonos
                    // 30 becomes 0 and Saldo grows by 30, while Abonos 80 becomes 30 and Saldo
                    // grows by 50.
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentodevolucion SET EstadoDocumento='', Abonos = CASE WHEN Abonos < Vale THEN 0 ELSE Abonos-Vale END, Saldo = CASE WHEN Abonos < Vale THEN Saldo+Abonos ELSE Saldo+Vale END FROM " +
                        Session["Rfc"] + Session["Sucursal"] + "documentodevolucion d JOIN " + Session["Rfc"] + Session["Sucursal"] + "cobros c ON d.Id = c.IdCredito WHERE IdCuenta=" + DtsVenta.Rows[i]["Id"].ToString();
                    objeto.RegistroModificado(Instruccion, "");
                    string TotalLetra;
                    //Obtiene la suma de los abonos de la nota de credito
                    Instruccion = "SELECT AbonoTotal FROM " + Session["Rfc"] + Session["Sucursal"] + "cobros WHERE IdCuenta=" + DtsVenta.Rows[i]["Id"].ToString();
                    // A single AbonoTotal value is read for the sale, and every payment row of
                    // that sale gets the same AbonoTotalLetra.
                    TotalLetra = objeto.DatoTablas(Instruccion);
                        if (TotalLetra != "Error")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "cobros SET AbonoTotalLetra='" + objeto.CantidadEnLetra(Convert.ToDouble(TotalLetra)) +
                            "' WHERE IdCuenta=" + DtsVenta.Rows[i]["Id"].ToString();
                        objeto.RegistroModificado(Instruccion, "");
                    }
                    //elimina los abonos cero de la nota de credito
                    Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "cobros WHERE AbonoTotal<=0 AND IdCuenta=" + DtsVenta.Rows[i]["Id"].ToString();
                objeto.RegistroModificado(Instruccion,"");
                // CancelarVenta then removes the remaining payment rows of the sale through
                // CancelarAbonos.
                CancelarVenta(DtsVenta.Rows[i]["Id"].ToString());
            }
            //factura
            Factura.Eliminar(Id,"Factura", out Error);
        }
        /// <summary>
        /// Links the previous document in the chain to the new one by storing IdDocumento in its
        /// Grupo: an order links its quote, a sale its order, and an invoice its sale.
        /// </summary>
        public void GuardarGrupo(string Documento,string IdDocumento,string IdDocAnterior)
        {
            var objeto = new clsAccesoDatos();
            string TipoDoc = "";
            //obtener el documento anterior
            if (Documento == "Pedido") TipoDoc = "Cotizacion";
            else if (Documento == "Venta") TipoDoc = "Pedido";
            else if (Documento == "Factura") TipoDoc = "Venta";
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documento" + TipoDoc + " SET Grupo=" + IdDocumento + " WHERE Id=" + IdDocAnterior;
            objeto.RegistroModificado(Instruccion, "documento" + TipoDoc);
        }
        /// <summary>
        /// Lists orders with a display label made of the receptor business name, " -ID", the
        /// receptor Id cast to at most 10 characters, and a trailing "-". Results come newest
        /// first, with an optional raw condition and LIMIT.
        /// </summary>
        public DataTable ListaPedidos(string Condicion, int Limite)
        {
            var objeto = new clsAccesoDatos();

            Instruccion = "SELECT (NombreEmpresaReceptor+' -ID'+CAST(IdReceptor AS VARCHAR(10)))+'-' AS Pedido, Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoPedido "; 
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion = Instruccion + " ORDER BY Id DESC";
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try { return objeto.RegistroConsultado(Instruccion); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }

        }
        /// <summary>
        /// Returns IdDocumento, Descripcion and Cantidad of order detail lines matching the raw
        /// condition, newest line first.
        /// </summary>
        public DataTable ListaArticulos(string Condicion, int Limite)
        {
            var objeto = new clsAccesoDatos();

            Instruccion = "SELECT IdDocumento, Descripcion, Cantidad FROM " + Session["Rfc"] + Session["Sucursal"] + "desglosePedido ";
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion = Instruccion + " ORDER BY Id DESC";
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try { return objeto.RegistroConsultado(Instruccion); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }
        }
        /// <summary>
        /// Returns the distinct descriptions of order detail lines for the raw condition, without
        /// ordering.
        /// </summary>
        public DataTable ListaArt(string Condicion, int Limite)
        {
            var objeto = new clsAccesoDatos();

            Instruccion = "SELECT DISTINCT  Descripcion FROM "+ Session["Rfc"] + Session["Sucursal"] + "desglosePedido ";
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try { return objeto.RegistroConsultado(Instruccion); }
            catch (Exception ex) { throw new Exception(ex.Message); }
            finally { }
        }
        /// <summary>
        /// Cancels one order of the given customer among the comma-separated Ids in ListaId and
        /// returns its Id. ListaId is placed inside IN (...) verbatim. Only the single value
        /// DatoTablas returns is passed to Eliminar, without stock changes.
        /// </summary>
        public string CancelarPedidoMulticaptura(string IdCliente,string ListaId)
        {
            var objeto = new clsAccesoDatos();
            string IdPedido = objeto.DatoTablas("SELECT Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoPedido WHERE Id IN (" + ListaId + ") AND IdReceptor=" + IdCliente);
            Eliminar(IdPedido, "documentoPedido");
            return IdPedido;
        }
        /// <summary>
        /// Re-syncs stock for an order line, found by document and description, when a new Cantidad
        /// is captured. If the stored quantity differs, a positive stored quantity is first added
        /// back through the line's Actualizados, and then the new quantity is subtracted from the
        /// article. If it is unchanged, the new quantity is subtracted only when the line's
        /// Actualizados is 0. Example: stored 5 with Actualizados 5 and new 8 adds 5 and subtracts
        /// 8, a net change of -3.
        /// </summary>
        public void InventarioMulticaptura(string IdDocumento, string Descripcion,string Cantidad)
        {
            var objeto = new clsAccesoDatos();
            string Id = "";
            string IdPro = "";
            double Can = 0;
            Id = objeto.DatoTablas("SELECT Id FROM " + Session["Rfc"] + Session["Sucursal"] + "desglosePedido WHERE IdDocumento=@IdDocumento" +
                   " AND Descripcion=@Descripcion", new SqlParameter("@IdDocumento", IdDocumento), new SqlParameter("@Descripcion", Descripcion));
            // A lookup result of "Error" is treated as no such line, and no stock moves.
            if (Id != "Error")
            {
                Can = Convert.ToDouble(objeto.DatoTablas("SELECT Cantidad FROM " + Session["Rfc"] + Session["Sucursal"] + "desglosePedido WHERE Id=" + Id));
                if (Can != Convert.ToDouble(Cantidad))
                {
                    if (Can > 0) Inventario(Id,Can.ToString(),"Sumar","desglosePedido");
                    IdPro = objeto.DatoTablas("SELECT IdArticulo FROM " + Session["Rfc"] + Session["Sucursal"] + "desglosePedido WHERE Id=" + Id);
                }
                else
                {
                    IdPro = objeto.DatoTablas("SELECT IdArticulo FROM " + Session["Rfc"] + Session["Sucursal"] + "desglosePedido WHERE Id=" + Id + 
                        " AND Actualizados = 0");
                }
                // Skipped when the article lookup returns "Error" or empty text.
                if(IdPro !="Error" && IdPro!="")Inventario(IdPro, Cantidad,"Restar","desglosePedido");
            }
        }
        /// <summary>
        /// Removes every payment of a sale (Cobros) or purchase (Pagos). Payments made with a
        /// credit note (IdCredito not 0) first give that note's Abonos back to its Saldo in
        /// documentoDevolucion or documentoRechazo. Then all payment rows of the document are
        /// deleted.
        /// </summary>
        public void CancelarAbonos(string IdDocumento , string Documento)
        {
            var objeto = new clsAccesoDatos();
            DataTable DsNota = new DataTable();
            string Tabla = "";
            string Documentos = "";
            if (Documento == "Venta")
            {
                Tabla = "Cobros";
                Documentos = "documentoDevolucion";
            }
            else if (Documento == "Compra")
            {
                Tabla = "Pagos";
                Documentos = "documentoRechazo";
            }
            //verificar si el documento tiene abonos a nota de credito
            Instruccion = "SELECT IdCredito FROM [Tabla]" + Tabla + " WHERE IdCuenta=" + IdDocumento + " AND IdCredito <> 0";
            DsNota = objeto.RegistroConsultado(Instruccion);
            //regresar el saldo,abonos a las notas de credito
            for (int i=0;i<DsNota.Rows.Count;i++)
            {
                if (DsNota.Rows[i]["IdCredito"].ToString() != "0")
                {
                    // SET expressions read values from before the update, so Saldo gains the old
                    // Abonos and Abonos ends at 0. Example: Saldo 20 with Abonos 30 becomes Saldo
                    // 50 with Abonos 0.
                    Instruccion = "UPDATE [Tabla]" + Documentos + " SET Saldo=Saldo+Abonos, Abonos=Abonos-Abonos WHERE Id=" + DsNota.Rows[i]["IdCredito"].ToString();
                    objeto.RegistroModificado(Instruccion, Documentos);
                }
            }
            Instruccion = "DELETE FROM [Tabla]" + Tabla + " WHERE IdCuenta=" + IdDocumento;
            //eliminar los abonos de venta
            objeto.RegistroModificado(Instruccion, Tabla);
        }
        /// <summary>
        /// Renders the document's report as a PDF with clsImprimirReporte and mails it as an
        /// attachment named Documento.Folio.pdf. It goes to the addresses in Para, with optional
        /// blind copies from CCO. The sender is the company's CorreoContacto from the general
        /// database, and the SMTP login uses a fixed account over port 587 with SSL. Only
        /// SmtpException is caught into Error; other failures, such as an invalid address or a
        /// rendering error, leave the method as exceptions.
        /// </summary>
        public void EnviarCorreo(out string Error , string Para , string CCO , string Asunto , string Mensaje , string Documento , string IdDocumento , string Formato )
        {
            var objetoImprimir = new clsImprimirReporte();
            var objeto = new clsAccesoDatos();


            System.Net.Mail.MailMessage Mail = new System.Net.Mail.MailMessage();
            System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient();
            Error = "";
            string Destino = "";
            string Texto = "";
            byte[] bytes = null;
            Microsoft.Reporting.WebForms.Warning[] warnings;
            string tipo = "PDF";
            try
            {
                string mimeType, encoding, extension;
                string[] streamids;
                // Splits Para on ';' and drops every space. The loop runs one step past the end so
                // the last address is added. Example: "a; b" adds "a" and then "b".
                for (int i = 0; i <= Para.Length; i++)
                {
                    if (i == Para.Length)
                    {
                        Mail.To.Add(Texto);
                        Texto = "";
                    }
                    else if (Para.Substring(i, 1) == ";")
                    {
                        Mail.To.Add(Texto);
                        Texto = "";
                    }
                    else
                    {
                        if (Para.Substring(i, 1) != " ") Texto += Para.Substring(i, 1);
                    }
                    
                }
                Texto = "";
                // CCO is split the same way, and only when it is not empty.
                if (CCO != "")
                {
                    for (int i = 0; i <= CCO.Length; i++)
                    {
                        if (i == CCO.Length)
                        {
                            Mail.Bcc.Add(Texto);
                            Texto = "";
                        }
                        else if (CCO.Substring(i, 1) == ";")
                        {
                            Mail.Bcc.Add(Texto);
                            Texto = "";
                        }
                        else
                        {
                            if (CCO.Substring(i, 1) != " ") Texto += CCO.Substring(i, 1);
                        }
                    }
                }
                //correo que envía
                var objetoG = new clsAccesoDatosGeneral();
                string CorreoSalida = objetoG.DatoTablas(out Error, "SELECT CorreoContacto FROM Empresas WHERE Id="+Session["IdEmpresa"].ToString());

                //nombre del archivo
                string Folio = objeto.DatoTablas("SELECT Folio FROM [Tabla]documento" + Documento + " WHERE Id=" + IdDocumento);
                string Archivo = Documento+"."+ Folio +".pdf";

                Microsoft.Reporting.WebForms.LocalReport Reporte = objetoImprimir.LocalReporte(out Error,Documento, IdDocumento, "","",Formato,"");
                // Render returns the PDF bytes. The mimeType, encoding, extension, streamids and
                // warnings values are required out arguments and are not used further.
                bytes = Reporte.Render(tipo, null, out mimeType, out encoding, out extension, out streamids, out warnings);
                //datos
                Mail.From = new System.Net.Mail.MailAddress(CorreoSalida, "Selvenix", System.Text.Encoding.UTF8);
                Mail.Subject = Asunto;
                Mail.SubjectEncoding = System.Text.Encoding.UTF8;
                Mail.Body = Mensaje;
                Mail.BodyEncoding = System.Text.Encoding.UTF8;
                Mail.IsBodyHtml = false;

                System.IO.MemoryStream stream1 = new System.IO.MemoryStream(bytes);
                System.Net.Mail.Attachment archivo = new System.Net.Mail.Attachment(stream1, Archivo.Trim());
                //archivo adjunto
                Mail.Attachments.Add(archivo);
                //Correo del que se envia
                string cuenta = "cfdi@sender.example";
                // The password is read from appSettings under a key built from the account name,
                // so the configuration must hold that exact key.
                string contrasena = System.Configuration.ConfigurationManager.AppSettings["ContrasenaCorreo:" + cuenta];
                string Servidor = "mail.sender.example";
                smtp.Credentials = new System.Net.NetworkCredential(cuenta, contrasena);
                smtp.Port = 587;
                smtp.Host = Servidor;
                smtp.EnableSsl = true;
                //Envio del E-mail
                smtp.Send(Mail);
            }
            catch(System.Net.Mail.SmtpException ex) { Error=ex.Message; }
        }

        /// <summary>
        /// Updates the receptor identity and address columns of one document through SQL
        /// parameters. Unlike ActualizarVenta, it leaves IdReceptor, NombreEmpresaReceptor, Usuario
        /// and Observaciones unchanged. Failures are returned in Error.
        /// </summary>
        public void ActualizarCliente(out string Error,string IdDocumento,string RazonSocial, string Rfc, string Codigo, string Calle, string NoExterior, string NoInterior, string Referencia, string Colonia, string Municipio, string Localidad, string Estado, string Pais, string CodigoPostal, string Telefono, string Documento)
        {
            var objeto = new clsAccesoDatos();
            Error = "";
            try
            {
                Instruccion = "UPDATE [Tabla]documento" + Documento + " SET RaZonSocialReceptor=@RazonSocial, RfcReceptor=@Rfc, CodigoReceptor=@Codigo,CalleReceptor=@Calle,NoExteriorReceptor=@NoExterior,NoInteriorReceptor=@NoInterior,ReferenciaReceptor=@Referencia,ColoniaReceptor=@Colonia,MunicipioReceptor=@Municipio,LocalidadReceptor=@Localidad,EstadoReceptor=@Estado,PaisReceptor=@Pais,CodigoPostalReceptor=@CodigoPostal,TelefonoReceptor=@Telefono WHERE Id=@IdDocumento";
                objeto.RegistroModificado(Instruccion, "", new SqlParameter("@RazonSocial", RazonSocial), new SqlParameter("@Rfc", Rfc), new SqlParameter("@Codigo", Codigo),
                    new SqlParameter("@Calle", Calle), new SqlParameter("@NoExterior", NoExterior), new SqlParameter("@NoInterior", NoInterior),
                    new SqlParameter("@Referencia", Referencia), new SqlParameter("@Colonia", Colonia), new SqlParameter("@Municipio", Municipio),
                    new SqlParameter("@Localidad", Localidad), new SqlParameter("@Estado", Estado), new SqlParameter("@Pais", Pais),
                    new SqlParameter("@CodigoPostal", CodigoPostal), new SqlParameter("@Telefono", Telefono), new SqlParameter("@IdDocumento", IdDocumento));
            }catch(Exception ex) { Error = ex.Message; }
        }
    }
}

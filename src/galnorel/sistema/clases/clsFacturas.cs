/*
 * Validates, saves, cancels and deletes invoice-style documents and their line items, in tables
 * named by prefixing the session's Rfc and Sucursal values to a base name such as "documento" +
 * Listado. Line items are first written to a work table keyed by Folio through AgregarArticulo,
 * which reruns CalcularImportes for the whole folio; CalcularTotales and CalcularImpuestos then
 * summarise those rows. CrearTablaDocumento creates DocAux tables with the matching columns.
 * Before saving, a caller is expected to run ComprobarDocumentoCFDI or ComprobarDocumentoCBB.
 * Agregar then copies header and lines into the permanent tables, builds the XML, adds the linked
 * sale or return record, and clears or links the work rows. Every method shares the Instruccion
 * field and the session values, so each call overwrites the SQL text left by the previous one.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Inherits Page, which provides the Session property. Every query reads Session["Rfc"] and
    /// Session["Sucursal"] from it, so the methods only work inside a request whose session holds
    /// those values. The field Consultar is shared by several methods, but many methods declare a
    /// local variable of the same name that hides it.
    /// </summary>
    public class clsFacturas : System.Web.UI.Page
    {
        // Creamos una instancia de la clase de acceso a datos
        clsAccesoDatos Consultar = new clsAccesoDatos();

        // Variable de instrucciones SQL
        private String Instruccion;

        /// <summary>
        /// Checks the data of a CFDI-type document before it is saved. It returns the message for
        /// the first check that fails, or the literal "Correcto" when every check passes.
        /// FolioNuevo is always assigned before any check runs.
        /// </summary>
        public String ComprobarDocumentoCFDI(String Version, string Serie, String Folio, out String FolioNuevo, String Fecha, String FormaDePago, String RfcEmisor, String RazonSocialEmisor, String CalleEmisor, String MunicipioEmisor, String EstadoEmisor, String PaisEmisor, String CodigoPostalEmisor, String PaisExpedidoEn, String RfcReceptor, String PaisReceptor, String CorreoReceptor, int Conceptos, String TipoTimbrado, String LugarExpedicion, String RegimenFiscal, String MetodoDePago, String NumCtaPago, String Listado, String FolioTemp,
        bool ActualizarInventario, bool FacturarNotas)
        {
            // Comprobamos si ya existe ese numero de folio
            String FolioExistente;

            // The lookup runs before any validation because FolioNuevo is an out parameter and
            // must be assigned on every return path, including the early error returns below.
            Instruccion = "SELECT Folio FROM " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " WHERE Serie=@Serie AND Folio=@Folio";
            FolioExistente = Consultar.DatoTablas(Instruccion, new SqlParameter("@Serie", Serie), new SqlParameter("@Folio", Folio));
            // Any result other than "Error" means a row with this Serie and Folio already exists.
            // In that case the next folio from FolioDocumento is handed back; otherwise the
            // requested Folio is kept unchanged.
            if (FolioExistente != "Error")
                FolioNuevo = FolioDocumento(Listado);
            else
                FolioNuevo = Folio;

            // The checks run in a fixed order and only the first failure is reported, so a
            // document with several problems shows them one at a time.
            if (TipoTimbrado == "")
                return "No indico si el timbrado es de Prueba o será Válido ante el SAT.";

            if (Version == "")
                return "La versión del documento no fue indicada.";

            if (Fecha == "")
                return "Indique la Fecha.";

            // An empty e-mail is accepted. Only a non-empty address has to pass CorreoValido1.
            if (CorreoReceptor != "")
            {
                if (!Consultar.CorreoValido1(CorreoReceptor))
                    return "El Correo de quien recibe el documento esta ingresado de forma incorrecta.";
            }

            if (FormaDePago == "")
                return "Indique la Forma de Pago.";

            // All seven emitter fields share one message, so the caller cannot tell which of them
            // is empty.
            if (RfcEmisor == "" || RazonSocialEmisor == "" || CalleEmisor == "" || MunicipioEmisor == "" || EstadoEmisor == "" || PaisEmisor == "" || CodigoPostalEmisor == "")
                return "Alguno de los datos de su Empresa, verifíquelo en las configuraciones.";

            if (PaisExpedidoEn == "")
                return "Indique el Pais de Expedicion.";

            if (LugarExpedicion == "")
                return "No indico el lugar de Expedicion.";

            if (RegimenFiscal == "")
                return "El regimen fiscal no fue indicado, 1.-Ingrese a la página principal. 2.- Opción empresas. 3.- Elija modificar. 4.- Indique su regimen fiscal y guarde el cambio.";

            // Only the length is checked: a 12 or 13 character RFC passes, while 11 or 14
            // characters fail. A null RfcReceptor would throw here instead of returning a message.
            if (RfcReceptor.Length < 12 || RfcReceptor.Length > 13)
                return "El RFC de su cliente esta incorrectamente capturado.";

            if (PaisReceptor == "")
                return "Indique el Pais de su cliente.";

            if (Conceptos == 0)
                return "No hay Articulos o Servicios Indicados en este documento.";

            // Any payment method other than the three listed values ("Efectivo", "NA", "No
            // identificado") needs an account number. For example, "Transferencia" with an empty
            // NumCtaPago fails.
            if (MetodoDePago != "Efectivo" && MetodoDePago != "NA" && MetodoDePago != "No identificado")
            {
                if (NumCtaPago == "")
                    return "El método de pago fue indicado mediante un movimiento bancario, debes indicar los últimos cuatro dígitos de la cuenta bancaria usada para pagar este comprobante fiscal.";
            }

            // The stock check runs only when notes are not being invoiced and inventory is
            // updated. For example, FacturarNotas true or ActualizarInventario false skips
            // ComprobarExistencias completely.
            if (!FacturarNotas)
            {
                if (ActualizarInventario)
                {
                    String MensajeExistencias = ComprobarExistencias(FolioTemp);
                    if (MensajeExistencias != "")
                        return MensajeExistencias;
                }
            }

            // Callers see either this literal or one of the messages above. A shortage message
            // from ComprobarExistencias can contain several "<br>"-separated lines.
            return "Correcto";
        }

        /// <summary>
        /// The CBB counterpart of ComprobarDocumentoCFDI. It has fewer emitter and receiver checks,
        /// but adds a check that Folio lies inside the approved range held in the company data.
        /// </summary>
        public String ComprobarDocumentoCBB(String Version, String Serie, String Folio, out String FolioNuevo, String Fecha, String RfcEmisor, String RazonSocialEmisor, String CalleEmisor, String MunicipioEmisor, String EstadoEmisor, String PaisEmisor, String CodigoPostalEmisor, String RfcReceptor, int Conceptos, String Listado,
        String FolioTemp, bool ActualizarInventario, bool FacturarNotas)
        {
            String FolioExistente;

            // As in the CFDI check, FolioNuevo is set first so that every return leaves the out
            // parameter assigned.
            Instruccion = "SELECT Folio FROM " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " WHERE Serie=@Serie AND Folio=@Folio";
            FolioExistente = Consultar.DatoTablas(Instruccion, new SqlParameter("@Serie", Serie), new SqlParameter("@Folio", Folio));
            if (FolioExistente != "Error")
                FolioNuevo = FolioDocumento(Listado);
            else
                FolioNuevo = Folio;

            if (Version == "")
                return "La versión del documento no fue indicada.";

            // This empty-folio check has to come before ValidarFolio. Otherwise Convert.ToInt16 on
            // an empty string would throw a FormatException instead of returning a message.
            if (Folio == "")
                return "El Folio del documento no fue indicado.";

            if (Fecha == "")
                return "Indique la Fecha.";

            if (RfcEmisor == "" || RazonSocialEmisor == "" || CalleEmisor == "" || MunicipioEmisor == "" || EstadoEmisor == "" || PaisEmisor == "" || CodigoPostalEmisor == "")
                return "Alguno de los datos de su Empresa, verifíquelo en las configuraciones.";

            if (RfcReceptor.Length < 12 || RfcReceptor.Length > 13)
                return "El RFC de su cliente esta incorrectamente capturado.";

            int FolioInicial, FolioFinal;
            // Convert.ToInt16 accepts only values from -32768 to 32767. A non-numeric or larger
            // folio throws, and the exception leaves this method. A folio such as 250, checked
            // against an approved range of 1 to 200, returns the range message.
            if (!ValidarFolio(Convert.ToInt16(Folio), out FolioInicial, out FolioFinal))
                return "El folio " + Folio + " no esta aprobado. Los folios aprobados son del " + FolioInicial + " al " + FolioFinal;

            if (Conceptos == 0)
                return "No hay Articulos o Servicios Indicados en este documento.";

            // Same rule as the CFDI check: stock is only verified when inventory will be updated
            // and notes are not being invoiced.
            if (!FacturarNotas)
            {
                if (ActualizarInventario)
                {
                    String MensajeExistencias = ComprobarExistencias(FolioTemp);
                    if (MensajeExistencias != "")
                        return MensajeExistencias;
                }
            }
            return "Correcto";
        }

        /// <summary>
        /// Applies Total from the return document grouped under IdCredito to the sale IdVenta. It
        /// records a payment row, then raises Abonos and lowers Saldo on both the sale and the
        /// return document. ComprobarNota is the matching check that the sale balance covers Total.
        /// </summary>
        public void AbonarNota(String IdVenta, Double Total, String Fecha, String IdCredito)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();
            clsCobros Cobros = new clsCobros();
            String Error, IdDevolucion;

            String Estado = Consultar.DatoTablas("SELECT EstadoDocumento FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoVenta WHERE Id=" + IdVenta);
            // The Id of the return document whose Grupo equals IdCredito is handed to the payment
            // record as its credit reference.
            IdDevolucion = Consultar.DatoTablas("SELECT Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoDevolucion WHERE Grupo=" + IdCredito);

            // The payment uses the next "Cobros" folio and the session's user and cash register.
            // Total appears in two of the amount arguments.
            Cobros.Agregar(out Error, IdVenta, Cobros.FolioDocumento("Cobros"), Fecha, Session["Usuario"].ToString(), 0, Total, 0, Total, 0, 0, 0, 0, 0, "Cobros", 0, IdDevolucion, Session["IdCaja"].ToString(), "");

            // Example: with Abonos 0 and Saldo 500, a Total of 200 leaves Abonos 200 and Saldo
            // 300. Total is joined into the text as a number, not passed as a parameter.
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoVenta SET Abonos = Abonos + " + Total + ", Saldo = Saldo - " + Total + ", EstadoDocumento = '" + Estado + "' WHERE Id=" + IdVenta;
            Consultar.RegistroModificado(Instruccion, "documentoVenta");

            // The return document moves by the same amount, so the sale's balance falls exactly as
            // much as the credit note's balance is used up.
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoDevolucion SET Abonos = Abonos + " + Total + ", Saldo = Saldo - " + Total + " WHERE Grupo=" + IdCredito;
            Consultar.RegistroModificado(Instruccion, "documentoDevolucion");
        }

        /// <summary>
        /// Checks whether the sale balance can absorb Total. An IdVenta of "0" means there is no
        /// sale to check, so it returns "Correcto" straight away.
        /// </summary>
        public String ComprobarNota(String IdVenta, Double Total)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();
            if (IdVenta != "0")
            {
                Instruccion = "SELECT Saldo FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoVenta WHERE Id=" + IdVenta;
                Double Saldo = Convert.ToDouble(Consultar.DatoTablas(Instruccion));
                // Equality passes: a Saldo of 100 with a Total of 100 is "Correcto", while a Total
                // of 100.01 returns the message.
                if (Saldo < Total)
                    return "El saldo de la cuenta a la que quiere abonar es menor.";
                else
                    return "Correcto";
            }
            else
                return "Correcto";
        }

        /// <summary>
        /// Saves a validated document and returns its new Id, or "" with Error set. It inserts the
        /// header and copies the work-table lines, then logs the action and generates the XML. If
        /// the XML fails, the header and lines are deleted again. Otherwise it adds the matching
        /// sale or return record (unless Facturar is "Notas") and then either links the selected
        /// notes or clears the work rows.
        /// </summary>
        public String Agregar(out String Error, String TipoCliente, String TipoDescuento, String PrecioPreferente, String CorreoEnvio, String Version,
        String CampoAdicional1, String CampoAdicional2, String CampoAdicional3, String CampoAdicional4, String CampoAdicional5, String TelefonoEmisor,
        String TelefonoReceptor, String TelefonoDestinatario, String Serie, String Folio, String Fecha, String FormaDePago, String CondicionesDePago,
        Double Subtotal, Double Descuento, String MotivoDescuento, Double TipoCambio, String Moneda, Double Total, String MetodoDePago,
        String TipoDeComprobante, String RfcEmisor, String RazonSocialEmisor, String CalleEmisor, String NoExteriorEmisor, String NoInteriorEmisor, String ColoniaEmisor,
        String LocalidadEmisor, String ReferenciaEmisor, String MunicipioEmisor, String EstadoEmisor, String PaisEmisor, String CodigoPostalEmisor,
        String CalleExpedidoEn, String NoExteriorExpedidoEn, String NoInteriorExpedidoEn, String ColoniaExpedidoEn, String LocalidadExpedidoEn, String ReferenciaExpedidoEn,
        String MunicipioExpedidoEn, String EstadoExpedidoEn, String PaisExpedidoEn, String CodigoPostalExpedidoEn, String TipoReceptor, String CodigoReceptor,
        String RfcReceptor, String RazonSocialReceptor, String NombreEmpresaReceptor, String CalleReceptor, String NoExteriorReceptor, String NoInteriorReceptor,
        String ColoniaReceptor, String LocalidadReceptor, String ReferenciaReceptor, String MunicipioReceptor, String EstadoReceptor, String PaisReceptor,
        String CodigoPostalReceptor, String TipoDestinatario, String RfcDestinatario, String RazonSocialDestinatario, String CalleDestinatario,
        String NoExteriorDestinatario, String NoInteriorDestinatario, String ColoniaDestinatario, String LocalidadDestinatario, String ReferenciaDestinatario, String MunicipioDestinatario,
        String EstadoDestinatario, String PaisDestinatario, String CodigoPostalDestinatario, Double TotalImpuestosRetenidos,
        Double TotalImpuestosTrasladados, String TablaConceptos, String FolioConceptos, String NumCtaPago, String LugarExpedicion, String RegimenFiscal, String Listado, String Facturar,
        String TipoTimbrado, Boolean Actualizar, String DesglosarPrecio, String IdCliente = "")
        {
            // By default the companion record goes to "documentoVenta", and Grupo holds the text
            // written to its EstadoDocumento column, for example "Facturado A15".
            String IdDocumento, IdVenta, NombreTabla = "Venta";
            String Grupo = "Facturado " + Serie + Folio, Condicion = "", DescuentoCliente = "";
            Double DiasCredito = 0;

            clsClientes Clientes = new clsClientes();
            clsAccesoDatos Consultar = new clsAccesoDatos();
            clsRegistroActividades Actividad = new clsRegistroActividades();
            clsFolios Folios = new clsFolios();
            DataTable Tabla = new DataTable();

            try
            {
                // A credit document creates its companion in "documentoDevolucion", with an empty
                // state instead of the "Facturado" text.
                if (Listado == "Credito")
                {
                    NombreTabla = "Devolucion";
                    Grupo = "";
                }

                // Without a client Id, DiasCredito stays 0 and Condicion and DescuentoCliente stay
                // empty. With one, Rows[0] assumes the client exists; an unknown Id throws and
                // ends up in the catch below.
                if (IdCliente != "")
                {
                    Tabla = Clientes.Seleccionar(IdCliente);
                    DiasCredito = Convert.ToDouble(Tabla.Rows[0]["DiasCredito"]);
                    Condicion = Tabla.Rows[0]["Vendedor"].ToString();
                    DescuentoCliente = Tabla.Rows[0]["Ruta"].ToString();
                }

                // Fecha is parsed with the current culture and then rewritten in the configured
                // FormatoFecha. The later inserts use this reformatted text.
                DateTime FechaVencimiento = Convert.ToDateTime(Fecha);
                Fecha = FechaVencimiento.ToString(Consultar.DatoConfiguracion("FormatoFecha"));

                // Example: with DiasCredito 30, VencimientoNormal is 30 days after the document
                // date and VencimientoIva is 31 days after it. With no client both are the
                // document date and the next day.
                FechaVencimiento = FechaVencimiento.AddDays(DiasCredito);
                String VencimientoNormal = FechaVencimiento.ToString(Consultar.DatoConfiguracion("FormatoFecha"));
                String VencimientoIva = FechaVencimiento.AddDays(1).ToString(Consultar.DatoConfiguracion("FormatoFecha"));

                // Example: Total 112.75, trasladados 22.75 and retenidos 0 give TotalConDescuento
                // 90. With Descuento 10 that becomes SubtotalConDescuento 80. These two values go
                // into the Importe and SubImporte columns of the companion record.
                Double TotalConDescuento = Total - TotalImpuestosRetenidos - TotalImpuestosTrasladados;
                Double SubtotalConDescuento = TotalConDescuento - Descuento;
                // The amount in words is built from the full Total and the currency, and stored as
                // TotalLetra.
                String Letra = Consultar.CantidadEnLetra(Total, Moneda);
                String ServicioContratado = Session["ServicioContratado"].ToString();
                String MensajeCfdi = "";

                clsCrearCFDI Cfdi = new clsCrearCFDI();
                clsCrearCBB CBB = new clsCrearCBB();

                // Guardar documento
                Instruccion = "INSERT INTO " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documento" + Listado + " (TipoCliente,TipoDescuento,PrecioPreferente,CorreoEnvio,Version,CampoAdicional1,CampoAdicional2,CampoAdicional3,CampoAdicional4,CampoAdicional5,TelefonoEmisor,TelefonoReceptor,TelefonoDestinatario,Serie,Folio,Fecha,FormaDePago,CondicionesDePago,Subtotal,Descuento,MotivoDescuento,TipoCambio,Moneda,Total,MetodoDePago,TipoDeComprobante,RfcEmisor,RazonSocialEmisor,CalleEmisor,NoExteriorEmisor,NoInteriorEmisor,ColoniaEmisor,LocalidadEmisor,ReferenciaEmisor,MunicipioEmisor,EstadoEmisor,PaisEmisor,CodigoPostalEmisor,CalleExpedidoEn,NoExteriorExpedidoEn,NoInteriorExpedidoEn,ColoniaExpedidoEn,LocalidadExpedidoEn,ReferenciaExpedidoEn,MunicipioExpedidoEn,EstadoExpedidoEn,PaisExpedidoEn,CodigoPostalExpedidoEn,TipoReceptor,RfcReceptor,RazonSocialReceptor,NombreEmpresaReceptor,CalleReceptor,NoExteriorReceptor,NoInteriorReceptor,ColoniaReceptor,LocalidadReceptor,ReferenciaReceptor,MunicipioReceptor,EstadoReceptor,PaisReceptor,CodigoPostalReceptor,TipoDestinatario,RfcDestinatario,RazonSocialDestinatario,CalleDestinatario,NoExteriorDestinatario,NoInteriorDestinatario,ColoniaDestinatario,LocalidadDestinatario,ReferenciaDestinatario,MunicipioDestinatario,EstadoDestinatario,PaisDestinatario,CodigoPostalDestinatario,TotalImpuestosRetenidos,TotalImpuestosTrasladados,NumCtaPago,LugarExpedicion,RegimenFiscal) VALUES (@TipoCliente,@TipoDescuento,@PrecioPreferente,@CorreoEnvio,@Version,@CampoAdicional1,@CampoAdicional2,@CampoAdicional3,@CampoAdicional4,@CampoAdicional5,@TelefonoEmisor,@TelefonoReceptor,@TelefonoDestinatario,@Serie,@Folio,'" + Fecha + "',@FormaDePago,@CondicionesDePago," + Subtotal + "," + Descuento + ",@MotivoDescuento," + TipoCambio + ",@Moneda," + Total + ",@MetodoDePago,@TipoDeComprobante,@RfcEmisor,@RazonSocialEmisor,@CalleEmisor,@NoExteriorEmisor,@NoInteriorEmisor,@ColoniaEmisor,@LocalidadEmisor,@ReferenciaEmisor,@MunicipioEmisor,@EstadoEmisor,@PaisEmisor,@CodigoPostalEmisor,@CalleExpedidoEn,@NoExteriorExpedidoEn,@NoInteriorExpedidoEn,@ColoniaExpedidoEn,@LocalidadExpedidoEn,@ReferenciaExpedidoEn,@MunicipioExpedidoEn,@EstadoExpedidoEn,@PaisExpedidoEn,@CodigoPostalExpedidoEn,@TipoReceptor,@RfcReceptor,@RazonSocialReceptor,@NombreEmpresaReceptor,@CalleReceptor,@NoExteriorReceptor,@NoInteriorReceptor,@ColoniaReceptor,@LocalidadReceptor,@ReferenciaReceptor,@MunicipioReceptor,@EstadoReceptor,@PaisReceptor,@CodigoPostalReceptor,@TipoDestinatario,@RfcDestinatario,@RazonSocialDestinatario,@CalleDestinatario,@NoExteriorDestinatario,@NoInteriorDestinatario,@ColoniaDestinatario,@LocalidadDestinatario,@ReferenciaDestinatario,@MunicipioDestinatario,@EstadoDestinatario,@PaisDestinatario,@CodigoPostalDestinatario," + TotalImpuestosRetenidos + "," + TotalImpuestosTrasladados + ",@NumCtaPago,@LugarExpedicion,@RegimenFiscal)";
                // Text fields go in as parameters, while Fecha and the amounts are joined straight
                // into the statement. The value returned by RegistroModificado is used as the new
                // document's Id in every statement that follows.
                IdDocumento = Consultar.RegistroModificado(Instruccion, "documento" + Listado, new SqlParameter("@TipoCliente", TipoCliente), new SqlParameter("@TipoDescuento", TipoDescuento), new SqlParameter("@PrecioPreferente", PrecioPreferente), new SqlParameter("@CorreoEnvio", CorreoEnvio),
                    new SqlParameter("@Version", Version), new SqlParameter("@CampoAdicional1", CampoAdicional1), new SqlParameter("@CampoAdicional2", CampoAdicional2), new SqlParameter("@CampoAdicional3", CampoAdicional3),
                    new SqlParameter("@CampoAdicional4", CampoAdicional4), new SqlParameter("@CampoAdicional5", CampoAdicional5), new SqlParameter("@TelefonoEmisor", TelefonoEmisor), new SqlParameter("@TelefonoReceptor", TelefonoReceptor),
                    new SqlParameter("@TelefonoDestinatario", TelefonoDestinatario), new SqlParameter("@Serie", Serie), new SqlParameter("@Folio", Folio), new SqlParameter("@FormaDePago", FormaDePago),
                    new SqlParameter("@CondicionesDePago", CondicionesDePago), new SqlParameter("@MotivoDescuento", MotivoDescuento), new SqlParameter("@Moneda", Moneda), new SqlParameter("@MetodoDePago", MetodoDePago),
                    new SqlParameter("@TipoDeComprobante", TipoDeComprobante), new SqlParameter("@RfcEmisor", RfcEmisor), new SqlParameter("@RazonSocialEmisor", RazonSocialEmisor), new SqlParameter("@CalleEmisor", CalleEmisor),
                    new SqlParameter("@NoExteriorEmisor", NoExteriorEmisor), new SqlParameter("@NoInteriorEmisor", NoInteriorEmisor), new SqlParameter("@ColoniaEmisor", ColoniaEmisor), new SqlParameter("@LocalidadEmisor", LocalidadEmisor),
                    new SqlParameter("@ReferenciaEmisor", ReferenciaEmisor), new SqlParameter("@MunicipioEmisor", MunicipioEmisor), new SqlParameter("@EstadoEmisor", EstadoEmisor), new SqlParameter("@PaisEmisor", PaisEmisor),
                    new SqlParameter("@CodigoPostalEmisor", CodigoPostalEmisor), new SqlParameter("@CalleExpedidoEn", CalleExpedidoEn), new SqlParameter("@NoExteriorExpedidoEn", NoExteriorExpedidoEn), new SqlParameter("@NoInteriorExpedidoEn", NoInteriorExpedidoEn),
                    new SqlParameter("@ColoniaExpedidoEn", ColoniaExpedidoEn), new SqlParameter("@LocalidadExpedidoEn", LocalidadExpedidoEn), new SqlParameter("@ReferenciaExpedidoEn", ReferenciaExpedidoEn), new SqlParameter("@MunicipioExpedidoEn", MunicipioExpedidoEn),
                    new SqlParameter("@EstadoExpedidoEn", EstadoExpedidoEn), new SqlParameter("@PaisExpedidoEn", PaisExpedidoEn), new SqlParameter("@CodigoPostalExpedidoEn", CodigoPostalExpedidoEn), new SqlParameter("@TipoReceptor", TipoReceptor),
                    new SqlParameter("@RfcReceptor", RfcReceptor), new SqlParameter("@RazonSocialReceptor", RazonSocialReceptor), new SqlParameter("@NombreEmpresaReceptor", NombreEmpresaReceptor), new SqlParameter("@CalleReceptor", CalleReceptor),
                    new SqlParameter("@NoExteriorReceptor", NoExteriorReceptor), new SqlParameter("@NoInteriorReceptor", NoInteriorReceptor), new SqlParameter("@ColoniaReceptor", ColoniaReceptor), new SqlParameter("@LocalidadReceptor", LocalidadReceptor),
                    new SqlParameter("@ReferenciaReceptor", ReferenciaReceptor), new SqlParameter("@MunicipioReceptor", MunicipioReceptor), new SqlParameter("@EstadoReceptor", EstadoReceptor), new SqlParameter("@PaisReceptor", PaisReceptor),
                    new SqlParameter("@CodigoPostalReceptor", CodigoPostalReceptor), new SqlParameter("@TipoDestinatario", TipoDestinatario), new SqlParameter("@RfcDestinatario", RfcDestinatario), new SqlParameter("@RazonSocialDestinatario", RazonSocialDestinatario),
                    new SqlParameter("@CalleDestinatario", CalleDestinatario), new SqlParameter("@NoExteriorDestinatario", NoExteriorDestinatario), new SqlParameter("@NoInteriorDestinatario", NoInteriorDestinatario), new SqlParameter("@ColoniaDestinatario", ColoniaDestinatario),
                    new SqlParameter("@LocalidadDestinatario", LocalidadDestinatario), new SqlParameter("@ReferenciaDestinatario", ReferenciaDestinatario), new SqlParameter("@MunicipioDestinatario", MunicipioDestinatario), new SqlParameter("@EstadoDestinatario", EstadoDestinatario),
                    new SqlParameter("@PaisDestinatario", PaisDestinatario), new SqlParameter("@CodigoPostalDestinatario", CodigoPostalDestinatario), new SqlParameter("@NumCtaPago", NumCtaPago), new SqlParameter("@LugarExpedicion", LugarExpedicion),
                    new SqlParameter("@RegimenFiscal", RegimenFiscal));

                // The header statement is captured for the log now, because the very next line
                // reuses Instruccion for the line-item copy.
                String ConsultaDocumento = ConsultaSQL(Instruccion);

                // Every work-table row with Folio equal to FolioConceptos is copied into the
                // document's desglose table under the new IdDocumento. If the folio has no rows,
                // the document is saved with no lines.
                Instruccion = "INSERT INTO " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "desglose" + Listado + " (IdDocumento,IdArticulo,Cantidad,UnidadMedida,NoIdentificacion,Descripcion,ValorUnitario,Descuento,Ieps,Iva,Retencion,Isr,SubImporte,Descuentos,Importe,IepsTotal,IvaTotal,RetencionTotal,IsrTotal,Total) SELECT " + IdDocumento + ",IdArticulo,Cantidad,UnidadMedida,NoIdentificacion,Descripcion,ValorUnitario,Descuento,Ieps,Iva,Retencion,Isr,SubImporte,Descuentos,Importe,IepsTotal,IvaTotal,RetencionTotal,IsrTotal,Total FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + TablaConceptos + " WHERE Folio=" + FolioConceptos;
                Consultar.RegistroModificado(Instruccion);

                // One log entry holds both statements with their quotes removed.
                Actividad.Agregar(IdDocumento, Listado, "Crear", Session["Usuario"].ToString(), ConsultaDocumento + " " + ConsultaSQL(Instruccion));

                // When the contracted service text contains both "CFDI" and "CBB", the CBB result
                // overwrites the CFDI one. When it contains neither, MensajeCfdi stays "" and the
                // document is rolled back below with an empty Error.
                if (ServicioContratado.Contains("CFDI"))
                    MensajeCfdi = Cfdi.GeneraXml(IdDocumento, TipoTimbrado, Listado);
                if (ServicioContratado.Contains("CBB"))
                    MensajeCfdi = CBB.GeneraXml(IdDocumento, Listado);

                // Only the header and its lines are removed. The work-table rows are left in
                // place, so the same FolioConceptos can be saved again.
                if (MensajeCfdi != "Correcto")
                {
                    Instruccion = "DELETE FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documento" + Listado + " WHERE Id=" + IdDocumento;
                    Consultar.RegistroModificado(Instruccion);

                    Instruccion = "DELETE FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "desglose" + Listado + " WHERE IdDocumento=" + IdDocumento;
                    Consultar.RegistroModificado(Instruccion);

                    Error = MensajeCfdi;
                    return "";
                }

                // Comprobar si es factura para guardar datos adicionales en venta
                if (Facturar != "Notas")
                {
                    // This folio is written into the Folio column of the companion record. Right
                    // after the insert, IdVenta is overwritten with the new row's Id.
                    IdVenta = Folios.FolioDocumento("documento" + NombreTabla, "");

                    // The Grupo column receives the invoice Id, which links the sale back to the
                    // invoice. Saldo starts equal to Total, and EstadoDocumento receives the Grupo
                    // text ("Facturado" plus serie and folio, or "" for a credit).
                    Instruccion = "INSERT INTO " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documento" + NombreTabla + " (Grupo, Folio,Documento,FechaDocumento,FechaVencimiento,FechaIntereses,CondicionPago,DiasCredito,EstadoDocumento,DesglosarPrecio,Vendedor,Ruta,Usuario,IdReceptor,CodigoReceptor,RfcReceptor,RazonSocialReceptor,NombreEmpresaReceptor,CalleReceptor,NoExteriorReceptor,NoInteriorReceptor,ColoniaReceptor,LocalidadReceptor,ReferenciaReceptor,MunicipioReceptor,EstadoReceptor,PaisReceptor,CodigoPostalReceptor,TelefonoReceptor,SubImporte,Descuentos,Importe,IvaTotal,RetencionTotal,Total,Saldo,TotalLetra,Adicional1,Adicional2,Adicional3,Adicional4,Adicional5) VALUES (" + IdDocumento + ",'" + IdVenta + "','" + NombreTabla + "','" + Fecha + "','" + VencimientoNormal + "','" + VencimientoIva + "',@CondicionesDePago," + DiasCredito + ",@Grupo,@DesglosarPrecio,@Condicion,@DescuentoCliente,'" + Session["Usuario"].ToString() + "',@IdCliente,@CodigoReceptor,@RfcReceptor,@RazonSocialReceptor,@NombreEmpresaReceptor,@CalleReceptor,@NoExteriorReceptor,@NoInteriorReceptor,@ColoniaReceptor,@LocalidadReceptor,@ReferenciaReceptor,@MunicipioReceptor,@EstadoReceptor,@PaisReceptor,@CodigoPostalReceptor,@TelefonoReceptor," + SubtotalConDescuento + "," + Descuento + "," + TotalConDescuento + "," + TotalImpuestosTrasladados + "," + TotalImpuestosRetenidos + "," + Total + "," + Total + ",'" + Letra + "',@CampoAdicional1,@CampoAdicional2,@CampoAdicional3,@CampoAdicional4,@CampoAdicional5)";
                    IdVenta = Consultar.RegistroModificado(Instruccion, "documento" + NombreTabla, new SqlParameter("@CondicionesDePago", CondicionesDePago), new SqlParameter("@Grupo", Grupo), new SqlParameter("@DesglosarPrecio", DesglosarPrecio), new SqlParameter("@Condicion", Condicion),
                        new SqlParameter("@DescuentoCliente", DescuentoCliente), new SqlParameter("@IdCliente", IdCliente), new SqlParameter("@CodigoReceptor", CodigoReceptor), new SqlParameter("@RfcReceptor", RfcReceptor),
                        new SqlParameter("@RazonSocialReceptor", RazonSocialReceptor), new SqlParameter("@NombreEmpresaReceptor", NombreEmpresaReceptor), new SqlParameter("@CalleReceptor", CalleReceptor), new SqlParameter("@NoExteriorReceptor", NoExteriorReceptor),
                        new SqlParameter("@NoInteriorReceptor", NoInteriorReceptor), new SqlParameter("@ColoniaReceptor", ColoniaReceptor), new SqlParameter("@LocalidadReceptor", LocalidadReceptor), new SqlParameter("@ReferenciaReceptor", ReferenciaReceptor),
                        new SqlParameter("@MunicipioReceptor", MunicipioReceptor), new SqlParameter("@EstadoReceptor", EstadoReceptor), new SqlParameter("@PaisReceptor", PaisReceptor), new SqlParameter("@CodigoPostalReceptor", CodigoPostalReceptor),
                        new SqlParameter("@TelefonoReceptor", TelefonoReceptor), new SqlParameter("@CampoAdicional1", CampoAdicional1), new SqlParameter("@CampoAdicional2", CampoAdicional2), new SqlParameter("@CampoAdicional3", CampoAdicional3),
                        new SqlParameter("@CampoAdicional4", CampoAdicional4), new SqlParameter("@CampoAdicional5", CampoAdicional5));

                    // The lines are copied from the invoice's own desglose table, not from the
                    // work table. Here the names use the literal "[Tabla]" prefix instead of the
                    // session concatenation used elsewhere.
                    Instruccion = "INSERT INTO [Tabla]desglose" + NombreTabla + " (IdDocumento, IdArticulo, Cantidad, UnidadMedida, NoIdentificacion,Descripcion, ValorUnitario, Descuento, Ieps, Iva, Retencion, Isr,SubImporte, Descuentos, Importe, IepsTotal, IvaTotal, RetencionTotal,IsrTotal, Total) SELECT " + IdVenta + ",IdArticulo,Cantidad,UnidadMedida,NoIdentificacion,Descripcion,ValorUnitario,Descuento,Ieps,Iva,Retencion,Isr,SubImporte,Descuentos,Importe,IepsTotal,IvaTotal,RetencionTotal,IsrTotal,Total FROM [Tabla]desglose" + Listado + " WHERE IdDocumento=" + IdDocumento;
                    Consultar.RegistroModificado(Instruccion);

                    // Actualizados is set equal to Cantidad first, and only then does InventarioG
                    // subtract the quantities of the companion record's lines from stock.
                    if (Actualizar)
                    {
                        Instruccion = "UPDATE [Tabla]desglose" + NombreTabla + " SET Actualizados = Cantidad WHERE IdDocumento=" + IdVenta;
                        Consultar.RegistroModificado(Instruccion);

                        clsDocumentos Documento = new clsDocumentos();
                        Documento.InventarioG(IdVenta, "Restar", "desglose" + NombreTabla, "documento" + NombreTabla);
                    }
                }

                // Dejar notas seleccionadas en documento
                if (Facturar == "Notas")
                    NotasFacturadas(TablaConceptos, FolioConceptos, Folio, Serie, IdDocumento);
                else
                {
                    // The work rows are deleted only outside the "Notas" path. When notes are
                    // invoiced, NotasFacturadas still reads them through TablaConceptos and
                    // FolioConceptos.
                    Instruccion = "DELETE FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + TablaConceptos + " WHERE Folio=" + FolioConceptos;
                    Consultar.RegistroModificado(Instruccion);
                }

                // Success is signalled by an empty Error together with a non-empty Id.
                Error = "";
                return IdDocumento;
            }
            catch (Exception ex)
            {
                // On an exception, only the message is passed back and the Id is empty. Statements
                // that ran before the exception are not undone here.
                Error = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Cancels or deletes a document, depending on its state. "Timbrado" documents are
        /// cancelled with the external service first, and "Facturado" ones are only marked. The
        /// applied payments and credits of the related sales or returns are then reversed.
        /// Documents in any other state are physically deleted. Every exception is swallowed, so
        /// Error holds only the messages set explicitly.
        /// </summary>
        public void Eliminar(String IdDocumento, String Listado, out String Error)
        {
            clsRegistroActividades Actividad = new clsRegistroActividades();
            Error = "";
            try
            {
                // IdCredito is the return document grouped under this Id, or "Error" when there is
                // none.
                String Estado = Consultar.DatoTablas("SELECT EstadoDocumento FROM " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " WHERE Id=" + IdDocumento);
                String IdCredito = Consultar.DatoTablas("SELECT Id FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoDevolucion WHERE Grupo=" + IdDocumento);

                if (Estado == "Timbrado")
                {
                    clsCancelarCFDI Cancelacion = new clsCancelarCFDI();
                    Cancelacion.CancelaCFDI(IdDocumento, out Error, "", Listado);

                    // If the cancellation reports an error, the method returns before any local
                    // change, so the document keeps its "Timbrado" state.
                    if (Error != "") return;

                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " SET EstadoDocumento='Cancelado' WHERE Id=" + IdDocumento;
                    Consultar.RegistroModificado(Instruccion);

                    Actividad.Agregar(IdDocumento, Listado, "Cancelar", Session["Usuario"].ToString(), ConsultaSQL(Instruccion));
                }
                else if (Estado == "Facturado")
                {
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " SET EstadoDocumento='Cancelado' WHERE Id=" + IdDocumento;
                    Consultar.RegistroModificado(Instruccion);

                    Actividad.Agregar(IdDocumento, Listado, "Cancelar", Session["Usuario"].ToString(), ConsultaSQL(Instruccion));
                }
                else if (Estado == "Cancelado")
                {
                    // A document that is already cancelled sets this message, but the method does
                    // not return. The Factura or Credito reversal below still runs.
                    Error = "Este documento ya esta cancelado.";
                }

                // For an invoice, every sale whose Grupo is this invoice Id has its applied credit
                // notes and payment amounts-in-words recalculated, and empty payments are removed.
                if (Listado == "Factura")
                {
                    clsDocumentos Documento = new clsDocumentos();

                    DataTable Tabla = Documento.Listar("Grupo=" + IdDocumento, 0, "documentoVenta", "");

                    for (int i = 0; i < Tabla.Rows.Count; i++)
                    {
                        String IdVenta = Tabla.Rows[i]["Id"].ToString();

                        // SQL Server evaluates every SET expression with the values from before
                        // the update, so the Saldo CASE sees the original Abonos. Example: Abonos
                        // 50 and Vale 30 give Abonos 20 and Saldo +30; Abonos 20 and Vale 30 give
                        // Abonos 0 and Saldo +20.
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentodevolucion SET EstadoDocumento='', Abonos = CASE WHEN Abonos < Vale THEN 0 ELSE Abonos-Vale END, Saldo = CASE WHEN Abonos < Vale THEN Saldo+Abonos ELSE Saldo+Vale END FROM " + Session["Rfc"] + Session["Sucursal"] + "documentodevolucion d JOIN " + Session["Rfc"] + Session["Sucursal"] + "cobros c ON d.Id = c.IdCredito WHERE IdCuenta=" + IdVenta;
                        Consultar.RegistroModificado(Instruccion);

                        Instruccion = "SELECT AbonoTotal FROM " + Session["Rfc"] + Session["Sucursal"] + "cobros WHERE IdCuenta=" + IdVenta;
                        String Total = Consultar.DatoTablas(Instruccion);
                        if (Total != "Error")
                        {
                            // The amount in words is rebuilt from the stored AbonoTotal, with no
                            // currency passed.
                            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "cobros SET AbonoTotalLetra='" + Consultar.CantidadEnLetra(Convert.ToDouble(Total), "") + "' WHERE IdCuenta=" + IdVenta;
                            Consultar.RegistroModificado(Instruccion);
                        }

                        // Payments whose total has dropped to zero or below are deleted.
                        Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "cobros WHERE AbonoTotal<=0 AND IdCuenta=" + IdVenta;
                        Consultar.RegistroModificado(Instruccion);
                    }
                }
                else if (Listado == "Credito")
                {
                    // For a credit note, the reversal runs only when a return document grouped
                    // under this Id exists.
                    if (IdCredito != "Error")
                    {
                        // The sales paid with this credit get their Abonos and Saldo restored by
                        // each payment's Vale, using the same pre-update CASE rule as the invoice
                        // branch.
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoventa SET Abonos = CASE WHEN Abonos < Vale THEN 0 ELSE Abonos-Vale END, Saldo = CASE WHEN Abonos < Vale THEN Saldo+Abonos ELSE Saldo+Vale END FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoventa d JOIN " + Session["Rfc"] + Session["Sucursal"] + "cobros c ON d.Id = c.IdCuenta WHERE IdCredito=" + IdCredito;
                        Consultar.RegistroModificado(Instruccion);

                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "cobros SET AbonoTotal=AbonoTotal-Vale,Vale=0 WHERE IdCredito=" + IdCredito;
                        Consultar.RegistroModificado(Instruccion);

                        String Total = Consultar.DatoTablas("SELECT AbonoTotal FROM " + Session["Rfc"] + Session["Sucursal"] + "cobros WHERE IdCredito=" + IdCredito);
                        if (Total != "Error")
                        {
                            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "cobros SET AbonoTotalLetra='" + Consultar.CantidadEnLetra(Convert.ToDouble(Total), "") + "' WHERE IdCredito=" + IdCredito;
                            Consultar.RegistroModificado(Instruccion);
                        }

                        Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "cobros WHERE AbonoTotal<=0 AND IdCredito=" + IdCredito;
                        Consultar.RegistroModificado(Instruccion);
                    }

                    // The return document is marked "Cancelado" even when IdCredito was "Error",
                    // in which case the statement matches no return row.
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoDevolucion SET EstadoDocumento='Cancelado' WHERE Grupo=" + IdDocumento;
                    Consultar.RegistroModificado(Instruccion);
                }
                // Any other state, including "" or "Error", means the document was never stamped
                // or invoiced, so the header and its lines are deleted instead of marked.
                if (Estado != "Timbrado" && Estado != "Facturado" && Estado != "Cancelado")
                {
                    Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "documento" + Listado + " WHERE Id=" + IdDocumento;
                    Consultar.RegistroModificado(Instruccion);

                    Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "desglose" + Listado + " WHERE IdDocumento=" + IdDocumento;
                    Consultar.RegistroModificado(Instruccion);
                }

            }
            catch { }
        }

        /// <summary>
        /// Lists rows of the Documento table, newest Id first, optionally filtered by a raw WHERE
        /// fragment and limited in count.
        /// </summary>
        public DataTable Listar(String Condicion, int Limite, String Documento)
        {
            // The configured field list is placed straight after "SELECT Id ", so it must be empty
            // or start with a comma, for example ",Serie,Folio".
            Instruccion = Consultar.DatoConfiguracion("CamposListadoFacturas");
            Instruccion = "SELECT Id " + Instruccion + " FROM " + Session["Rfc"] + Session["Sucursal"] + Documento;

            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }

            Instruccion += " ORDER BY Id DESC ";

            // A Limite of 0 or less adds no limit clause.
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try
            {
                return Consultar.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                // Rethrowing keeps only the message text; the original exception type and stack
                // are lost.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Removes every single quote. The result is only used as log text, as in Agregar and
        /// Eliminar.
        /// </summary>
        public String ConsultaSQL(String Instruccion = "")
        {
            return Instruccion.Replace("'", "");
        }

        /// <summary>
        /// Creates a new DocAux work table for today and returns its full name, prefixed with the
        /// session's Rfc and Sucursal values, or "" if creation reports nothing. Before that, it
        /// drops every DocAux table of this company and branch whose name does not carry today's
        /// date.
        /// </summary>
        public String CrearTablaDocumento()
        {
            String Instruccion, Buscar, Tabla;
            int Id;
            DataTable Tabla1 = new DataTable();

            // Tables whose names lack today's date stamp are selected here for dropping in the
            // loop below.
            Instruccion = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME LIKE '" + Session["Rfc"] + Session["Sucursal"] + "DocAux%' AND TABLE_NAME NOT LIKE '%" + Consultar.Fecha().ToString("yyyy_MM_dd") + "%'";
            // The three-digit, zero-padded suffix makes descending name order put today's highest
            // counter first.
            Buscar = "SELECT TOP 1 TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME LIKE '" + Session["Rfc"] + Session["Sucursal"] + "DocAux_" + Consultar.Fecha().ToString("yyyy_MM_dd") + "%' ORDER BY TABLE_NAME DESC";
            try
            {
                Tabla1 = Consultar.RegistroConsultado(Instruccion);
                foreach (DataRow Registro in Tabla1.Rows)
                {
                    Consultar.RegistroModificado("DROP TABLE " + Registro["TABLE_NAME"].ToString());
                }

                Tabla1 = Consultar.RegistroConsultado(Buscar);
                if (Tabla1.Rows.Count > 0)
                {
                    Tabla = Tabla1.Rows[0]["TABLE_NAME"].ToString();
                    // Example: a suffix of "007" becomes 8, then "008". A suffix of "012" becomes
                    // "013". At "999" the text "001000" is cut to its last three characters,
                    // "000".
                    Id = Convert.ToInt32(Tabla.Substring(Tabla.Length - 3, 3));
                    Id++;
                    Tabla = "00" + Id.ToString();
                    Tabla = Tabla.Substring(Tabla.Length - 3, 3);
                }
                else
                {
                    // The first table of the day gets the suffix "001".
                    Tabla = "001";
                }

                Tabla = "DocAux_" + Consultar.Fecha().ToString("yyyy_MM_dd") + "_" + Tabla;

                // Id is an identity key, and Folio groups the lines of one pending document. The
                // amount columns default to 0, and IdDocumento defaults to 0 for lines not taken
                // from an existing note.
                Instruccion = "CREATE TABLE [dbo].[" + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + Tabla + "](" +
                "[Id] [int] IDENTITY(1,1) NOT NULL," + 
                "[Folio][int] NOT NULL," +
                "[IdArticulo] [int] NOT NULL," +
                "[NoIdentificacion] [nvarchar](100) NOT NULL DEFAULT ''," +
                "[Descripcion] [nvarchar](500) NOT NULL DEFAULT ''," +
                "[Cantidad] [decimal](18, 4) NOT NULL DEFAULT 1," +
                "[ValorUnitario] [money] NOT NULL DEFAULT 0," +
                "[Descuento] [money] NOT NULL DEFAULT 0," +
                "[Ieps] [decimal](18, 4) NOT NULL DEFAULT 0," +
                "[Iva] [decimal](18, 4) NOT NULL DEFAULT 0,"+
                "[Retencion] [decimal](18, 4) NOT NULL DEFAULT 0,"+
                "[Isr] [decimal](18, 4) NOT NULL DEFAULT 0," +
                "[SubImporte] [money] NOT NULL DEFAULT 0,"+
                "[Descuentos] [money] NOT NULL DEFAULT 0,"+
                "[Importe] [money] NOT NULL DEFAULT 0,"+
                "[IepsTotal] [money] NOT NULL DEFAULT 0,"+
                "[IvaTotal] [money] NOT NULL DEFAULT 0,"+
                "[RetencionTotal] [money] NOT NULL DEFAULT 0,"+
                "[IsrTotal] [money] NOT NULL DEFAULT 0,"+
                "[Total] [money] NOT NULL DEFAULT 0,"+
                "[UnidadMedida] [nvarchar](15) NOT NULL DEFAULT '',"+
                "[IdDocumento] [int] NOT NULL DEFAULT 0, CONSTRAINT [PK_" + Session["Rfc"] + Session["Sucursal"] + Tabla + "] PRIMARY KEY CLUSTERED"+
                "([Id] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]";

                // A non-empty result from RegistroModificado counts as success.
                if (Consultar.RegistroModificado(Instruccion, Tabla) != "")
                {
                    return Session["Rfc"].ToString() + Session["Sucursal"].ToString() + Tabla;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns the next folio for "documento" + Listado. Any exception gives back "1" instead
        /// of an error.
        /// </summary>
        public String FolioDocumento(String Listado)
        {
            String Folio;
            clsFolios ClaseFolios = new clsFolios();
            try
            {
                Folio = ClaseFolios.FolioDocumento("documento" + Listado, "");
                return Folio;
            }
            catch { return "1"; }
        }

        /// <summary>
        /// Returns the serie for "documento" + Listado. Any exception gives back "1".
        /// </summary>
        public String SerieDocumento(String Listado)
        {
            String Serie;
            clsFolios ClaseFolios = new clsFolios();
            try
            {
                Serie = ClaseFolios.SerieDocumento("documento" + Listado);
                return Serie;
            }
            catch { return "1"; }
        }

        /// <summary>
        /// Lists the lines of one work-table folio, with an optional extra AND condition and an
        /// optional row limit.
        /// </summary>
        public DataTable ListarArticulo(String Tabla, String Folio, String Condicion = "", int Limite = 0)
        {
            Instruccion = "SELECT Id,Descripcion,Cantidad,ValorUnitario,Descuento,Iva,Total FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Folio=" + Folio;

            if (Condicion != "")
            {
                Instruccion = Instruccion + " AND " + Condicion;
            }

            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try
            {
                return Consultar.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Validates a single line before it is added. The description must be non-empty, and when
        /// inventory is updated the stock must cover Cantidad. Returns "Correcto" or the first
        /// message.
        /// </summary>
        public String ComprobarArticulo(String Descripcion, String Cantidad, String IdArticulo, Boolean ActualizarInventario)
        {
            String MensajeExistencias = "";

            if (Descripcion == "")
                return "Es necesario indicar una ''Descripcion'' del Articulo o Servicio.";

            if (ActualizarInventario)
            {
                MensajeExistencias = ComprobarExistenciasArticulo(Cantidad, IdArticulo);
                if (MensajeExistencias != "")
                    return MensajeExistencias;
            }

            return "Correcto";
        }

        /// <summary>
        /// Inserts one line into the work table and then recalculates every line of the same folio.
        /// Returns RegistroModificado's message, or "" with Error set if either step throws.
        /// </summary>
        public String AgregarArticulo(out String Error, String Tabla, String FolioAux, int IdArticulo, String NoIdentificacion, String Descripcion, decimal Cantidad, Double ValorUnitario,
        Double Descuento, decimal Iva, decimal Retencion, decimal Ieps, decimal Isr, String UnidadMedida, String FormaDescuento, String DesglosePrecio)
        {
            Error = "";
            Instruccion = "INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + Tabla + " (Folio, IdArticulo,NoIdentificacion,Descripcion,Cantidad,ValorUnitario,Descuento,Ieps,Iva,Retencion,Isr,UnidadMedida) VALUES (" + FolioAux + "," + IdArticulo + ",@NoIdentificacion,@Descripcion," + Cantidad + "," + ValorUnitario + "," + Descuento + "," + Ieps + "," + Iva + "," + Retencion + "," + Isr + ",@UnidadMedida)";
            try
            {
                String Mensaje = Consultar.RegistroModificado(Instruccion, "", new SqlParameter("@NoIdentificacion", NoIdentificacion), new SqlParameter("@Descripcion", Descripcion), new SqlParameter("@UnidadMedida", UnidadMedida));
                // Recalculation covers all rows with this Folio, not only the new one, so every
                // line is recomputed with the current DesglosePrecio and FormaDescuento.
                CalcularImportes(Tabla, FolioAux, DesglosePrecio, FormaDescuento);

                return Mensaje;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                return "";
            }
            finally { }
        }

        /// <summary>
        /// Deletes one line. The Folio condition keeps a stray Id from removing a line of another
        /// folio. The remaining lines are not recalculated.
        /// </summary>
        public void EliminarArticulo(String Tabla, String Folio, String Id)
        {
            Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Id=" + Id + " AND Folio=" + Folio;
            try
            {
                Consultar.RegistroModificado(Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }

        /// <summary>
        /// Recomputes the derived columns of every line in a folio, one UPDATE per step, because
        /// each step reads the columns written by the steps before it. Errors are swallowed, which
        /// can leave some columns updated and others not.
        /// </summary>
        public void CalcularImportes(String Tabla, String Folio, String Desglosar, String TipoDescuento = "Porcentaje")
        {
            // When the setting equals "Redondeo", the amounts are stored without ROUND. Any other
            // value rounds every step to two decimals.
            String Calcular = Consultar.DatoConfiguracion("CalculoFactura");
            try
            {
                if (Calcular == "Redondeo")
                {
                    // Order: SubImporte, then Descuentos, then Importe, then the taxes, then
                    // Total.
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET SubImporte=(Cantidad*ValorUnitario) WHERE Folio=" + Folio;
                    Consultar.RegistroModificado(Instruccion);

                    // "Porcentaje" treats Descuento as a percent of SubImporte. Any other
                    // TipoDescuento uses it as a fixed amount per line.
                    if (TipoDescuento == "Porcentaje")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Descuentos=((SubImporte*Descuento)/100) WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);
                    }
                    else
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Descuentos=Descuento WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);
                    }

                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Importe=SubImporte-Descuentos WHERE Folio=" + Folio;
                    Consultar.RegistroModificado(Instruccion);

                    // An empty Desglosar zeroes every tax total, so Total equals Importe.
                    if (Desglosar == "")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET IepsTotal=0,RetencionTotal=0,IsrTotal=0 WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);

                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET IvaTotal=0 WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);
                    }
                    else
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET IepsTotal=((Importe*Ieps)/100),RetencionTotal=((Importe*Retencion)/100),IsrTotal=((Importe*Isr)/100) WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);

                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET IvaTotal=(((Importe+IepsTotal)*Iva)/100) WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);
                    }

                    // Example: Cantidad 2, ValorUnitario 50, 10% discount, Ieps 8 and Iva 16 give
                    // SubImporte 100, Descuentos 10 and Importe 90. IepsTotal is 7.2 and IvaTotal
                    // is 15.552, so Total is 112.752 in this branch.
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Total=Importe + IepsTotal + IvaTotal - RetencionTotal - IsrTotal WHERE Folio=" + Folio;
                    Consultar.RegistroModificado(Instruccion);

                }
                else
                {
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET SubImporte=ROUND(Cantidad*ValorUnitario,2) WHERE Folio=" + Folio;
                    Consultar.RegistroModificado(Instruccion);

                    if (TipoDescuento == "Porcentaje")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Descuentos=ROUND((SubImporte*Descuento)/100,2) WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);
                    }
                    else
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Descuentos=ROUND(Descuento,2) WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);
                    }

                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Importe=SubImporte-Descuentos WHERE Folio=" + Folio;
                    Consultar.RegistroModificado(Instruccion);

                    if (Desglosar == "")
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET IepsTotal=0,RetencionTotal=0,IsrTotal=0 WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);

                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET IvaTotal=0 WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);
                    }
                    else
                    {
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET IepsTotal=ROUND((Importe*Ieps)/100,2),RetencionTotal=ROUND((Importe*Retencion)/100,2),IsrTotal=ROUND((Importe*Isr)/100,2) WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);

                        // With rounding, the same example gives an IvaTotal of 15.55 and a Total
                        // of 112.75.
                        Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET IvaTotal=ROUND(((Importe+IepsTotal)*Iva)/100,2) WHERE Folio=" + Folio;
                        Consultar.RegistroModificado(Instruccion);
                    }

                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET Total=Importe + IepsTotal + IvaTotal - RetencionTotal - IsrTotal WHERE Folio=" + Folio;
                    Consultar.RegistroModificado(Instruccion);
                }
            }
            catch { }
            finally { }
        }

        /// <summary>
        /// Returns one row of sums for the folio. Trasladados combine IEPS and IVA, retenidos
        /// combine the withholding and ISR, and Articulos is the total quantity. A folio with no
        /// lines gives a single row of NULLs.
        /// </summary>
        public DataTable CalcularTotales(String Tabla, String Folio)
        {
            Instruccion = "SELECT SUM(SubImporte) AS Importes,SUM(Descuentos) AS Descuento,SUM(Importe) AS Subtotal,SUM(IepsTotal+IvaTotal) AS ImpuestosTrasladados,SUM(RetencionTotal+IsrTotal) AS ImpuestosRetenidos,SUM(Total) AS Total,SUM(Cantidad) AS Articulos FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Folio=" + Folio;
            try
            {
                return Consultar.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }

        /// <summary>
        /// Returns one row per tax and rate. The IVA rows use Importe plus IepsTotal as their base
        /// and, unlike the other three groups, include 0% rates. UNION removes rows that are exact
        /// duplicates.
        /// </summary>
        public DataTable CalcularImpuestos(String Tabla, String Folio)
        {
            Instruccion = "SELECT 'Trasladado' AS TipoImpuesto,'IEPS' AS Impuesto,Ieps AS Tasa,SUM(Importe) AS Importe,SUM(IepsTotal) AS TotalImpuestos FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Ieps>0 AND Folio=" + Folio + " GROUP BY Ieps UNION SELECT 'Trasladado' AS TipoImpuesto,'IVA' AS Impuesto,Iva AS Tasa,SUM(IepsTotal+Importe) AS Importe,SUM(IvaTotal) AS TotalImpuestos FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Folio=" + Folio + " GROUP BY Iva UNION SELECT 'Retenido' AS TipoImpuesto,'IVA' AS Impuesto,Retencion AS Tasa,SUM(Importe) AS Importe,SUM(RetencionTotal) AS TotalImpuestos FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Retencion>0 AND Folio=" + Folio + "  GROUP BY Retencion UNION SELECT 'Retenido' AS TipoImpuesto,'ISR' AS Impuesto,Isr AS Tasa,SUM(Importe) AS Importe,SUM(IsrTotal) AS TotalImpuestos FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Isr>0  AND Folio=" + Folio + " GROUP BY Isr";
            try
            {
                return Consultar.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }

        /// <summary>
        /// Reads the approved folio range from the company's CadenaAprobacion and checks Folio
        /// against it, both ends included. Both bounds default to 1 when the text has too few
        /// fields.
        /// </summary>
        protected Boolean ValidarFolio(int Folio, out int FolioInicial, out int FolioFinal)
        {
            int Secuencia = 0;
            String FolioNuevo = "";

            FolioInicial = 1;
            FolioFinal = 1;
            DataTable TablaAprobacion = Consultar.DatosEmpresa("");


            // Fields end at each "|". The sixth field sets FolioInicial and the seventh sets
            // FolioFinal. Example: "a|b|c|d|e|100|200|" gives a range of 100 to 200. Text after
            // the last "|" is never used.
            String Tex = TablaAprobacion.Rows[0]["CadenaAprobacion"].ToString();
            for (int i = 0; i < Tex.Length; i++)
            {
                if (Tex.Substring(i, 1) == "|")
                {
                    if (Secuencia == 5) FolioInicial = Convert.ToInt16(FolioNuevo);
                    if (Secuencia == 6) FolioFinal = Convert.ToInt16(FolioNuevo);
                    Secuencia++;
                    FolioNuevo = "";
                }
                else
                {
                    FolioNuevo += Tex.Substring(i, 1);
                }
            }

            // Example: with a range of 100 to 200, the folios 100 and 200 pass and 201 fails.
            if (Folio < FolioInicial || Folio > FolioFinal)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns the client Id shared by every note in the work folio. If any note has a
        /// different receiver name, it returns "Mostrador". An empty folio throws at Rows[0].
        /// </summary>
        public String IdCliente(String TablaTemp, String FolioTemp)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();

            Instruccion = "SELECT IdDocumento FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + TablaTemp + " WHERE Folio=" + FolioTemp;
            DataTable Tabla = Consultar.RegistroConsultado(Instruccion);

            for (int i = 0; i < Tabla.Rows.Count; i++)
            {
                // Each note's receiver name is compared with the first note's, two lookups per
                // row.
                if (Consultar.DatoTablas("SELECT RazonSocialReceptor FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentoVenta WHERE Id=" + Tabla.Rows[0]["IdDocumento"]) != Consultar.DatoTablas("SELECT RazonSocialReceptor FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentoVenta WHERE Id=" + Tabla.Rows[i]["IdDocumento"]))
                    return "Mostrador";
            }

            // The client is found by exact name match against the first note's receiver name.
            return Consultar.DatoTablas("SELECT Id FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "clientes WHERE RazonSocial='" + Consultar.DatoTablas("SELECT RazonSocialReceptor FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentoVenta WHERE Id=" + Tabla.Rows[0]["IdDocumento"]) + "'");
        }

        /// <summary>
        /// Sets EstadoDocumento of every sale note referenced by the work folio to Estado. Reading
        /// Rows[0] makes an empty folio throw before any update.
        /// </summary>
        public void EstadoFacturarNotas(String TablaTemp, String FolioTemp, String Estado)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();
            String IdDocumento;

            Instruccion = "SELECT IdDocumento FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + TablaTemp + " WHERE Folio=" + FolioTemp;
            DataTable Tabla = Consultar.RegistroConsultado(Instruccion);
            IdDocumento = Tabla.Rows[0]["IdDocumento"].ToString();

            for (int i = 0; i < Tabla.Rows.Count; i++)
            {
                Instruccion = "UPDATE " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentoventa SET EstadoDocumento ='" + Estado + "' WHERE Id=" + Tabla.Rows[i]["IdDocumento"];
                Consultar.RegistroModificado(Instruccion);
            }
        }

        /// <summary>
        /// Inserts a line whose amounts are already computed, linked to its source note through
        /// IdDocumento. No recalculation follows, and any exception is swallowed.
        /// </summary>
        public void AgregarArticuloNota(String Tabla, String Folio, int IdArticulo, String NoIdentificacion, String Descripcion, decimal Cantidad, Double ValorUnitario, Double Descuento,
        decimal Iva, decimal Retencion, decimal Ieps, decimal Isr, Double SubImporte, Double Descuentos, Double Importe, Double Total, String UnidadMedida, int IdDocumento)
        {
            Instruccion = "INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + Tabla + " (Folio, IdArticulo,NoIdentificacion,Descripcion,Cantidad,ValorUnitario,Descuento,Ieps,Iva,Retencion,Isr,SubImporte,Descuentos,Importe,Total,UnidadMedida,IdDocumento) VALUES (" + Folio + "," + IdArticulo + ",'" + NoIdentificacion + "','" + Descripcion + "'," + Cantidad + "," + ValorUnitario + "," + Descuento + "," + Ieps + "," + Iva + "," + Retencion + "," + Isr + "," + SubImporte + "," + Descuentos + "," + Importe + "," + Total + ",'" + UnidadMedida + "'," + IdDocumento + ")";
            try
            {
                String Mensaje = Consultar.RegistroModificado(Instruccion);
            }
            catch { }
            finally { }
        }

        /// <summary>
        /// Links every note in the work folio to the invoice IdFactura through Grupo. Only notes
        /// with an empty state get the text "Facturado" plus serie and folio.
        /// </summary>
        public void NotasFacturadas(String TablaTemp, String FolioTemp, String Folio, String Serie, String IdFactura)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();
            String Estado;
            String Grupo = "Facturado " + Serie + Folio;

            Instruccion = "SELECT IdDocumento FROM " + Session["Rfc"] + Session["Sucursal"] + TablaTemp + " WHERE Folio=" + FolioTemp;
            DataTable Tabla = Consultar.RegistroConsultado(Instruccion);

            for (int i = 0; i < Tabla.Rows.Count; i++)
            {
                Estado = Consultar.DatoTablas("SELECT EstadoDocumento FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoventa WHERE Id=" + Tabla.Rows[i]["IdDocumento"]);

                // Notes that already have a state keep it, but their Grupo is still overwritten
                // below.
                if (Estado == "")
                {
                    Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoventa SET EstadoDocumento=@Grupo WHERE Id=" + Tabla.Rows[i]["IdDocumento"];
                    Consultar.RegistroModificado(Instruccion, "documentoventa", new SqlParameter("@Grupo", Grupo));
                }

                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoventa SET Grupo=" + IdFactura + " WHERE Id=" + Tabla.Rows[i]["IdDocumento"];
                Consultar.RegistroModificado(Instruccion, "documentoventa");
            }
        }

        /// <summary>
        /// Returns the discount type shared by every note in the work folio, or "Dinero" when they
        /// differ. An empty folio throws at Rows[0].
        /// </summary>
        public String TipoDescuento(String TablaTemp, String FolioTemp)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();

            Instruccion = "SELECT IdDocumento FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + TablaTemp + " WHERE Folio=" + FolioTemp;
            DataTable Tabla = Consultar.RegistroConsultado(Instruccion);

            for (int i = 0; i < Tabla.Rows.Count; i++)
            {
                if (Consultar.DatoTablas("SELECT TipoDescuento FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentoVenta WHERE Id=" + Tabla.Rows[0]["IdDocumento"]) != Consultar.DatoTablas("SELECT TipoDescuento FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentoVenta WHERE Id=" + Tabla.Rows[i]["IdDocumento"]))
                    return "Dinero";
            }

            return Consultar.DatoTablas("SELECT TipoDescuento FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentoVenta WHERE Id=" + Tabla.Rows[0]["IdDocumento"]);
        }

        /// <summary>
        /// Passes each note of the work folio, together with the invoice Id, to
        /// clsDocumentos.GuardarGrupo, one call per row.
        /// </summary>
        public void GuardarGrupo(String TablaTemp, String FolioTemp, String IdFactura)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();
            clsDocumentos Doc = new clsDocumentos();

            Instruccion = "SELECT IdDocumento FROM " + Session["Rfc"].ToString() + Session["Sucursal"].ToString() + TablaTemp + " WHERE Folio=" + FolioTemp;
            DataTable Tabla = Consultar.RegistroConsultado(Instruccion);

            for (int i = 0; i < Tabla.Rows.Count; i++)
            {
                Doc.GuardarGrupo("Factura", IdFactura, Tabla.Rows[i]["IdDocumento"].ToString());
            }
        }

        /// <summary>
        /// Lists the client's sales with a positive balance that are not cancelled and belong to an
        /// invoice. Each row joins the sale folio, the invoice serie and folio, and the balance
        /// into Informacion.
        /// </summary>
        public DataTable ListarNotasCredito(String IdCliente)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();
            DataTable Tabla = new DataTable();
            Instruccion = "SELECT F.Id, V.Id AS IdVenta, ( V.Folio + ' - Factura ' + F.Serie + F.Folio + ' - ' + CAST(V.Saldo AS VARCHAR(15)))AS Informacion FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoVenta V INNER JOIN " + Session["Rfc"] + Session["Sucursal"] + "documentoFactura F ON V.Grupo=F.Id WHERE V.IdReceptor=" + IdCliente + " AND V.Saldo>0 AND V.EstadoDocumento <> 'Cancelado'";
            try
            {
                Tabla = Consultar.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
            return Tabla;
        }

        /// <summary>
        /// Returns every column of the row with this Id from the named table.
        /// </summary>
        public DataTable Seleccionar(String Id, String Tabla)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();
            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Id = " + Id;
            try
            {
                return Consultar.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }

        /// <summary>
        /// When VerificarExistencias is "verdadero", it compares each work-folio line with the
        /// article's stock. Returns "" when stock is enough or the check is off.
        /// </summary>
        public String ComprobarExistencias(String FolioTemporal)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();
            DataTable Tabla = new DataTable();
            String MensajeExistencias = "";
            String VerificarExistencias = Consultar.DatoConfiguracion("VerificarExistencias");
            String Existencias = "";

            if (VerificarExistencias == "verdadero")
            {
                // Lines are read from the documentoaux table for this folio.
                Tabla = Consultar.RegistroConsultado("SELECT * FROM [Tabla]documentoaux WHERE Folio=" + FolioTemporal);
                for (int i = 0; i < Tabla.Rows.Count; i++)
                {
                    Existencias = Consultar.DatoTablas("SELECT Existencias FROM [Tabla]articulos WHERE Id=" + Tabla.Rows[i]["IdArticulo"].ToString());

                    // Example: stock 3 against Cantidad 5 adds "Solo tiene 3 existencias de" plus
                    // the description and "<br>". Each short line adds its own entry.
                    if (Convert.ToDouble(Existencias) < Convert.ToDouble(Tabla.Rows[i]["Cantidad"].ToString()))
                        MensajeExistencias += "Solo tiene " + Existencias + " existencias de " + Tabla.Rows[i]["Descripcion"].ToString() + "<br>";
                }
            }
            return MensajeExistencias;
        }

        /// <summary>
        /// Single-article stock check under the same setting. Returns "" or one message, and equal
        /// stock passes.
        /// </summary>
        public String ComprobarExistenciasArticulo(String Cantidad, String IdArticulo)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();
            String MensajeExistencias = "";
            String Existencias;

            String VerificarExistencias = Consultar.DatoConfiguracion("VerificarExistencias");

            if (VerificarExistencias == "verdadero")
            {
                Existencias = Consultar.DatoTablas("SELECT Existencias FROM [Tabla]articulos WHERE Id=" + IdArticulo);
                if (Convert.ToDouble(Existencias) < Convert.ToDouble(Cantidad))
                    MensajeExistencias = "Solo tiene " + Existencias + " existencias de este articulo";
            }
            return MensajeExistencias;
        }

        /// <summary>
        /// Turns tax-included unit prices into net prices, removing IVA first and then IEPS, and
        /// writes the result back row by row.
        /// </summary>
        public void DesglosarImpuestos(String FolioTemp, String NombreTabla)
        {
            clsAccesoDatos Consultar = new clsAccesoDatos();
            Decimal CalculoTotal, CalculoUnitario, ValorDecimal;
            DataTable Tabla = Consultar.RegistroConsultado("SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + NombreTabla + " WHERE Folio=" + FolioTemp);
            for (int i = 0; i < Tabla.Rows.Count; i++)
            {
                // Example: ValorUnitario 125.28 with Iva 16 gives 108, and Ieps 8 then gives 100.
                // With Ieps 0 the second division leaves the value unchanged.
                CalculoTotal = Convert.ToDecimal(Tabla.Rows[i]["ValorUnitario"]) / (Convert.ToDecimal(Tabla.Rows[i]["Iva"]) / 100 + 1);
                CalculoUnitario = CalculoTotal / (Convert.ToDecimal(Tabla.Rows[i]["Ieps"]) / 100 + 1);
                // The net price is rounded to four decimals before it is stored. Derived columns
                // are not recalculated here.
                ValorDecimal = decimal.Round(CalculoUnitario, 4);
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + NombreTabla + " SET ValorUnitario=" + ValorDecimal + " WHERE Id=" + Tabla.Rows[i]["Id"];
                Consultar.RegistroModificado(Instruccion);
            }
        }
    }
}

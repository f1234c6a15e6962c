using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static BririRen.Tests.ClienteWeb;

namespace BririRen.Tests
{
    // Cajas, cobros y pagos, cancelaciones, corte de caja, mostrar e imprimir documentos, formatos de impresion.
    [Collection("Programa")]
    public class DocumentosCajaTests
    {
        readonly Programa P;
        public DocumentosCajaTests(Programa P) { this.P = P; }

        // El pulso que abre el cajon (ESC p 0 25 250), tal como llega a la impresora
        const string Cajon = "\x1bp\0\x19\xfa";
        /// <summary>
        /// ISO-8859-1 maps each byte 0–255 to the char with the same code, so the drawer pulse and
        /// the ticket text read back byte for byte for comparison.
        /// </summary>
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        [Fact]
        public void AbrirCajaDesdeElInicioLaListaActivaEnCorte()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Assert.DoesNotContain("BtnAbrirCaja", c.Get("sistema/index.aspx").Html); // sin el permiso CrearCaja
            // The printer must point at the file before the box is opened, because opening the box
            // sends the drawer pulse there.
            string Impresora = Conceder(c, Usuario);
            var p = c.Post(c.Get("sistema/index.aspx"), "BtnAbrirCaja", D("TxtSaldoInicial", "500", "TxtCajaChica", "100"));
            Assert.Equal("Caja 1 abierta.", p.Etiqueta("LblCaja"));
            // Right after opening, the file holds only the drawer pulse and no ticket text.
            Assert.Equal(Cajon, Latin1.GetString(File.ReadAllBytes(Impresora)));
            var l = c.Get("sistema/listados.aspx?listado=Corte");
            // Row "<td>1</td>" is box 1, which is still open here, so choosing it for a cut is
            // refused.
            var s = c.Post(l, EnFila(l, "<td>1</td>", "BtnSeleccionar"));
            Assert.Equal("Esta caja esta activa", s.Etiqueta("LblError"));
        }

        [Fact]
        public void CobrarParteDeUnaVentaRegistraElCobroBajaElSaldoEImprimeElTicket()
        {
            string Usuario, Impresora;
            var c = Preparar(out Usuario, out Impresora);
            // The ticket lines must exist before the payment so that they are printed with it. Row
            // 1 is the title and row 2 is the amount paid.
            LineaTicket(c, "cobro", "Texto", "COBRO EN CAJA", "1");
            LineaTicket(c, "cobro", "Campo", "AbonoTotal", "2");
            Importar(c, "Venta", "V100", 100m);
            Assert.Contains("100.0000", Fila(c.Get("sistema/listados.aspx?listado=Cobrar"), "V100"));
            // Pays 40 of 100 in cash with printing on, which leaves a balance of 60.
            var p = Cobrar(c, "Cobrar", "V100", "40", true);
            Assert.True(string.IsNullOrEmpty(p.Etiqueta("LblError")), p.Etiqueta("LblError"));
            Assert.Contains("60.0000", Fila(p, "V100"));
            var Cobros = c.Post(p, "BtnCobro");
            Assert.Contains("listado=Cobro", Cobros.Url);
            Assert.Contains("40.0000", Fila(Cobros, "V100"));
            string Ticket = Latin1.GetString(File.ReadAllBytes(Impresora));
            // The payment ticket starts with the drawer pulse, then prints its lines in row order.
            // The amount has two decimals, so 40 prints as "40.00".
            Assert.Contains(Cajon + "COBRO EN CAJA\n40.00\n", Ticket);
            var l = c.Get("sistema/listados.aspx?listado=Cobrar");
            // Paying 100 by card against the remaining 60 would need 40 in change, so it is
            // rejected and the balance stays at 60.
            var t = c.Post(c.Post(l, EnFila(l, "V100", "BtnSeleccionar")), "BtnTarjeta", D("TxtEfectivoRecibido", "100", "ChkImprimirCobros", null));
            Assert.Equal("El saldo de la cuenta a la que quiere abonar es menor.", t.Etiqueta("LblError")); // la tarjeta no da cambio
            Assert.Contains("60.0000", Fila(c.Get("sistema/listados.aspx?listado=Cobrar"), "V100"));
        }

        [Fact]
        public void CobrarBuscaYPaginaIdaYVuelta()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            // Eleven sales, V10 to V20, is one more than the ten expected on a page, so a second
            // page exists.
            for (int i = 10; i <= 20; i++)
                Importar(c, "Venta", "V" + i, 10m);
            var l = c.Post(c.Get("sistema/listados.aspx?listado=Cobrar"), "BtnBuscar", D("TxtBuscar", "Cliente"));
            // This is the grid's postback target. The quote before it may come raw or HTML-encoded
            // as &#39;.
            string Grilla = Regex.Match(l.Html, "__doPostBack\\((?:'|&#39;)([^'&]*\\$GrillaListado)").Groups[1].Value;
            // Goes to page 2 and back to page 1. The search for "Cliente" matches all eleven
            // sales, so page 1 must again show ten of them.
            l = c.Post(c.Post(l, Grilla, null, null, "Page$2"), Grilla, null, null, "Page$1");
            // Distinct, so a name that appears more than once in a row counts once.
            Assert.Equal(10, Regex.Matches(l.Html, "Cliente de V\\d+").Cast<Match>().Select(m => m.Value).Distinct().Count());
        }

        [Fact]
        public void CancelarElCobroDevuelveElSaldo()
        {
            string Usuario, Impresora;
            var c = Preparar(out Usuario, out Impresora);
            Importar(c, "Venta", "V200", 100m);
            // Paying 150 against a balance of 100 applies 100 and gives back 50.
            var Cobros = c.Post(Cobrar(c, "Cobrar", "V200", "150", false), "BtnCobro"); // 100 del saldo y 50 de cambio
            // Deletes the payment from the Cobro list and confirms it with BtnSi.
            var s = c.Post(c.Post(Cobros, EnFila(Cobros, "V200", "BtnBorrar")), "BtnSi");
            Assert.Null(Fila(s, "V200"));
            var r = c.Post(s, "BtnCobrar");
            Assert.Contains("listado=Cobrar", r.Url);
            // After the cancel, the row reads total 100, payments 0 and balance 100 again.
            Assert.Contains("<td>100.0000</td><td>0.0000</td><td>100.0000</td>", Fila(r, "V200"));
        }

        [Fact]
        public void PagarParteDeUnaCompraYCancelarElPagoDevuelveElSaldo()
        {
            string Usuario, Impresora;
            var c = Preparar(out Usuario, out Impresora);
            Importar(c, "Compra", "C100", 80m);
            // Pays 30 of 80, which leaves 50.
            var p = Cobrar(c, "Pagar", "C100", "30", false);
            Assert.Contains("50.0000", Fila(p, "C100"));
            var Pagos = c.Post(p, "BtnCobro");
            Assert.Contains("listado=Pago", Pagos.Url);
            Assert.Contains("30.0000", Fila(Pagos, "C100"));
            var s = c.Post(c.Post(Pagos, EnFila(Pagos, "C100", "BtnBorrar")), "BtnSi");
            Assert.Null(Fila(s, "C100"));
            // Cancelling the payment restores the balance to 80.
            Assert.Contains("80.0000", Fila(c.Post(s, "BtnCobrar"), "C100"));
        }

        [Fact]
        public void CancelarUnaVentaConLaConfirmacionLaMarcaCancelada()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Importar(c, "Venta", "V400", 50m);
            var l = c.Get("sistema/listados.aspx?listado=Venta");
            Assert.DoesNotContain("Cancelado", Fila(l, "V400"));
            // Sales confirm the cancel with SiPopupCancelar, not with the BtnSi that payments use.
            var s = c.Post(c.Post(l, EnFila(l, "V400", "BtnBorrar")), "SiPopupCancelar");
            Assert.Contains("Cancelado", Fila(s, "V400"));
        }

        [Fact]
        public void CorteCuentaElDineroCierraLaCajaYEnviaElPdf()
        {
            string Usuario, Impresora;
            var c = Preparar(out Usuario, out Impresora);
            Importar(c, "Venta", "V300", 100m);
            // The 40 paid is the cash movement the cut must account for.
            Cobrar(c, "Cobrar", "V300", "40", false);
            var s = ElegirCaja(c);
            Assert.Equal("500.00", Valor(s, "TxtDineroCaja"));
            Assert.Equal("640.00", Valor(s, "TxtEfectivoRegistrado")); // 40 cobrados + 100 de caja chica + 500 iniciales
            // Counted cash is 1×500 + 1×100 + 2×20 + 3×0.20 + 2×0.10 = 640.80.
            var k = c.Post(s, "LnkCalcular", D("TxtNumMoneda500", "1", "TxtNumMoneda100", "1", "TxtNumMoneda20", "2", "TxtNumMoneda02", "3", "TxtNumMoneda01", "2"));
            Assert.Equal("640.8", Valor(k, "TxtEfectivoContado"));
            // The difference is 640.80 counted minus 640 registered, which is 0.80.
            Assert.Equal("0.80", Valor(k, "TxtEfectivoDiferencia"));
            // Only mails sent after this point count, because the mailbox is shared by every test.
            int Antes = P.Correos().Length;
            var g = c.Post(k, "LnkGuardar");
            Assert.True(string.IsNullOrEmpty(g.Etiqueta("LblError")), g.Etiqueta("LblError"));
            Assert.Contains(P.Correos().Skip(Antes), m => m.Contains("ana@" + Usuario) && m.Contains("Corte.pdf"));
            var l = c.Get("sistema/listados.aspx?listado=Corte");
            Assert.Contains(Usuario, Fila(l, "<td>1</td>"));
            var m1 = c.Post(l, EnFila(l, "<td>1</td>", "BtnSeleccionar"));
            Assert.Contains("mostrar.aspx", m1.Url);
            Assert.Contains("<td>Cerrada</td>", m1.Html);
            Assert.Contains("<td>3.0000</td><td>2.0000</td>", m1.Html); // monedas de 0.20 y 0.10: cuantas, no su importe
        }

        [Fact]
        public void CorteDeUnaCajaSinCobrosRegistraCeroYSeGuarda()
        {
            string Usuario, Impresora;
            var c = Preparar(out Usuario, out Impresora);
            Importar(c, "Compra", "C300", 80m);
            Cobrar(c, "Pagar", "C300", "30", false);
            var s = ElegirCaja(c);
            Assert.Equal("30.00", Valor(s, "TxtGastos"));
            Assert.Equal("570.00", Valor(s, "TxtEfectivoRegistrado")); // 500 iniciales + 100 de caja chica - 30 pagados
            // Counts only 500 + 100 = 600 and saves without LnkCalcular. The difference is still
            // computed on save: 600 − 570 = 30.
            var g = c.Post(s, "LnkGuardar", D("TxtNumMoneda500", "1", "TxtNumMoneda100", "1"));
            Assert.True(string.IsNullOrEmpty(g.Etiqueta("LblError")), g.Etiqueta("LblError"));
            Assert.Equal("30.00", Valor(g, "TxtEfectivoDiferencia"));
            Assert.Contains(Usuario, Fila(c.Get("sistema/listados.aspx?listado=Corte"), "<td>1</td>"));
        }

        [Fact]
        public void MostrarElCorteLoDescargaLoAbreEnPantallaYLoImprimeEnTicket()
        {
            string Usuario, Impresora;
            var c = Preparar(out Usuario, out Impresora);
            LineaTicket(c, "corte", "Texto", "CORTE DE CAJA", "1");
            // Six coins of 100 give the 600 that the shown cut displays.
            c.Post(ElegirCaja(c), "LnkGuardar", D("TxtNumMoneda100", "6"));
            var m = c.Get("sistema/mostrar.aspx?Listado=Corte&Id=1");
            Assert.Contains("data-dataset=\"CorteCaja\"", m.Html);
            Assert.Contains("<td>600.0000</td>", m.Html);

            var Pdf = c.Post(m, "LnkImprimir", D("CmbImpresora", "Guardar en PDF"));
            // Latin1 keeps the PDF bytes one to one, so text markers can be searched in them.
            string Texto = Latin1.GetString(Pdf.Bytes);
            Assert.StartsWith("%PDF", Texto);
            // Tj is the PDF operator that draws the string before it, so the dataset name shows up
            // as page text.
            Assert.Contains("(CorteCaja) Tj", Texto);

            var v = c.Post(m, "LnkImprimir", D("CmbImpresora", "Mostrar en pantalla"));
            // The screen option answers with a script that opens imprimirpantalla.aspx. The match
            // stops at the closing quote.
            string Url = Regex.Match(v.Html, "imprimirpantalla\\.aspx\\?[^']*").Value;
            Assert.Contains("Documento=CorteCaja&Id=1", Url);
            Assert.Contains("<td>600.0000</td>", c.Get("sistema/" + Url).Html);

            var t = c.Post(m, "LnkImprimir", D("CmbImpresora", "ImpresoraTicket"));
            Assert.True(string.IsNullOrEmpty(t.Etiqueta("LblError")), t.Etiqueta("LblError"));
            // Only the configured ticket line is checked, at the end of the file.
            Assert.EndsWith("CORTE DE CAJA\n", Latin1.GetString(File.ReadAllBytes(Impresora)));
        }

        [Fact]
        public void FormatoDeImpresionGuardaElArchivoYLasLineasDelTicket()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var l = c.Get("sistema/listados.aspx?listado=Formatoimpresion");
            var f = c.Post(l, EnFila(l, "salida0002.rdlc", "BtnSeleccionar"));
            Assert.Equal("salida0002.rdlc", Valor(f, "TxtArchivo"));
            Assert.DoesNotContain("VarCondicion", f.Html); // la condicion queda en el servidor
            // The apostrophe checks that the name is stored intact and rendered HTML-encoded as
            // &#39;.
            var g = c.Post(f, "LnkGuardar", D("TxtArchivo", "salida'09.rdlc"));
            Assert.Contains("listado=Formatoimpresion", g.Url);
            Assert.Contains("salida&#39;09.rdlc", g.Html);
            // Saving renames the format rather than adding a second row.
            Assert.DoesNotContain("salida0002.rdlc", g.Html);

            LineaTicket(c, "venta", "Texto", "GRACIAS", "9");
            var t = c.Get("sistema/formatoimpresion.aspx?Formato=ticket&Condicion=venta");
            var e = c.Post(t, EnFila(t, "GRACIAS", "BtnEdita"));
            Assert.Equal("GRACIAS", Valor(e, "TxtCampo"));
            var m = c.Post(e, "BtnGuardarTicket", D("TxtCampo", "VUELVA PRONTO"));
            Assert.Null(Fila(m, "GRACIAS"));
            Assert.NotNull(Fila(m, "VUELVA PRONTO"));
            // The export is XML and carries the edited line's Campo.
            Assert.Contains("<Campo>VUELVA PRONTO</Campo>", Encoding.UTF8.GetString(c.Post(m, "LnkExportar").Bytes));
            var b = c.Post(c.Post(m, EnFila(m, "VUELVA PRONTO", "BtnBorra")), "BtnSi");
            Assert.Null(Fila(b, "VUELVA PRONTO"));
        }

        [Fact]
        public void MostrarUnaFacturaEncuentraLaEmpresaPorElRfcDelEmisor()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            string Cfdi = "<cfdi:Comprobante xmlns:cfdi=\"http://www.sat.gob.mx/cfd/3\" version=\"3.2\" serie=\"A\" folio=\"7\" fecha=\"2026-01-10T10:00:00\" " +
                "formaDePago=\"UNA EXHIBICION\" subTotal=\"100.00\" total=\"116.00\" tipoDeComprobante=\"ingreso\" metodoDePago=\"EFECTIVO\" Moneda=\"MXN\">" +
                "<cfdi:Emisor rfc=\"" + Rfc + "\" nombre=\"Abarrotes\" /><cfdi:Receptor rfc=\"XAXX010101000\" nombre=\"Publico en general\" />" +
                "<cfdi:Conceptos><cfdi:Concepto cantidad=\"1\" unidad=\"PZA\" descripcion=\"Martillo\" valorUnitario=\"100.00\" importe=\"100.00\" /></cfdi:Conceptos></cfdi:Comprobante>";
            Importar(c, "Factura", d =>
            {
                d["Serie"] = "A"; d["Folio"] = "7"; d["Fecha"] = DateTime.Now; d["EstadoDocumento"] = "Facturado"; d["RfcEmisor"] = Rfc;
                d["RfcReceptor"] = "XAXX010101000"; d["RazonSocialReceptor"] = "Publico en general"; d["Total"] = 116m;
                d["ArchivoXml"] = Encoding.UTF8.GetBytes(Cfdi); d["Certificado"] = "||A|12345||"; d["Sello"] = "01-01-2012"; d["NoCertificado"] = "12345";
            }, l => { l["Cantidad"] = 1m; l["Descripcion"] = "Martillo"; l["ValorUnitario"] = l["Importe"] = 100m; l["Total"] = 116m; });
            var l1 = c.Get("sistema/listados.aspx?listado=Factura");
            var m = c.Post(l1, EnFila(l1, "Publico en general", "BtnSeleccionar"));
            Assert.Contains("mostrar.aspx", m.Url);
            Assert.True(string.IsNullOrEmpty(m.Etiqueta("LblError")), m.Etiqueta("LblError"));
            // The issuer RFC shown on the page is the logged-in company's own, matching the one
            // stored in the XML and the row.
            Assert.Contains("<td>" + Rfc + "</td>", m.Html);
            Assert.Contains("<td>Martillo</td>", m.Html);
        }

        // Entra con una empresa nueva, le da los permisos de caja y pagos, apunta la impresora a un archivo y abre la caja 1 (500 + 100)
        ClienteWeb Preparar(out string Usuario, out string Impresora)
        {
            string Rfc;
            var c = P.Entrar(out Rfc, out Usuario);
            // Permissions and the printer come first, because opening the box sends its pulse to
            // the printer file.
            Impresora = Conceder(c, Usuario);
            var p = c.Post(c.Get("sistema/index.aspx"), "BtnAbrirCaja", D("TxtSaldoInicial", "500", "TxtCajaChica", "100"));
            Assert.Equal("Caja 1 abierta.", p.Etiqueta("LblCaja"));
            return c;
        }

        // Por la consola SQL de importarexcel.aspx: permisos CrearCaja y de pagos, y la impresora en un archivo (que regresa)
        string Conceder(ClienteWeb c, string Usuario)
        {
            // One file per user keeps the printer output of different tests apart inside the
            // shared data folder.
            string Impresora = Path.Combine(P.Datos, "impresora-" + Usuario);
            // "?bd=general" sends the statement to the general database that holds the users. An
            // empty Base runs it on the company's own database.
            Sql(c, "?bd=general", "UPDATE Usuarios SET CrearCaja=1, PagosCrear=1, PagosConsultar=1, PagosCancelar=1 WHERE Usuario='" + Usuario + "'");
            Sql(c, "", "UPDATE Tabla.configuraciones SET Valor='" + Impresora + "' WHERE Dato='PuertoImpresora'");
            return Impresora;
        }

        static void Sql(ClienteWeb c, string Base, string Instruccion)
        {
            var p = c.Post(c.Get("sistema/importarexcel.aspx" + Base), "BtnEjecutarInstruccion", D("TxtActualizacion", Instruccion));
            // Any text in the error label fails the test and shows the server's message.
            Assert.True(string.IsNullOrEmpty(p.Etiqueta("LblError")), p.Etiqueta("LblError"));
        }

        // Importa una venta o compra con una linea
        static void Importar(ClienteWeb c, string Listado, string Folio, decimal Total)
        {
            Importar(c, Listado, d =>
            {
                d["Folio"] = Folio; d["Documento"] = Listado.ToLower(); d["FechaDocumento"] = DateTime.Now;
                d["NombreEmpresaReceptor"] = d["RazonSocialReceptor"] = "Cliente de " + Folio;
                // The balance equals the total and payments are 0, so the whole amount is pending.
                d["SubImporte"] = d["Importe"] = d["Total"] = d["Saldo"] = Total; d["Abonos"] = 0m;
            }, l => { l["Cantidad"] = 1m; l["Descripcion"] = "Articulo de " + Folio; l["ValorUnitario"] = l["Importe"] = l["Total"] = Total; });
        }

        // Importa por importarexcel.aspx un documento y su linea, en el XML que exporta su listado
        static void Importar(ClienteWeb c, string Listado, Action<DataRow> Documento, Action<DataRow> Linea)
        {
            // Table names follow the listado in lower case, for example "Venta" gives
            // "documentoventa" and "desgloseventa".
            string Tabla = "documento" + Listado.ToLower(), Desglose = "desglose" + Listado.ToLower();
            var Datos = new DataSet();
            // Starting from the listado's own export gives the DataSet the server's tables and
            // columns. A new empty DataSet would have neither.
            Datos.ReadXml(new MemoryStream(c.Post(c.Get("sistema/listados.aspx?listado=" + Listado), "LnkExportar").Bytes));
            var d = Datos.Tables[Tabla].NewRow();
            Documento(d);
            // The row enters the table only after the callback fills it.
            Datos.Tables[Tabla].Rows.Add(d);
            var l = Datos.Tables[Desglose].NewRow();
            Linea(l);
            Datos.Tables[Desglose].Rows.Add(l);
            var x = new MemoryStream();
            // WriteSchema writes the schema inline, so the importer gets column types and not only
            // text.
            Datos.WriteXml(x, XmlWriteMode.WriteSchema);
            var p = c.Post(c.Get("sistema/importarexcel.aspx?tabla=" + Tabla), "BtnImportarDatos", null,
                new Dictionary<string, Tuple<string, byte[]>> { { "SubirArchivo", Tuple.Create(Tabla + ".xml", x.ToArray()) } });
            // The importer reports success in the page text, not in a label.
            Assert.Contains("Proceso exitoso", p.Html);
        }

        // Desde Cobrar (o Pagar) abre el cobro del documento y lo paga en efectivo
        static Pagina Cobrar(ClienteWeb c, string Listado, string Folio, string Cantidad, bool Imprimir)
        {
            var l = c.Get("sistema/listados.aspx?listado=" + Listado);
            var p = c.Post(l, EnFila(l, Folio, "BtnSeleccionar"));
            // A null value leaves the print box unchecked. "on" is what a checked box posts.
            return c.Post(p, "BtnEfectivo", D("TxtEfectivoRecibido", Cantidad, "ChkImprimirCobros", Imprimir ? "on" : null));
        }

        // Agrega una linea al formato de ticket del documento desde formatoimpresion.aspx
        static void LineaTicket(ClienteWeb c, string Documento, string Tipo, string Campo, string Renglon)
        {
            // LinkButton1 opens an empty line form.
            var n = c.Post(c.Get("sistema/formatoimpresion.aspx?Formato=ticket&Condicion=" + Documento), "LinkButton1");
            // TxtFila sets the line's row in the ticket, and rows print in ascending order.
            var g = c.Post(n, "BtnGuardarTicket", D("TxtSector", "Cuerpo", "TxtTipo", Tipo, "TxtCampo", Campo, "TxtFila", Renglon, "TxtAncho", "30"));
            Assert.Equal("Se guardo la informacion correctamente.", g.Etiqueta("LblExito"));
        }

        // Abre cortecaja.aspx y elige la primera caja abierta
        static Pagina ElegirCaja(ClienteWeb c)
        {
            // Select$0 is the GridView command for row index 0.
            return c.Post(c.Get("sistema/cortecaja.aspx"), "GrillaCajas", null, null, "Select$0");
        }
    }
}

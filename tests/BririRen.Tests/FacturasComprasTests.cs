using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static BririRen.Tests.ClienteWeb;

namespace BririRen.Tests
{
    // La pagina facturas.aspx (factura y nota de credito de una empresa CBB) y compras.aspx.
    [Collection("Programa")]
    public class FacturasComprasTests
    {
        readonly Programa P;
        public FacturasComprasTests(Programa P) { this.P = P; }

        [Fact]
        public void FacturaDeDosArticulosMuestraSusImportesYSeListaConSuVenta()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Catalogos(c);
            var f = Conceptos(c, c.Post(Lista(c, "Factura"), "BtnNuevo"));
            // Jabon is 2 × 10 = 20, plus 16% IVA = 23.20. Shampoo is 3 × 20 = 60, plus 16% =
            // 69.60.
            Assert.Contains("<td>Jabon de olivo</td><td>2.0000</td><td>10.0000</td><td>0.0000</td><td>16.0000</td><td>23.2000</td>", f.Html);
            Assert.Contains("<td>Shampoo</td><td>3.0000</td><td>20.0000</td><td>0.0000</td><td>16.0000</td><td>69.6000</td>", f.Html);
            // The subtotal is 20 + 60 = 80, the IVA is 80 × 0.16 = 12.80, and the total is 92.80.
            Assert.Equal("80.0000", f.Etiqueta("LblSubtotal"));
            Assert.Equal("12.8000", f.Etiqueta("LblTrasladados"));
            Assert.Equal("92.8000", f.Etiqueta("LblTotal"));
            Assert.DoesNotContain("VarTabla", f.Html); // la tabla de los conceptos queda en el servidor
            var l = c.Post(f, "LnkGuardar");
            Assert.Contains("listados.aspx?listado=Factura", l.Url);
            Assert.Contains("<td>Facturado</td><td>92.8000</td>", Fila(l, "Tienda Lupita SA"));
            // Saving the invoice also lists a sale as "Facturado A1", with nothing paid and the
            // whole 92.80 due.
            Assert.Contains("<td>Facturado A1</td><td>92.8000</td><td>0.0000</td><td>92.8000</td>", Fila(Lista(c, "Venta"), "Tienda Lupita"));
            Assert.Contains("<td>92.8000</td>", Fila(Lista(c, "Cobrar"), "Tienda Lupita"));
            // Stock drops by the invoiced quantities: 5 − 2 = 3 and 8 − 3 = 5.
            Assert.Equal("3.0000", Existencias(c, "Jabon de olivo"));
            Assert.Equal("5.0000", Existencias(c, "Shampoo"));
        }

        [Fact]
        public void MostrarLaFacturaConSuImporteEnLetraYQrLaDescargaYLaEnvia()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Facturar(c);
            var m = c.Get("sistema/mostrar.aspx?Listado=Factura&Id=1");
            // This is the 92.80 total written out in words.
            Assert.Contains("NOVENTA Y DOS PESOS 80/100 MXN", m.Html);
            Assert.Contains("src=\"data:image/bmp;base64,", m.Html); // el QR del CBB (DatosAddenda.CFCBB)
            var Pdf = c.Post(m, "LnkImprimir", D("CmbImpresora", "Guardar en PDF"));
            Assert.StartsWith("%PDF", Encoding.GetEncoding(28591).GetString(Pdf.Bytes));
            var e = c.Post(m, "Enviar", D("TxtCorreo", "compras@lupita.test"));
            Assert.Equal("El correo fue enviado con éxito", e.Etiqueta("LblExito"));
            // The attachment name is series A, folio 1, the issuer RFC and the receiver RFC.
            Assert.Contains(P.Correos(), x => x.Contains("To: compras@lupita.test") && x.Contains("filename=A_1_" + Rfc + "_LUPT800101AB1.pdf"));
        }

        [Fact]
        public void FacturaParaUnClienteConApostrofoYAmpersandSeGuardaYSeMuestraTalCual()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Nuevo(c, "Cliente", D("TxtCodigo", "C1", "TxtNombreEmpresa", "Panaderia O'Higgins & Hijos", "TxtRazonSocial", "Panaderia O'Higgins & Hijos SA",
                "TxtRfc", "PAOH800101AB1", "TxtPais", "Mexico", "TxtCalle", "Reforma", "TxtCorreo", "o'higgins@panaderia.test"));
            Nuevo(c, "Articulo", D("TxtCodigoBarras", "7503", "TxtDescripcion", "Cafe d'Oro", "TxtPrecio1", "10", "TxtUltimoCosto", "5", "TxtTasaIva", "16", "TxtExistencias", "5"));
            var f = c.Post(c.Post(Lista(c, "Factura"), "BtnNuevo"), "BtnAgregar", D("TxtCantidad", "2"));
            var l = c.Post(f, "LnkGuardar");
            Assert.True(l.Url.Contains("listado=Factura"), l.Etiqueta("LblError"));
            var m = c.Get("sistema/mostrar.aspx?Listado=Factura&Id=1");
            // The apostrophe and the ampersand come back HTML-encoded as &#39; and &amp;, with the
            // text itself unchanged.
            Assert.Contains("<td>Panaderia O&#39;Higgins &amp; Hijos SA</td>", m.Html);
            Assert.Contains("Cafe d&#39;Oro", m.Html);
            Assert.Equal("o'higgins@panaderia.test", Valor(m, "TxtCorreo")); // la addenda lo guarda tal cual
        }

        [Fact]
        public void SinPermisoDeCrearFacturasNiSeAgreganConceptosNiSeGuarda()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Catalogos(c);
            var u = Lista(c, "Usuario");
            // Unchecking ChkFacturasCrear on the user's own record removes the permission for the
            // requests that follow.
            c.Post(c.Post(u, EnFila(u, Usuario, "BtnSeleccionar")), "LnkGuardar", D("ChkFacturasCrear", null));
            var f = c.Post(Lista(c, "Factura"), "BtnNuevo");
            f = c.Post(f, "BtnAgregar", D("CmbArticulo", Opcion(f, "Shampoo"), "TxtCantidad", "1"));
            // The server refuses the line even though BtnAgregar was posted directly.
            Assert.Null(Fila(f, "<td>Shampoo</td>"));
            c.Post(f, "LnkGuardar");
            // Saving with no lines creates no invoice.
            Assert.Null(Fila(Lista(c, "Factura"), "Tienda Lupita SA"));
        }

        [Fact]
        public void FacturaSinConceptosOConMasQueLasExistenciasSeRechaza()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Catalogos(c);
            // Turns on VerificarExistencias, so that adding more than the stock is checked.
            var b = c.Post(c.Get("sistema/configuraciones.aspx"), "BtnBuscar", D("CmbBuscar", "Dato", "TxtBuscar", "VerificarExistencias"));
            string v = Fila(b, ">VerificarExistencias<");
            // The value input's name and the row's Guarda$n argument are read from the row itself,
            // because the index depends on where the setting sits in the grid.
            var g = c.Post(b, "ctl00$contenido$Grilla", D(ClienteWeb.Atributo(Regex.Match(v, "<input[^>]*TxtValor[^>]*>").Value, "name"), "verdadero"),
                null, Regex.Match(v, "Guarda\\$\\d+").Value);
            Assert.Contains("Se guardo la informacion correctamente.", g.Html);
            var f = c.Post(Lista(c, "Factura"), "BtnNuevo");
            var s = c.Post(f, "LnkGuardar");
            Assert.Equal("No hay Articulos o Servicios Indicados en este documento.", s.Etiqueta("LblError"));
            var a = c.Post(s, "BtnAgregar", D("CmbArticulo", Opcion(s, "Jabon de olivo"), "TxtCantidad", "6"));
            // Asking for 6 fails because only 5 are in stock.
            Assert.Equal("Solo tiene 5.0000 existencias de este articulo", a.Etiqueta("LblError"));
            Assert.Null(Fila(a, "<td>Jabon de olivo</td>"));
            Assert.Null(Fila(Lista(c, "Factura"), "Tienda Lupita SA"));
        }

        [Fact]
        public void NotaDeCreditoParaElClienteSeListaEnCredito()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Facturar(c);
            Permitir(c, Usuario, "ChkCreditosCrear", "ChkCreditosConsultar");
            var f = c.Post(Lista(c, "Credito"), "BtnNuevo");
            Assert.Equal("Nota de crédito", f.Etiqueta("LblCabecera"));
            // One Shampoo at 20, plus 16%, is 23.20.
            f = c.Post(f, "BtnAgregar", D("CmbArticulo", Opcion(f, "Shampoo"), "TxtCantidad", "1"));
            var l = c.Post(f, "LnkGuardar");
            Assert.Contains("listados.aspx?listado=Credito", l.Url);
            Assert.Contains("<td>Facturado</td><td>23.2000</td>", Fila(l, "Tienda Lupita SA"));
            Assert.Equal("3.0000", Existencias(c, "Jabon de olivo")); // la devolucion lleva las lineas de la nota, no las de la factura 1
            // Shampoo was at 5 after the invoice. The note's single unit leaves 4.
            Assert.Equal("4.0000", Existencias(c, "Shampoo"));
        }

        [Fact]
        public void CancelarLaFacturaDesdeSuListaLaMarcaCancelada()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var l = Facturar(c);
            var s = c.Post(c.Post(l, EnFila(l, "Tienda Lupita SA", "BtnBorrar")), "SiPopupCancelar");
            Assert.Contains("<td>Cancelado</td>", Fila(s, "Tienda Lupita SA"));
        }

        [Fact]
        public void CompraDeDosArticulosSinPagoConCajaAbiertaSeListaEnCompraYPagarYSubeExistencias()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Permitir(c, Usuario, "ChkProveedoresCrear", "ChkProveedoresConsultar", "ChkComprasCrear", "ChkComprasConsultar", "ChkPagosCrear", "ChkPagosConsultar", "ChkCrearCaja");
            Catalogos(c);
            Nuevo(c, "Proveedor", D("TxtCodigo", "P1", "TxtNombreEmpresa", "Distribuidora O'Norte", "TxtRazonSocial", "Distribuidora O'Norte SA", "TxtPais", "Mexico"));
            // The purchase below is closed while a box is open.
            var h = c.Post(c.Get("sistema/index.aspx"), "BtnAbrirCaja", D("TxtSaldoInicial", "500", "TxtCajaChica", "100"));
            Assert.Equal("Caja 1 abierta.", h.Etiqueta("LblCaja"));
            var k = c.Post(Lista(c, "Compra"), "BtnNuevo");
            Assert.Contains("compras.aspx", k.Url);
            k = c.Post(k, "BtnAgregar", D("CmbArticulo", Opcion(k, "Jabon de olivo"), "TxtCantidad", "4"));
            k = c.Post(k, "BtnAgregar", D("CmbArticulo", Opcion(k, "Shampoo"), "TxtCantidad", "6"));
            // Purchases are priced at cost. Jabon is 4 × 5 = 20, plus 16% = 23.20. Shampoo is 6 ×
            // 10 = 60, so the total is 80 × 1.16 = 92.80.
            Assert.Contains("<td>Jabon de olivo</td><td>4.0000</td><td>5.0000</td><td>20.0000</td><td>0.0000</td><td>23.2000</td>", k.Html);
            Assert.Equal("92.8000", k.Etiqueta("LblTotal"));
            Assert.DoesNotContain("VarId", k.Html); // el Id de la compra no viaja en un campo del formulario
            // The quotes in the observations must not stop the purchase from closing.
            var l = c.Post(k, "LnkCerrar", D("TxtObservaciones", "Entregar 'urgente'"));
            Assert.Contains("listados.aspx?listado=Compra", l.Url);
            // Nothing is paid yet: total 92.80, payments 0, balance 92.80.
            Assert.Contains("<td>92.8000</td><td>0.0000</td><td>92.8000</td>", Fila(l, "Distribuidora O'Norte"));
            Assert.Contains("<td>92.8000</td>", Fila(Lista(c, "Pagar"), "Distribuidora O'Norte"));
            // The purchase adds stock: 5 + 4 = 9 and 8 + 6 = 14.
            Assert.Equal("9.0000", Existencias(c, "Jabon de olivo"));
            Assert.Equal("14.0000", Existencias(c, "Shampoo"));

            // Sin ComprasCrear el servidor no agrega articulos aunque se ignore el popup
            var u = Lista(c, "Usuario");
            c.Post(c.Post(u, EnFila(u, Usuario, "BtnSeleccionar")), "LnkGuardar", D("ChkComprasCrear", null));
            k = c.Get("sistema/compras.aspx");
            k = c.Post(k, "BtnAgregar", D("CmbArticulo", Opcion(k, "Shampoo"), "TxtCantidad", "1"));
            Assert.Null(Fila(k, "<td>Shampoo</td>"));
        }

        // Un cliente con RFC y dos articulos con IVA del 16%: Jabon (precio 10, costo 5, 5 piezas) y Shampoo (20, 10, 8 piezas)
        static void Catalogos(ClienteWeb c)
        {
            Nuevo(c, "Cliente", D("TxtCodigo", "C1", "TxtNombreEmpresa", "Tienda Lupita", "TxtRazonSocial", "Tienda Lupita SA", "TxtRfc", "LUPT800101AB1",
                "TxtPais", "Mexico", "TxtCalle", "Reforma", "TxtCorreo", "lupita@tienda.test"));
            Nuevo(c, "Articulo", D("TxtCodigoBarras", "7501", "TxtDescripcion", "Jabon de olivo", "TxtPrecio1", "10", "TxtUltimoCosto", "5", "TxtTasaIva", "16", "TxtExistencias", "5"));
            Nuevo(c, "Articulo", D("TxtCodigoBarras", "7502", "TxtDescripcion", "Shampoo", "TxtPrecio1", "20", "TxtUltimoCosto", "10", "TxtTasaIva", "16", "TxtExistencias", "8"));
        }

        // Agrega a la factura o nota abierta 2 jabones y 3 shampoos
        static Pagina Conceptos(ClienteWeb c, Pagina f)
        {
            f = c.Post(f, "BtnAgregar", D("CmbArticulo", Opcion(f, "Jabon de olivo"), "TxtCantidad", "2"));
            Assert.True(string.IsNullOrEmpty(f.Etiqueta("LblError")), f.Etiqueta("LblError"));
            return c.Post(f, "BtnAgregar", D("CmbArticulo", Opcion(f, "Shampoo"), "TxtCantidad", "3"));
        }

        // La factura 1 de la empresa (total 92.80), guardada: devuelve el listado de facturas
        static Pagina Facturar(ClienteWeb c)
        {
            Catalogos(c);
            var l = c.Post(Conceptos(c, c.Post(Lista(c, "Factura"), "BtnNuevo")), "LnkGuardar");
            Assert.True(l.Url.Contains("listado=Factura"), l.Etiqueta("LblError"));
            return l;
        }

        static void Nuevo(ClienteWeb c, string Listado, Dictionary<string, string> Campos)
        {
            var l = c.Post(c.Post(Lista(c, Listado), "BtnNuevo"), "LnkGuardar", Campos);
            // Only a successful save returns to the listado. Otherwise the error label becomes the
            // failure message.
            Assert.True(l.Url.Contains("listado=" + Listado), l.Etiqueta("LblError"));
        }

        // El administrador de la empresa nueva se da los permisos indicados en usuarios.aspx
        static void Permitir(ClienteWeb c, string Usuario, params string[] Casillas)
        {
            var l = Lista(c, "Usuario");
            // Only the named boxes are posted, each one as "on".
            Assert.Contains("listado=Usuario", c.Post(c.Post(l, EnFila(l, Usuario, "BtnSeleccionar")), "LnkGuardar", Casillas.ToDictionary(x => x, x => "on")).Url);
        }

        static string Existencias(ClienteWeb c, string Articulo)
        {
            var l = Lista(c, "Articulo");
            return Valor(c.Post(l, EnFila(l, Articulo, "BtnSeleccionar")), "TxtExistencias");
        }

        static Pagina Lista(ClienteWeb c, string Listado) { return c.Get("sistema/listados.aspx?listado=" + Listado); }

        // El valor de la opcion cuyo texto se indica
        static string Opcion(Pagina p, string Texto)
        {
            // This matches only when value is the last attribute of the option tag.
            return Regex.Match(p.Html, "<option[^>]*value=\"([^\"]*)\">" + Regex.Escape(Texto) + "</option>").Groups[1].Value;
        }
    }
}

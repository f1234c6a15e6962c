using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static BririRen.Tests.ClienteWeb;

namespace BririRen.Tests
{
    // Catalogos (clientes, articulos, proveedores, grupos, descuentos), modificacion masiva,
    // imagen de los articulos y autocompletar.
    [Collection("Programa")]
    public class CatalogosTests
    {
        readonly Programa P;
        public CatalogosTests(Programa P) { this.P = P; }

        static Dictionary<string, Tuple<string, byte[]>> Archivo(string Id, byte[] Datos)
        {
            return new Dictionary<string, Tuple<string, byte[]>> { { Id, Tuple.Create("imagen.png", Datos) } };
        }

        byte[] Png() { return File.ReadAllBytes(Path.Combine(P.Raiz, "src/galnorel/imagenes/aceptar.png")); }

        static Pagina Lista(ClienteWeb c, string Listado) { return c.Get("sistema/listados.aspx?listado=" + Listado); }

        // Nuevo en el listado y Guardar en la pagina de captura: devuelve la pagina a la que se llega
        static Pagina Nuevo(ClienteWeb c, string Listado, Dictionary<string, string> Campos, Dictionary<string, Tuple<string, byte[]>> Archivos = null)
        {
            var f = c.Post(Lista(c, Listado), "BtnNuevo");
            return c.Post(f, "LnkGuardar", Campos, Archivos);
        }

        // La fila (tr sin tablas anidadas) de la pagina que contiene el texto
        static string Fila(Pagina p, string Texto)
        {
            // Takes the innermost row: the lazy match stops at the first </tr> and may not cross
            // another <tr. Unlike ClienteWeb.Fila, which this hides, it also matches editable
            // grids where the text is only in a value="..." attribute. That check uses the raw,
            // undecoded HTML.
            return Regex.Matches(p.Html, "<tr(?:(?!<tr).)*?</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(m => m.Value).FirstOrDefault(f => WebUtility.HtmlDecode(f).Contains(Texto) || f.Contains("value=\"" + Texto + "\""));
        }

        // Pulsa el boton numero n (0, 1, ...) de la fila que contiene el texto
        static Pagina EnFila(ClienteWeb c, Pagina p, string Texto, int n, Dictionary<string, string> Campos = null)
        {
            string f = Fila(p, Texto);
            Assert.True(f != null, "No hay fila con " + Texto);
            // Counts only image and submit inputs, in row order. ElementAt throws if the row has
            // fewer than n+1 of them.
            var b = Regex.Matches(f, "<input[^>]*type=\"(?:image|submit)\"[^>]*>").Cast<Match>().ElementAt(n);
            return c.Post(p, ClienteWeb.Atributo(b.Value, "name"), Campos);
        }

        // El __EVENTTARGET de la grilla cuyo id termina en Id (para paginar)
        static string Grilla(Pagina p, string Id)
        {
            // The postback target may be quoted with ' or with &#39;. The result is an empty
            // string when no grid matches.
            return Regex.Match(p.Html, "__doPostBack\\((?:'|&#39;)([^'&]*\\$" + Id + ")(?:'|&#39;)").Groups[1].Value;
        }

        // Muestra el popup del extensor cuyo panel se indica
        static bool Popup(Pagina p, string Panel)
        {
            // Reads the extender's client init script. The [^}]* requires show:true to be in the
            // same object literal as the popup id that ends with Panel.
            return Regex.IsMatch(p.Html, "popup:\"\\w*" + Panel + "\"[^}]*show:true");
        }

        /// <summary>
        /// Raw POST for the web services. It shares the client's cookies, so the session applies.
        /// Unlike ClienteWeb, an error status makes GetResponse throw here.
        /// </summary>
        static string Enviar(ClienteWeb c, string Url, string Tipo, string Cuerpo)
        {
            var req = (HttpWebRequest)WebRequest.Create(c.Base + Url);
            req.Method = "POST"; req.ContentType = Tipo; req.CookieContainer = c.Cookies;
            var b = Encoding.UTF8.GetBytes(Cuerpo);
            using (var s = req.GetRequestStream()) s.Write(b, 0, b.Length);
            using (var r = (HttpWebResponse)req.GetResponse())
            using (var l = new StreamReader(r.GetResponseStream())) return l.ReadToEnd();
        }

        static Dictionary<string, string> Cliente(string Codigo, string Nombre, string Calle = "")
        {
            // NoExterior is always "12", so the listing shows the street as "Calle 12", e.g.
            // "Reforma 12".
            return D("TxtCodigo", Codigo, "TxtNombreEmpresa", Nombre, "TxtRazonSocial", Nombre + " SA", "TxtPais", "Mexico", "TxtCalle", Calle, "TxtNoExterior", "12");
        }

        // El administrador de la empresa nueva se da los permisos indicados (no tiene los de proveedores ni UsuariosCrear)
        static void Permitir(ClienteWeb c, string Usuario, params string[] Casillas)
        {
            // Button 1 of the user's row opens the edit form. Unlisted boxes keep their current
            // state, and landing back on the user list means the save took.
            var u = EnFila(c, Lista(c, "Usuario"), Usuario, 1);
            Assert.Contains("listados.aspx?listado=Usuario", c.Post(u, "LnkGuardar", Casillas.ToDictionary(x => x, x => "on")).Url);
        }

        [Fact]
        public void ClienteNuevoSeEditaYSuCodigoNoSeRepite()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var l = Nuevo(c, "Cliente", Cliente("C1", "Tienda Lupita", "Reforma"));
            Assert.Contains("listados.aspx?listado=Cliente", l.Url);
            Assert.Contains("Reforma 12", Fila(l, "Tienda Lupita"));
            var e = EnFila(c, l, "Tienda Lupita", 1);
            Assert.Equal("Reforma", Valor(e, "TxtCalle"));
            l = c.Post(e, "LnkGuardar", D("TxtCalle", "Hidalgo"));
            Assert.Contains("Hidalgo 12", Fila(l, "Tienda Lupita"));
            Assert.DoesNotContain("Reforma", l.Texto);
            // Same code C1 with a different name: the save is refused with LblError and nothing is
            // added.
            var r = Nuevo(c, "Cliente", Cliente("C1", "Otra Tienda"));
            Assert.Equal("Ya existe un cliente registrado con ese Código.", r.Etiqueta("LblError"));
            Assert.DoesNotContain("Otra Tienda", Lista(c, "Cliente").Texto);
        }

        [Fact]
        public void ArticuloConImagenSeListaYSuImagenSaleDe60x60()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var l = Nuevo(c, "Articulo", D("TxtCodigoBarras", "750100", "TxtDescripcion", "Jabon de olivo", "TxtPrecio1", "12.5"), Archivo("SubirArchivo", Png()));
            Assert.Contains("listados.aspx?listado=Articulo", l.Url);
            Assert.Contains("12.5000", Fila(l, "Jabon de olivo"));
            // The edit page URL carries the record Id used by the image handler.
            string Id = Regex.Match(EnFila(c, l, "Jabon de olivo", 1).Url, "Id=(\\d+)").Groups[1].Value;
            var i = c.Get("sistema/zimagen.ashx?img=" + Id + "&sz=60&tabla=articulo");
            Assert.Equal("image/png", i.Tipo);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, i.Bytes.Take(4).ToArray());
            // Bytes 16..23 are the IHDR width and height as big-endian 32-bit values: 8 signature
            // bytes + 4 length + 4 "IHDR" = 16, and 60 is 0x3C.
            Assert.Equal(new byte[] { 0, 0, 0, 60, 0, 0, 0, 60 }, i.Bytes.Skip(16).Take(8).ToArray()); // ancho y alto del IHDR
            // Sin ArticulosCrear el articulo no se guarda
            c.Post(EnFila(c, Lista(c, "Usuario"), Usuario, 1), "LnkGuardar", D("ChkArticulosCrear", null));
            // Goes straight to the capture URL, skipping the listing, so only the server can
            // refuse the save.
            var n = c.Post(c.Get("sistema/articulos.aspx?registro=IdNuevo&Id=0&origen=List"), "LnkGuardar", D("TxtDescripcion", "Jabon de coco"));
            Assert.True(Popup(n, "Permisos"));
            Assert.DoesNotContain("Jabon de coco", Lista(c, "Articulo").Texto);
        }

        [Fact]
        public void ProveedorSinDatosDeCreditoSeGuardaConCero()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Permitir(c, Usuario, "ChkProveedoresCrear", "ChkProveedoresConsultar", "ChkProveedoresModificar");
            // Apostrophes in the code and name check quoting on save and lookup. Empty credit
            // fields must come back as 0 and 0.00.
            var Datos = Cliente("P'1", "Distribuidora D'Angelo");
            Datos["TxtDiasCredito"] = ""; Datos["TxtLimiteCredito"] = "";
            var l = Nuevo(c, "Proveedor", Datos);
            Assert.Contains("listados.aspx?listado=Proveedor", l.Url);
            var e = EnFila(c, l, "Distribuidora D'Angelo", 1);
            Assert.Equal("0", Valor(e, "TxtDiasCredito"));
            Assert.Equal("0.00", Valor(e, "TxtLimiteCredito"));
            l = c.Post(e, "LnkGuardar", D("TxtCalle", "Paseo O'Higgins"));
            // Fila matches on decoded text but returns raw HTML, where the apostrophe may be an
            // entity.
            Assert.Contains("Paseo O'Higgins 12", WebUtility.HtmlDecode(Fila(l, "Distribuidora D'Angelo")));
            Assert.Equal("Ya existe un proveedor registrado con ese Código.", Nuevo(c, "Proveedor", Cliente("P'1", "Otra Distribuidora")).Etiqueta("LblError"));

            // Sin ProveedoresCrear el servidor no guarda aunque se ignore el popup
            c.Post(EnFila(c, Lista(c, "Usuario"), ">" + Usuario + "<", 1), "LnkGuardar", D("ChkProveedoresCrear", null));
            var n = c.Post(c.Get("sistema/proveedores.aspx?registro=IdNuevo&Id=0&origen=List"), "LnkGuardar", Cliente("P2", "Distribuidora Sur"));
            Assert.True(Popup(n, "Permisos"));
            Assert.DoesNotContain("Distribuidora Sur", Lista(c, "Proveedor").Texto);
        }

        [Fact]
        public void GrupoConImagenCambiaDeOrdenSeExportaYSeElimina()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            // Groups are created on the same page: BtnNuevo posts the fields and the image
            // together.
            var g = c.Post(c.Get("sistema/grupos.aspx"), "BtnNuevo", D("TxtDescripcion", "Bebidas", "TxtOrden", "5"), Archivo("SubirArchivo", Png()));
            c.Post(g, "BtnNuevo", D("TxtDescripcion", "Lacteos", "TxtOrden", "6"), Archivo("SubirArchivo", Png()));
            g = c.Get("sistema/grupos.aspx");
            // Listed by Orden ascending, so 5 comes before 6.
            Assert.True(g.Html.IndexOf("value=\"Bebidas\"") < g.Html.IndexOf("value=\"Lacteos\""));
            Assert.Contains("zimagen.ashx?img=", Fila(g, "Lacteos"));
            // The order box's full name in the Lacteos row. Button 0 of that row then saves the
            // new value, 1, which moves Lacteos ahead of Bebidas.
            string Orden = ClienteWeb.Atributo(Regex.Match(Fila(g, "Lacteos"), "<input[^>]*TxtOrdenamiento[^>]*>").Value, "name");
            EnFila(c, g, "Lacteos", 0, D(Orden, "1"));
            g = c.Get("sistema/grupos.aspx");
            Assert.True(g.Html.IndexOf("value=\"Lacteos\"") < g.Html.IndexOf("value=\"Bebidas\""));
            var x = c.Post(g, "LnkExportar");
            Assert.StartsWith("text/xml", x.Tipo);
            Assert.Matches("<Descripcion>Bebidas</Descripcion>\\s*<Imagen>[^<]+</Imagen>\\s*<Ordenamiento>5</Ordenamiento>", x.Html);
            Assert.Matches("<Descripcion>Lacteos</Descripcion>\\s*<Imagen>[^<]+</Imagen>\\s*<Ordenamiento>1</Ordenamiento>", x.Html);
            // Button 1 asks for confirmation. The group is only removed after SiPopupCancelar.
            var b = EnFila(c, g, "Bebidas", 1);
            Assert.True(Popup(b, "PnlConfirmacionCancelar"));
            g = c.Post(b, "SiPopupCancelar");
            Assert.DoesNotContain("value=\"Bebidas\"", g.Html);
            Assert.Contains("value=\"Lacteos\"", g.Html);
        }

        [Fact]
        public void DescuentoNuevoSeEligeEnUnCliente()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            // Descuento 10 as Porcentaje is listed as "10.00 %". FechaAplica 5 with Aplica
            // Unidades is listed as "5 Unidades".
            var l = Nuevo(c, "Descuentos", D("TxtDescripcion", "Mayoreo", "TxtDescuento", "10", "CmbTipoDescuento", "Porcentaje", "TxtFechaAplica", "5", "CmbAplica", "Unidades"));
            Assert.Contains("listados.aspx?listado=Descuentos", l.Url);
            Assert.Contains("10.00 %", Fila(l, "Mayoreo"));
            Assert.Contains("5 Unidades", Fila(l, "Mayoreo"));
            var f = c.Post(Lista(c, "Cliente"), "BtnNuevo");
            // The discount Id is taken from the option in the client's capture combo.
            string Id = Regex.Match(f.Html, "<option value=\"(\\d+)\">Mayoreo</option>").Groups[1].Value;
            var Datos = Cliente("C7", "Abarrotes Mary");
            Datos["CmbDescuentos"] = Id;
            l = c.Post(f, "LnkGuardar", Datos);
            Assert.Equal(Id, Valor(EnFila(c, l, "Abarrotes Mary", 1), "CmbDescuentos"));
        }

        [Fact]
        public void ListadoBuscaPorPalabraCambiaElTamanoYPagina()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            // C0 is Papeleria and C1..C11 are "Ferreteria 1".."Ferreteria 11": 11 matches for the
            // search.
            for (int i = 0; i <= 11; i++)
                Nuevo(c, "Cliente", Cliente("C" + i, i == 0 ? "Papeleria" : "Ferreteria " + i));
            // Distinct because a number can appear more than once in a row, e.g. in the name and
            // in the "... SA" business name.
            Func<Pagina, int[]> Vistos = p => Regex.Matches(p.Texto, "Ferreteria (\\d+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).Distinct().ToArray();
            var l = c.Post(Lista(c, "Cliente"), "BtnBuscar", D("TxtBuscar", "Ferreteria"));
            var Primera = Vistos(l);
            // Default page size 10 shows 10 of the 11.
            Assert.Equal(10, Primera.Length);
            l = c.Post(l, "CmbList", D("CmbList", "20"));
            Assert.Equal(11, Vistos(l).Length);
            // The search still applies after changing the page size.
            Assert.DoesNotContain("Pap", l.Texto);
            l = c.Post(l, "CmbList", D("CmbList", "10"));
            // Standard GridView paging postback with argument "Page$2".
            l = c.Post(l, Grilla(l, "GrillaListado"), null, null, "Page$2");
            // Page 2 holds the single Ferreteria missing from page 1: 11 - 10 = 1.
            Assert.Equal(Enumerable.Range(1, 11).Except(Primera).ToArray(), Vistos(l));
            Assert.DoesNotContain("VarCondicion", l.Html); // la busqueda queda en el servidor
        }

        [Fact]
        public void ClienteSeEliminaConConfirmacionYSinPermisoSalePopup()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Nuevo(c, "Cliente", Cliente("C1", "Cremeria Sol"));
            Nuevo(c, "Cliente", Cliente("C2", "Cremeria Luna"));
            // Button 0 of a client row is delete. It only shows the Borrar popup until BtnSi.
            var l = EnFila(c, Lista(c, "Cliente"), "Cremeria Sol", 0);
            Assert.True(Popup(l, "Borrar"));
            Assert.DoesNotContain("VarIdEliminar", l.Html); // el Id a eliminar queda en el servidor
            l = c.Post(l, "BtnSi");
            Assert.DoesNotContain("Cremeria Sol", l.Texto);
            Assert.Contains("Cremeria Luna", Lista(c, "Cliente").Texto);

            // Un segundo usuario que consulta clientes pero no los elimina
            Permitir(c, Usuario, "ChkUsuariosCrear");
            // Names containing $ pass through Nombre unchanged, pinning the exact control.
            var u = c.Post(c.Post(Lista(c, "Usuario"), "BtnNuevo"), "LnkGuardar", D("ctl00$contenido$TxtUsuario", Usuario + "b",
                "ctl00$contenido$TxtContrasena", "Clave2", "TxtConfirmarContrasena", "Clave2", "TxtNombre", "Beto", "ChkClientesConsultar", "on"));
            Assert.Contains("listados.aspx?listado=Usuario", u.Url);
            // A separate client with its own cookies, so a second session.
            var d = P.Cliente();
            d.Post(d.Get("index.aspx"), "CmdIngresar", D("TxtUsuario", Usuario + "b", "TxtContrasena", "Clave2"));
            // Without delete permission BtnSi asks for authorization, and the client stays.
            l = d.Post(EnFila(d, Lista(d, "Cliente"), "Cremeria Luna", 0), "BtnSi");
            Assert.True(Popup(l, "PermisosListar"));
            Assert.Contains("Cremeria Luna", Lista(d, "Cliente").Texto);
            // Once the first user's credentials authorize it, the pending delete goes through.
            l = d.Post(l, "AceptarPopup", D("TxtUsuarioListar", Usuario, "TxtContrasenaListar", "Clave1"));
            Assert.False(Popup(l, "PermisosListar"));
            Assert.DoesNotContain("Cremeria Luna", Lista(d, "Cliente").Texto);

            // Tampoco crea clientes, y quien solo los crea no le autoriza a modificarlos
            var n = d.Post(d.Get("sistema/clientes.aspx?registro=IdNuevo&Id=0&origen=List"), "LnkGuardar", Cliente("C3", "Cremeria Estrella"));
            Assert.True(Popup(n, "Permisos"));
            Assert.DoesNotContain("Cremeria Estrella", Lista(c, "Cliente").Texto);
            Nuevo(c, "Cliente", Cliente("C4", "Cremeria Mar", "Reforma"));
            // ">" and "<" anchor the whole cell, so the row of the Usuario + "b" user, which also
            // contains Usuario, is not picked.
            c.Post(EnFila(c, Lista(c, "Usuario"), ">" + Usuario + "<", 1), "LnkGuardar", D("ChkClientesModificar", null));
            // Opening the edit form asks for authorization. It is granted, but the authorizer no
            // longer has ClientesModificar, so the save is refused and the street stays Reforma.
            var e = d.Post(EnFila(d, Lista(d, "Cliente"), "Cremeria Mar", 1), "AceptarPopup", D("TxtUsuarioPopup", Usuario, "TxtContrasenaPopup", "Clave1"));
            Assert.True(Popup(d.Post(e, "LnkGuardar", D("TxtCalle", "Hidalgo")), "Permisos"));
            Assert.Contains("Reforma 12", Fila(Lista(c, "Cliente"), "Cremeria Mar"));
        }

        [Fact]
        public void ModificacionMasivaCambiaLaDescripcionDeUnArticulo()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Nuevo(c, "Articulo", D("TxtDescripcion", "Clavo"));
            Nuevo(c, "Articulo", D("TxtDescripcion", "Tornillo"));
            var m = c.Post(Lista(c, "Articulo"), "LnkModificacionMasiva");
            Assert.Contains("editarregistros.aspx?Listado=Articulos", m.Url);
            m = c.Post(c.Post(m, "CmbCampos", D("CmbCampos", "Descripcion")), "LnkListar");
            Assert.DoesNotContain("VarTabla", m.Html); // la tabla y el campo quedan en el servidor
            string f = Fila(m, "Tornillo");
            string Caja = ClienteWeb.Atributo(Regex.Match(f, "<input[^>]*type=\"text\"[^>]*>").Value, "name");
            // Row index from the row's NumFila('n' call, posted in VarFila together with
            // BtnGuardar.
            string Indice = Regex.Match(f, "NumFila\\((?:'|&#39;)(\\d+)").Groups[1].Value;
            m = c.Post(m, "BtnGuardar", D(Caja, "Tornillo de acero", "VarFila", Indice)); // Enter en la caja
            Assert.Contains("value=\"Tornillo de acero\"", m.Html);
            var l = c.Post(m, "LnkCatalogos");
            Assert.Contains("listados.aspx?listado=Articulo", l.Url);
            Assert.NotNull(Fila(l, "Tornillo de acero"));
            Assert.NotNull(Fila(l, "Clavo"));

            // Sin ArticulosModificar no se guarda ni se listan sus campos
            var u = EnFila(c, Lista(c, "Usuario"), Usuario, 1);
            c.Post(u, "LnkGuardar", D("ChkArticulosModificar", null));
            // Reposts the page obtained before the permission was removed; the server must still
            // refuse.
            Assert.True(Popup(c.Post(m, "BtnGuardar", D(Caja, "Tornillo de fierro", "VarFila", Indice)), "Permisos"));
            Assert.NotNull(Fila(Lista(c, "Articulo"), "Tornillo de acero"));
            m = c.Get("sistema/editarregistros.aspx?Listado=Articulos");
            Assert.True(Popup(m, "Permisos"));
            Assert.DoesNotContain(">Descripcion<", m.Html);
        }

        [Fact]
        public void AutocompletarClienteRespondeEnJson()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Nuevo(c, "Cliente", Cliente("C1", "Farmacia Roma", "Roma"));
            Nuevo(c, "Cliente", Cliente("C2", "Farmacia Condesa", "Durango"));
            Nuevo(c, "Cliente", Cliente("C3", "Panaderia", "Puebla"));
            // Lowercase prefix, so matching is case-insensitive. The ASMX JSON reply wraps the
            // list in "d".
            string j = Enviar(c, "sistema/autocompletar.asmx/ListaCliente", "application/json; charset=utf-8", "{\"prefixText\":\"farmacia\"}");
            // Only the two Farmacias, C1 before C2. Panaderia is excluded.
            Assert.Matches("^\\{\"d\":\\[\"0\\.\\d+\\.-  - C1 Farmacia Roma - Roma 12 \",\"0\\.\\d+\\.-  - C2 Farmacia Condesa - Durango 12 \"\\]\\}$", j);
        }
    }
}

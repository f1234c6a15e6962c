using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static BririRen.Tests.ClienteWeb;

namespace BririRen.Tests
{
    // Definir un reporte, ejecutarlo desde el reporteador, verlo y descargarlo.
    [Collection("Programa")]
    public class ReportesTests
    {
        readonly Programa P;
        public ReportesTests(Programa P) { this.P = P; }

        /// <summary>
        /// Two names contain "Norte" for the LIKE filter. The days 0, 15 and 30 leave only the
        /// second client between 10 and 20.
        /// </summary>
        static readonly string[] Clientes = { "Abarrotes del Norte", "Ferreteria del Sur", "Papeleria Norte Centro" };
        static readonly string[] Dias = { "0", "15", "30" };

        // Empresa nueva con tres clientes y el reporte "Directorio" (campos Codigo, Nombre, RFC; filtros de
        // texto, numero y fecha) sobre la definicion general.rdlc, definido por las paginas de reportes.
        ClienteWeb Preparar(out string Rfc)
        {
            string Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            for (int i = 0; i < Clientes.Length; i++)
            {
                var r = c.Post(c.Get("sistema/clientes.aspx?registro=IdNuevo&Id=0&origen=List"), "LnkGuardar", new Dictionary<string, string> {
                    { "TxtCodigo", "C" + i }, { "TxtNombreEmpresa", Clientes[i] }, { "TxtRazonSocial", Clientes[i] },
                    { "TxtRfc", "XAXX01010" + i }, { "TxtPais", "Mexico" }, { "TxtDiasCredito", Dias[i] } });
                Assert.Contains("listado=Cliente", r.Url);
            }
            var p = c.Post(c.Get("sistema/listados.aspx?listado=Reportes"), "BtnNuevo");
            Assert.Contains("reportes.aspx?registro=IdNuevo", p.Url);
            p = c.Post(p, "LnkGuardar", new Dictionary<string, string> { { "TxtCategoria", "Clientes" }, { "TxtNombre", "Directorio" },
                { "TxtArchivo", "general.rdlc" }, { "TxtTablas", "Tabla.clientes" } });
            Assert.Contains("Directorio", p.Html);
            p = c.Post(p, "BtnSeleccionar");
            // The report's Id is read from the URL after selecting it. Fields and filters are
            // attached by this Id.
            string Id = Regex.Match(p.Url, "Id=(\\d+)").Groups[1].Value;
            Assert.Equal("Directorio", Valor(p, "TxtNombre"));
            // Pairs of (column, alias). The aliases become the report's columns, in this order.
            foreach (var d in new[] { new[] { "Codigo", "Codigo" }, new[] { "RazonSocial", "Nombre" }, new[] { "Rfc", "RFC" } })
            {
                p = c.Post(c.Get("sistema/listados.aspx?listado=Reportescampos"), "BtnNuevo");
                p = c.Post(p, "LnkGuardar", new Dictionary<string, string> { { "TxtIdReporte", Id }, { "TxtCampo", d[0] }, { "TxtAlias", d[1] } });
                Assert.Contains(d[1], p.Html);
            }
            // Triples of (column, alias, filter type): one each for text, number and date.
            foreach (var d in new[] { new[] { "RazonSocial", "Nombre", "Texto" }, new[] { "DiasCredito", "Dias de credito", "Numero" }, new[] { "FechaModificacion", "Modificado", "Fecha" } })
            {
                p = c.Post(c.Get("sistema/listados.aspx?listado=Reportesfiltros"), "BtnNuevo");
                p = c.Post(p, "LnkGuardar", new Dictionary<string, string> { { "TxtIdReporte", Id }, { "TxtCampo", d[0] }, { "TxtAlias", d[1] }, { "CmbTipo", d[2] } });
                Assert.Contains(d[1], p.Html);
            }
            return c;
        }

        // Desde reporteador.aspx: Seleccionar el reporte, poner fechas y un filtro (campo, criterio, valores)
        // y Ejecutar; devuelve la ventana reportesejecutar.aspx que abre.
        static Pagina Ejecutar(ClienteWeb c, string Campo = null, string Criterio = null, string Valor1 = "", string Valor2 = "", string Desde = "", string Hasta = "")
        {
            var p = c.Post(c.Get("sistema/reporteador.aspx"), "BtnSeleccionar");
            Assert.Equal("Clientes - Directorio", p.Etiqueta("EtiNombreReporte"));
            if (Campo != null)
            {
                // Field and criterion are separate postbacks, in this order: the field first, then
                // the criterion.
                p = c.Post(p, "CmbCampo1", new Dictionary<string, string> { { "CmbCampo1", Campo } });
                p = c.Post(p, "CmbCriterio1", new Dictionary<string, string> { { "CmbCriterio1", Criterio } });
            }
            p = c.Post(p, "BtnEjecutarSi", new Dictionary<string, string> { { "TxtFechaInicio", Desde }, { "TxtFechaFin", Hasta },
                { "TxtValor1a", Valor1 }, { "TxtValor1b", Valor2 } });
            // The report opens through a window.open script, so the test fetches
            // reportesejecutar.aspx itself in the same session.
            Assert.Contains("window.open('reportesejecutar.aspx'", p.Html);
            var v = c.Get("sistema/reportesejecutar.aspx");
            Assert.True(string.IsNullOrEmpty(v.Etiqueta("LblError")), v.Etiqueta("LblError"));
            return v;
        }

        // Los renglones (texto de sus celdas) de la tabla del visor para un DataSet
        static List<string> Filas(Pagina p, string DataSet)
        {
            var t = Regex.Match(p.Html, "<table[^>]*data-dataset=\"" + DataSet + "\"[^>]*>(.*?)</table>", RegexOptions.Singleline);
            Assert.True(t.Success, "El visor no muestra " + DataSet + ": " + p.Texto);
            // Skip(1) drops the header row. Tags become spaces so neighbouring cell texts stay
            // apart.
            return Regex.Matches(t.Groups[1].Value, "<tr>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>().Skip(1)
                .Select(m => WebUtility.HtmlDecode(Regex.Replace(m.Groups[1].Value, "<[^>]*>", " "))).ToList();
        }

        /// <summary>
        /// Returns the matches in Clientes order, whatever order the rows came in.
        /// </summary>
        static string[] Nombres(List<string> Filas) { return Clientes.Where(n => Filas.Any(f => f.Contains(n))).ToArray(); }

        [Fact]
        public void ReporteDefinidoMuestraTodosLosClientesYLaEmpresa()
        {
            string Rfc;
            var c = Preparar(out Rfc);
            var v = Ejecutar(c);
            var Principal = Filas(v, "ReportePrincipal");
            Assert.Equal(3, Principal.Count);
            Assert.Equal(Clientes, Nombres(Principal));
            Assert.Contains(Principal, f => f.Contains("C1") && f.Contains("XAXX010101"));
            var Empresa = Filas(v, "Empresas");
            Assert.Single(Empresa);
            Assert.Contains("Abarrotes " + Rfc + " SA de CV", Empresa[0]);
            Assert.Contains("Clientes - Directorio", Empresa[0]);
        }

        [Fact]
        public void FiltroDeTextoQueContieneUnaPalabraDejaSoloLosQueCoinciden()
        {
            string Rfc;
            var c = Preparar(out Rfc);
            // Lowercase "norte" must match "Norte".
            var v = Ejecutar(c, "RazonSocial", "LIKE", "norte");
            Assert.Equal(new[] { Clientes[0], Clientes[2] }, Nombres(Filas(v, "ReportePrincipal")));
        }

        [Fact]
        public void FiltroNumericoEntreDosValoresYRangoDeFechasReducenLosRenglones()
        {
            string Rfc;
            var c = Preparar(out Rfc);
            var v = Ejecutar(c, "DiasCredito", "BETWEEN", "10", "20");
            Assert.Equal(new[] { Clientes[1] }, Nombres(Filas(v, "ReportePrincipal")));
            // No client was modified in 2000, but all were modified between yesterday and
            // tomorrow.
            v = Ejecutar(c, Desde: "01-01-2000", Hasta: "31-12-2000");
            Assert.Empty(Filas(v, "ReportePrincipal"));
            v = Ejecutar(c, Desde: DateTime.Today.AddDays(-1).ToString("dd-MM-yyyy"), Hasta: DateTime.Today.AddDays(1).ToString("dd-MM-yyyy"));
            Assert.Equal(Clientes, Nombres(Filas(v, "ReportePrincipal")));
        }

        [Fact]
        public void DescargasPdfExcelYDefinicionXml()
        {
            string Rfc;
            var c = Preparar(out Rfc);
            var v = Ejecutar(c);
            var Pdf = c.Post(v, "Pdf");
            // ISO-8859-1 maps each byte to one char, so the raw PDF can be searched for plain
            // text.
            string Texto = Encoding.GetEncoding("ISO-8859-1").GetString(Pdf.Bytes);
            Assert.StartsWith("%PDF", Texto);
            Assert.All(Clientes, n => Assert.Contains(n, Texto));
            var Excel = c.Post(v, "Excel");
            Assert.Contains("ms-excel", Excel.Tipo, StringComparison.OrdinalIgnoreCase);
            var Lineas = Excel.Html.Split(new[] { "\r\n" }, StringSplitOptions.None);
            // Each client must appear on exactly one line.
            Assert.All(Clientes, n => Assert.Single(Lineas, l => l.Contains(n)));
            // Rows are tab-separated in field order: Codigo, Nombre, RFC.
            Assert.Contains(Lineas, l => l.Split('\t').SequenceEqual(new[] { "C2", "Papeleria Norte Centro", "XAXX010102" }));
            var Xml = c.Post(v, "Xml");
            Assert.Contains("xml", Xml.Tipo);
            Assert.Contains("<Nombre>Directorio</Nombre>", Xml.Html);
            Assert.Contains("<Archivo>general.rdlc</Archivo>", Xml.Html);
            Assert.Contains("<Alias>RFC</Alias>", Xml.Html);
            Assert.Contains("<Tipo>Fecha</Tipo>", Xml.Html);
        }

        [Fact]
        public void SinPermisoDeReportesAparecenLosPopupsDePermiso()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            // The permission popup counts as shown only when its modal call carries show:true.
            Func<Pagina, bool> Popup = p => Regex.IsMatch(p.Html, "ActStub\\.modal\\(\"\\w*VarPermisosModalPopupExtender\",[^;]*show:true");
            Assert.False(Popup(c.Get("sistema/reporteador.aspx")));
            // el administrador se da el permiso de crear usuarios y crea uno sin ReportesConsultar
            var u = c.Post(c.Get("sistema/listados.aspx?listado=Usuario"), "BtnSeleccionar");
            c.Post(u, "LnkGuardar", new Dictionary<string, string> { { "ChkUsuariosCrear", "on" } });
            string Lector = "lector" + Programa.Unico();
            u = c.Post(c.Post(c.Get("sistema/listados.aspx?listado=Usuario"), "BtnNuevo"), "LnkGuardar", new Dictionary<string, string> {
                { "TxtUsuario", Lector }, { "TxtNombre", "Luis Lector" }, { "TxtCorreo", "luis@" + Lector + ".test" },
                { "TxtContrasena", "Clave2" }, { "TxtConfirmarContrasena", "Clave2" } });
            Assert.Contains(Lector, u.Html);
            var d = c.Post(c.Post(c.Get("sistema/listados.aspx?listado=Reportes"), "BtnNuevo"), "LnkGuardar", new Dictionary<string, string> {
                { "TxtCategoria", "Clientes" }, { "TxtNombre", "Directorio" }, { "TxtArchivo", "general.rdlc" }, { "TxtTablas", "Tabla.clientes" } });
            Assert.Contains("Directorio", d.Html);
            var Admin = c;
            c = P.Cliente();
            // A second client keeps the administrator's session open alongside the new user's.
            Assert.Contains("sistema/index.aspx", c.Post(c.Get("index.aspx"), "CmdIngresar", new Dictionary<string, string> { { "TxtUsuario", Lector }, { "TxtContrasena", "Clave2" } }).Url);
            var n = c.Post(c.Get("sistema/reportes.aspx?registro=IdNuevo&Id=0&origen=List"), "LnkGuardar", new Dictionary<string, string> { { "TxtCategoria", "Ventas" }, { "TxtNombre", "Del mes" } });
            Assert.True(Popup(n));
            var a = Admin.Get("sistema/listados.aspx?listado=Reportes");
            // The new user's report was never saved.
            Assert.DoesNotContain("Del mes", a.Texto);
            // un reporte del administrador: el lector no lo ve en el reporteador ni en su pagina, ni lo guarda hasta que el otro lo autoriza
            string Url = Admin.Post(a, "BtnSeleccionar").Url;
            var r = c.Get("sistema/reporteador.aspx");
            Assert.True(Popup(r));
            Assert.DoesNotContain("Directorio", r.Html);
            r = c.Get(Url);
            Assert.True(Popup(r));
            // While the popup is up, the form stays empty.
            Assert.Equal("", Valor(r, "TxtNombre"));
            Assert.True(Popup(c.Post(r, "LnkExportar"))); // ni descarga su definicion
            r = c.Post(r, "LnkGuardar", new Dictionary<string, string> { { "TxtNombre", "Cambiado" } });
            Assert.True(Popup(r));
            Assert.DoesNotContain("Cambiado", Admin.Get("sistema/listados.aspx?listado=Reportes").Texto);
            // The administrator's credentials in the popup authorize this one action, after which
            // the report loads.
            r = c.Post(r, "AceptarPopup", new Dictionary<string, string> { { "TxtUsuarioPopup", Usuario }, { "TxtContrasenaPopup", "Clave1" } });
            Assert.Equal("Directorio", Valor(r, "TxtNombre"));
            c.Post(r, "LnkGuardar", new Dictionary<string, string> { { "TxtNombre", "Directorio de clientes" } });
            Assert.Contains("Directorio de clientes", Admin.Get("sistema/listados.aspx?listado=Reportes").Texto);
        }
    }
}

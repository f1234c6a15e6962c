using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Xunit;
using static BririRen.Tests.ClienteWeb;

namespace BririRen.Tests
{
    // Importar de Excel y XML, la consola SQL, restaurar respaldos, exportar a CSV y migrar.
    [Collection("Programa")]
    public class ImportarExportarTests
    {
        readonly Programa P;
        public ImportarExportarTests(Programa P) { this.P = P; }

        /// <summary>
        /// Wraps one upload under the form field "SubirArchivo" as a (file name, bytes) pair, the
        /// shape ClienteWeb.Post takes for files.
        /// </summary>
        static Dictionary<string, Tuple<string, byte[]>> Archivo(string Nombre, byte[] Bytes)
        {
            return new Dictionary<string, Tuple<string, byte[]>> { { "SubirArchivo", Tuple.Create(Nombre, Bytes) } };
        }

        // Un .xlsx minimo (zip de unas partes XML) con una hoja de celdas en linea
        static byte[] Xlsx(string Hoja, params object[][] Filas)
        {
            // Rel is the office-document relationship namespace (the r: prefix and relationship
            // types). Pkg is the package namespace that both .rels parts must use.
            string Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships", Pkg = "http://schemas.openxmlformats.org/package/2006/relationships";
            // Strings become inline-string cells, escaped so '&' or '<' in a value keeps the XML
            // valid. Any other value is written through ToString as a plain <v> cell. Cells carry
            // no "r" reference, so a value's column is set only by its position in the row.
            var Hojas = string.Concat(Filas.Select(f => "<row>" + string.Concat(f.Select(v => v is string
                ? "<c t=\"inlineStr\"><is><t>" + SecurityElement.Escape((string)v) + "</t></is></c>" : "<c><v>" + v + "</v></c>")) + "</row>"));
            using (var z = new Ionic.Zip.ZipFile())
            using (var ms = new MemoryStream())
            {
                // The workbook and sheet parts need Override entries naming their main content
                // types. The .rels parts and any other .xml fall under the two Default entries.
                z.AddEntry("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                z.AddEntry("_rels/.rels", "<Relationships xmlns=\"" + Pkg + "\"><Relationship Id=\"rId1\" Type=\"" + Rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                // Hoja goes into an attribute unescaped, so it must not contain quotes or '<'.
                // r:id="rId1" must match the Id in xl/_rels/workbook.xml.rels.
                z.AddEntry("xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + Rel + "\"><sheets><sheet name=\"" + Hoja + "\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                z.AddEntry("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + Pkg + "\"><Relationship Id=\"rId1\" Type=\"" + Rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                z.AddEntry("xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + Hojas + "</sheetData></worksheet>");
                // Nothing reaches the stream until Save, so ToArray must come after it.
                z.Save(ms);
                return ms.ToArray();
            }
        }

        // La consola SQL de importarexcel.aspx: Tabla. es el prefijo de las tablas de la sucursal
        static Pagina Consola(ClienteWeb c, string Actualizar, string Seleccion, bool General = false)
        {
            // The page is opened with a tabla or bd parameter. General targets the general
            // database, where tables are named without the "Tabla." prefix (for example empresas).
            var p = c.Get("sistema/importarexcel.aspx" + (General ? "?bd=general" : "?tabla=clientes"));
            // Both boxes go in one post, and the tests read an update's effect in the same
            // response, so the update runs before the selection.
            return c.Post(p, "BtnEjecutarInstruccion", D("TxtActualizacion", Actualizar, "TxtSeleccion", Seleccion));
        }

        static string Lista(ClienteWeb c, string Listado) { return c.Get("sistema/listados.aspx?listado=" + Listado).Texto; }

        static string Cliente(string Nombre)
        {
            // Nombre goes into quoted SQL literals as is, so it must not contain an apostrophe.
            // The statement ends in a space so several can be joined into one batch.
            return "INSERT INTO Tabla.clientes (NombreEmpresa,RazonSocial,Pais) VALUES ('" + Nombre + "','" + Nombre + " SA','Mexico') ";
        }

        [Fact]
        public void ImportaClientesDeXlsxYConColumnasErroneasMuestraLosCampos()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var p = c.Get("sistema/importarexcel.aspx?tabla=clientes");
            // The first row holds the column names. Id is 0 in each data row.
            var r = c.Post(p, "BtnImportarDatos", null, Archivo("clientes.xlsx", Xlsx("clientes",
                new object[] { "Id", "NombreEmpresa", "Rfc", "RazonSocial", "Calle" },
                new object[] { 0, "Papeleria Xlsx", "XLX010101AAA", "Papeleria Xlsx SA", "Reforma" },
                new object[] { 0, "Tlapaleria Xlsx", "XLX020202BBB", "Tlapaleria Xlsx SA", "Allende" })));
            Assert.Contains("Proceso exitoso", r.Etiqueta("LblExito"));
            Assert.Contains("Tlapaleria Xlsx SA", r.Texto);
            Assert.Contains("XLX020202BBB", Lista(c, "Cliente"));
            // DiasCredito (columna 19) es int: un texto ahi no cabe
            var Fila = Enumerable.Range(0, 20).Select(i => (object)"x").ToArray();
            // Fila serves as both the header row and the single data row.
            r = c.Post(c.Get("sistema/importarexcel.aspx?tabla=clientes"), "BtnImportarDatos", null, Archivo("malo.xlsx", Xlsx("clientes", Fila, Fila)));
            Assert.Contains("Compruebe que el formato del archivo sea (.xls)", r.Etiqueta("LblError"));
            Assert.Contains("COLUMN_NAME", r.Html);
            Assert.Contains("DiasCredito", r.Texto);
        }

        [Fact]
        public void ArticulosExportadosVuelvenConSuComplemento()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            foreach (var a in new[] { "Clavo de acero", "Tornillo de cobre" })
            {
                var f = c.Get("sistema/articulos.aspx?registro=IdNuevo&Id=0&origen=List");
                c.Post(f, "LnkGuardar", D("TxtCodigoBarras", "CB-" + a.Split(' ')[0], "TxtDescripcion", a, "TxtPrecio1", "12.5"));
            }
            // The export carries a schema that includes complementoarticulo, so one file restores
            // both tables.
            var Xml = c.Post(c.Get("sistema/listados.aspx?listado=Articulo"), "LnkExportar");
            Assert.Contains("Tornillo de cobre", Xml.Html);
            Assert.Contains("complementoarticulo", Xml.Html);
            // Both tables are emptied in one batch, so the import has to rebuild the articles and
            // their complements.
            Consola(c, "DELETE FROM Tabla.articulos DELETE FROM Tabla.complementoarticulo", "");
            Assert.DoesNotContain("Clavo de acero", Lista(c, "Articulo"));
            var r = c.Post(c.Get("sistema/importarexcel.aspx?tabla=articulos"), "BtnImportarDatos", null, Archivo("articulos.xml", Xml.Bytes));
            Assert.Contains("Proceso exitoso", r.Etiqueta("LblExito"));
            Assert.Contains("Clavo de acero", Lista(c, "Articulo"));
            // The join only yields rows if the re-imported complements point at the new article
            // Ids.
            r = Consola(c, "", "SELECT a.Descripcion, c.CodigoBarras FROM Tabla.articulos a JOIN Tabla.complementoarticulo c ON c.IdArticulo = a.Id");
            Assert.Contains("CB-Clavo", r.Texto);
            Assert.Contains("CB-Tornillo", r.Texto);
        }

        [Fact]
        public void ConsolaSqlModificaYConsultaLaSucursalYElCatalogoGeneral()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var r = Consola(c, "UPDATE Tabla.configuraciones SET Valor='Avanzada' WHERE Dato='InterfazDocumento'",
                "SELECT Dato, Valor FROM Tabla.configuraciones WHERE Dato='InterfazDocumento'");
            // Passing the label as the message shows the server's error text when the assertion
            // fails.
            Assert.True(string.IsNullOrEmpty(r.Etiqueta("LblError")), r.Etiqueta("LblError"));
            Assert.Contains("Avanzada", r.Texto);
            r = Consola(c, "UPDATE empresas SET Telefono='2221234567' WHERE Rfc='" + Rfc + "'",
                "SELECT Rfc, Telefono FROM empresas WHERE Rfc='" + Rfc + "'", true);
            Assert.True(string.IsNullOrEmpty(r.Etiqueta("LblError")), r.Etiqueta("LblError"));
            Assert.Contains("2221234567", r.Texto);

            // Sin EmpresasModificar la consola no ejecuta nada
            Func<string, Pagina> Permiso = v => { var u = c.Get("sistema/listados.aspx?listado=Usuario");
                return c.Post(c.Post(u, EnFila(u, Usuario, "BtnSeleccionar")), "LnkGuardar", D("ChkEmpresasModificar", v)); };
            Permiso(null);
            r = Consola(c, "UPDATE Tabla.configuraciones SET Valor='Basica' WHERE Dato='InterfazDocumento'",
                "SELECT Dato, Valor FROM Tabla.configuraciones WHERE Dato='InterfazDocumento'");
            Assert.Equal("No tiene permisos para realizar esta accion.", r.Etiqueta("LblError"));
            // The selection in the same post is refused too, so nothing comes back.
            Assert.DoesNotContain("Avanzada", r.Texto);
            Permiso("on");
            // The value is still 'Avanzada', which proves the refused update never ran.
            Assert.Contains("Avanzada", Consola(c, "", "SELECT Valor FROM Tabla.configuraciones WHERE Dato='InterfazDocumento'").Texto);
        }

        [Fact]
        public void LaActualizacionDeLaSucursalConservaLosDocumentosDeEntrada()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            // The row is inserted before Actualizacion is set to 57, so the next update step has
            // to run with data already in documentoentrada.
            Consola(c, "INSERT INTO Tabla.documentoentrada (Folio, RazonSocialReceptor) VALUES ('7', 'Bodega Sur') " +
                "UPDATE Tabla.configuraciones SET Valor='57' WHERE Dato='Actualizacion'", "");
            c.Get("sistema/index.aspx"); // el inicio aplica las actualizaciones pendientes
            // Matching the whole cell keeps a value like 580 from passing.
            Assert.Contains("<td>58</td>", Consola(c, "", "SELECT Valor FROM Tabla.configuraciones WHERE Dato='Actualizacion'").Html);
            Assert.Contains("Bodega Sur", Consola(c, "", "SELECT RazonSocialReceptor FROM Tabla.documentoentrada").Texto);
        }

        [Fact]
        public void ExportarTablasEImportarTablasRestauraLaTabla()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Consola(c, Cliente("Vidrieria Luna") + Cliente("Vidrieria Sol"), "");
            // The physical name is Rfc + sucursal ("MATRIZ", as sent at registration) + table.
            // This is what the "Tabla." prefix stands for.
            string Tabla = Rfc + "MATRIZclientes";
            var p = c.Get("sistema/importarexcel.aspx?tabla=exportartablas");
            var Zip = c.Post(p, "BtnImportarDatos", D("CmbListaTablas", Tabla, "TxtLimite1", "0", "TxtLimite2", "0"));
            Assert.Equal("application/zip", Zip.Tipo);
            using (var z = Ionic.Zip.ZipFile.Read(new MemoryStream(Zip.Bytes)))
                Assert.Equal(Tabla, z.Single().FileName);
            // Every row is renamed and one is deleted. The restore must bring back the deleted row
            // and the old names, so the table is replaced rather than merged.
            Consola(c, "UPDATE Tabla.clientes SET NombreEmpresa='Cambiado' DELETE FROM Tabla.clientes WHERE RazonSocial='Vidrieria Sol SA'", "");
            Assert.DoesNotContain("Vidrieria Sol", Lista(c, "Cliente"));
            p = c.Get("sistema/importarexcel.aspx?tabla=importartablas");
            var r = c.Post(p, "BtnImportarDatos", D("CmbListaTablas", Tabla), Archivo("tabla.zip", Zip.Bytes));
            Assert.Contains("Proceso de recuperación exitoso.", r.Etiqueta("LblExito"));
            var Lst = Lista(c, "Cliente");
            Assert.Contains("Vidrieria Luna", Lst);
            Assert.Contains("Vidrieria Sol", Lst);
            Assert.DoesNotContain("Cambiado", Lst);
        }

        [Fact]
        public void ImportarTodoRestauraElRespaldoDeLaEmpresa()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            Consola(c, Cliente("Herreria Norte"), "");
            // LinkButton1 on listadoconfiguraciones downloads the backup of the whole company.
            var Zip = c.Post(c.Get("sistema/listadoconfiguraciones.aspx"), "LinkButton1");
            Assert.Equal("application/zip", Zip.Tipo);
            // Both changes are made after the backup, so the restore has to undo a table and a
            // configuration value.
            Consola(c, "DELETE FROM Tabla.clientes UPDATE Tabla.configuraciones SET Valor='Avanzada' WHERE Dato='InterfazDocumento'", "");
            Assert.DoesNotContain("Herreria Norte", Lista(c, "Cliente"));
            var r = c.Post(c.Get("sistema/importarexcel.aspx?tabla=importartodo"), "BtnImportarDatos", null, Archivo("respaldo.zip", Zip.Bytes));
            Assert.Contains("Proceso de recuperación exitoso.", r.Etiqueta("LblExito"));
            Assert.Contains("Herreria Norte", Lista(c, "Cliente"));
            // 'Simple' is what InterfazDocumento held in this new company when the backup was
            // taken.
            Assert.Contains("Simple", Consola(c, "", "SELECT Valor FROM Tabla.configuraciones WHERE Dato='InterfazDocumento'").Texto);
        }

        [Fact]
        public void ExportarExcelDescargaLosClientesEnCsv()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            // The name contains ';', the CSV separator. The export drops it, giving "Carpinteria
            // Roble", so the column count holds.
            Consola(c, Cliente("Carpinteria; Roble"), "");
            var Csv = c.Get("sistema/exportarexcel.aspx?Listado=clientes&Id=");
            Assert.StartsWith("text/csv", Csv.Tipo);
            // Splitting on '\n' may leave '\r' at line ends, so lines are checked with StartsWith
            // and Contains only.
            var Lineas = Csv.Html.Split('\n');
            Assert.StartsWith("Id;NombreEmpresa;Rfc;RazonSocial;", Lineas[0]);
            // The empty field between the two names is the Rfc, which Cliente never sets.
            Assert.Contains(Lineas, l => l.Contains(";Carpinteria Roble;;Carpinteria Roble SA;"));
            // A non-numeric Id yields an empty body.
            Assert.Equal("", c.Get("sistema/exportarexcel.aspx?Listado=clientes&Id=x").Html.Trim());
        }

        [Fact]
        public void ListadosExportaEImportaLosCatalogos()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var Catalogos = new Dictionary<string, string> { { "Cliente", "clientes" }, { "Grupos", "grupos" } };
            // The group is saved together with an image upload taken from the repository's own
            // images.
            c.Post(c.Get("sistema/grupos.aspx"), "BtnNuevo", D("TxtDescripcion", "Herramientas", "TxtOrden", "1"),
                Archivo("g.png", File.ReadAllBytes(Path.Combine(P.Raiz, "src/galnorel/imagenes/nuevo.png"))));
            Pagina Xml = null, r = null;
            foreach (var k in Catalogos)
            {
                Xml = c.Post(c.Get("sistema/listados.aspx?listado=" + k.Key), "LnkExportar");
                Assert.Contains("<xs:element name=\"" + k.Value + "\"", Xml.Html);
                r = c.Post(c.Get("sistema/listados.aspx?listado=" + k.Key), "LnkImportar");
                Assert.EndsWith("importarexcel.aspx?tabla=" + k.Value, r.Url);
            }
            // el ultimo es Grupos: su XML vuelve por la pagina a la que lleva Importar
            Assert.Contains("Herramientas", Xml.Html);
            Consola(c, "DELETE FROM Tabla.grupos", "");
            // r is the importarexcel page reached through Importar on the last catalog.
            r = c.Post(r, "BtnImportarDatos", null, Archivo("grupos.xml", Xml.Bytes));
            Assert.Contains("Proceso exitoso", r.Etiqueta("LblExito"));
            Assert.Contains("Herramientas", Lista(c, "Grupos"));
        }

        [Fact]
        public void MigrarSistemaCopiaClientesYArticulosDelCatalogoAnterior()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            // Viejo keeps the Rfc and swaps its first three letters. For example, AAA000000007
            // becomes OLD000000007.
            string Viejo = "OLD" + Rfc.Substring(3), Txt = " nvarchar(100) DEFAULT ''", Dinero = " money DEFAULT 0";
            // Old-style tables are created in the general database with only the columns listed
            // here. Both facturas tables are left empty.
            var r = Consola(c, "CREATE TABLE " + Viejo + "articulos (Id int IDENTITY(1,1) NOT NULL,CodigoBarras" + Txt + ",Descripcion" + Txt + ",UnidadMedida" + Txt
                + string.Concat("Precio1,Precio2,Precio3,Precio4,Precio5,Descuento,TasaIva,TasaIeps,TasaRetenido,TasaIsr".Split(',').Select(n => "," + n + Dinero)) + ",Estado" + Txt + ") "
                + "CREATE TABLE " + Viejo + "clientes (Id int IDENTITY(1,1) NOT NULL" + string.Concat("NombreEmpresa,Rfc,RazonSocial,Calle,NoExterior,NoInterior,Colonia,Localidad,Referencia,Municipio,Estado,Pais,CodigoPostal,Telefono,CondicionPago,PrecioPreferente,Correo,NumCtaPago".Split(',').Select(n => "," + n + Txt)) + ") "
                + "CREATE TABLE " + Viejo + "facturas (Id int IDENTITY(1,1) NOT NULL,TipoDeComprobante" + Txt + ") "
                + "CREATE TABLE " + Viejo + "facturasconceptos (Id int IDENTITY(1,1) NOT NULL,IdFactura int DEFAULT 0) "
                + "INSERT INTO " + Viejo + "articulos (CodigoBarras,Descripcion,Precio1) VALUES ('750100','Martillo antiguo',99) "
                + "INSERT INTO " + Viejo + "clientes (NombreEmpresa,RazonSocial,Pais) VALUES ('Cliente antiguo','Cliente antiguo SA','Mexico')",
                "SELECT NombreBD FROM empresas WHERE Rfc='" + Rfc + "'", true);
            Assert.True(string.IsNullOrEmpty(r.Etiqueta("LblError")), r.Etiqueta("LblError"));
            // Takes the first cell of the result grid, which is NombreBD.
            string Bd = System.Text.RegularExpressions.Regex.Match(r.Html, "id=\"\\w*Grilla\"[\\s\\S]*?<td>([^<]+)</td>").Groups[1].Value;
            var p = c.Get("sistema/herramientas/migrarsistema.aspx");
            r = c.Post(p, "BtnImportar", D("TxtRfc", Viejo, "TxtBDorigen", "AppDb", "TxtBDdestino", Bd));
            // This page reports success through LblError.
            Assert.Equal("Migracion de Datos Realizada con exito.", r.Etiqueta("LblError"));
            Assert.Contains("Martillo antiguo", Lista(c, "Articulo"));
            Assert.Contains("Cliente antiguo SA", Lista(c, "Cliente"));
        }
    }
}

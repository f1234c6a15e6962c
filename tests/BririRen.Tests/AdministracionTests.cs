using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static BririRen.Tests.ClienteWeb;

namespace BririRen.Tests
{
    // Listado comun, empresa, usuarios, configuraciones, respaldo, registro de actividades
    // y el cambio de usuario de la pagina maestra.
    [Collection("Programa")]
    public class AdministracionTests
    {
        readonly Programa P;
        public AdministracionTests(Programa P) { this.P = P; }

        // La fila (tr sin tablas dentro) que tiene una celda con el texto exacto
        static string Fila(Pagina p, params string[] Celdas)
        {
            return Regex.Matches(p.Html, "<tr[^>]*>(?:(?!<tr).)*?</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(m => m.Value).FirstOrDefault(f => Celdas.All(t => f.Contains(">" + t + "<")));
        }

        // El nombre del primer input de la fila que cumple el patron
        static string Nombre(string Fila, string Patron)
        {
            Assert.NotNull(Fila);
            return ClienteWeb.Atributo(Regex.Match(Fila, "<input[^>]*" + Patron + "[^>]*>").Value, "name");
        }

        static bool Emergente(Pagina p) { return Regex.IsMatch(p.Html, "VarPermisosModalPopupExtender\"[^;]*show:true"); }

        // Abre desde listados.aspx el registro cuya fila tiene esas celdas
        static Pagina Abrir(ClienteWeb c, string Listado, params string[] Celdas)
        {
            var l = c.Get("sistema/listados.aspx?listado=" + Listado);
            return c.Post(l, Nombre(Fila(l, Celdas), "\\$BtnSeleccionar\""));
        }

        ClienteWeb Entrar(string Usuario, string Contrasena)
        {
            var c = P.Cliente();
            var p = c.Post(c.Get("index.aspx"), "CmdIngresar", D("TxtUsuario", Usuario, "TxtContrasena", Contrasena));
            Assert.Contains("sistema/index.aspx", p.Url);
            return c;
        }

        // El administrador se da UsuariosCrear y crea un segundo usuario (contrasena Clave2) que solo consulta clientes
        static string CrearSegundo(ClienteWeb c, string Usuario)
        {
            var r = c.Post(Abrir(c, "Usuario", Usuario), "LnkGuardar", D("ChkUsuariosCrear", "on"));
            Assert.Contains("listados.aspx?listado=Usuario", r.Url);
            var n = c.Post(r, "BtnNuevo");
            Assert.Contains("registro=IdNuevo", n.Url);
            Assert.False(Emergente(n));
            string Segundo = Usuario + "b";
            r = c.Post(n, "LnkGuardar", D("ctl00$contenido$TxtUsuario", Segundo, "ctl00$contenido$TxtContrasena", "Clave2",
                "TxtConfirmarContrasena", "Clave2", "TxtNombre", "Beto Ruiz", "ChkClientesConsultar", "on"));
            Assert.Contains("listados.aspx?listado=Usuario", r.Url);
            return Segundo;
        }

        [Fact]
        public void AdministradorSeDaPermisoYCreaUnSegundoUsuarioQuePuedeEntrar()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            string Segundo = CrearSegundo(c, Usuario);
            var l = c.Get("sistema/listados.aspx?listado=Usuario");
            Assert.NotNull(Fila(l, Usuario));
            Assert.NotNull(Fila(l, Segundo, "Beto Ruiz"));
            var u = Abrir(c, "Usuario", Segundo);
            Assert.Contains("checked", Regex.Match(u.Html, "<input[^>]*ChkClientesConsultar[^>]*>").Value);
            Assert.DoesNotContain("checked", Regex.Match(u.Html, "<input[^>]*ChkUsuariosConsultar[^>]*>").Value);
            Assert.Equal(Segundo, Entrar(Segundo, "Clave2").Get("sistema/index.aspx").Etiqueta("LblUsuario"));
            c.Post(Abrir(c, "Usuario", Segundo), "LnkGuardar", D("ctl00$contenido$TxtContrasena", "Cla\\ve2", "TxtConfirmarContrasena", "Cla\\ve2", "ChkReportesConsultar", "on"));
            Assert.Contains("checked", Regex.Match(Abrir(c, "Usuario", Segundo).Html, "<input[^>]*ChkReportesConsultar[^>]*>").Value); // un permiso marcado al modificar se guarda
            Assert.Equal(Segundo, Entrar(Segundo, "Cla\\ve2").Get("sistema/index.aspx").Etiqueta("LblUsuario")); // la diagonal invertida se guarda tal cual
        }

        [Fact]
        public void SinPermisoNiSeCreaUnUsuarioNiSeVeOGuardaLaEmpresaHastaQueOtroLoAutoriza()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var d = Entrar(CrearSegundo(c, Usuario), "Clave2");
            var Autoriza = D("TxtUsuarioPopup", Usuario, "TxtContrasenaPopup", "Clave1");
            var Tercero = D("ctl00$contenido$TxtUsuario", Usuario + "c", "ctl00$contenido$TxtContrasena", "Clave3", "TxtConfirmarContrasena", "Clave3", "TxtNombre", "Carla Diaz");
            var r = d.Post(d.Get("sistema/usuarios.aspx?registro=IdNuevo&origen=List"), "LnkGuardar", Tercero);
            Assert.True(Emergente(r));
            Assert.Null(Fila(c.Get("sistema/listados.aspx?listado=Usuario"), Usuario + "c"));
            r = d.Post(d.Post(r, "AceptarPopup", D("TxtUsuarioPopup", Usuario, "TxtContrasenaPopup", "clave1")), "LnkGuardar", Tercero);
            Assert.True(Emergente(r)); // la contrasena de quien autoriza distingue mayusculas
            r = d.Post(d.Post(r, "AceptarPopup", Autoriza), "LnkGuardar", Tercero);
            Assert.Contains("listados.aspx?listado=Usuario", r.Url);
            Assert.NotNull(Fila(c.Get("sistema/listados.aspx?listado=Usuario"), Usuario + "c"));

            var e = d.Get(Abrir(c, "Empresa", Rfc).Url);
            Assert.True(Emergente(e));
            Assert.Equal("", Valor(e, "TxtCalle"));
            e = d.Post(e, "LnkGuardar", D("TxtCalle", "Hidalgo"));
            Assert.True(Emergente(e));
            Assert.Equal("Juarez", Valor(Abrir(c, "Empresa", Rfc), "TxtCalle"));
            e = d.Post(e, "AceptarPopup", Autoriza);
            Assert.Equal("Juarez", Valor(e, "TxtCalle"));
            d.Post(e, "LnkGuardar", D("TxtCalle", "Hidalgo"));
            Assert.Equal("Hidalgo", Valor(Abrir(c, "Empresa", Rfc), "TxtCalle"));

            // Quien solo crea usuarios no autoriza modificarlos
            c.Post(Abrir(c, "Usuario", Usuario), "LnkGuardar", D("ChkUsuariosModificar", null));
            var m = d.Post(d.Get(Abrir(c, "Usuario", Usuario + "c").Url), "AceptarPopup", Autoriza);
            Assert.True(Emergente(d.Post(m, "LnkGuardar", D("TxtNombre", "Carla Ruiz"))));
            Assert.NotNull(Fila(c.Get("sistema/listados.aspx?listado=Usuario"), Usuario + "c", "Carla Diaz"));
        }

        [Fact]
        public void SinPermisoDeListarOtroUsuarioAutorizaElListado()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            string Segundo = CrearSegundo(c, Usuario);
            var d = Entrar(Segundo, "Clave2");
            var l = d.Get("sistema/listados.aspx?listado=Usuario");
            Assert.True(Emergente(l));
            Assert.Null(Fila(l, Usuario));
            var m = d.Post(l, "AceptarPopup", D("TxtUsuarioListar", Usuario, "TxtContrasenaListar", "mala"));
            Assert.Equal("Nombre de usuario o contraseña incorrectos.", m.Etiqueta("LblUsuarioListado"));
            Assert.True(Emergente(m));
            Assert.Null(Fila(m, Usuario));
            m = d.Post(m, "AceptarPopup", D("TxtUsuarioListar", Usuario, "TxtContrasenaListar", "Clave1"));
            Assert.False(Emergente(m));
            Assert.NotNull(Fila(m, Usuario));
            Assert.NotNull(Fila(m, Segundo));
        }

        [Fact]
        public void EditarLaEmpresaGuardaDomicilioYCorreoYRechazaCorreosDistintos()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var r = c.Post(Abrir(c, "Empresa", Rfc), "LnkGuardar",
                D("TxtCalle", "Reforma", "TxtCorreoElectronico", "nuevo@empresa.example", "TxtConfirmarCorreoElectronico", "nuevo@empresa.example"));
            Assert.Contains("listados.aspx?listado=Empresa", r.Url);
            Assert.Contains("Reforma 10", Fila(r, Rfc));
            var e = Abrir(c, "Empresa", Rfc);
            Assert.Equal("Reforma", Valor(e, "TxtCalle"));
            Assert.Equal("nuevo@empresa.example", Valor(e, "TxtCorreoElectronico"));
            var m = c.Post(e, "LnkGuardar", D("TxtCalle", "Hidalgo", "TxtConfirmarCorreoElectronico", "otro@empresa.example"));
            Assert.Equal("Los correos electronicos indicados no coinciden.", m.Etiqueta("LblConfirmacion"));
            e = Abrir(c, "Empresa", Rfc);
            Assert.Equal("Reforma", Valor(e, "TxtCalle"));
            Assert.Equal("nuevo@empresa.example", Valor(e, "TxtCorreoElectronico"));
        }

        [Fact]
        public void BuscarConfiguracionesYGuardarElFormatoDeFecha()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var b = c.Post(c.Get("sistema/configuraciones.aspx"), "BtnBuscar", D("CmbBuscar", "Dato", "TxtBuscar", "Formato"));
            var Datos = Regex.Matches(b.Html, "<td>\\d+</td><td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Contains("FormatoFecha", Datos);
            Assert.All(Datos, d => Assert.Contains("formato", d.ToLower()));
            string f = Fila(b, "FormatoFecha");
            var g = c.Post(b, "ctl00$contenido$Grilla", D(Nombre(f, "\\$TxtValor\""), "yyyy-MM-dd HH:mm:ss"), null,
                Regex.Match(f, "Guarda\\$\\d+").Value); // el boton de la fila hace __doPostBack('Grilla','Guarda$n')
            Assert.Contains("Se guardo la informacion correctamente.", g.Html);
            b = c.Post(c.Get("sistema/configuraciones.aspx"), "BtnBuscar", D("CmbBuscar", "Dato", "TxtBuscar", "FormatoFecha"));
            Assert.Contains("value=\"yyyy-MM-dd HH:mm:ss\"", Fila(b, "FormatoFecha"));
        }

        [Fact]
        public void LosGuardadosQuedanEnElRegistroDeActividades()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            string Segundo = CrearSegundo(c, Usuario);
            c.Post(Abrir(c, "Empresa", Rfc), "LnkGuardar", D("TxtCalle", "Reforma"));
            var l = c.Get("sistema/listados.aspx?listado=Registroactividades");
            Assert.NotNull(Fila(l, "Usuarios", "Modificar", Usuario));
            Assert.NotNull(Fila(l, "Usuarios", "Crear", Usuario));
            var r = Abrir(c, "Registroactividades", "Empresas", "Modificar");
            Assert.Contains("registroactividades.aspx", r.Url);
            Assert.Equal("Empresas", Valor(r, "TxtObjeto"));
            Assert.Equal("Modificar", Valor(r, "TxtActividad"));
            Assert.Equal(Usuario, Valor(r, "ctl00$contenido$TxtUsuario"));
            Assert.Contains("Calle = Reforma", Valor(r, "TxtReferencia"));
        }

        [Fact]
        public void RespaldarDescargaLasTablasConLaContrasenaDelCertificado()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            c.Post(Abrir(c, "Empresa", Rfc), "LnkGuardar", D("ctl00$contenido$TxtContrasena", "Secreto1"));
            Assert.DoesNotContain("Secreto1", Abrir(c, "Empresa", Rfc).Html);
            c.Post(Abrir(c, "Empresa", Rfc), "LnkGuardar", D("TxtCalle", "Reforma")); // sin contrasena se conserva la guardada
            var z = c.Post(c.Get("sistema/listadoconfiguraciones.aspx"), "LinkButton1"); // Respaldar
            Assert.StartsWith("application/zip", z.Tipo);
            using (var Zip = Ionic.Zip.ZipFile.Read(new MemoryStream(z.Bytes)))
            {
                var Entrada = Zip["respaldo.xml"];
                Assert.Equal(Ionic.Zip.EncryptionAlgorithm.WinZipAes256, Entrada.Encryption);
                Assert.ThrowsAny<Exception>(() => Entrada.ExtractWithPassword(new MemoryStream(), "otra"));
                var ms = new MemoryStream();
                Entrada.ExtractWithPassword(ms, "Secreto1");
                ms.Position = 0;
                var ds = new DataSet();
                ds.ReadXml(ms);
                var t = ds.Tables.Cast<DataTable>().Single(x => x.TableName.Equals(Rfc + "MATRIZconfiguraciones", StringComparison.OrdinalIgnoreCase));
                Assert.Contains(t.Rows.Cast<DataRow>(), x => x["Dato"].ToString() == "FormatoFecha");
                Assert.Contains(ds.Tables.Cast<DataTable>(), x => x.TableName.Equals(Rfc + "MATRIZregistroactividades", StringComparison.OrdinalIgnoreCase));
            }
        }

        [Fact]
        public void BuscarEnLosListadosDeEmpresaYUsuarioYCambiarElTamanoDePagina()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var b = c.Post(c.Get("sistema/listados.aspx?listado=Empresa"), "BtnBuscar", D("CmbBuscar", "Rfc", "TxtBuscar", Rfc));
            Assert.NotNull(Fila(b, Rfc));
            b = c.Post(c.Get("sistema/listados.aspx?listado=Usuario"), "BtnBuscar", D("CmbBuscar", "Usuario", "TxtBuscar", Usuario));
            b = c.Post(b, "CmbList", D("CmbList", "20"));
            Assert.NotNull(Fila(b, Usuario));
        }

        [Fact]
        public void CambiarDeUsuarioDesdeLaMaestraPasaAlSegundoUsuario()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            string Segundo = CrearSegundo(c, Usuario);
            string Ajena = new Uri(new Uri(P.Base), "/About.aspx").ToString(); // una direccion de regreso fuera de la aplicacion
            var m = c.Post(c.Get("sistema/index.aspx?ReturnUrl=" + Uri.EscapeDataString(Ajena)), "BtnAceptarPersonal", D("ctl00$TxtUsuario", Segundo, "ctl00$TxtContrasena", "Clave2"));
            Assert.Contains("sistema/index.aspx", m.Url);
            Assert.Equal(Segundo, m.Etiqueta("LblUsuario"));
            m = c.Post(m, "BtnAceptarPersonal", D("ctl00$TxtUsuario", Usuario, "ctl00$TxtContrasena", "clave1")); // otra mayuscula
            Assert.Equal("El nombre de usuario o contraseña son incorrectos.", m.Etiqueta("ctl00_LblError"));
            Assert.Matches("ModalPopupExtender3\"[^;]*show:true", m.Html);
            Assert.Equal(Segundo, c.Get("sistema/index.aspx").Etiqueta("LblUsuario")); // el rechazo no cambia de usuario
        }
    }
}

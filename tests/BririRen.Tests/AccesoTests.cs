using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BririRen.Tests
{
    // Primera visita, registro, entrada, contrasena olvidada y salida.
    [Collection("Programa")]
    public class AccesoTests
    {
        readonly Programa P;
        public AccesoTests(Programa P) { this.P = P; }

        [Fact]
        public void PrimeraVisitaMuestraElFormularioDeEntrada()
        {
            var p = P.Cliente().Get("index.aspx");
            Assert.Contains("TxtUsuario", p.Html);
            Assert.Contains("CmdIngresar", p.Html);
            Assert.DoesNotContain("Exception", p.Html);
        }

        [Fact]
        public void RegistroEnviaLosDosCorreosYLaEntradaLlegaAlInicio()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var Correos = P.Correos().Where(m => m.Contains(Rfc) && m.Contains(Usuario) && m.Contains("Clave1")).ToArray();
            Assert.Equal(2, Correos.Length);
            var Inicio = c.Get("sistema/index.aspx");
            Assert.Contains("Abarrotes " + Rfc + " SA de CV", Inicio.Html);
            Assert.Contains(Usuario, Inicio.Html);
            Assert.DoesNotContain("Exception", Inicio.Html);
            Assert.True(string.IsNullOrEmpty(Inicio.Etiqueta("LblError")), Inicio.Etiqueta("LblError"));
        }

        [Fact]
        public void RegistroRechazadoNoCreaLaEmpresaYCorregidoSeRegistra()
        {
            var c = P.Cliente();
            int n = Programa.Unico();
            var Datos = P.DatosRegistro("BBB" + n.ToString("D9"), "rechazo" + n);
            Datos["TxtConfirmarCorreoElectronico"] = "otro@correo.example";
            var r = c.Post(c.Get("registro.aspx"), "CmdAceptar", Datos);
            Assert.Contains("Los correos electrónicos indicados no coinciden.", r.Html);
            Datos["TxtConfirmarCorreoElectronico"] = Datos["TxtCorreoElectronico"];
            r = c.Post(c.Get("registro.aspx"), "CmdAceptar", Datos);
            Assert.Contains("registroexitoso.aspx", r.Url);
        }

        [Fact]
        public void EntradaConContrasenaErroneaOUsuarioVacioMuestraElMensaje()
        {
            string Rfc, Usuario;
            P.Entrar(out Rfc, out Usuario);
            var c = P.Cliente();
            var p = c.Post(c.Get("index.aspx"), "CmdIngresar", new Dictionary<string, string> { { "TxtUsuario", Usuario }, { "TxtContrasena", "otra" } });
            Assert.Contains("El nombre de usuario o contraseña son incorrectos.", p.Html);
            p = c.Post(c.Get("index.aspx"), "CmdIngresar", new Dictionary<string, string> { { "TxtUsuario", Usuario }, { "TxtContrasena", "clave1" } });
            Assert.Contains("El nombre de usuario o contraseña son incorrectos.", p.Html); // la contrasena distingue mayusculas
            p = c.Post(c.Get("index.aspx"), "CmdIngresar", new Dictionary<string, string> { { "TxtUsuario", "" }, { "TxtContrasena", "x" } });
            Assert.Contains("El nombre de usuario o contraseña son incorrectos.", p.Html); // el clic reemplaza el aviso de ValidarUsuario
            Assert.Contains("TxtUsuario", c.Get("sistema/index.aspx").Html); // sin sesion: de vuelta a la entrada
        }

        [Fact]
        public void EntrarConUnaDireccionDeRegresoAbsolutaLlevaAlInicio()
        {
            string Rfc, Usuario;
            P.Entrar(out Rfc, out Usuario);
            var c = P.Cliente();
            string Ajena = new Uri(new Uri(P.Base), "/About.aspx").ToString(); // fuera de la aplicacion
            var p = c.Post(c.Get("index.aspx?ReturnUrl=" + Uri.EscapeDataString(Ajena)), "CmdIngresar",
                new Dictionary<string, string> { { "TxtUsuario", Usuario }, { "TxtContrasena", "Clave1" } });
            Assert.Contains("galnorel/sistema/index.aspx", p.Url);
        }

        [Fact]
        public void EnviarContrasenaMandaElCorreoOAvisaDelUsuarioDesconocido()
        {
            string Rfc, Usuario;
            P.Entrar(out Rfc, out Usuario);
            int Antes = P.Correos().Length;
            var c = P.Cliente();
            var p = c.Post(c.Get("enviarcontrasena.aspx"), "CmdAceptar", new Dictionary<string, string> { { "TxtRFC", Rfc }, { "TxtUsuario", Usuario } });
            Assert.Contains("index.aspx", p.Url);
            Assert.Equal(Antes + 1, P.Correos().Length);
            p = c.Post(c.Get("enviarcontrasena.aspx"), "CmdAceptar", new Dictionary<string, string> { { "TxtRFC", Rfc }, { "TxtUsuario", "nadie" } });
            Assert.Contains("Este RFC o Usuario no estan registrados.", p.Html);
        }

        [Fact]
        public void SalirTerminaLaSesion()
        {
            string Rfc, Usuario;
            var c = P.Entrar(out Rfc, out Usuario);
            var p = c.Post(c.Get("sistema/index.aspx"), "LnkSalir");
            Assert.Contains("galnorel/index.aspx", p.Url);
            Assert.Contains("CmdIngresar", c.Get("sistema/listadoconfiguraciones.aspx").Html);
        }
    }
}

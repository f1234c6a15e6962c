using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace BririRen.Tests
{
    // Arranca el programa una vez por corrida con scripts/start (puerto libre, carpeta de datos vacia)
    // y lo detiene al final.
    public class Programa : IDisposable
    {
        /// <summary>
        /// Raiz is the repository root, Datos is the data folder for this run, and Base is the site
        /// root URL with a trailing slash.
        /// </summary>
        public readonly string Raiz, Datos, Base;
        readonly Process Proceso;
        static int Siguiente;

        public Programa()
        {
            // Starts five levels above the test binaries, then walks up until it reaches the
            // folder holding BririRen.sln.
            Raiz = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            while (!File.Exists(Path.Combine(Raiz, "BririRen.sln"))) Raiz = Path.GetDirectoryName(Raiz);
            Datos = Path.Combine(Path.GetTempPath(), "galnorel-" + Guid.NewGuid().ToString("N"));
            // Port 0 lets the OS choose a free port. The listener is stopped before the program
            // starts so the program can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
            int Puerto = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            Base = "http://127.0.0.1:" + Puerto + "/galnorel/";
            Proceso = Process.Start(new ProcessStartInfo("bash", "scripts/start --no-build --port " + Puerto + " --data " + Datos)
            { WorkingDirectory = Raiz, UseShellExecute = false, RedirectStandardOutput = true });
            string Linea;
            // Blocks until the script prints a line starting with "http", which means the site is
            // up. Null means the script ended first.
            while ((Linea = Proceso.StandardOutput.ReadLine()) != null && !Linea.StartsWith("http")) { }
            if (Linea == null) throw new Exception("scripts/start no arranco el programa");
        }

        public void Dispose()
        {
            // Sends TERM to the bash process, then waits at most 30 seconds for it to exit.
            Process.Start("kill", "-TERM " + Proceso.Id).WaitForExit();
            Proceso.WaitForExit(30000);
        }

        public ClienteWeb Cliente() { return new ClienteWeb(Base); }

        // Los mensajes que llegaron al Maildir del servidor de correo
        public string[] Correos()
        {
            string d = Path.Combine(Datos, "mail", "new");
            // Oldest first, by write time. A missing folder means no mail yet and gives an empty
            // array.
            return Directory.Exists(d) ? Directory.GetFiles(d).OrderBy(File.GetLastWriteTimeUtc).Select(f => Decodifica(File.ReadAllText(f))).ToArray() : new string[0];
        }

        // El mensaje con sus partes en base64 decodificadas (texto en UTF-8) para buscar en ellas
        static string Decodifica(string Mensaje)
        {
            var Salida = new System.Text.StringBuilder();
            var Bloque = new System.Text.StringBuilder();
            bool EnCabecera = true, Base64 = false;
            // The extra "\n" makes the last line non-base64, so a block still pending at the end
            // gets flushed.
            foreach (string l in (Mensaje + "\n").Split('\n'))
            {
                string t = l.TrimEnd('\r');
                if (EnCabecera)
                {
                    if (t.StartsWith("Content-Transfer-Encoding: base64", StringComparison.OrdinalIgnoreCase)) Base64 = true;
                    // A blank line ends the headers of a part.
                    EnCabecera = t != "";
                }
                else if (Base64 && System.Text.RegularExpressions.Regex.IsMatch(t, "^[A-Za-z0-9+/=]+$")) { Bloque.Append(t); continue; }
                else
                {
                    if (Bloque.Length > 0) Salida.AppendLine(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Bloque.ToString())));
                    Bloque.Clear();
                    Base64 = false;
                    // A body line that is not a boundary leaves the parser in body mode with
                    // Base64 off.
                    EnCabecera = t.StartsWith("--"); // separador MIME: siguen las cabeceras de otra parte
                }
                Salida.AppendLine(t);
            }
            return Salida.ToString();
        }

        // Un numero nuevo por cada empresa de prueba (la carpeta de datos es nueva en cada corrida)
        public static int Unico() { return System.Threading.Interlocked.Increment(ref Siguiente); }

        public Dictionary<string, string> DatosRegistro(string Rfc, string Usuario)
        {
            return new Dictionary<string, string> {
                { "TxtRFC", Rfc }, { "TxtRazonSocial", "Abarrotes " + Rfc + " SA de CV" }, { "TxtSucursal", "MATRIZ" },
                { "TxtCalle", "Juarez" }, { "TxtNoExterior", "10" }, { "TxtColonia", "Centro" }, { "TxtMunicipio", "Puebla" },
                { "TxtEstado", "Puebla" }, { "TxtPais", "Mexico" }, { "TxtCodigoPostal", "72000" },
                { "OptCFCBB", "on" }, { "TxtNumeroAprobacion", "12345" }, { "TxtFechaAprobacion", "01-01-2012" },
                { "TxtCadenaAprobacion", "||A|12345||" }, { "TxtUsuario", Usuario }, { "TxtContrasenaUsuario", "Clave1" },
                { "TxtConfirmarContrasena", "Clave1" }, { "TxtNombreContacto", "Ana Lopez" },
                { "TxtCorreoElectronico", "ana@" + Usuario + ".test" }, { "TxtConfirmarCorreoElectronico", "ana@" + Usuario + ".test" },
                { "ChkAceptoCondiciones", "on" } };
        }

        // Registra una empresa CBB y entra con su usuario: el cliente queda en sistema/index.aspx
        public ClienteWeb Entrar(out string Rfc, out string Usuario)
        {
            int n = Unico();
            // For example, n = 7 gives Rfc "AAA000000007" (three letters plus nine digits) and
            // Usuario "usuario7".
            Rfc = "AAA" + n.ToString("D9"); Usuario = "usuario" + n;
            var c = Cliente();
            // Any request made before this visit would find no general tables.
            c.Get("index.aspx"); // como un navegador: la entrada primero (su primera visita crea las tablas generales)
            var r = c.Post(c.Get("registro.aspx"), "CmdAceptar", DatosRegistro(Rfc, Usuario));
            Assert.Contains("registroexitoso.aspx", r.Url);
            var p = c.Post(c.Get("index.aspx"), "CmdIngresar", new Dictionary<string, string> { { "TxtUsuario", Usuario }, { "TxtContrasena", "Clave1" } });
            Assert.Contains("sistema/index.aspx", p.Url);
            return c;
        }
    }

    /// <summary>
    /// Every class in the "Programa" collection shares one Programa instance, and xUnit does not
    /// run them in parallel.
    /// </summary>
    [CollectionDefinition("Programa")]
    public class ColeccionPrograma : ICollectionFixture<Programa> { }
}

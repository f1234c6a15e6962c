/*
 * Starts cancelling a stored CFDI document. It reads the document row, takes the issuer RFC and
 * the UUID, and loads the issuer's certificate data from the database and a PFX file from the
 * server's impresiones folder. It then deletes the temporary certificate files from that folder.
 * Failures come back through the Error out parameter.
 */
using ThoughtWorks.QRCode.Codec;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.IO;

using System.Security.Cryptography.X509Certificates;
using System.Net.Mail;
using System.Web.Configuration;
using System.Net.NetworkInformation;

using System.Drawing.Imaging;
using Ionic.Zip;

namespace BririRen.galnorel.sistema.clases
{
    public class clsCancelarCFDI : System.Web.UI.Page
    {
        public void CancelaCFDI(String IdDocumento, out string Error, string Empresa="", string Documento="")
        {
            clsAccesoDatos Datos = new clsAccesoDatos();
            DataTable Tabla = new DataTable();
            Error = "No se encontro el documento";
            
            // By default the document table is "[Tabla]documentofactura"; the Empresa and
            // Documento arguments replace its parts.
            if (Empresa == "")
                Empresa = "[Tabla]";
            if (Documento == "")
                Documento = "factura";

            Tabla = Datos.RegistroConsultado("SELECT * FROM " + Empresa + "documento" + Documento + " WHERE Id=" + IdDocumento);
            // If no row matches IdDescuento, Rows[0] throws instead of returning the initial
            // message.
            string RfcEmpresa = Tabla.Rows[0]["RfcEmisor"].ToString();
            string[] Uuid = { Tabla.Rows[0]["UUID"].ToString() };

           
            byte[] ArchivoPfx;
            string Contrasena;
            Error = "";
            CrearCertificado(RfcEmpresa, out ArchivoPfx, out Contrasena, out Error);
            // A certificate failure returns before BorrarArchivos, so the files are left in place.
            if (Error != "") return;

             

            BorrarArchivos();
        }
        static private void CrearCertificado(string RfcEmpresa, out byte[] ArchivoPfx, out string Contrasena, out string Error)
        {
			Error = "";
			DataTable Tabla;
			clsAccesoDatos Datos = new clsAccesoDatos();
			byte[] Cer;
			byte[] Key;
			string RutaCerEmisor = System.Web.HttpContext.Current.Server.MapPath("/g12_0/impresiones/");

			try {
				Tabla = Datos.DatosEmpresa(RfcEmpresa);
				Contrasena = Tabla.Rows[0]["ContrasenaCertificado"].ToString();
				Cer = (byte[])Tabla.Rows[0]["CertificadoDigital"];
				Key = (byte[])Tabla.Rows[0]["ClavePrivada"];

				// The PFX is read from a fixed file name in the impresiones folder.
				FileStream st = new FileStream(RutaCerEmisor + "prueba.pfx", FileMode.Open, FileAccess.Read);
				byte[] readpfx = new byte[st.Length];
				st.Read(readpfx, 0, readpfx.Length);
				ArchivoPfx = readpfx;
				st.Dispose();
			}
			catch (Exception Ex) {
				// On any failure both outputs are emptied and Error carries the exception text.
				ArchivoPfx = null;
				Contrasena = "";
				Error = "No se encontro el cerficado, vuelva a cargar su Certificado de Sellos Digitales.  "  + Ex.Message;
			}

        }
        static private void BorrarArchivos()
        {
            string RutaCerEmisor = System.Web.HttpContext.Current.Server.MapPath("/g12_0/impresiones/");
            // All three deletes share one try block, so an exception on one skips the remaining
            // deletes. Missing files do not throw.
            try {
                File.Delete(RutaCerEmisor + "pruebac.pem");
                File.Delete(RutaCerEmisor + "pruebak.pem");
                File.Delete(RutaCerEmisor + "prueba.pfx");
            }
            catch { }
        }

    }
}

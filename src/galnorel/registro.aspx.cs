/*
 * Code-behind for a company registration form. Two option buttons switch which inputs are enabled:
 * either the certificate, password and private key, or the CBB upload and the approval date,
 * number and string. The accept button passes every field value and the bytes of each uploaded
 * file to clsRegistroEmpresa.ComprobarDatos. An empty returned string means the data passed; any
 * other text is shown to the user in a browser alert.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.OleDb;

namespace BririRen.galnorel
{
    public partial class registro : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e) { }
        #region Evemtos Genericos
        /// <summary>
        /// Enables the certificate, password and private key inputs and disables the CBB and
        /// approval inputs; OptCFCBB_CheckedChanged sets the same seven controls to the opposite
        /// values, so after either handler runs only one group is enabled.
        /// </summary>
        protected void OptCFDI_CheckedChanged(object sender, EventArgs e)
        {
            SubirCertificadoDigital.Enabled = true;
            TxtContrasena.Enabled = true;
            SubirClavePrivada.Enabled = true;
            SubirCBB.Enabled = false;
            TxtFechaAprobacion.Enabled = false;
            TxtNumeroAprobacion.Enabled = false;
            TxtCadenaAprobacion.Enabled = false;
        }
        protected void OptCFCBB_CheckedChanged(object sender, EventArgs e)
        {
            SubirCertificadoDigital.Enabled = false;
            TxtContrasena.Enabled = false;
            SubirClavePrivada.Enabled = false;
            SubirCBB.Enabled = true;
            TxtFechaAprobacion.Enabled = true;
            TxtNumeroAprobacion.Enabled = true;
            TxtCadenaAprobacion.Enabled = true;
        }
        #endregion
        #region Botones Genericos
        protected void CmdAceptar_Click(object sender, ImageClickEventArgs e)
        {
            String Error;
            sistema.clases.clsRegistroEmpresa Registro = new sistema.clases.clsRegistroEmpresa();
            Error = Registro.ComprobarDatos(TxtRFC.Text, TxtRazonSocial.Text, TxtCurp.Text, TxtSucursal.Text, TxtCalle.Text, TxtNoExterior.Text, TxtNoInterior.Text, TxtColonia.Text, TxtMunicipio.Text, TxtLocalidad.Text, TxtReferencia.Text, TxtEstado.Text, TxtPais.Text, TxtCodigoPostal.Text, TxtTelefono.Text, OptCFDI.Checked, TxtNombreContacto.Text, TxtTelefonoContacto.Text, TxtCelularContacto.Text, TxtCorreoElectronico.Text, TxtConfirmarCorreoElectronico.Text, SubirCertificadoDigital.FileBytes, TxtContrasena.Text, SubirClavePrivada.FileBytes, SubirCedulaFiscal.FileBytes, SubirCBB.FileBytes, SubirLogotipo.FileBytes, TxtFechaAprobacion.Text, TxtNumeroAprobacion.Text, TxtCadenaAprobacion.Text, ChkAceptoCondiciones.Checked, CmbRegimenFiscal.SelectedValue.ToString(), TxtUsuario.Text, TxtContrasenaUsuario.Text, TxtConfirmarContrasena.Text);
            // Line breaks in the message become spaces so the text stays on one line inside the
            // generated alert script.
            if (Error != "")
                Response.Write("<script>alert('" + Error.Replace("\r\n", " ") + "');</script>");
            else
            {
                // RecuperarContrasena is called twice for the same RFC and user, first with an
                // empty third argument and then with a fixed address; both results overwrite Error
                // and are not read, and the redirect happens regardless.
                Error = Registro.RecuperarContrasena(TxtRFC.Text, TxtUsuario.Text, "");
                Error = Registro.RecuperarContrasena(TxtRFC.Text, TxtUsuario.Text, "cfdi@facturacion.example");
                Response.Redirect("registroexitoso.aspx");
            }
        }
        #endregion
    }
}

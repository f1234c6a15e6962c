/*
 * Handles the password recovery form: the accept button passes the RFC and user boxes to
 * clsRegistroEmpresa.RecuperarContrasena, then either alerts the returned message or redirects to
 * index.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Mail;

using BririRen.galnorel.sistema.clases ;

namespace BririRen.galnorel
{
    public partial class enviarcontrasena : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void CmdAceptar_Click(object sender, ImageClickEventArgs e)
        {
            String wMensaje;
            clsRegistroEmpresa nRegistroEmpresa = new clsRegistroEmpresa();

            wMensaje = nRegistroEmpresa.RecuperarContrasena(TxtRFC.Text, TxtUsuario.Text, "");

            // An empty message means success, and any other text is shown as the reason.
            if (wMensaje != "")
                Response.Write("<script>alert('" + wMensaje + "');</script>");
            else
                Response.Redirect("index.aspx");
        }
    }
}

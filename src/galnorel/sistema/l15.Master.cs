/*
 * Guards each page that uses this master by treating an empty or unreadable session user as logged
 * out and sending the browser to the login page with a ReturnUrl. Its login panel checks a typed
 * user and password, issues a forms authentication cookie and returns to the requested path.
 * CerrarSesion, used by both the Salir and Cancelar buttons, clears the session keys that
 * Page_Load tests before signing out.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
public partial class l15 : System.Web.UI.MasterPage
    {

        clsAccesoDatos AccesoDatos = new clsAccesoDatos();

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // An empty user gets one attempt to refill the session before being sent out. A
                // missing key makes ToString throw, and the catch then logs the user out as well.
                if (Session["Usuario"].ToString() == "")
                    AccesoDatos.LlenarSession("");

                if (Session["Usuario"].ToString() == "")
                    CerrarSesion(Page.Request.Url.PathAndQuery);

                LblRazonSocial.Text = Session["RazonSocial"].ToString();
                LblUsuario.Text = Session["Usuario"].ToString();
            }
            catch
            { CerrarSesion(Page.Request.Url.PathAndQuery); }
        }

        protected void CerrarSesion(String Direccion = "")
        {
            if (Direccion != "")
            {
                // Slashes and ampersands are escaped before &Cerrado=true is appended, so that
                // separator stays literal. For example, /a/b.aspx?x=1&y=2 becomes
                // ?ReturnUrl=%2fa%2fb.aspx?x=1%26y=2&Cerrado=true.
                Direccion = "?ReturnUrl=" + Direccion.Replace("/", "%2f");
                Direccion = Direccion.Replace("&", "%26");
                Direccion = Direccion + "&Cerrado=true";
            }
            else
                Direccion = "?Cerrado=true";

            Session["Usuario"] = "";
            Session["IdEmpresa"] ="";
            Session["IdCaja"] = null;

            FormsAuthentication.SignOut();

            Response.Redirect("~/galnorel/index.aspx" + Direccion, true);
        }

        protected void BtnSalir_Click(object sender, EventArgs e) { CerrarSesion(); }

        protected void BtnAceptarPersonal_Click(object sender, EventArgs e)
        {

            // Clearing the session first means a failed login leaves no earlier user behind.
            Session["Usuario"] = "";
            Session["IdEmpresa"] = "";
            Session["IdCaja"] = null;

            if (ValidarUsuario(this.TxtUsuario.Text, this.TxtContrasena.Text))
            {
                // Create the authentication ticket
                FormsAuthenticationTicket tkt;
                string cookiestr;
                HttpCookie ck;
                // Builds a version 1 ticket named after the typed user, valid for 30 minutes and
                // not persistent. It is encrypted into a cookie under the configured forms cookie
                // name and path.
                tkt = new FormsAuthenticationTicket(1, TxtUsuario.Text, DateTime.Now, DateTime.Now.AddMinutes(30), false, "");
                cookiestr = FormsAuthentication.Encrypt(tkt);
                ck = new HttpCookie(FormsAuthentication.FormsCookieName, cookiestr);
                ck.Path = FormsAuthentication.FormsCookiePath;
                Response.Cookies.Add(ck);

                // Redirect back to the originally requested URL
                String strRedirect;
                strRedirect = Request["ReturnUrl"];
                if (strRedirect == null || !strRedirect.StartsWith("/") || strRedirect.StartsWith("//") || strRedirect.StartsWith("/\\"))
                    strRedirect = "index.aspx";
                Response.Redirect(strRedirect, true);
            }
            else
            {
                Session["Usuario"] = ""; //LlenarSession ya lleno la sesion con el usuario rechazado
                LblError.Text = "El nombre de usuario o contraseña son incorrectos.";
                ModalPopupExtender3.Show();
            }
        }

        protected void BtnCancelarPersonal_Click(object sender, EventArgs e) { CerrarSesion(); }

        private Boolean ValidarUsuario(String Usuario, String Contrasena)
        {
            String CPassword = null;
            if (null == Usuario || 0 == Usuario.Length)
            {
                LblError.Text = "Debes ingresar el nombre de Usuario correctamente";
                return false;
            }

            if (null == Contrasena || 0 == Contrasena.Length)
            {
                LblError.Text = "Debes ingresar la Contraseña correctamente";
                return false;
            }

            try
            {
                AccesoDatos = new clsAccesoDatos();
                CPassword = AccesoDatos.LlenarSession(Usuario);
                // The return value is taken as the stored password. If it is null, Trim throws,
                // the catch reports the error and CPassword stays null, so validation fails.
                CPassword = CPassword.Trim();
            }
            catch (Exception x)
            {
                LblError.Text = "Problemas para validar el usuario " + x.Message;
            }

            if (null == CPassword)
            {
                return false;
            }
            else
            {
                // Requires an exact, case-sensitive match. Only the stored value is trimmed, so a
                // typed "abc " does not match a stored "abc".
                return 0 == string.CompareOrdinal(CPassword, Contrasena);
            }
        }
    }
}

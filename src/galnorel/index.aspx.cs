/*
 * Login page for the galnorel area. Page_Load reroutes requests whose ReturnUrl mentions galnorel
 * and, on first load, runs the update check. BtnIngresar_Click calls ValidarUsuario, which
 * compares the typed password with the one clsAccesoDatos returns for the user. On a match it
 * issues a forms-authentication cookie, stores the screen size from the hidden fields and
 * redirects to a local return path. All messages go to LblError.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel
{
    public partial class index : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string ReturnUrl = Request["ReturnUrl"];
            // Slashes and ampersands are percent-encoded so the whole value fits in a query
            // string; for example "/galnorel/x.aspx?a=1&b=2" becomes
            // "%2fgalnorel%2fx.aspx?a=1%26b=2".
            if (ReturnUrl != null)
            {
                //ReplaceCaracteresWeb
                ReturnUrl = ReturnUrl.Replace("/", "%2f");
                ReturnUrl = ReturnUrl.Replace("&", "%26");
                
                // The encoded value becomes the entire query string of the redirect, not a named
                // parameter; passing true ends this response so nothing below runs.
                if(ReturnUrl.Contains("galnorel"))
                    Response.Redirect("~/galnorel/index.aspx?" + ReturnUrl,true);
            }
            
            if (!IsPostBack)
            {
                // Verificar reports problems only through its out parameter; an empty string
                // leaves LblError untouched.
                clsActualizacionesGeneral ObjUpg = new clsActualizacionesGeneral();
                string Error = "";
                ObjUpg.Verificar(out Error);
                if (Error != "") LblError.Text = Error;

                if (Request.QueryString["Cerrado"] == "true")
                    Response.Write("<script>alert('Sesion finalizada.');</script>");
            }
        } //Page_load

        protected void BtnIngresar_Click(object sender, EventArgs e)
        {
            if (ValidarUsuario(TxtUsuario.Text, TxtContrasena.Text))
            {
                // Version-1 ticket for the typed user name, valid 30 minutes from now,
                // non-persistent and with empty user data.
                FormsAuthenticationTicket tkt = new FormsAuthenticationTicket(1, TxtUsuario.Text, DateTime.Now, DateTime.Now.AddMinutes(30), false, "");

                String cookiestr = FormsAuthentication.Encrypt(tkt);
                HttpCookie ck = new HttpCookie(FormsAuthentication.FormsCookieName, cookiestr);
                ck.Path = FormsAuthentication.FormsCookiePath;
                Response.Cookies.Add(ck);

                string strReturnUrl = Request["ReturnUrl"];
                // Only a path with a single leading slash is kept; absent or relative values, and
                // "//" or "/\" prefixes (which browsers read as another host), fall back to
                // sistema/index.aspx.
                if (strReturnUrl == null || !strReturnUrl.StartsWith("/") || strReturnUrl.StartsWith("//") || strReturnUrl.StartsWith("/\\")) strReturnUrl = "sistema/index.aspx";
                    clsAccesoDatos ObjAcceso;
                    try
                    {
                        ObjAcceso = new clsAccesoDatos();
                        // Stores width x height x 60 under "Resolucion." plus the user; for
                        // example, 1366 and 768 give "1366x768x60". Any exception, including an
                        // unset Session["Usuario"], is swallowed, so login still redirects.
                        ObjAcceso.GuardarenConfiguraciones("Resolucion." + Session["Usuario"].ToString(), VarWidth.Value + "x" + VarHeight.Value + "x60", "Indica los valores de la pantalla (Ancho, Alto, Porcentaje de la pantalla en que se muestran los articulos)");
                    }
                    catch (Exception)
                    { }
                
                    Response.Redirect(strReturnUrl,true);
            }
            else
            {
                LblError.Text = "El nombre de usuario o contraseña son incorrectos.";
            }
        } //BtnIngresar_Click

        

        /// <summary>
        /// True only when both fields are filled and the stored password, after Trim, equals the
        /// typed one ordinally, case included: a stored "Clave " matches "Clave" but not "clave". A
        /// failed lookup, including a null result whose Trim throws, leaves strContrasena null, so
        /// the method returns false.
        /// </summary>
        private bool ValidarUsuario(string Usuario, string Contrasena)
        {
            string strContrasena = null;

            if (null == Usuario || Usuario.Length == 0)
            {
                LblError.Text = "Debes ingresar el nombre de Usuario correctamente";
                return false;
            } //Usuario
            else
            {
                if (null == Contrasena || Contrasena.Length == 0)
                {
                    LblError.Text = "Debes ingresar la Contraseña correctamente";
                    return false;
                } //Contrasena
            } // if-else

            //Tomar la contrasena del usuario correspondiente.
            
            try
            {
                clsAccesoDatos ObjAcceso = new clsAccesoDatos();
                strContrasena = ObjAcceso.LlenarSession(Usuario);
                strContrasena = strContrasena.Trim();
            }
            catch (Exception Err)
            {
                LblError.Text = "Problemas para validar el usuario " + Err.Message;
            }

            if (null == strContrasena)
                return false;

            //Compara distinguiendo mayusculas y minusculas
            return (0 == String.CompareOrdinal(strContrasena, Contrasena));
        } //ValidarUsuario

        protected void LimpiarSesiones()
        { 
            clsAccesoDatos ObjAcceso = new clsAccesoDatos();
            // The stored procedure runs only if it exists, so otherwise the statement does
            // nothing; the returned table is discarded.
            ObjAcceso.RegistroConsultado("IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'selvenix_ASPState.dbo.DeleteExpiredSessions')) BEGIN EXECUTE selvenix_ASPState.dbo.DeleteExpiredSessions END");
        }
    } //index
}

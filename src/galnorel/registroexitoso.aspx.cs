using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BririRen.galnorel
{
    public partial class registroexitoso : System.Web.UI.Page
    {   
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Envía al usuario a la página de inicio de sesión
        /// </summary>        
        protected void CmdAcepto_Click(object sender, ImageClickEventArgs e)
        {
            // The relative path resolves against this page's folder, and the one-argument Redirect
            // also ends the current response.
            Response.Redirect("index.aspx");
        }
    }
}

/*
 * Terms-of-use page with no load logic; its accept button closes the window.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace BririRen.galnorel
{
    public partial class terminosdeuso : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        } //Page_Load

        protected void CmdAceptar_Click(object sender, ImageClickEventArgs e)
        {
            // Writes an inline script that closes the window showing this page.
            Response.Write("<script>self.close();</script>");
        } //CmdAceptar_Click
    }
}

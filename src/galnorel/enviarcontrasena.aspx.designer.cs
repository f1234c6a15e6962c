namespace BririRen.galnorel
{
    public partial class enviarcontrasena
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Table Table2;
        protected global::System.Web.UI.WebControls.TableRow TableRow3;
        protected global::System.Web.UI.WebControls.TableCell TableCell4;
        protected global::System.Web.UI.WebControls.TableCell TableCell5;
        protected global::System.Web.UI.WebControls.TextBox TxtRFC;
        protected global::System.Web.UI.WebControls.TableRow TableRow4;
        protected global::System.Web.UI.WebControls.TableCell TableCell8;
        protected global::System.Web.UI.WebControls.TableCell TableCell9;
        protected global::System.Web.UI.WebControls.TextBox TxtUsuario;
        protected global::System.Web.UI.WebControls.ImageButton CmdAceptar;
        protected global::System.Web.UI.WebControls.ImageButton CmdCancelar;
    }
}

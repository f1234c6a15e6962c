namespace BririRen.galnorel
{
    public partial class terminosdeuso
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.ImageButton CmdAceptar;
    }
}

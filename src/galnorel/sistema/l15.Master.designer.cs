namespace BririRen.galnorel.sistema
{
    public partial class l15
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::AjaxControlToolkit.ToolkitScriptManager ScriptManager;
        protected global::System.Web.UI.WebControls.Label LblRazonSocial;
        protected global::System.Web.UI.WebControls.Label LblUsuario;
        protected global::System.Web.UI.WebControls.LinkButton LnkPersonal;
        protected global::System.Web.UI.WebControls.LinkButton LnkSalir;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder cabecera;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder busqueda;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder error;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder contenido;
        protected global::AjaxControlToolkit.ModalPopupExtender ModalPopupExtender3;
        protected global::System.Web.UI.WebControls.Panel PnlPersonal;
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.TextBox TxtUsuario;
        protected global::System.Web.UI.WebControls.TextBox TxtContrasena;
        protected global::System.Web.UI.WebControls.Button BtnCancelarPersonal;
        protected global::System.Web.UI.WebControls.Button BtnAceptarPersonal;
    }
}

namespace BririRen.galnorel.sistema
{
    public partial class compras
    {
        protected global::System.Web.UI.WebControls.LinkButton LnkCerrar;
        protected global::System.Web.UI.WebControls.LinkButton LnkCancelar;
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.DropDownList CmbProveedor;
        protected global::System.Web.UI.WebControls.DropDownList CmbArticulo;
        protected global::System.Web.UI.WebControls.TextBox TxtCantidad;
        protected global::System.Web.UI.WebControls.Button BtnAgregar;
        protected global::System.Web.UI.WebControls.GridView GrillaArticulos;
        protected global::System.Web.UI.WebControls.Label LblTotal;
        protected global::System.Web.UI.WebControls.DropDownList CmbFormaPago;
        protected global::System.Web.UI.WebControls.TextBox TxtPagado;
        protected global::System.Web.UI.WebControls.TextBox TxtObservaciones;
        protected global::System.Web.UI.WebControls.HiddenField VarPermisos;
        protected global::AjaxControlToolkit.ModalPopupExtender VarPermisosModalPopupExtender;
        protected global::System.Web.UI.WebControls.Panel Permisos;
        protected global::System.Web.UI.WebControls.Label LblUsuario;
        protected global::System.Web.UI.WebControls.TextBox TxtUsuarioPopup;
        protected global::System.Web.UI.WebControls.TextBox TxtContrasenaPopup;
        protected global::System.Web.UI.WebControls.Button AceptarPopup;
        protected global::System.Web.UI.WebControls.Button CancelarPopup;
    }
}

namespace BririRen.galnorel.sistema
{
    public partial class facturas
    {
        protected global::System.Web.UI.WebControls.Label LblCabecera;
        protected global::System.Web.UI.WebControls.LinkButton LnkGuardar;
        protected global::System.Web.UI.WebControls.LinkButton LnkCancelar;
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.TextBox TxtSerie;
        protected global::System.Web.UI.WebControls.TextBox TxtFolio;
        protected global::System.Web.UI.WebControls.TextBox TxtFecha;
        protected global::System.Web.UI.WebControls.DropDownList CmbCliente;
        protected global::System.Web.UI.WebControls.DropDownList CmbFormaDePago;
        protected global::System.Web.UI.WebControls.TextBox TxtCondicionesDePago;
        protected global::System.Web.UI.WebControls.DropDownList CmbMoneda;
        protected global::System.Web.UI.WebControls.TextBox TxtTipoCambio;
        protected global::System.Web.UI.WebControls.Panel PnlTimbrado;
        protected global::System.Web.UI.WebControls.DropDownList CmbTipoTimbrado;
        protected global::System.Web.UI.WebControls.CheckBox ChkInventario;
        protected global::System.Web.UI.WebControls.DropDownList CmbArticulo;
        protected global::System.Web.UI.WebControls.TextBox TxtCantidad;
        protected global::System.Web.UI.WebControls.Button BtnAgregar;
        protected global::System.Web.UI.WebControls.GridView GrillaConceptos;
        protected global::System.Web.UI.WebControls.GridView GrillaImpuestos;
        protected global::System.Web.UI.WebControls.Label LblSubtotal;
        protected global::System.Web.UI.WebControls.Label LblDescuento;
        protected global::System.Web.UI.WebControls.Label LblTrasladados;
        protected global::System.Web.UI.WebControls.Label LblRetenidos;
        protected global::System.Web.UI.WebControls.Label LblTotal;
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

namespace BririRen.galnorel.sistema
{
    public partial class editarregistros
    {
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.Label LblInfo;
        protected global::System.Web.UI.WebControls.Label LblExito;
        protected global::System.Web.UI.WebControls.Label LblAlerta;
        protected global::System.Web.UI.WebControls.LinkButton LnkListar;
        protected global::System.Web.UI.WebControls.LinkButton LnkCatalogos;
        protected global::System.Web.UI.WebControls.HiddenField VarCamposListar;
        protected global::System.Web.UI.WebControls.HiddenField VarFila;
        protected global::System.Web.UI.WebControls.Panel PnlControles;
        protected global::System.Web.UI.WebControls.Table Tabla1;
        protected global::System.Web.UI.WebControls.DropDownList CmbTablas;
        protected global::System.Web.UI.WebControls.DropDownList CmbCampos;
        protected global::System.Web.UI.WebControls.DropDownList CmbOrden;
        protected global::System.Web.UI.WebControls.DropDownList CmbFiltro;
        protected global::System.Web.UI.WebControls.TextBox TxtFiltro;
        protected global::System.Web.UI.WebControls.Button BtnFiltro;
        protected global::System.Web.UI.WebControls.Panel PnlGrillaCampos;
        protected global::System.Web.UI.WebControls.GridView GrillaCampos;
        protected global::System.Web.UI.WebControls.GridView Grilla;
        protected global::AjaxControlToolkit.Accordion Accordion;
        protected global::AjaxControlToolkit.AccordionPane AccordionPane1;
        protected global::System.Web.UI.WebControls.Button BtnGuardar;
        protected global::System.Web.UI.WebControls.HiddenField VarPermisos;
        protected global::AjaxControlToolkit.ModalPopupExtender VarPermisosModalPopupExtender;
        protected global::System.Web.UI.WebControls.Panel Permisos;
        protected global::System.Web.UI.WebControls.Table Table4;
        protected global::System.Web.UI.WebControls.TableRow TableRow14;
        protected global::System.Web.UI.WebControls.TableCell TableCell39;
        protected global::System.Web.UI.WebControls.TableCell TableCell40;
        protected global::System.Web.UI.WebControls.TextBox TxtUsuario;
        protected global::System.Web.UI.WebControls.TableRow TableRow15;
        protected global::System.Web.UI.WebControls.TableCell TableCell41;
        protected global::System.Web.UI.WebControls.TableCell TableCell42;
        protected global::System.Web.UI.WebControls.TextBox TxtContrasena;
        protected global::System.Web.UI.WebControls.Label LblUsuario;
        protected global::System.Web.UI.WebControls.Button CancelarPopup;
        protected global::System.Web.UI.WebControls.Button AceptarPopup;
    }
}

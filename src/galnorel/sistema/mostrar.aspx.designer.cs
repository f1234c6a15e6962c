namespace BririRen.galnorel.sistema
{
    public partial class mostrar
    {
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.Label LblInfo;
        protected global::System.Web.UI.WebControls.Label LblExito;
        protected global::System.Web.UI.WebControls.Label LblAlerta;
        protected global::AjaxControlToolkit.ModalPopupExtender PopupConfiguraciones;
        protected global::System.Web.UI.WebControls.Panel PnlConfiguraciones;
        protected global::System.Web.UI.WebControls.TableRow PnlEnviar;
        protected global::System.Web.UI.WebControls.TextBox TxtCorreo;
        protected global::System.Web.UI.WebControls.DropDownList CmbImpresora;
        protected global::AjaxControlToolkit.NumericUpDownExtender NumericUpDown;
        protected global::System.Web.UI.WebControls.TextBox TxtCopias;
        protected global::System.Web.UI.WebControls.DropDownList CmbTipoImpresion;
        protected global::System.Web.UI.WebControls.Button BtnConfiguracionesSalir;
        protected global::System.Web.UI.WebControls.Button BtnConfiguracionesGuardar;
        protected global::System.Web.UI.WebControls.ImageButton BtnConfig;
        protected global::System.Web.UI.WebControls.LinkButton LnkImprimir;
        protected global::System.Web.UI.WebControls.LinkButton LnkCatalogos;
        protected global::System.Web.UI.WebControls.HiddenField VarListado;
        protected global::System.Web.UI.WebControls.HiddenField VarImpresora;
        protected global::System.Web.UI.WebControls.HiddenField VarDatosSerializado;
        protected global::System.Web.UI.WebControls.HiddenField VarReporteSerializado;
        protected global::System.Web.UI.WebControls.HiddenField VarMargenReporte;
        protected global::System.Web.UI.WebControls.HiddenField VarListaImpresoras;
        protected global::System.Web.UI.WebControls.HiddenField VarCopias;
        protected global::Microsoft.Reporting.WebForms.ReportViewer ReportViewer1;
    }
}

namespace BririRen.galnorel.sistema
{
    public partial class reporteador
    {
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.Label LblInfo;
        protected global::System.Web.UI.WebControls.Label LblExito;
        protected global::System.Web.UI.WebControls.Label LblAlerta;
        protected global::System.Web.UI.WebControls.Literal InstruccionJavaScript;
        protected global::System.Web.UI.WebControls.ImageButton BtnConfig;
        protected global::AjaxControlToolkit.ModalPopupExtender PopupConfiguraciones;
        protected global::System.Web.UI.WebControls.Panel PnlConfiguraciones;
        protected global::System.Web.UI.WebControls.LinkButton LnkImportar;
        protected global::System.Web.UI.WebControls.Button BtnConfiguracionesSalir;
        protected global::System.Web.UI.WebControls.GridView GrillaCategorias;
        protected global::System.Web.UI.WebControls.HiddenField VarEjecutar;
        protected global::AjaxControlToolkit.ModalPopupExtender PopupEjecutar;
        protected global::System.Web.UI.WebControls.Panel PnlEjecutar;
        protected global::System.Web.UI.WebControls.Label EtiNombreReporte;
        protected global::AjaxControlToolkit.CalendarExtender CalendarioFechaInicio;
        protected global::System.Web.UI.WebControls.HiddenField VarIdReporte;
        protected global::System.Web.UI.WebControls.HiddenField VarNombreReporte;
        protected global::System.Web.UI.WebControls.HiddenField VarCampoFecha;
        protected global::System.Web.UI.WebControls.HiddenField VarRutaReporte;
        protected global::System.Web.UI.WebControls.HiddenField VarTipoCampo1;
        protected global::System.Web.UI.WebControls.HiddenField VarTipoCampo2;
        protected global::System.Web.UI.WebControls.TextBox TxtFechaInicio;
        protected global::AjaxControlToolkit.CalendarExtender CalendarioFechaFin;
        protected global::System.Web.UI.WebControls.TextBox TxtFechaFin;
        protected global::System.Web.UI.WebControls.DropDownList CmbCampo1;
        protected global::System.Web.UI.WebControls.DropDownList CmbCriterio1;
        protected global::System.Web.UI.WebControls.TextBox TxtValor1a;
        protected global::System.Web.UI.WebControls.Label Etiy1;
        protected global::System.Web.UI.WebControls.TextBox TxtValor1b;
        protected global::System.Web.UI.WebControls.DropDownList CmbCampo2;
        protected global::System.Web.UI.WebControls.DropDownList CmbCriterio2;
        protected global::System.Web.UI.WebControls.TextBox TxtValor2a;
        protected global::System.Web.UI.WebControls.Label Etiy2;
        protected global::System.Web.UI.WebControls.TextBox TxtValor2b;
        protected global::System.Web.UI.WebControls.DropDownList CmbCampoOrdenamiento;
        protected global::System.Web.UI.WebControls.DropDownList CmbFormaOrdenamiento;
        protected global::System.Web.UI.WebControls.Button BtnEjecutarSi;
        protected global::System.Web.UI.WebControls.Button BtnEjecutarNo;
        protected global::System.Web.UI.WebControls.HiddenField VarPermisos;
        protected global::AjaxControlToolkit.ModalPopupExtender VarPermisosModalPopupExtender;
        protected global::System.Web.UI.WebControls.Panel Permisos;
        protected global::System.Web.UI.WebControls.Table Table4;
        protected global::System.Web.UI.WebControls.TableRow TableRow21;
        protected global::System.Web.UI.WebControls.TableCell TableCell64;
        protected global::System.Web.UI.WebControls.TableCell TableCell65;
        protected global::System.Web.UI.WebControls.TextBox TxtUsuarioPopup;
        protected global::System.Web.UI.WebControls.TableRow TableRow22;
        protected global::System.Web.UI.WebControls.TableCell TableCell66;
        protected global::System.Web.UI.WebControls.TableCell TableCell67;
        protected global::System.Web.UI.WebControls.TextBox TxtContrasenaPopup;
        protected global::System.Web.UI.WebControls.Label LblUsuario;
        protected global::System.Web.UI.WebControls.Button BtnPermisosAceptar;
        protected global::System.Web.UI.WebControls.Button BtnPermisosCancelar;
    }
}

namespace BririRen.galnorel.sistema
{
    public partial class grupos
    {
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.Label LblInfo;
        protected global::System.Web.UI.WebControls.Label LblExito;
        protected global::System.Web.UI.WebControls.Label LblAlerta;
        protected global::AjaxControlToolkit.ModalPopupExtender PopupConfiguraciones;
        protected global::System.Web.UI.WebControls.Panel PnlConfiguraciones;
        protected global::System.Web.UI.WebControls.LinkButton LnkImportar;
        protected global::System.Web.UI.WebControls.LinkButton LnkExportar;
        protected global::System.Web.UI.WebControls.Panel PnlModificacionMasiva;
        protected global::System.Web.UI.WebControls.Button BtnConfiguracionesGuardar;
        protected global::System.Web.UI.WebControls.Button BtnConfiguracionesSalir;
        protected global::System.Web.UI.WebControls.LinkButton LnkCancelar;
        protected global::System.Web.UI.WebControls.ImageButton BtnConfig;
        protected global::System.Web.UI.WebControls.HiddenField VarIdGrupo;
        protected global::System.Web.UI.WebControls.TextBox TxtOrden;
        protected global::System.Web.UI.WebControls.TextBox TxtDescripcion;
        protected global::System.Web.UI.WebControls.FileUpload SubirArchivo;
        protected global::System.Web.UI.WebControls.Image ImgGrupo;
        protected global::System.Web.UI.WebControls.ImageButton BtnNuevo;
        protected global::System.Web.UI.WebControls.GridView Grilla;
        protected global::System.Web.UI.WebControls.HiddenField VarPermisos;
        protected global::AjaxControlToolkit.ModalPopupExtender VarPermisosModalPopupExtender;
        protected global::System.Web.UI.WebControls.Panel Permisos;
        protected global::System.Web.UI.WebControls.Table Table4;
        protected global::System.Web.UI.WebControls.TableRow TableRow14;
        protected global::System.Web.UI.WebControls.TableCell TableCell39;
        protected global::System.Web.UI.WebControls.TableCell TableCell40;
        protected global::System.Web.UI.WebControls.TextBox TxtUsuarioPopup;
        protected global::System.Web.UI.WebControls.TableRow TableRow15;
        protected global::System.Web.UI.WebControls.TableCell TableCell41;
        protected global::System.Web.UI.WebControls.TableCell TableCell42;
        protected global::System.Web.UI.WebControls.TextBox TxtContrasenaPopup;
        protected global::System.Web.UI.WebControls.Label LblUsuario;
        protected global::System.Web.UI.WebControls.Button CancelarPopup;
        protected global::System.Web.UI.WebControls.Button AceptarPopup;
        protected global::System.Web.UI.WebControls.Panel PnlConfirmacionCancelar;
        protected global::System.Web.UI.WebControls.Button NoPopupCancela;
        protected global::System.Web.UI.WebControls.Button SiPopupCancelar;
    }
}

namespace BririRen.galnorel.sistema
{
    public partial class reportesfiltros
    {
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.Label LblInfo;
        protected global::System.Web.UI.WebControls.Label LblExito;
        protected global::System.Web.UI.WebControls.Label LblAlerta;
        protected global::System.Web.UI.WebControls.LinkButton LnkGuardar;
        protected global::System.Web.UI.WebControls.LinkButton LnkCatalogos;
        protected global::System.Web.UI.WebControls.Table Table5;
        protected global::System.Web.UI.WebControls.TableRow TableRow1;
        protected global::System.Web.UI.WebControls.TableCell TableCell1;
        protected global::System.Web.UI.WebControls.TableCell TableCell2;
        protected global::System.Web.UI.WebControls.TextBox TxtIdReporte;
        protected global::System.Web.UI.WebControls.TableRow TableRow2;
        protected global::System.Web.UI.WebControls.TableCell TableCell3;
        protected global::System.Web.UI.WebControls.TableCell TableCell4;
        protected global::System.Web.UI.WebControls.TextBox TxtCampo;
        protected global::System.Web.UI.WebControls.TableRow TableRow3;
        protected global::System.Web.UI.WebControls.TableCell TableCell5;
        protected global::System.Web.UI.WebControls.TableCell TableCell6;
        protected global::System.Web.UI.WebControls.TextBox TxtAlias;
        protected global::System.Web.UI.WebControls.TableRow TableRow4;
        protected global::System.Web.UI.WebControls.TableCell TableCell7;
        protected global::System.Web.UI.WebControls.TableCell TableCell8;
        protected global::System.Web.UI.WebControls.DropDownList CmbTipo;
        protected global::System.Web.UI.WebControls.HiddenField VarPermisos;
        protected global::AjaxControlToolkit.ModalPopupExtender VarPermisosModalPopupExtender;
        protected global::System.Web.UI.WebControls.Panel Permisos;
        protected global::System.Web.UI.WebControls.Table Table4;
        protected global::System.Web.UI.WebControls.TableRow TableRow14;
        protected global::System.Web.UI.WebControls.TableCell TableCell36;
        protected global::System.Web.UI.WebControls.TableCell TableCell37;
        protected global::System.Web.UI.WebControls.TextBox TxtUsuarioPopup;
        protected global::System.Web.UI.WebControls.TableRow TableRow15;
        protected global::System.Web.UI.WebControls.TableCell TableCell38;
        protected global::System.Web.UI.WebControls.TableCell TableCell39;
        protected global::System.Web.UI.WebControls.TextBox TxtContrasenaPopup;
        protected global::System.Web.UI.WebControls.Label LblUsuario;
        protected global::System.Web.UI.WebControls.ImageButton AceptarPopup;
        protected global::System.Web.UI.WebControls.ImageButton CancelarPopup;
    }
}

namespace BririRen.galnorel.sistema
{
    public partial class clientes
    {
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.Label LblInfo;
        protected global::System.Web.UI.WebControls.Label LblExito;
        protected global::System.Web.UI.WebControls.Label LblAlerta;
        protected global::System.Web.UI.WebControls.LinkButton LnkCancelar;
        protected global::System.Web.UI.WebControls.LinkButton LnkGuardar;
        protected global::System.Web.UI.WebControls.HiddenField VarId;
        protected global::System.Web.UI.WebControls.TextBox TxtCodigo;
        protected global::System.Web.UI.WebControls.TextBox TxtRfc;
        protected global::System.Web.UI.WebControls.TextBox TxtRazonSocial;
        protected global::System.Web.UI.WebControls.TextBox TxtNombreEmpresa;
        protected global::System.Web.UI.WebControls.TextBox TxtCalle;
        protected global::System.Web.UI.WebControls.TextBox TxtNoExterior;
        protected global::System.Web.UI.WebControls.TextBox TxtNoInterior;
        protected global::System.Web.UI.WebControls.TextBox TxtReferencia;
        protected global::System.Web.UI.WebControls.TextBox TxtColonia;
        protected global::System.Web.UI.WebControls.TextBox TxtMunicipio;
        protected global::System.Web.UI.WebControls.TextBox TxtLocalidad;
        protected global::System.Web.UI.WebControls.TextBox TxtEstado;
        protected global::System.Web.UI.WebControls.TextBox TxtPais;
        protected global::System.Web.UI.WebControls.TextBox TxtCodigoPostal;
        protected global::System.Web.UI.WebControls.TextBox TxtTelefono;
        protected global::System.Web.UI.WebControls.TextBox TxtCorreo;
        protected global::System.Web.UI.WebControls.TextBox TxtCondicionPago;
        protected global::System.Web.UI.WebControls.DropDownList CmbPrecioPreferente;
        protected global::System.Web.UI.WebControls.DropDownList CmbMetodoDePago;
        protected global::System.Web.UI.WebControls.DropDownList CmbDescuentos;
        protected global::System.Web.UI.WebControls.TextBox TxtNumCuenta;
        protected global::AjaxControlToolkit.FilteredTextBoxExtender fildiascredito;
        protected global::System.Web.UI.WebControls.TextBox TxtDiasCredito;
        protected global::AjaxControlToolkit.FilteredTextBoxExtender fillimitecredito;
        protected global::System.Web.UI.WebControls.TextBox TxtLimiteCredito;
        protected global::System.Web.UI.WebControls.TextBox TxtVendedor;
        protected global::System.Web.UI.WebControls.TextBox TxtRuta;
        protected global::System.Web.UI.WebControls.Label LblFechaModificacion;
        protected global::System.Web.UI.WebControls.TextBox TxtAdicional1;
        protected global::System.Web.UI.WebControls.TextBox TxtAdicional2;
        protected global::System.Web.UI.WebControls.TextBox TxtAdicional3;
        protected global::System.Web.UI.WebControls.TextBox TxtAdicional4;
        protected global::System.Web.UI.WebControls.TextBox TxtAdicional5;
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
    }
}

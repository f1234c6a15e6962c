/*
 * Creates or edits a supplier, depending on the registro query value: IdNuevo creates a new row
 * and IdModificar edits the row named by Id. The first load checks the matching permission and,
 * for an edit, copies the stored row into the controls. A save repeats the permission check, fills
 * in empty credit fields, writes through clsProveedores, logs the activity and returns to the
 * supplier list. When the permission is missing, a popup asks for credentials, and a successful
 * answer is kept in ViewState so later saves pass. The page fields are rebuilt on every request,
 * so each handler reads the query string again.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ThoughtWorks.QRCode.Codec;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    public partial class proveedores : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the message returned by Agregar or Modificar; an empty value means success and
        /// triggers the redirect. It starts as null on each request.
        /// </summary>
        private String Comprobar;
        private String Registro;
        private String IdRecibe;
        private String Permiso;

        /// <summary>
        /// Only the first GET fills the form; on postbacks the controls keep the user's edits
        /// through view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) { if (!IsPostBack) LlenarRegistro(); }

        protected void LlenarRegistro()
        {
            Registro = Request.QueryString["registro"];
            IdRecibe = Request.QueryString["Id"];

            if (Registro == "IdNuevo")
            {
                clsAutorizacion clsAuturizacion = new clsAutorizacion();
                Permiso = clsAuturizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ProveedoresCrear");
                // ValidaPermiso returns "0" or "Error" to mean not allowed. Showing the popup does
                // not stop the code that follows.
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
            }

            if (Registro == "IdModificar")
            {
                clsAccesoDatos AccesoDatos = new clsAccesoDatos();
                clsAutorizacion clsAuturizacion = new clsAutorizacion();
                Permiso = clsAuturizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ProveedoresModificar");
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();

                clsProveedores Proveedores = new clsProveedores();
                // Assumes at least one row comes back; an unknown Id makes Rows[0] throw.
                DataTable DatosProveedores = Proveedores.Seleccionar(IdRecibe);

                // The Id is kept in a hidden field, so the save reads it from the posted form
                // rather than from the query string.
                VarId.Value = DatosProveedores.Rows[0]["Id"].ToString();
                TxtCodigo.Text = DatosProveedores.Rows[0]["Codigo"].ToString();
                TxtNombreEmpresa.Text = DatosProveedores.Rows[0]["NombreEmpresa"].ToString();
                TxtRfc.Text = DatosProveedores.Rows[0]["Rfc"].ToString();
                TxtRazonSocial.Text = DatosProveedores.Rows[0]["RazonSocial"].ToString();
                TxtCalle.Text = DatosProveedores.Rows[0]["Calle"].ToString();
                TxtNoExterior.Text = DatosProveedores.Rows[0]["NoExterior"].ToString();
                TxtNoInterior.Text = DatosProveedores.Rows[0]["NoInterior"].ToString();
                TxtColonia.Text = DatosProveedores.Rows[0]["Colonia"].ToString();
                TxtLocalidad.Text = DatosProveedores.Rows[0]["Localidad"].ToString();
                TxtReferencia.Text = DatosProveedores.Rows[0]["Referencia"].ToString();
                TxtMunicipio.Text = DatosProveedores.Rows[0]["Municipio"].ToString();
                TxtEstado.Text = DatosProveedores.Rows[0]["Estado"].ToString();
                TxtPais.Text = DatosProveedores.Rows[0]["Pais"].ToString();
                TxtCodigoPostal.Text = DatosProveedores.Rows[0]["CodigoPostal"].ToString();
                TxtTelefono.Text = DatosProveedores.Rows[0]["Telefono"].ToString();
                TxtCorreo.Text = DatosProveedores.Rows[0]["Correo"].ToString();
                // The stored value must match one of the list's items, otherwise the list control
                // throws.
                CmbPrecioPreferente.SelectedValue = DatosProveedores.Rows[0]["PrecioPreferente"].ToString();
                TxtCondicionPago.Text = DatosProveedores.Rows[0]["CondicionPago"].ToString();
                TxtDiasCredito.Text = AccesoDatos.Formato(Convert.ToDouble(DatosProveedores.Rows[0]["DiasCredito"]), "Cantidad");
                TxtLimiteCredito.Text = AccesoDatos.Formato(Convert.ToDouble(DatosProveedores.Rows[0]["LimiteCredito"]), "Moneda");
                TxtVendedor.Text = DatosProveedores.Rows[0]["Vendedor"].ToString();
                TxtRuta.Text = DatosProveedores.Rows[0]["Ruta"].ToString();
                LblFechaModificacion.Text = DatosProveedores.Rows[0]["FechaModificacion"].ToString();
                TxtAdicional1.Text = DatosProveedores.Rows[0]["Adicional1"].ToString();
                TxtAdicional2.Text = DatosProveedores.Rows[0]["Adicional2"].ToString();
                TxtAdicional3.Text = DatosProveedores.Rows[0]["Adicional3"].ToString();
                TxtAdicional4.Text = DatosProveedores.Rows[0]["Adicional4"].ToString();
                TxtAdicional5.Text = DatosProveedores.Rows[0]["Adicional5"].ToString();
            }
        }

        protected void BtnGuardar_Click(object sender, EventArgs e)
        {
            clsProveedores Proveedores = new clsProveedores();
            clsRegistroActividades clsRActividades = new clsRegistroActividades();
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();

            Registro = Request.QueryString["registro"];
            IdRecibe = Request.QueryString["Id"];
            clsAutorizacion ObjPermiso = new clsAutorizacion();
            // Any mode other than IdNuevo is checked as ProveedoresModificar.
            Permiso = ObjPermiso.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), Registro == "IdNuevo" ? "ProveedoresCrear" : "ProveedoresModificar");
            // ViewState["Autorizado"] is set only by BtnAceptarPopup_Click after Confirmar
            // accepts. It survives postbacks of this page, so one authorization covers later
            // saves.
            if ((Permiso == "0" || Permiso == "Error") && ViewState["Autorizado"] == null)
            { VarPermisosModalPopupExtender.Show(); return; }
            // Empty credit fields become "0" so the Convert calls below don't fail on empty text.
            // Other non-numeric text still throws FormatException and is parsed in the server's
            // culture.
            if (TxtDiasCredito.Text == "") { TxtDiasCredito.Text = "0"; }
            if (TxtLimiteCredito.Text == "") { TxtLimiteCredito.Text = "0"; }

            if (Registro == "IdNuevo")
            {
                // Spaces are removed from the RFC before saving; for example, "ABC 123" becomes
                // "ABC123".
                Comprobar = Proveedores.Agregar(TxtCodigo.Text, TxtNombreEmpresa.Text, TxtRfc.Text.Replace(" ", ""), TxtRazonSocial.Text,
                                              TxtCalle.Text, TxtNoExterior.Text, TxtNoInterior.Text, TxtColonia.Text, TxtLocalidad.Text,
                                              TxtReferencia.Text, TxtMunicipio.Text, TxtEstado.Text, TxtPais.Text, TxtCodigoPostal.Text,
                                              TxtTelefono.Text, TxtCorreo.Text, CmbPrecioPreferente.SelectedValue, TxtCondicionPago.Text,
                                              Convert.ToInt32(TxtDiasCredito.Text), Convert.ToDouble(TxtLimiteCredito.Text), TxtVendedor.Text, TxtRuta.Text,
                                              TxtAdicional1.Text, TxtAdicional2.Text, TxtAdicional3.Text,
                                              TxtAdicional4.Text, TxtAdicional5.Text);
                // On success, the log Id is the largest Id in a table whose name joins Session
                // Rfc, Sucursal and Proveedores; for example, Rfc X and Sucursal 1 give
                // X1Proveedores. That Id is read after the insert.
                if (Comprobar != "")
                    LblError.Text = Comprobar;
                else
                    clsRActividades.Agregar(AccesoDatos.DatoTablas("SELECT MAX(Id) FROM " + Session["Rfc"] + Session["Sucursal"] + "Proveedores"),
                        "Proveedores", "Crear", Session["Usuario"].ToString(), Proveedores.ConsultaSQL());
            }
            else if (Registro == "IdModificar")
            {
                // Saves by the hidden VarId, not by the query-string Id.
                Comprobar = Proveedores.Modificar(Convert.ToInt32(VarId.Value), TxtCodigo.Text, TxtNombreEmpresa.Text, TxtRfc.Text.Replace(" ", ""), TxtRazonSocial.Text,
                                              TxtCalle.Text, TxtNoExterior.Text, TxtNoInterior.Text, TxtColonia.Text, TxtLocalidad.Text,
                                              TxtReferencia.Text, TxtMunicipio.Text, TxtEstado.Text, TxtPais.Text, TxtCodigoPostal.Text,
                                              TxtTelefono.Text, TxtCorreo.Text, CmbPrecioPreferente.SelectedValue, TxtCondicionPago.Text,
                                              Convert.ToInt32(TxtDiasCredito.Text), Convert.ToDouble(TxtLimiteCredito.Text), TxtVendedor.Text, TxtRuta.Text,
                                              TxtAdicional1.Text, TxtAdicional2.Text, TxtAdicional3.Text,
                                              TxtAdicional4.Text, TxtAdicional5.Text);
                if (Comprobar != "")
                    LblError.Text = Comprobar;
                else
                    clsRActividades.Agregar(VarId.Value, "Proveedores", "Modificar", Session["Usuario"].ToString(), Proveedores.ConsultaSQL());
            }

            // If registro is neither IdNuevo nor IdModificar, Comprobar stays null and no redirect
            // happens.
            if (Comprobar == "")
                Response.Redirect("listados.aspx?listado=Proveedor");
        }

        protected void BtnCancelar_Click(object sender, EventArgs e)
        {
            Response.Redirect("listados.aspx?listado=Proveedor");
        }

        protected void BtnAceptarPopup_Click(object sender, EventArgs e) 
        {
            clsAutorizacion ClsAutorizacion = new clsAutorizacion();
            String Usuario = TxtUsuarioPopup.Text;
            String Contrasena = TxtContrasenaPopup.Text;
            // Confirmar receives the typed credentials and the session company. A result of "0" or
            // "Error" reopens the popup with a message; any other result is stored as the
            // authorization.
            Permiso = ClsAutorizacion.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), Request.QueryString["registro"] == "IdModificar" ? "ProveedoresModificar" : "ProveedoresCrear");
            if (Permiso == "0")
            {
                LblUsuario.Text = "Ingresa un nombre de usuario y contraseña válidos";
                VarPermisosModalPopupExtender.Show();
            }
            else if (Permiso == "Error")
            {
                LblUsuario.Text = "Nombre de usuario o contraseña incorrectos.";
                VarPermisosModalPopupExtender.Show();
            }
            else ViewState["Autorizado"] = Permiso;
        }

        protected void BtnCancelarPopup_Click(object sender, EventArgs e) 
        {
            // An origen of "List" returns to the supplier list; any other value, including a
            // missing one, goes to index.aspx.
            String Origen = Request.QueryString["origen"];
            if (Origen == "List")
                Response.Redirect("listados.aspx?listado=Proveedor");
            else
                Response.Redirect("index.aspx");
        }
    }
}

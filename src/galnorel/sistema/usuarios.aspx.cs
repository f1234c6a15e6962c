/*
 * Code-behind for a page that creates or edits a user account: its contact data, a set of
 * per-module permission checkboxes, its company and its active flag. The query string picks the
 * mode ("IdNuevo" or "IdModificar") and, for edits, the record Id. Every action first asks
 * clsAutorizacion for the session user's permission code, which decides which companies the combo
 * offers and whether the credential popup blocks the form. A successful override in that popup is
 * kept in ViewState["Autorizado"], so the save handler can skip the block on later postbacks.
 * Saves go through clsUsuarios, are logged through clsRegistroActividades, and then redirect to
 * the user listing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    public partial class usuarios : System.Web.UI.Page
    {
        /// <summary>
        /// Comprobar holds the message returned by Agregar/Modificar, where an empty string means
        /// success, and Permiso holds the latest permission code. Both are instance fields of a
        /// page object built anew for each request, so nothing in them survives a postback;
        /// ViewState carries the override instead.
        /// </summary>
        private string Comprobar, Permiso;

        /// <summary>
        /// Fills the company combo from the permission code. "0", "1" and "Error" list only the
        /// session's own company, filtered on Session["IdEmpresa"]; "2" lists every company, since
        /// the filter is empty. Any other code leaves the combo unbound and empty. Example: code
        /// "2" binds all rows, showing RazonSocial and submitting Id.
        /// </summary>
        protected void ListarEmpresas(string Permiso)
        {
            clsEmpresas Empresas = new clsEmpresas();
            DataTable Registro = new DataTable();
            // "0" and "Error" still bind the single own company so the form can render behind the
            // permission popup.
            if (Permiso == "1" || Permiso == "0" || Permiso == "Error")
            {
                Registro = Empresas.Listar("Id = " + Session["IdEmpresa"].ToString(), 0);
                CmbIdEmpresas.DataSource = Registro;
                CmbIdEmpresas.DataTextField = "RazonSocial";
                CmbIdEmpresas.DataValueField = "Id";
                CmbIdEmpresas.DataBind();
            }
            else if (Permiso == "2")
            {
                Registro = Empresas.Listar("", 0);
                CmbIdEmpresas.DataSource = Registro;
                CmbIdEmpresas.DataTextField = "RazonSocial";
                CmbIdEmpresas.DataValueField = "Id";
                CmbIdEmpresas.DataBind();
            };
        }

        /// <summary>
        /// Loads the form only on the first request; on postbacks the controls keep the posted
        /// values, so reloading here would overwrite the user's edits before the click handlers
        /// read them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack) LlenarRegistro();
        }

        /// <summary>
        /// Prepares the form for the mode in the query string. In both modes the permission check
        /// runs before ListarEmpresas, because the code it returns picks the company list. In edit
        /// mode the stored record is then copied into every control. A command other than the two
        /// known values leaves the form blank with no combo data.
        /// </summary>
        protected void LlenarRegistro()
        {
            clsUsuarios Usuarios = new clsUsuarios();
            DataTable Registro = new DataTable();
            // ASP.NET query-string lookups ignore case, so "registro" here and "Registro" in
            // BtnGuardar_Click read the same parameter.
            string Comando = Request.QueryString["registro"];
            string Id = Request.QueryString["Id"];
            // Objeto is read but not used in this method; BtnCancelarPopup_Click reads the same
            // "origen" value for itself.
            string Objeto = Request.QueryString["origen"];

            if (Comando == "IdNuevo")
            {
                clsAutorizacion AutorizaPermiso = new clsAutorizacion();
                // The check is against the "UsuariosCrear" right for the session user in the
                // session company; the returned code drives both the company list and the popup.
                Permiso = AutorizaPermiso.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "UsuariosCrear");
                ListarEmpresas(Permiso);
                // Showing the popup does not stop the method, so the page still renders; the popup
                // is what holds the user back until someone with the right signs in.
                if (Permiso == "0" || Permiso == "Error") VarPermisosModalPopupExtender.Show();
            }

            if (Comando == "IdModificar")
            {
                clsAutorizacion AutorizaPermiso = new clsAutorizacion();
                // Editing checks the "UsuariosModificar" right instead; the rest of the flow
                // matches creation.
                Permiso = AutorizaPermiso.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "UsuariosModificar");
                ListarEmpresas(Permiso);
                if (Permiso == "0" || Permiso == "Error") VarPermisosModalPopupExtender.Show();
                // Rows[0] is read without a count check, so an Id that matches no row throws here
                // instead of showing an empty form.
                Registro = Usuarios.Seleccionar(Id);
                VarId.Value = Registro.Rows[0]["Id"].ToString();
                // This has to follow ListarEmpresas, since the combo must already hold its items;
                // a company Id not in the bound list, for example when permission "1" lists only
                // the own company, makes the assignment throw.
                CmbIdEmpresas.SelectedValue = Registro.Rows[0]["IdEmpresa"].ToString();
                TxtUsuario.Text = Registro.Rows[0]["Usuario"].ToString();
                TxtNombre.Text = Registro.Rows[0]["Nombre"].ToString();
                TxtCorreo.Text = Registro.Rows[0]["Correo"].ToString();
                TxtCalle.Text = Registro.Rows[0]["Calle"].ToString();
                TxtNoExterior.Text = Registro.Rows[0]["NoExterior"].ToString();
                TxtNoInterior.Text = Registro.Rows[0]["NoInterior"].ToString();
                TxtColonia.Text = Registro.Rows[0]["Colonia"].ToString();
                TxtLocalidad.Text = Registro.Rows[0]["Localidad"].ToString();
                TxtReferencia.Text = Registro.Rows[0]["Referencia"].ToString();
                TxtMunicipio.Text = Registro.Rows[0]["Municipio"].ToString();
                TxtEstado.Text = Registro.Rows[0]["Estado"].ToString();
                TxtPais.Text = Registro.Rows[0]["Pais"].ToString();
                TxtCodigoPostal.Text = Registro.Rows[0]["CodigoPostal"].ToString();
                TxtTelefono.Text = Registro.Rows[0]["Telefono"].ToString();
                // Convert.ToBoolean turns a stored numeric 1/0 or a bit into checked/unchecked; a
                // DBNull in any permission column throws InvalidCastException.
                ChkConfiguracionesConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["ConfiguracionesConsultar"]);
                ChkConfiguracionesModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["ConfiguracionesModificar"]);
                ChkClientesCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["ClientesCrear"]);
                ChkClientesConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["ClientesConsultar"]);
                ChkClientesModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["ClientesModificar"]);
                ChkClientesEliminar.Checked = Convert.ToBoolean(Registro.Rows[0]["ClientesEliminar"]);
                ChkProveedoresCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["ProveedoresCrear"]);
                ChkProveedoresConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["ProveedoresConsultar"]);
                ChkProveedoresModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["ProveedoresModificar"]);
                ChkProveedoresEliminar.Checked = Convert.ToBoolean(Registro.Rows[0]["ProveedoresEliminar"]);
                ChkArticulosCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["ArticulosCrear"]);
                ChkArticulosConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["ArticulosConsultar"]);
                ChkArticulosModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["ArticulosModificar"]);
                ChkArticulosEliminar.Checked = Convert.ToBoolean(Registro.Rows[0]["ArticulosEliminar"]);
                ChkPedidosCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["PedidosCrear"]);
                ChkPedidosConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["PedidosConsultar"]);
                ChkPedidosModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["PedidosModificar"]);
                ChkPedidosCancelar.Checked = Convert.ToBoolean(Registro.Rows[0]["PedidosCancelar"]);
                ChkCotizacionesCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["CotizacionesCrear"]);
                ChkCotizacionesConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["CotizacionesConsultar"]);
                ChkCotizacionesModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["CotizacionesModificar"]);
                ChkCotizacionesCancelar.Checked = Convert.ToBoolean(Registro.Rows[0]["CotizacionesCancelar"]);
                ChkVentasCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["VentasCrear"]);
                ChkVentasConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["VentasConsultar"]);
                ChkVentasModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["VentasModificar"]);
                ChkVentasCancelar.Checked = Convert.ToBoolean(Registro.Rows[0]["VentasCancelar"]);
                ChkFacturasCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["FacturasCrear"]);
                ChkFacturasConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["FacturasConsultar"]);
                ChkFacturasCancelar.Checked = Convert.ToBoolean(Registro.Rows[0]["FacturasCancelar"]);
                ChkCreditosCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["CreditosCrear"]);
                ChkCreditosConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["CreditosConsultar"]);
                ChkCreditosCancelar.Checked = Convert.ToBoolean(Registro.Rows[0]["CreditosCancelar"]);
                ChkDevolucionesCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["DevolucionesCrear"]);
                ChkDevolucionesConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["DevolucionesConsultar"]);
                ChkDevolucionesCancelar.Checked = Convert.ToBoolean(Registro.Rows[0]["DevolucionesCancelar"]);
                ChkCobrosCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["CobrosCrear"]);
                ChkCobrosConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["CobrosConsultar"]);
                ChkCobrosCancelar.Checked = Convert.ToBoolean(Registro.Rows[0]["CobrosCancelar"]);
                ChkComprasCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["ComprasCrear"]);
                ChkComprasConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["ComprasConsultar"]);
                ChkComprasModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["ComprasModificar"]);
                ChkComprasCancelar.Checked = Convert.ToBoolean(Registro.Rows[0]["ComprasCancelar"]);
                ChkRechazosCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["RechazosCrear"]);
                ChkRechazosConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["RechazosConsultar"]);
                ChkRechazosCancelar.Checked = Convert.ToBoolean(Registro.Rows[0]["RechazosCancelar"]);
                ChkPagosCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["PagosCrear"]);
                ChkPagosConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["PagosConsultar"]);
                ChkPagosCancelar.Checked = Convert.ToBoolean(Registro.Rows[0]["PagosCancelar"]);
                ChkReportesConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["ReportesConsultar"]);
                ChkUsuariosCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["UsuariosCrear"]);
                ChkUsuariosConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["UsuariosConsultar"]);
                ChkUsuariosModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["UsuariosModificar"]);
                ChkUsuariosEliminar.Checked = Convert.ToBoolean(Registro.Rows[0]["UsuariosEliminar"]);
                ChkEmpresasModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["EmpresasModificar"]);
                ChkEntradasCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["EntradasCrear"]);
                ChkEntradasConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["EntradasConsultar"]);
                ChkSalidasCrear.Checked = Convert.ToBoolean(Registro.Rows[0]["SalidasCrear"]);
                ChkSalidasConsultar.Checked = Convert.ToBoolean(Registro.Rows[0]["SalidasConsultar"]);
                // The checkbox name says "Venta" while the column name says "Ventas"; both are
                // used as they stand.
                ChkDescuentoVentaModificar.Checked = Convert.ToBoolean(Registro.Rows[0]["DescuentoVentasModificar"]);
                ChkCrearCaja.Checked = Convert.ToBoolean(Registro.Rows[0]["CrearCaja"]);
                // The stored Activo value must match one of CmbActivo's item values as text, or
                // the assignment throws.
                CmbActivo.SelectedValue = Registro.Rows[0]["Activo"].ToString();
                // Keeps the user name as loaded, in a hidden field, so the save handler can tell
                // whether the account being edited is the one signed in, even after TxtUsuario is
                // changed.
                VarUsuario.Value = Registro.Rows[0]["Usuario"].ToString();
            }
        }

        /// <summary>
        /// Saves the form. It re-checks the right that matches the mode, then calls Agregar or
        /// Modificar with every field and each checkbox turned into 1/0. On success it logs the
        /// action and returns to the listing. On failure it shows the returned message and stays on
        /// the page.
        /// </summary>
        protected void BtnGuardar_Click(object sender, EventArgs e) {
            clsUsuarios Registro = new clsUsuarios();
            DataTable Datos = new DataTable();
            clsRegistroActividades Actividad = new clsRegistroActividades();
            // Used only to look up the new row's Id after an insert.
            clsAccesoDatosGeneral Dataos = new clsAccesoDatosGeneral();
            
            string Comando = Request.QueryString["Registro"];
            string Id = Request.QueryString["Id"];

            clsAutorizacion AutorizaPermiso = new clsAutorizacion();
            // The right is rechecked on every save, not trusted from page load: "UsuariosCrear"
            // for "IdNuevo" and "UsuariosModificar" for anything else.
            Permiso = AutorizaPermiso.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), Comando == "IdNuevo" ? "UsuariosCrear" : "UsuariosModificar");
            // ViewState["Autorizado"] is set only by a successful popup sign-in, so a user without
            // the right can still save once someone with it has confirmed. Without the override
            // the popup is shown again and nothing is written.
            if ((Permiso == "0" || Permiso == "Error") && ViewState["Autorizado"] == null)
            {
                VarPermisosModalPopupExtender.Show();
                return;
            }

            if (Comando == "IdNuevo")
            {
                // Convert.ToInt16 on a bool gives 1 for checked and 0 for unchecked, while Activo
                // goes through Convert.ToInt32 and throws if the selected value is not numeric.
                // Both password boxes are passed so Agregar can compare them; its return value is
                // empty on success or an error message.
                Comprobar = Registro.Agregar(CmbIdEmpresas.SelectedValue, TxtUsuario.Text, TxtNombre.Text, TxtCorreo.Text, TxtContrasena.Text, TxtConfirmarContrasena.Text, TxtCalle.Text, TxtNoExterior.Text, TxtNoInterior.Text, TxtColonia.Text, TxtLocalidad.Text, TxtReferencia.Text, TxtMunicipio.Text, TxtEstado.Text, TxtPais.Text, TxtCodigoPostal.Text, TxtTelefono.Text, Convert.ToInt16(ChkConfiguracionesConsultar.Checked), Convert.ToInt16(ChkConfiguracionesModificar.Checked), Convert.ToInt16(ChkClientesCrear.Checked), Convert.ToInt16(ChkClientesConsultar.Checked), Convert.ToInt16(ChkClientesModificar.Checked), Convert.ToInt16(ChkClientesEliminar.Checked), Convert.ToInt16(ChkProveedoresCrear.Checked), Convert.ToInt16(ChkProveedoresConsultar.Checked), Convert.ToInt16(ChkProveedoresModificar.Checked), Convert.ToInt16(ChkProveedoresEliminar.Checked), Convert.ToInt16(ChkArticulosCrear.Checked), Convert.ToInt16(ChkArticulosConsultar.Checked), Convert.ToInt16(ChkArticulosModificar.Checked), Convert.ToInt16(ChkArticulosEliminar.Checked), Convert.ToInt16(ChkPedidosCrear.Checked), Convert.ToInt16(ChkPedidosConsultar.Checked), Convert.ToInt16(ChkPedidosModificar.Checked), Convert.ToInt16(ChkPedidosCancelar.Checked), Convert.ToInt16(ChkCotizacionesCrear.Checked), Convert.ToInt16(ChkCotizacionesConsultar.Checked), Convert.ToInt16(ChkCotizacionesModificar.Checked), Convert.ToInt16(ChkCotizacionesCancelar.Checked), Convert.ToInt16(ChkVentasCrear.Checked), Convert.ToInt16(ChkVentasConsultar.Checked), Convert.ToInt16(ChkVentasModificar.Checked), Convert.ToInt16(ChkVentasCancelar.Checked), Convert.ToInt16(ChkFacturasCrear.Checked), Convert.ToInt16(ChkFacturasConsultar.Checked), Convert.ToInt16(ChkFacturasCancelar.Checked), Convert.ToInt16(ChkCreditosCrear.Checked), Convert.ToInt16(ChkCreditosConsultar.Checked), Convert.ToInt16(ChkCreditosCancelar.Checked), Convert.ToInt16(ChkDevolucionesCrear.Checked), Convert.ToInt16(ChkDevolucionesConsultar.Checked), Convert.ToInt16(ChkDevolucionesCancelar.Checked), Convert.ToInt16(ChkCobrosCrear.Checked), Convert.ToInt16(ChkCobrosConsultar.Checked), Convert.ToInt16(ChkCobrosCancelar.Checked), Convert.ToInt16(ChkComprasCrear.Checked), Convert.ToInt16(ChkComprasConsultar.Checked), Convert.ToInt16(ChkComprasModificar.Checked), Convert.ToInt16(ChkComprasCancelar.Checked), Convert.ToInt16(ChkRechazosCrear.Checked), Convert.ToInt16(ChkRechazosConsultar.Checked), Convert.ToInt16(ChkRechazosCancelar.Checked), Convert.ToInt16(ChkPagosCrear.Checked), Convert.ToInt16(ChkPagosConsultar.Checked), Convert.ToInt16(ChkPagosCancelar.Checked), Convert.ToInt16(ChkReportesConsultar.Checked), Convert.ToInt32(CmbActivo.SelectedValue), Convert.ToInt16(ChkUsuariosCrear.Checked), Convert.ToInt16(ChkUsuariosConsultar.Checked), Convert.ToInt16(ChkUsuariosModificar.Checked), Convert.ToInt16(ChkUsuariosEliminar.Checked), Convert.ToInt16(ChkEmpresasModificar.Checked), Convert.ToInt16(ChkEntradasCrear.Checked), Convert.ToInt16(ChkEntradasConsultar.Checked), Convert.ToInt16(ChkSalidasCrear.Checked), Convert.ToInt16(ChkSalidasConsultar.Checked), Convert.ToInt16(ChkDescuentoVentaModificar.Checked), Convert.ToInt16(ChkCrearCaja.Checked));
                if (Comprobar != "") LblError.Text = Comprobar;
                else
                {
                    string Dato;
                    // The Id logged is read back as MAX(Id) of Usuarios after the insert, taken to
                    // be the new row. It is stored with the table, the action, the acting session
                    // user and the text from Registro.ConsultaSQL().
                    Actividad.Agregar(Dataos.DatoTablas(out Dato, "SELECT MAX(Id) FROM Usuarios"), "Usuarios", "Crear", Session["Usuario"].ToString(), Registro.ConsultaSQL());
                }
            }
            
            if (Comando == "IdModificar")
            {
                // With an empty confirmation, the password box is cleared too, so Modificar gets
                // two empty password values instead of a lone unconfirmed password.
                if (TxtConfirmarContrasena.Text == "") TxtContrasena.Text = "";
                // The record Id comes from the hidden field loaded with the record, not from the
                // query string. The argument list is in a different order from the Agregar call
                // around the Reportes and Pagos flags, so the two calls are not interchangeable.
                Comprobar = Registro.Modificar(Convert.ToString(VarId.Value), CmbIdEmpresas.SelectedValue, TxtUsuario.Text, TxtNombre.Text, TxtCorreo.Text, TxtContrasena.Text, TxtConfirmarContrasena.Text, TxtCalle.Text, TxtNoExterior.Text, TxtNoInterior.Text, TxtColonia.Text, TxtLocalidad.Text, TxtReferencia.Text, TxtMunicipio.Text, TxtEstado.Text, TxtPais.Text, TxtCodigoPostal.Text, TxtTelefono.Text, Convert.ToInt16(ChkConfiguracionesConsultar.Checked), Convert.ToInt16(ChkConfiguracionesModificar.Checked), Convert.ToInt16(ChkClientesCrear.Checked), Convert.ToInt16(ChkClientesConsultar.Checked), Convert.ToInt16(ChkClientesModificar.Checked), Convert.ToInt16(ChkClientesEliminar.Checked), Convert.ToInt16(ChkProveedoresCrear.Checked), Convert.ToInt16(ChkProveedoresConsultar.Checked), Convert.ToInt16(ChkProveedoresModificar.Checked), Convert.ToInt16(ChkProveedoresEliminar.Checked), Convert.ToInt16(ChkArticulosCrear.Checked), Convert.ToInt16(ChkArticulosConsultar.Checked), Convert.ToInt16(ChkArticulosModificar.Checked), Convert.ToInt16(ChkArticulosEliminar.Checked), Convert.ToInt16(ChkPedidosCrear.Checked), Convert.ToInt16(ChkPedidosConsultar.Checked), Convert.ToInt16(ChkPedidosModificar.Checked), Convert.ToInt16(ChkPedidosCancelar.Checked), Convert.ToInt16(ChkCotizacionesCrear.Checked), Convert.ToInt16(ChkCotizacionesConsultar.Checked), Convert.ToInt16(ChkCotizacionesModificar.Checked), Convert.ToInt16(ChkCotizacionesCancelar.Checked), Convert.ToInt16(ChkVentasCrear.Checked), Convert.ToInt16(ChkVentasConsultar.Checked), Convert.ToInt16(ChkVentasModificar.Checked), Convert.ToInt16(ChkVentasCancelar.Checked), Convert.ToInt16(ChkFacturasCrear.Checked), Convert.ToInt16(ChkFacturasConsultar.Checked), Convert.ToInt16(ChkFacturasCancelar.Checked), Convert.ToInt16(ChkCreditosCrear.Checked), Convert.ToInt16(ChkCreditosConsultar.Checked), Convert.ToInt16(ChkCreditosCancelar.Checked), Convert.ToInt16(ChkDevolucionesCrear.Checked), Convert.ToInt16(ChkDevolucionesConsultar.Checked), Convert.ToInt16(ChkDevolucionesCancelar.Checked), Convert.ToInt16(ChkCobrosCrear.Checked), Convert.ToInt16(ChkCobrosConsultar.Checked), Convert.ToInt16(ChkCobrosCancelar.Checked), Convert.ToInt16(ChkComprasCrear.Checked), Convert.ToInt16(ChkComprasConsultar.Checked), Convert.ToInt16(ChkComprasModificar.Checked), Convert.ToInt16(ChkComprasCancelar.Checked), Convert.ToInt16(ChkRechazosCrear.Checked), Convert.ToInt16(ChkRechazosConsultar.Checked), Convert.ToInt16(ChkRechazosCancelar.Checked), Convert.ToInt16(ChkReportesConsultar.Checked), Convert.ToInt16(ChkPagosCrear.Checked), Convert.ToInt16(ChkPagosConsultar.Checked), Convert.ToInt16(ChkPagosCancelar.Checked), Convert.ToInt32(CmbActivo.SelectedValue), Convert.ToInt16(ChkUsuariosCrear.Checked), Convert.ToInt16(ChkUsuariosConsultar.Checked), Convert.ToInt16(ChkUsuariosModificar.Checked), Convert.ToInt16(ChkUsuariosEliminar.Checked), Convert.ToInt16(ChkEmpresasModificar.Checked), Convert.ToInt16(ChkEntradasCrear.Checked), Convert.ToInt16(ChkEntradasConsultar.Checked), Convert.ToInt16(ChkSalidasCrear.Checked), Convert.ToInt16(ChkSalidasConsultar.Checked), Convert.ToInt16(ChkDescuentoVentaModificar.Checked), Convert.ToInt16(ChkCrearCaja.Checked));
                if (Comprobar != "") LblError.Text = Comprobar;
                else
                    Actividad.Agregar(VarId.Value, "Usuarios", "Modificar", Session["Usuario"].ToString(), Registro.ConsultaSQL());
                // If the edited account is the one signed in, the session name follows the new
                // user name, so later checks that look up Session["Usuario"] find the renamed
                // account.
                if (VarUsuario.Value == Session["Usuario"].ToString()) Session["Usuario"] = TxtUsuario.Text;
            }
            // Only an empty Comprobar redirects. An error message keeps the page showing LblError,
            // and a command other than the two known ones leaves Comprobar null, which also does
            // not redirect.
            if (Comprobar == "") Response.Redirect("listados.aspx?listado=Usuario");
        }

        /// <summary>
        /// Leaves the form without saving and goes back to the user listing.
        /// </summary>
        protected void BtnCancelar_Click(object sender, EventArgs e)
        {
            Response.Redirect("listados.aspx?listado=Usuario");
        }

        /// <summary>
        /// Handles the credential popup: it checks the typed user and password against the session
        /// company for the right that matches the mode. "0" and "Error" set a different message and
        /// reopen the popup. Any other code is stored in ViewState["Autorizado"], which lets
        /// BtnGuardar_Click proceed on later postbacks of this page.
        /// </summary>
        protected void BtnAceptarPopup_Click(object sender, EventArgs e)
        {
            clsAutorizacion Consultar = new clsAutorizacion();
            string Usuario = TxtUsuarioPopup.Text;
            string Contrasena = TxtContrasenaPopup.Text;
            // The ternary here tests for "IdModificar" first, so any mode other than editing asks
            // for "UsuariosCrear".
            Permiso = Consultar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), Request.QueryString["registro"] == "IdModificar" ? "UsuariosModificar" : "UsuariosCrear");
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

        /// <summary>
        /// Closing the popup without signing in leaves the page. An "origen" of "List" returns to
        /// the user listing, and any other value, including a missing one, goes to index.aspx.
        /// </summary>
        protected void BtnCancelarPopup_Click(object sender, EventArgs e)
        {
            string Objeto = Request.QueryString["origen"];
            if (Objeto == "List") Response.Redirect("listados.aspx?listado=Usuario");
            else Response.Redirect("index.aspx");
        }
    }
}

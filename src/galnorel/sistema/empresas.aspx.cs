/*
 * Edits the company whose Id arrives in the query string. Loading and saving both check the
 * session user's EmpresasModificar permission first; when it is '0' or 'Error' and ViewState holds
 * no Autorizado entry, the permission popup is shown and the handler stops. A successful popup
 * login stores the granted level in ViewState and loads the form, letting later postbacks on the
 * page pass both checks. Saving sends every field to clsEmpresas.Modificar and, on success, flags
 * the company's configuration table for services containing PRO, logs the change and returns to
 * the company list.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Mail;
using System.Data;

using BririRen.galnorel.sistema.clases ;

namespace BririRen.galnorel.sistema
{
    public partial class empresas : System.Web.UI.Page
    {
        /// <summary>
        /// Each handler sets this again before using it, because page fields start empty on every
        /// request.
        /// </summary>
        private string Permiso;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first request, so postbacks keep what the user typed.
            if (!IsPostBack)
                this.LlenarRegistro();
        }

        protected void LlenarRegistro()
        {
            String wId = Request.QueryString["Id"];
            clsAutorizacion nAutorizacion = new clsAutorizacion();

            // Session must hold Usuario and IdEmpresa, otherwise ToString throws.
            Permiso = nAutorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "EmpresasModificar");
            if ((Permiso == "0" || Permiso == "Error") && ViewState["Autorizado"] == null)
            {
                VarPermisosModalPopupExtender.Show();
                return;
            }
            // Level '2' also reveals the configuration panel. This uses the session user's level
            // even when the popup granted access.
            if (Permiso == "2")
                PnlDatosConfiguracion.Visible = true;
            
            clsEmpresas nEmpresas = new clsEmpresas();
            // Only the first row is read; an Id with no match makes Rows[0] throw.
            DataTable Registros = nEmpresas.Seleccionar(wId);
            
            VarId.Value = Registros.Rows[0]["Id"].ToString();
    
            TxtRFC.Text = Registros.Rows[0]["Rfc"].ToString();
            TxtCurp.Text = Registros.Rows[0]["Curp"].ToString();
            TxtRazonSocial.Text = Registros.Rows[0]["RazonSocial"].ToString();
            TxtSucursal.Text = Registros.Rows[0]["Sucursal"].ToString();
            TxtCalle.Text = Registros.Rows[0]["Calle"].ToString();
            TxtNoExterior.Text = Registros.Rows[0]["NoExterior"].ToString();
            TxtNoInterior.Text = Registros.Rows[0]["NoInterior"].ToString();
            TxtReferencia.Text = Registros.Rows[0]["Referencia"].ToString();
            TxtColonia.Text = Registros.Rows[0]["Colonia"].ToString();
            TxtMunicipio.Text = Registros.Rows[0]["Municipio"].ToString();
            TxtLocalidad.Text = Registros.Rows[0]["Localidad"].ToString();
            TxtEstado.Text = Registros.Rows[0]["Estado"].ToString();
            TxtPais.Text = Registros.Rows[0]["Pais"].ToString();
            TxtCodigoPostal.Text = Registros.Rows[0]["CodigoPostal"].ToString();
            TxtTelefono.Text = Registros.Rows[0]["Telefono"].ToString();
            VarServicioContratado.Value = Registros.Rows[0]["ServicioContratado"].ToString();

            // 'CFDI' in the stored service text takes precedence over 'CBB'; with neither, both
            // radio buttons keep their state.
            if (VarServicioContratado.Value.Contains("CFDI"))
            {
                OptCFDI.Checked = true;
                OptCFCBB.Checked = false;
            }
            else if (VarServicioContratado.Value.Contains("CBB"))
            {
                OptCFDI.Checked = false;
                OptCFCBB.Checked = true;
            }

            TxtNombreContacto.Text = Registros.Rows[0]["NombreContacto"].ToString();
            TxtTelefonoContacto.Text = Registros.Rows[0]["TelefonoContacto"].ToString();
            TxtCelularContacto.Text = Registros.Rows[0]["CelularContacto"].ToString();
            TxtCorreoElectronico.Text = Registros.Rows[0]["CorreoContacto"].ToString();
            // Both e-mail boxes start with the stored address, so they match until one is edited.
            TxtConfirmarCorreoElectronico.Text = Registros.Rows[0]["CorreoContacto"].ToString();
            CmbRegimenFiscal.SelectedValue = Registros.Rows[0]["RegimenFiscal"].ToString();
            TxtFechaAprobacion.Text = Registros.Rows[0]["FechaAprobacion"].ToString();
            TxtNumeroAprobacion.Text = Registros.Rows[0]["NumeroAprobacion"].ToString();
            TxtCadenaAprobacion.Text = Registros.Rows[0]["CadenaAprobacion"].ToString();
            TxtActivo.Text = Registros.Rows[0]["Activo"].ToString();
            TxtNombreBD.Text = Registros.Rows[0]["NombreBD"].ToString();
            TxtServicioContratado.Text = this.VarServicioContratado.Value;
            TxtFechaCorte.Text = Registros.Rows[0]["FechaCorte"].ToString();
            TxtFolioCorte.Text = Registros.Rows[0]["FolioCorte"].ToString();
            TxtFolioCorteCreditos.Text = Registros.Rows[0]["FolioCorteCreditos"].ToString();
        }

        /// <summary>
        /// Repeats LlenarRegistro's permission check, because that check does not run on postbacks.
        /// </summary>
        protected void CmdAceptar_Click(object sender, EventArgs e)
        {
            clsEmpresas nEmpresas = new clsEmpresas();
            clsRegistroActividades nActividades = new clsRegistroActividades();
            clsAccesoDatos nDatos = new clsAccesoDatos();
            clsAutorizacion nAutorizacion = new clsAutorizacion();

            Permiso = nAutorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "EmpresasModificar");
            if ((Permiso == "0" || Permiso == "Error") && ViewState["Autorizado"] == null)
            {
                VarPermisosModalPopupExtender.Show();
                return;
            }

            String wMensaje = "";
            String wId = Request.QueryString["Id"];
            String Mensaje = "";
            String wContrasenaCertificado = "";

            // The saved service text starts from the editable box, and its CFDI or CBB token is
            // switched to match the checked radio button: 'CFDI PRO' with CBB checked becomes 'CBB
            // PRO'. Text holding neither token is saved as typed.
            this.VarServicioContratado.Value = TxtServicioContratado.Text;
            if (this.VarServicioContratado.Value.Contains("CFDI"))
            {
                if (OptCFCBB.Checked)
                    this.VarServicioContratado.Value = this.VarServicioContratado.Value.Replace("CFDI", "CBB");
            }
            if (this.VarServicioContratado.Value.Contains("CBB"))
            {
                if (OptCFDI.Checked)
                    this.VarServicioContratado.Value = this.VarServicioContratado.Value.Replace("CBB", "CFDI");
            }
            // A blank password box keeps the stored certificate password, read again from the
            // database; typed text replaces it.
            if (TxtContrasena.Text == "")
                wContrasenaCertificado = nEmpresas.Seleccionar(wId).Rows[0]["ContrasenaCertificado"].ToString();
            else
                wContrasenaCertificado = TxtContrasena.Text;

            // TxtActivo must hold an integer, or Convert.ToInt32 throws before anything is saved.
            // An empty wMensaje back from Modificar means success.
            nEmpresas.Modificar(out wMensaje, wId, TxtRFC.Text.Trim(), TxtCurp.Text, TxtRazonSocial.Text, TxtSucursal.Text.Trim(),
                TxtCalle.Text, TxtNoExterior.Text, TxtNoInterior.Text, TxtColonia.Text, TxtLocalidad.Text, TxtReferencia.Text,
                TxtMunicipio.Text, TxtEstado.Text, TxtPais.Text, TxtCodigoPostal.Text, TxtTelefono.Text, TxtNombreContacto.Text,
                TxtTelefonoContacto.Text, TxtCelularContacto.Text, TxtCorreoElectronico.Text, TxtConfirmarCorreoElectronico.Text,
                SubirCertificadoDigital.FileBytes, wContrasenaCertificado, SubirClavePrivada.FileBytes,
                SubirCedulaFiscal.FileBytes, SubirCBB.FileBytes, TxtCadenaAprobacion.Text, TxtFechaAprobacion.Text,
                TxtNumeroAprobacion.Text, Convert.ToInt32(TxtActivo.Text), OptCFDI.Checked, this.VarServicioContratado.Value,
                TxtNombreBD.Text, TxtFechaCorte.Text, TxtFolioCorte.Text, TxtFolioCorteCreditos.Text, CmbRegimenFiscal.SelectedValue,
                SubirLogotipo.FileBytes);

            if (wMensaje == "")
            {
                // Marks ActualizacionPro12 as '1' in the company's configuration table. A
                // DatoTablas result of 'Error' is treated as no row and inserts one, an empty
                // result updates the row, and any other value leaves it unchanged.
                if (this.VarServicioContratado.Value.Contains("PRO"))
                {
                    String wTablaConfiguraciones = this.TablaConfiguraciones();
                    Mensaje = nDatos.DatoTablas("SELECT Valor FROM " + wTablaConfiguraciones + " WHERE Dato='ActualizacionPro12'");
                    if (Mensaje == "Error")
                        nDatos.RegistroModificado("INSERT INTO " + wTablaConfiguraciones + " (Dato, Valor) VALUES ('ActualizacionPro12', '1')", "");
                    else if (Mensaje == "")
                        nDatos.RegistroModificado("UPDATE " + wTablaConfiguraciones + " SET Valor='1' WHERE Dato='ActualizacionPro12'", "");
                }

                // The log entry pairs the hidden-field Id with the SQL text that ConsultaSQL
                // reports after Modificar.
                nActividades.Agregar(VarId.Value, "Empresas", "Modificar", Session["Usuario"].ToString(), nEmpresas.ConsultaSQL());

                Response.Redirect("listados.aspx?listado=Empresa");

            }
            else
            {
                LblConfirmacion.Text = wMensaje;
                // The error is shown by pointing the same modal extender at the Confirmacion panel
                // instead of the permission popup.
                VarPermisosModalPopupExtender.PopupControlID = "Confirmacion";
                VarPermisosModalPopupExtender.Show();
            }
        }

        /// <summary>
        /// Bracket-quotes the per-company table name with any ']' doubled; RFC 'ABC' and sucursal
        /// '01' give [ABC01configuraciones].
        /// </summary>
        private String TablaConfiguraciones()
        {
            String wNombre = TxtRFC.Text + TxtSucursal.Text + "configuraciones";
            return "[" + wNombre.Replace("]", "]]") + "]";
        }

        protected void CmdCancelar_Click(object sender, EventArgs e)
        {
            Response.Redirect("listados.aspx?listado=Empresa");
        }

        /// <summary>
        /// Lets another user authorize the edit with typed credentials. '0' and 'Error' reopen the
        /// popup with a message; any other result is kept in ViewState['Autorizado'] before the
        /// form is loaded, which refills it from the database.
        /// </summary>
        protected void BtnAceptarPopup_Click(object sender, EventArgs e)
        {
            clsAutorizacion nAutorizacion = new clsAutorizacion();
            String Usuario = TxtUsuarioPopup.Text;
            String Contrasena = TxtContrasenaPopup.Text;

            Permiso = nAutorizacion.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), "EmpresasModificar");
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
            else
            {
                ViewState["Autorizado"] = Permiso;
                LlenarRegistro();
            }
        }

        /// <summary>
        /// Cancelling the popup leaves the page without loading the company.
        /// </summary>
        protected void BtnCancelarPopup_Click(object sender, EventArgs e)
        {
            Response.Redirect("listados.aspx?listado=Empresa");
        }
    }
}

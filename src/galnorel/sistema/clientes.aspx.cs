/*
 * Client create/edit form. The query string value registro picks the mode: "IdNuevo" creates a
 * client, and "IdModificar" loads and updates the client named by Id. Loading and saving both
 * check ClientesCrear or ClientesModificar. A "0" or "Error" result opens a modal popup where
 * another user may authorize, and a successful authorization is kept in ViewState["Autorizado"] so
 * a later save on this page passes. A successful save is logged through clsRegistroActividades and
 * returns to the client list; otherwise the clsClientes message appears in LblError.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    public partial class clientes : System.Web.UI.Page
    {
        /// <summary>
        /// These fields last only one request, because each postback builds a new page instance;
        /// that is why every handler re-reads the query string before using them.
        /// </summary>
        private string Comprobar;
        private string Registro;
        private string IdRecibe;
        private string Permiso;
        private string Origen;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LlenarRegistro();
            } //IsPostBack
        } //Page_Load

        protected void LlenarRegistro()
        {
            clsDescuentos ObjDescuentos = new clsDescuentos();
            Registro = Request.QueryString["registro"];
            IdRecibe = Request.QueryString["Id"];

            // DataBind replaces the list items, so the blank "0" entry is inserted after binding;
            // a client whose IdDescuento is 0 then shows the blank choice.
            CmbDescuentos.DataSource = ObjDescuentos.Listar("", 0);
            CmbDescuentos.DataTextField = "Descripcion";
            CmbDescuentos.DataValueField = "Id";
            CmbDescuentos.DataBind();
            CmbDescuentos.Items.Insert(0, new System.Web.UI.WebControls.ListItem("", "0"));

            // In create mode the form stays empty; missing permission only opens the popup.
            if (Registro == "IdNuevo")
            {
                clsAutorizacion ObjPermiso = new clsAutorizacion();
                Permiso = ObjPermiso.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ClientesCrear");

                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();

            }

            // The popup opens without permission, but the record still loads below, so the fields
            // are filled either way.
            if (Registro == "IdModificar")
            {
                clsAccesoDatos ObjAcceso = new clsAccesoDatos();

                clsAutorizacion ObjPermiso = new clsAutorizacion();
                Permiso = ObjPermiso.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ClientesModificar");

                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                //Declara Variables
                clsClientes ObjClientes = new clsClientes();

                //Consulta registro
                DataTable tablaRegistro = ObjClientes.Seleccionar(IdRecibe);

                //Llena variables
                VarId.Value = tablaRegistro.Rows[0]["Id"].ToString();
                // Like VarId above, every field is read from row 0, so an Id with no matching row
                // throws before the form is filled.
                TxtCodigo.Text = tablaRegistro.Rows[0]["Codigo"].ToString();
                TxtNombreEmpresa.Text = tablaRegistro.Rows[0]["NombreEmpresa"].ToString();
                TxtRfc.Text = tablaRegistro.Rows[0]["Rfc"].ToString();
                TxtRazonSocial.Text = tablaRegistro.Rows[0]["RazonSocial"].ToString();

                TxtCalle.Text = tablaRegistro.Rows[0]["Calle"].ToString();
                TxtNoExterior.Text = tablaRegistro.Rows[0]["NoExterior"].ToString();
                TxtNoInterior.Text = tablaRegistro.Rows[0]["NoInterior"].ToString();
                TxtColonia.Text = tablaRegistro.Rows[0]["Colonia"].ToString();
                TxtLocalidad.Text = tablaRegistro.Rows[0]["Localidad"].ToString();
                TxtReferencia.Text = tablaRegistro.Rows[0]["Referencia"].ToString();
                TxtMunicipio.Text = tablaRegistro.Rows[0]["Municipio"].ToString();
                TxtEstado.Text = tablaRegistro.Rows[0]["Estado"].ToString();
                TxtPais.Text = tablaRegistro.Rows[0]["Pais"].ToString();
                TxtCodigoPostal.Text = tablaRegistro.Rows[0]["CodigoPostal"].ToString();
                TxtTelefono.Text = tablaRegistro.Rows[0]["Telefono"].ToString();
                TxtCorreo.Text = tablaRegistro.Rows[0]["Correo"].ToString();
                // SelectedValue must name an existing item, so the stored PrecioPreferente,
                // MetodoDePago and IdDescuento are expected to be among the list options.
                CmbPrecioPreferente.SelectedValue = tablaRegistro.Rows[0]["PrecioPreferente"].ToString();
                TxtCondicionPago.Text = tablaRegistro.Rows[0]["CondicionPago"].ToString();
                // Numbers are shown through Formato in "Cantidad" and "Moneda" styles;
                // BtnGuardar_Click later turns this text back into numbers with Convert.
                TxtDiasCredito.Text = ObjAcceso.Formato(Convert.ToDouble(tablaRegistro.Rows[0]["DiasCredito"]), "Cantidad");
                TxtLimiteCredito.Text = ObjAcceso.Formato(Convert.ToDouble(tablaRegistro.Rows[0]["LimiteCredito"]), "Moneda");
                TxtVendedor.Text = tablaRegistro.Rows[0]["Vendedor"].ToString();
                TxtRuta.Text = tablaRegistro.Rows[0]["Ruta"].ToString();
                LblFechaModificacion.Text = tablaRegistro.Rows[0]["FechaModificacion"].ToString();
                TxtAdicional1.Text = tablaRegistro.Rows[0]["Adicional1"].ToString();
                TxtAdicional2.Text = tablaRegistro.Rows[0]["Adicional2"].ToString();
                TxtAdicional3.Text = tablaRegistro.Rows[0]["Adicional3"].ToString();
                TxtAdicional4.Text = tablaRegistro.Rows[0]["Adicional4"].ToString();
                TxtAdicional5.Text = tablaRegistro.Rows[0]["Adicional5"].ToString();
                TxtNumCuenta.Text = tablaRegistro.Rows[0]["NumCtaPago"].ToString();
                CmbMetodoDePago.SelectedValue = tablaRegistro.Rows[0]["MetodoDePago"].ToString();
                CmbDescuentos.SelectedValue = tablaRegistro.Rows[0]["IdDescuento"].ToString();
            } //IdModificar
        } //LlenarRegistro

        protected void BtnGuardar_Click(object sender, EventArgs e)
        {
            clsClientes ObjClientes = new clsClientes();
            clsRegistroActividades ObjRegistro = new clsRegistroActividades();
            clsAccesoDatos ObjAcceso = new clsAccesoDatos();

            Registro = Request.QueryString["registro"];
            IdRecibe = Request.QueryString["Id"];
            clsAutorizacion ObjPermiso = new clsAutorizacion();
            // Permission is re-checked on every save: create mode needs ClientesCrear and any
            // other mode ClientesModificar. A prior popup authorization in ViewState lets the save
            // proceed despite "0" or "Error".
            Permiso = ObjPermiso.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), Registro == "IdNuevo" ? "ClientesCrear" : "ClientesModificar");
            if ((Permiso == "0" || Permiso == "Error") && ViewState["Autorizado"] == null)
            { VarPermisosModalPopupExtender.Show(); return; }
            // Empty credit fields become "0" so the Convert calls below receive a number instead
            // of an empty string.
            if (TxtDiasCredito.Text == "") { TxtDiasCredito.Text = "0"; }
            if (TxtLimiteCredito.Text == "") { TxtLimiteCredito.Text = "0"; }

            if (Registro == "IdNuevo")
            {
                // Spaces are removed from the RFC, so "ABC 123" is saved as "ABC123"; Agregar
                // returns an empty string on success, or a message otherwise.
                Comprobar = ObjClientes.Agregar(TxtCodigo.Text, TxtNombreEmpresa.Text, 
                    TxtRfc.Text.Replace(" ", ""), TxtRazonSocial.Text, TxtCalle.Text, TxtNoExterior.Text, TxtNoInterior.Text, TxtColonia.Text, 
                    TxtLocalidad.Text, TxtReferencia.Text, TxtMunicipio.Text, TxtEstado.Text, TxtPais.Text, TxtCodigoPostal.Text, TxtTelefono.Text, 
                    TxtCorreo.Text, CmbPrecioPreferente.SelectedValue, TxtCondicionPago.Text,
                     Convert.ToInt32(TxtDiasCredito.Text), Convert.ToDouble(TxtLimiteCredito.Text), TxtVendedor.Text, TxtRuta.Text, 
                    TxtAdicional1.Text, TxtAdicional2.Text, TxtAdicional3.Text, TxtAdicional4.Text, TxtAdicional5.Text, TxtNumCuenta.Text, CmbMetodoDePago.SelectedValue,
                    CmbDescuentos.SelectedValue);

                if (Comprobar != "")
                {
                    LblError.Text = Comprobar;
                } //if-else
                else
                {
                    // The log takes the new client's Id as the largest Id in the prefixed Clientes
                    // table, read right after the insert; ConsultaSQL supplies the reference text.
                    ObjRegistro.Agregar(ObjAcceso.DatoTablas("SELECT MAX(Id) FROM " + Session["Rfc"] + Session["Sucursal"] + "Clientes"), "Clientes", "Crear", Session["Usuario"].ToString(), ObjClientes.ConsultaSQL());
                } //if-else
            } //IdNuevo

           if (Registro == "IdModificar")
           {
               Comprobar = ObjClientes.Modificar(VarId.Value, TxtCodigo.Text, TxtNombreEmpresa.Text, TxtRfc.Text.Replace(" ", ""),
                   TxtRazonSocial.Text, TxtCalle.Text, TxtNoExterior.Text, TxtNoInterior.Text, TxtColonia.Text, TxtLocalidad.Text,
                   TxtReferencia.Text, TxtMunicipio.Text, TxtEstado.Text, TxtPais.Text, TxtCodigoPostal.Text, TxtTelefono.Text, TxtCorreo.Text,
                   CmbPrecioPreferente.SelectedValue, TxtCondicionPago.Text, Convert.ToInt32(TxtDiasCredito.Text), Convert.ToDouble(TxtLimiteCredito.Text),
                   TxtVendedor.Text, TxtRuta.Text, TxtAdicional1.Text, TxtAdicional2.Text, TxtAdicional3.Text, TxtAdicional4.Text, TxtAdicional5.Text, TxtNumCuenta.Text, CmbMetodoDePago.SelectedValue,
                   CmbDescuentos.SelectedValue);

               if (Comprobar != "")
               {
                   LblError.Text = Comprobar;
               } //if-else
               else
               {
                   // Edits are logged under the hidden VarId value that LlenarRegistro loaded.
                   ObjRegistro.Agregar(VarId.Value, "Clientes", "Modificar",Session["Usuario"].ToString(), ObjClientes.ConsultaSQL());
               }  //if-else
           } //IdModificar

            // If registro is neither mode, Comprobar stays null, which is not equal to "", so the
            // page stays without redirecting.
            if (Comprobar == "")
            {
                Response.Redirect("listados.aspx?listado=Cliente");
            }
            
        } //BtnGuardar_Click

        protected void BtnCancelar_Click(object sender, EventArgs e)
        {
            Response.Redirect("listados.aspx?listado=Cliente");

        } //BtnCancelar_Click

        protected void BtnAceptarPopup_Click(object sender, EventArgs e) {
            clsAutorizacion ObjPermiso = new clsAutorizacion();

            string Usuario = TxtUsuarioPopup.Text;
            string Contrasena = TxtContrasenaPopup.Text;

            // Confirmar checks the typed credentials for the current mode's permission. "0" and
            // "Error" keep the popup open with a message, and any other result is stored in
            // ViewState, which survives postbacks of this page.
            Permiso = ObjPermiso.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), Request.QueryString["registro"] == "IdModificar" ? "ClientesModificar" : "ClientesCrear");

            if (Permiso == "0")
            { LblUsuario.Text = "Ingresa un nombre de usuario y contraseña válidos"; VarPermisosModalPopupExtender.Show(); }
            else
            if (Permiso == "Error")
            { LblUsuario.Text = "Nombre de usuario o contraseña incorrectos."; VarPermisosModalPopupExtender.Show(); }
            else ViewState["Autorizado"] = Permiso;
        }

        protected void BtnCancelarPopup_Click(object sender, EventArgs e)
        {
            // origen=List returns to the client list; any other value, or none, goes to index.aspx
            // in this page's folder.
            Origen = Request.QueryString["origen"];
            if (Origen == "List")
                Response.Redirect("listados.aspx?listado=Cliente");
            else
                Response.Redirect("index.aspx");

        }

    } //clientes
}

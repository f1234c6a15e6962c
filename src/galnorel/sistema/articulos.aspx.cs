/*
 * Backs an item edit form that either creates a new record or loads an existing one, chosen by the
 * Registro query value being "IdNuevo" or "IdModificar". The first GET fills the group and
 * discount lists and, when editing, copies one data row into the controls; later postbacks keep
 * those values through view state. Saving checks the session user's permission again, turns blank
 * numeric boxes into zero, calls the add or modify routine, logs the activity and returns to the
 * listing on success. A modal login popup lets another user's credentials authorize the action,
 * and that grant is stored in ViewState["Autorizado"], which the save handler reads.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Net.Mail;
using System.Net.NetworkInformation;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    public partial class articulos : System.Web.UI.Page
    {
        /// <summary>
        /// Error text from the add or modify call, where an empty string means success; it stays
        /// null until a save branch runs.
        /// </summary>
        private string Comprobar;
        private string Registro;
        private string IdRecibe;
        private string Permiso;
        private string Origen;

        /// <summary>
        /// Controls are filled only on the first request, because refilling them on postbacks would
        /// overwrite the user's edits before the click handlers read them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                LlenarRegistro();
            }
        }

        protected void LlenarRegistro()
        {
            clsGrupos grupos = new clsGrupos();
            clsDescuentos descuentos = new clsDescuentos();
            Registro = Page.Request.QueryString["registro"];
            IdRecibe = Page.Request.QueryString["Id"];
            CmbGrupos.DataSource = grupos.Listar("", 0);
            CmbGrupos.DataTextField = "Descripcion";
            CmbGrupos.DataValueField = "Descripcion";
            CmbGrupos.DataBind();
            // The blank first entry shows no text but posts "Sin Grupo" as its value, so an item
            // saved without a chosen group gets that value rather than an empty one.
            ListItem item1 = new ListItem("", "Sin Grupo");
            CmbGrupos.Items.Insert(0, item1);

            CmbDescuentos.DataSource = descuentos.Listar("", 0);
            CmbDescuentos.DataTextField = "Descripcion";
            CmbDescuentos.DataValueField = "Id";
            CmbDescuentos.DataBind();
            // The blank discount entry posts "0", which is also the value a record with no
            // discount must carry so that SelectedValue below can match it.
            ListItem item2 = new ListItem("", "0");
            CmbDescuentos.Items.Insert(0, item2);

            // A denied permission ("0" or "Error") only opens the login popup; the form still
            // loads, and saving is held back later in BtnGuardar_Click.
            if (Registro == "IdNuevo")
            {
                clsAutorizacion autorizacion = new clsAutorizacion();
                Permiso = autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ArticulosCrear");
                if (Permiso == "0" || Permiso == "Error")
                {
                    VarPermisosModalPopupExtender.Show();
                }
            }
            else if (Registro == "IdModificar")
            {
                clsAutorizacion autorizacion = new clsAutorizacion();
                Permiso = autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ArticulosModificar");
                if (Permiso == "0" || Permiso == "Error")
                {
                    VarPermisosModalPopupExtender.Show();
                }

                clsAccesoDatos sql = new clsAccesoDatos();
                clsArticulos articulos = new clsArticulos();
                DataTable dt = new DataTable();
                bool band = true;
                // Seleccionar is tried first; when it returns no rows, SeleccionarArticulo is used
                // and band is cleared so that only the group selection is skipped for that row.
                dt = articulos.Seleccionar(IdRecibe, "");
                if (dt.Rows.Count == 0) { dt = articulos.SeleccionarArticulo(IdRecibe); band = false; }
                VarId.Value = dt.Rows[0]["Id"].ToString();
                TxtCodigoBarras.Text = dt.Rows[0]["CodigoBarras"].ToString();
                TxtDescripcion.Text = dt.Rows[0]["Descripcion"].ToString();
                // Assigning SelectedValue on a bound list control requires the stored text to
                // match one of the list's values, otherwise the control throws; the same holds for
                // every Cmb assignment here.
                CmbUnidadMedida.SelectedValue = dt.Rows[0]["UnidadMedida"].ToString();
                TxtUltimoCosto.Text = dt.Rows[0]["UltimoCosto"].ToString();
                TxtCostoPromedio.Text = dt.Rows[0]["CostoPromedio"].ToString();
                TxtPrecio1.Text = dt.Rows[0]["Precio1"].ToString();
                TxtPrecio2.Text = dt.Rows[0]["Precio2"].ToString();
                TxtPrecio3.Text = dt.Rows[0]["Precio3"].ToString();
                TxtPrecio4.Text = dt.Rows[0]["Precio4"].ToString();
                TxtPrecio5.Text = dt.Rows[0]["Precio5"].ToString();
                TxtDescuento.Text = dt.Rows[0]["Descuento"].ToString();
                TxtTasaIva.Text = dt.Rows[0]["TasaIva"].ToString();
                TxtTasaIeps.Text = dt.Rows[0]["TasaIeps"].ToString();
                TxtTasaRetenido.Text = dt.Rows[0]["TasaRetenido"].ToString();
                TxtTasaIsr.Text = dt.Rows[0]["TasaIsr"].ToString();
                CmbCategoria.SelectedValue = dt.Rows[0]["Categoria"].ToString();
                TxtExistencias.Text = dt.Rows[0]["Existencias"].ToString();
                TxtExistenciasOptimas.Text = dt.Rows[0]["ExistenciasOptimas"].ToString();
                CmbEstado.SelectedValue = dt.Rows[0]["Estado"].ToString();
                TxtAdicional1.Text = dt.Rows[0]["Adicional1"].ToString();
                TxtAdicional2.Text = dt.Rows[0]["Adicional2"].ToString();
                TxtAdicional3.Text = dt.Rows[0]["Adicional3"].ToString();
                TxtAdicional4.Text = dt.Rows[0]["Adicional4"].ToString();
                TxtAdicional5.Text = dt.Rows[0]["Adicional5"].ToString();
                LblFechaModificacion.Text = dt.Rows[0]["FechaModificacion"].ToString();
                CmbDescuentos.SelectedValue = dt.Rows[0]["IdDescuento"].ToString();
                TxtOrdenamiento.Text = dt.Rows[0]["Ordenamiento"].ToString();
                // With band false the group list keeps its blank "Sin Grupo" entry, so saving such
                // a record posts that value as its group.
                if (band) { CmbGrupos.SelectedValue = dt.Rows[0]["Grupo"].ToString(); }
            }
        }

        protected void BtnGuardar_Click(object sender, EventArgs e)
        {
            clsArticulos articulos = new clsArticulos();
            clsRegistroActividades actividades = new clsRegistroActividades();
            clsAccesoDatos sql = new clsAccesoDatos();
            // HttpRequest.QueryString ignores case, so "Registro" here reads the same value that
            // LlenarRegistro read as "registro".
            string Registro = Page.Request.QueryString["Registro"];
            string Id = Page.Request.QueryString["Id"];
            clsAutorizacion autorizacion = new clsAutorizacion();
            // The permission is checked again on every save because the page fields do not survive
            // between requests; the chosen right follows the mode, and any mode other than
            // "IdNuevo" is checked as a modification.
            Permiso = autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), Registro == "IdNuevo" ? "ArticulosCrear" : "ArticulosModificar");
            // A denial is overridden only when the popup has already stored a grant in
            // ViewState["Autorizado"] during an earlier postback of this page.
            if ((Permiso == "0" || Permiso == "Error") && ViewState["Autorizado"] == null)
            {
                VarPermisosModalPopupExtender.Show();
                return;
            }
            if (TxtUltimoCosto.Text == "") { TxtUltimoCosto.Text = "0"; }
            if (TxtCostoPromedio.Text == "") { TxtCostoPromedio.Text = "0"; }
            if (TxtPrecio1.Text == "") { TxtPrecio1.Text = "0"; }
            if (TxtPrecio2.Text == "") { TxtPrecio2.Text = "0"; }
            if (TxtPrecio3.Text == "") { TxtPrecio3.Text = "0"; }
            if (TxtPrecio4.Text == "") { TxtPrecio4.Text = "0"; }
            if (TxtPrecio5.Text == "") { TxtPrecio5.Text = "0"; }
            if (TxtDescuento.Text == "") { TxtDescuento.Text = "0"; }
            if (TxtTasaIva.Text == "") { TxtTasaIva.Text = "0"; }
            if (TxtTasaIeps.Text == "") { TxtTasaIeps.Text = "0"; }
            if (TxtTasaRetenido.Text == "") { TxtTasaRetenido.Text = "0"; }
            if (TxtTasaIsr.Text == "") { TxtTasaIsr.Text = "0"; }
            if (TxtExistencias.Text == "") { TxtExistencias.Text = "0"; }
            if (TxtExistenciasOptimas.Text == "") { TxtExistenciasOptimas.Text = "0"; }
            if (TxtOrdenamiento.Text == "") { TxtOrdenamiento.Text = "0"; }
            if (Registro == "IdNuevo")
            {
                // SubirArchivo.FileBytes is passed even when no file was posted; the trailing
                // empty string is an extra argument that Modificar does not take.
                Comprobar = articulos.Agregar(TxtCodigoBarras.Text, TxtDescripcion.Text, CmbUnidadMedida.SelectedValue, Convert.ToDouble(TxtUltimoCosto.Text), Convert.ToDouble(TxtCostoPromedio.Text), Convert.ToDouble(TxtPrecio1.Text), Convert.ToDouble(TxtPrecio2.Text), Convert.ToDouble(TxtPrecio3.Text), Convert.ToDouble(TxtPrecio4.Text), Convert.ToDouble(TxtPrecio5.Text), Convert.ToDouble(TxtDescuento.Text), Convert.ToDecimal(TxtTasaIva.Text), Convert.ToDecimal(TxtTasaIeps.Text), Convert.ToDecimal(TxtTasaRetenido.Text), Convert.ToDecimal(TxtTasaIsr.Text), CmbCategoria.SelectedValue, Convert.ToDecimal(TxtExistencias.Text), Convert.ToDecimal(TxtExistenciasOptimas.Text), CmbEstado.SelectedValue,TxtAdicional1.Text,TxtAdicional2.Text,TxtAdicional3.Text,TxtAdicional4.Text,TxtAdicional5.Text,CmbGrupos.SelectedValue,SubirArchivo.FileBytes,CmbDescuentos.SelectedValue,TxtOrdenamiento.Text,"");
                // The new record's id is read as MAX(Id) from a table whose name joins the
                // session's Rfc and Sucursal values with "Articulos", for example Rfc "X" and
                // Sucursal "2" give X2Articulos.
                if (Comprobar != "") { LblError.Text = Comprobar; } else actividades.Agregar(sql.DatoTablas("SELECT MAX(Id) FROM " + Session["Rfc"] + Session["Sucursal"] + "Articulos"), "Artículos", "Crear", Session["Usuario"].ToString(), articulos.ConsultaSQL());
            }
            else if (Registro == "IdModificar")
            {
                Comprobar = articulos.Modificar(VarId.Value, TxtCodigoBarras.Text, TxtDescripcion.Text, CmbUnidadMedida.SelectedValue, Convert.ToDouble(TxtUltimoCosto.Text), Convert.ToDouble(TxtCostoPromedio.Text), Convert.ToDouble(TxtPrecio1.Text), Convert.ToDouble(TxtPrecio2.Text), Convert.ToDouble(TxtPrecio3.Text), Convert.ToDouble(TxtPrecio4.Text), Convert.ToDouble(TxtPrecio5.Text), Convert.ToDouble(TxtDescuento.Text), Convert.ToDecimal(TxtTasaIva.Text), Convert.ToDecimal(TxtTasaIeps.Text), Convert.ToDecimal(TxtTasaRetenido.Text), Convert.ToDecimal(TxtTasaIsr.Text), CmbCategoria.SelectedValue, Convert.ToDecimal(TxtExistencias.Text), Convert.ToDecimal(TxtExistenciasOptimas.Text), CmbEstado.SelectedValue,TxtAdicional1.Text,TxtAdicional2.Text,TxtAdicional3.Text,TxtAdicional4.Text,TxtAdicional5.Text,CmbGrupos.SelectedValue,SubirArchivo.FileBytes,CmbDescuentos.SelectedValue,TxtOrdenamiento.Text);
                // The modify log uses the hidden VarId value loaded in LlenarRegistro rather than
                // the Id query value.
                if (Comprobar != "") { LblError.Text = Comprobar; } else actividades.Agregar(VarId.Value, "Articulos", "Modificar", Session["Usuario"].ToString(), articulos.ConsultaSQL());
            }
            // When Registro matches neither mode, Comprobar is still null, so this test fails and
            // the page stays in place.
            if (Comprobar == "")Response.Redirect("listados.aspx?listado=Articulo");
        }

        protected void BtnCancelar_Click(object sender, EventArgs e)
        {
            Response.Redirect("listados.aspx?listado=Articulo");
        }

        /// <summary>
        /// Validates the credentials typed in the popup against the same right that
        /// BtnGuardar_Click checks, using the Registro query value to pick create or modify.
        /// </summary>
        protected void BtnAceptarPopup_Click(object sender, EventArgs e)
        {
            clsAutorizacion autorizacion = new clsAutorizacion();
            string Usuario = TxtUsuarioPopup.Text;
            string Contraseña = TxtContrasenaPopup.Text;
            Permiso = autorizacion.Confirmar(Usuario, Contraseña, Session["IdEmpresa"].ToString(), Page.Request.QueryString["Registro"] == "IdModificar" ? "ArticulosModificar" : "ArticulosCrear");
            // "0" and "Error" reopen the popup with different messages; any other result is stored
            // as the grant, and the user must press save again for it to take effect.
            if (Permiso == "0")
            {
                LblUsuario.Text = "Ingresa un nombre de usuario y contraseña válidos";
                VarPermisosModalPopupExtender.Show();
            }
            else
            {
                if (Permiso == "Error")
                {
                    LblUsuario.Text = "Nombre de usuario o contraseña incorrectos.";
                    VarPermisosModalPopupExtender.Show();
                }
                else ViewState["Autorizado"] = Permiso;
            }
        }

        protected void BtnCancelarPopup_Click(object sender, EventArgs e)
        {
            // Closing the popup without authorizing leaves the form, returning to the listing only
            // when the query value origen is "List" and to index.aspx otherwise.
            Origen = Page.Request.QueryString["origen"];
            if (Origen == "List") { Response.Redirect("listados.aspx?listado=Articulo"); } else { Response.Redirect("index.aspx"); }
        }
    }
}

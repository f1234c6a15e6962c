namespace BririRen.galnorel.sistema
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using clases;
    using System.Data;

    /// <summary>
    /// Edits a single discount. The "registro" query string picks the mode: "IdNuevo" adds a new
    /// one and "IdModificar" edits the one named by "Id". Any other value leaves the form empty.
    /// </summary>
    public class descuentos : System.Web.UI.Page
    {
        protected Label LblError;
        protected Label LblInfo;
        protected Label LblExito;
        protected Label LblAlerta;
        protected LinkButton LnkCancelar;
        protected LinkButton LnkGuardar;
        protected TextBox TxtDescripcion;
        protected TextBox TxtDescuento;
        protected DropDownList CmbTipoDescuento;
        protected TextBox TxtFechaAplica;
        protected DropDownList CmbAplica;

        protected void Page_Load(object sender, EventArgs e)
        {            
            // Filling only on the first request keeps the user's edits on postback. Refilling
            // would overwrite them before BtnGuardar_Click reads the controls.
            if (!IsPostBack)           
                LlenarRegistro();
        }

        protected void LlenarRegistro()
        {
            clsDescuentos ObjDescuentos = new clsDescuentos();

            string Registro = Request.QueryString["registro"];
            string Id = Request.QueryString["Id"];
            if (Registro == "IdNuevo")
            {

            }
            else if (Registro == "IdModificar")
            {
                // This reads Rows[0] only. If no row matches Id, the index throws.
                DataTable TablaRegistro = ObjDescuentos.Seleccionar(Id, "");
                TxtDescripcion.Text = TablaRegistro.Rows[0]["Descripcion"].ToString();
                TxtDescuento.Text = TablaRegistro.Rows[0]["Descuento"].ToString();
                TxtFechaAplica.Text = TablaRegistro.Rows[0]["AplicaDesde"].ToString();
                // Setting SelectedValue throws if the stored value is not one of the list's items.
                CmbAplica.SelectedValue = TablaRegistro.Rows[0]["TipoAplica"].ToString();
                CmbTipoDescuento.SelectedValue = TablaRegistro.Rows[0]["TipoDescuento"].ToString();
            }

        }

        protected void BtnGuardar_Click(object sender, EventArgs e)
        {
            clsDescuentos ObjDescuentos = new clsDescuentos();

            string Registro = Request.QueryString["registro"];
            string Id = Request.QueryString["Id"];
            string Resultado = "";
            if (Registro == "IdNuevo")
            {
                ObjDescuentos.Agregar(out Resultado, TxtDescripcion.Text, TxtDescuento.Text, CmbTipoDescuento.SelectedValue, TxtFechaAplica.Text, CmbAplica.SelectedValue);
            }
            else if (Registro == "IdModificar")
            {
                ObjDescuentos.Modificar(out Resultado, Id, TxtDescripcion.Text, TxtDescuento.Text, CmbTipoDescuento.SelectedValue, TxtFechaAplica.Text, CmbAplica.SelectedValue);
            }
            // An empty Resultado means success. When "registro" is neither mode, nothing is saved,
            // Resultado stays empty and the page still redirects.
            if (Resultado != "")
                LblError.Text = Resultado;
            else
                Response.Redirect("listados.aspx?listado=Descuentos");
        }
       
    }
}

/*
 * Code-behind for the groups page, with a grid of groups that can be edited or deleted row by row
 * and a form that adds a group with a required image. The page also has export and import links
 * and a credential popup. Page_Load binds the grid only on the first request, but it registers the
 * FuncionJS startup call on every request, postbacks included. Deleting takes two steps: the
 * grid's Borrar command stores the row Id in VarIdGrupo and shows the confirmation panel, and
 * BtnSiPopupCancelar then deletes that stored Id.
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
    public partial class grupos : System.Web.UI.Page
    {
        /// <summary>
        /// The page object is rebuilt on each request, so values set here by one handler are gone
        /// on the next postback.
        /// </summary>
        string Registro, IdRecibe, Permiso;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LlenarGrilla();
            }
            String cadena = "<script type='text/javascript'> FuncionJS(); </script>";

            ScriptManager.RegisterStartupScript(this, typeof(Page), "invocarfuncion", cadena, false);
        }

        /// <summary>
        /// Fills the form from the query string. For registro=IdModificar it loads the group by Id
        /// into the text box, the hidden field and an image from zimagen.ashx with sz=35; IdNuevo
        /// leaves the form as it is.
        /// </summary>
        protected void LlenarRegistro()
        {
            Registro = Request.QueryString["registro"];
            IdRecibe = Request.QueryString["Id"];
            string Error = "";
            if (Registro == "IdNuevo")
            {
            }
            else if (Registro == "IdModificar")
            {
                clsAccesoDatos AccesoDatos = new clsAccesoDatos();
                clsGrupos Grupos = new clsGrupos();

                DataTable tabla = Grupos.Seleccionar(out Error, IdRecibe);
                if (Error == "")
                {
                    TxtDescripcion.Text = tabla.Rows[0]["Descripcion"].ToString();
                    VarIdGrupo.Value = tabla.Rows[0]["Id"].ToString();
                    ImgGrupo.ImageUrl = "zimagen.ashx?img=" + tabla.Rows[0]["Id"].ToString() + "&sz=35&tabla=grupo";
                }
                else
                {
                    LblError.Text = Error;
                }
            }
        }

        public void LlenarGrilla()
        {
            clsGrupos Grupos = new clsGrupos();
            DataTable tabla = Grupos.Listar("", 0);

            Grilla.DataSource = tabla;
            Grilla.DataBind();
        }

        protected void BtnGuardar_Click(object sender, EventArgs e)
        {
            clsGrupos Grupos = new clsGrupos();
            clsRegistroActividades Activida = new clsRegistroActividades();
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();

            string registro = Request.QueryString["Registro"];
            string idRecibe = Request.QueryString["Id"];
            string Error = "";

            // The description check runs last, so when both the image and the description are
            // missing, the description message is the one shown.
            if (SubirArchivo.FileBytes.Length == 0)
                Error = "No seleccionó una imagen de grupo.";
            if (TxtDescripcion.Text == "")
                Error = "No escribió un nombre de grupo.";
            if (Error == "")
            {
                // The grid is rebound after saving so the new group appears.
                Grupos.Guardar(out Error, TxtDescripcion.Text, SubirArchivo.FileBytes, TxtOrden.Text);
                LlenarGrilla();
            }
            else
            {
                LblError.Text = Error;
            }
        }

        protected void BtnAceptarPopup_Click(object sender, EventArgs e)
        {

            clsAutorizacion Autorizaciones = new clsAutorizacion();
            string Nombre = TxtUsuarioPopup.Text;
            string Contrasenia = TxtContrasenaPopup.Text;
            // Needs an IdEmpresa session value. Results "0" and "Error" from Confirmar reopen the
            // popup with a message; any other result lets it close.
            Permiso = Autorizaciones.Confirmar(Nombre, Contrasenia, Session["IdEmpresa"].ToString(), "ArticulosCrear");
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
        }

        protected void BtnSiPopupCancelar_Click(object sender, EventArgs e)
        {
            clsGrupos Grupo = new clsGrupos();
            // Deletes the Id that AccionGrilla stored when the Borrar command was chosen.
            Grupo.Eliminar(VarIdGrupo.Value);
            LlenarGrilla();
        }

        protected void LnkExportar_Click(object sender, EventArgs e)
        {
            clsExportarDatos Exporta = new clsExportarDatos();
            string Error = "";
            // An empty Error clears any earlier message.
            Exporta.Exportar(out Error, "grupos", "", "");
            LblError.Text = Error;
        }

        protected void LnkImportar_Click(object sender, EventArgs e)
        {
            Response.Redirect("importarexcel.aspx?tabla=grupos");
        }

        protected void AccionGrilla(object sender, GridViewCommandEventArgs e)
        {
            // CommandArgument holds the clicked row's index, and the group Id is read from the
            // third cell's text.
            int index = Convert.ToInt32(e.CommandArgument);
            GridViewRow row = Grilla.Rows[index];

            string Id = row.Cells[2].Text;
            string Descripcion = ((TextBox)row.FindControl("TxtDescripcionG")).Text;
            // An empty cell renders as "&nbsp;", so it is turned back into an empty description.
            if (Descripcion == "&nbsp;")
                Descripcion = "";
            string Orden = ((TextBox)row.FindControl("TxtOrdenamiento")).Text;

            if (e.CommandName == "Guarda")
            {
                clsGrupos Grupo = new clsGrupos();
                string Error = "";
                Grupo.Modificar(out Error, Id, Descripcion, Orden);
                LblError.Text = Error;
            }
            else if (e.CommandName == "Borrar")
            {
                // Nothing is deleted yet: the Id is kept in the hidden field and the popup is
                // switched to the confirmation panel, for BtnSiPopupCancelar to use once the user
                // confirms.
                VarIdGrupo.Value = Id;
                VarPermisosModalPopupExtender.PopupControlID = "PnlConfirmacionCancelar";
                VarPermisosModalPopupExtender.Show();
            }
           


        }

    }
}

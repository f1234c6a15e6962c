/*
 * Read-only view of one activity-log entry. On first load with registro=IdModificar,
 * LlenarRegistro fetches the entry named by Id through clsRegistroActividades and copies its
 * columns into the text boxes; any other mode leaves the form empty. Cancel returns to the
 * activity list.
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
    public partial class registroactividades : System.Web.UI.Page
    {
        private string Registro;
        private string IdRecibe;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Loading runs only on the first request, so on postbacks the controls keep the values
            // they already show.
            if (!IsPostBack) {
                LlenarRegistro();
            } //IsPostBack
        } //Page_Load

        protected void LlenarRegistro()
        {
            Registro = Request.QueryString["registro"];
            IdRecibe = Request.QueryString["Id"];
            // Only IdModificar loads data, and row 0 must exist, so an Id with no match throws at
            // the first Rows[0].
            if (Registro == "IdModificar")
            {
                //Declara Variables
                clsAccesoDatos ObjAcceso = new clsAccesoDatos();
                clsRegistroActividades ObjRegistroActividades = new clsRegistroActividades();


                //Consulta registro
                DataTable tablaRegistro = ObjRegistroActividades.Seleccionar(IdRecibe);

                //Llena variables
                VarId.Value = tablaRegistro.Rows[0]["Id"].ToString();
                TxtIdObjeto.Text = tablaRegistro.Rows[0]["IdObjeto"].ToString();
                TxtObjeto.Text = tablaRegistro.Rows[0]["Objeto"].ToString();
                TxtActividad.Text = tablaRegistro.Rows[0]["Actividad"].ToString();
                TxtFecha.Text = tablaRegistro.Rows[0]["Fecha"].ToString();
                TxtUsuario.Text = tablaRegistro.Rows[0]["Usuario"].ToString();
                TxtReferencia.Text = tablaRegistro.Rows[0]["Referencia"].ToString();
            } //IdModificar
        } //LlenarRegistro

        protected void BtnCancelar_Click(object sender, EventArgs e)
        {
            // Returns to the listing page with the Registroactividades list selected.
            Response.Redirect("listados.aspx?listado=Registroactividades");
        } //BtnCancelar_Click
    } //registroactividades
}

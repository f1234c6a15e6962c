namespace BririRen.galnorel.sistema
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using clases;

    /// <summary>
    /// Settings menu page whose only handler backs up data.
    /// </summary>
    public class listadoconfiguraciones : System.Web.UI.Page
    {
        protected Label LblError;
        protected Label LblInfo;
        protected Label LblExito;
        protected Label LblAlerta;
        protected LinkButton LnkCancelar;
        protected LinkButton LinkButton1;
        protected LinkButton LinkButton5;
        protected LinkButton LinkButton6;
        protected LinkButton LnkDescuentos;
        protected LinkButton LnkGrupos;
        protected LinkButton LnkImpPedido;
        protected LinkButton LinkButton7;
        protected LinkButton LinkButton9;
        protected LinkButton LinkButton10;
        protected LinkButton LinkButton11;
        protected LinkButton LinkButton2;
        protected LinkButton LinkButton3;
        protected LinkButton LinkButton4;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void BtnRespaldar_Click(object sender, EventArgs e)
        {
            // With "exportar=exportartablas" in the query, the user goes to importarexcel.aspx to
            // choose tables. Otherwise every table is exported at once.
            string Opcion = Request.QueryString["exportar"];
            if (Opcion == "exportartablas")
            {
                Response.Redirect("importarexcel.aspx?tabla=exportartablas");
            }
            else
            {
                clsExportarDatos ObjExportarDatos = new clsExportarDatos();
                clsAutorizacion ObjAutorizar = new clsAutorizacion();

                string Resultado = "";
                string Permiso;
                Permiso = ObjAutorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "EmpresasModificar");
                // The full export needs permission "1" or "2". Without it nothing runs and no
                // message is shown.
                if (Permiso == "1" || Permiso == "2")
                {
                    ObjExportarDatos.ExportarTodo(out Resultado);
                    LblError.Text = Resultado;
                }
            }
        }

    }
}

using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace BririRen.galnorel.sistema
{
    using clases;

    public class configuraciones : System.Web.UI.Page
    {
        private string Permiso;
        private clsAutorizacion Autorizar = new clsAutorizacion();

        protected Table Table3;
        protected DropDownList CmbBuscar;
        protected TextBox TxtBuscar;
        protected ImageButton BtnBuscar;
        protected DropDownList CmbList;
        protected Label LblError;
        protected Label LblInfo;
        protected Label LblExito;
        protected Label LblAlerta;
        protected Literal InstruccionJavaScript;
        protected HiddenField VarActividad;
        protected HiddenField VarId;
        protected HiddenField VarDato;
        protected HiddenField VarValor;
        protected HiddenField VarDescripcion;
        protected GridView Grilla;
        protected HiddenField VarPermisos;
        protected AjaxControlToolkit.ModalPopupExtender VarPermisosModalPopupExtender;
        protected Panel Permisos;
        protected Table Table4;
        protected TableRow TableRow14;
        protected TableCell TableCell39;
        protected TableCell TableCell40;
        protected TextBox TxtUsuarioPopup;
        protected TableRow TableRow15;
        protected TableCell TableCell41;
        protected TableCell TableCell42;
        protected TextBox TxtContrasenaPopup;
        protected Label LblUsuario;
        protected Button CancelarPopup;
        protected Button AceptarPopup;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {                
                CrearLista("", "");
                LlenarFiltros();
            }
            else
                InstruccionJavaScript.Text = "";
        }

        protected void CrearLista(string Condiciones, string OrdenarPor)
        {
            clsConfiguraciones Conexion = new clsConfiguraciones();
            Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ConfiguracionesConsultar");
            VarActividad.Value = "Consultar";
            if (Permiso == "0" || Permiso == "Error")
                VarPermisosModalPopupExtender.Show();
            else
                Grilla.DataSource = Conexion.Listar(Condiciones, OrdenarPor, 0);
            Grilla.DataBind();
            if (Grilla.Rows.Count == 0)
                LblError.Text = "No se encontraron resultados";
        }

        protected void LlenarFiltros()
        {            
            CmbBuscar.Items.Insert(0, new ListItem("Dato", "Dato"));
            CmbBuscar.Items.Insert(1, new ListItem("Valor", "Valor"));
            CmbBuscar.Items.Insert(2, new ListItem("Descripcion", "Descripcion"));
        }
               

        protected void BuscarPor(object sender, EventArgs e)
        {
            ListarPor();
        }

        protected void ListarPor()
        {
            string Condiciones = CmbBuscar.SelectedValue + " LIKE '%" + TxtBuscar.Text.Replace("'", "''") + "%'";
            if (TxtBuscar.Text == "")
                CrearLista(Condiciones,"");
            else
                CrearLista(Condiciones,CmbBuscar.SelectedValue);
        }

        protected void AccionGrilla(Object sender, GridViewCommandEventArgs e)
        {
            int Renglon = Convert.ToInt32(e.CommandArgument);
            GridViewRow Fila = Grilla.Rows[Renglon];
            VarId.Value = Fila.Cells[0].Text;
            VarDato.Value = Fila.Cells[1].Text;
            VarDescripcion.Value = Fila.Cells[4].Text;
            if (VarDescripcion.Value == "&nbsp;")
                VarDescripcion.Value = "";
            VarValor.Value = ((TextBox)Fila.FindControl("TxtValor")).Text; 
            if (e.CommandName == "Guarda")
            {
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ConfiguracionesModificar");
                VarActividad.Value = "Modificar";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    clsConfiguraciones ObjConfiguraciones = new clsConfiguraciones();
                    ObjConfiguraciones.Modificar(VarId.Value, VarValor.Value, VarDato.Value, VarDescripcion.Value);
                    InstruccionJavaScript.Text = "<script>alert('Se guardo la informacion correctamente.');</script>";
                }
            }
        }

        // METODOS DE VENTANA POP

        protected void PermisosAceptar(object sender, EventArgs e)
        {            
            string Usuario = TxtUsuarioPopup.Text;
            string Contrasena = TxtContrasenaPopup.Text;
            if (VarActividad.Value == "Consultar")
                Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), "ConfiguracionesConsultar");
            else
                Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), "ConfiguracionesModificar");                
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
                if (VarActividad.Value == "Modificar")
                {
                    clsConfiguraciones ObjConfiguraciones = new clsConfiguraciones();
                    ObjConfiguraciones.Modificar(VarId.Value, VarValor.Value, VarDato.Value, VarDescripcion.Value);
                    ListarPor();
                }
            }
        }

        protected void GrillaListado_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            clsConfiguraciones Conexion = new clsConfiguraciones();
            Grilla.DataSource = Conexion.Listar("", "", 0);
            Grilla.PageIndex = e.NewPageIndex;
            Grilla.DataBind();
        }

        protected void CmbList_SelectedIndexChanged(object sender, EventArgs e)
        {
            Grilla.PageSize = Convert.ToInt16(CmbList.SelectedValue);
            CrearLista("","");
        }

    }
}

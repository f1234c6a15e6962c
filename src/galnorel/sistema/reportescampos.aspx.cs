namespace BririRen.galnorel.sistema
{
    using System;
    using System.Data;
    using AjaxControlToolkit;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using clases;

    /// <summary>
    /// Edit page for one ReportesCampos row. The "registro" query value picks the mode: "IdNuevo"
    /// inserts a new row, and any other value loads and updates the row named by "Id".
    /// </summary>
    public class reportescampos : System.Web.UI.Page
    {
        private string Permiso;

        protected Label LblError;
        protected Label LblInfo;
        protected Label LblExito;
        protected Label LblAlerta;
        protected LinkButton LnkGuardar;
        protected LinkButton LnkCatalogos;
        protected Table Table5;
        protected TableRow TableRow1;
        protected TableCell TableCell1;
        protected TableCell TableCell2;
        protected TextBox TxtIdReporte;
        protected TableRow TableRow2;
        protected TableCell TableCell3;
        protected TableCell TableCell4;
        protected TextBox TxtCampo;
        protected TableRow TableRow3;
        protected TableCell TableCell5;
        protected TableCell TableCell6;
        protected TextBox TxtAlias;
        protected HiddenField VarPermisos;
        protected ModalPopupExtender VarPermisosModalPopupExtender;
        protected Panel Permisos;
        protected Table Table4;
        protected TableRow TableRow14;
        protected TableCell TableCell36;
        protected TableCell TableCell37;
        protected TextBox TxtUsuarioPopup;
        protected TableRow TableRow15;
        protected TableCell TableCell38;
        protected TableCell TableCell39;
        protected TextBox TxtContrasenaPopup;
        protected Label LblUsuario;
        protected ImageButton AceptarPopup;
        protected ImageButton CancelarPopup;

        protected void Page_Load(object sender, EventArgs e)
        {            
            // The fields are filled only on the first request. Refilling them on a postback would
            // overwrite the user's edits before the click handler reads them.
            if (!IsPostBack)
                RegistroLlenar();      
        }

        protected void RegistroLlenar()
        {
            clsAutorizacion ObjAutorizar = new clsAutorizacion();
            Permiso = ObjAutorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ReportesConsultar");
            // Only "0" and "Error" raise the login popup. Any other result lets the page load
            // without it.
            if (Permiso == "0" || Permiso == "Error") { VarPermisosModalPopupExtender.Show(); }
            if (Request.QueryString.Get("registro") != "IdNuevo")
            {
                clsReportes ObjReportes = new clsReportes();
                DataTable TablaRegistro = ObjReportes.SeleccionarCampos(Request.QueryString.Get("Id"));
                // Rows[0] throws when no row matches "Id".
                TxtIdReporte.Text = TablaRegistro.Rows[0]["IdReporte"].ToString();
                TxtCampo.Text = TablaRegistro.Rows[0]["Campo"].ToString();
                TxtAlias.Text = TablaRegistro.Rows[0]["Alias"].ToString();
            }
        }

        protected void RegistroNuevo()
        {
            clsAutorizacion ObjAutorizar = new clsAutorizacion();
            Permiso = ObjAutorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ReportesConsultar");
            if (Permiso == "0" || Permiso == "Error") { VarPermisosModalPopupExtender.Show(); }

            long IdReporte;
            // Text that is not a number, or is blank, leaves IdReporte at 0, and 0 is what gets
            // stored.
            long.TryParse(TxtIdReporte.Text, out IdReporte);
            // Quotes are doubled so they stay inside the SQL literal. For example, IdReporte 7,
            // Campo "Total" and Alias "O'Neil" give (IdReporte,Campo,Alias) VALUES
            // (7,'Total','O''Neil').
            string InstruccionCampos = "(IdReporte,Campo,Alias) VALUES (" + IdReporte + ",'" + TxtCampo.Text.Replace("'", "''") + "','" + TxtAlias.Text.Replace("'", "''") + "')";
            
            clsReportes ObjReportes = new clsReportes();
            clsAccesoDatos ObjDatos = new clsAccesoDatos();
            clsRegistroActividades ObjRegistroActividades = new clsRegistroActividades();

            ObjReportes.AgregarCampos(InstruccionCampos);

            // This must run after AgregarCampos. The newest row is taken to be the highest Id in
            // the table named by Rfc + Sucursal + "ReportesCampos". For example, "ABC" and "01"
            // give ABC01ReportesCampos. ConsultaSQL is read after the insert on the same object.
            ObjRegistroActividades.Agregar(ObjDatos.DatoTablas("SELECT TOP 1 Id FROM " + Session["Rfc"] + Session["Sucursal"] + "ReportesCampos ORDER BY Id DESC"), "Rpt Campos", "Agregar", Session["Usuario"].ToString(), ObjReportes.ConsultaSQL());
        }

        protected void RegistroGuardar()
        {
            long IdReporte;
            long.TryParse(TxtIdReporte.Text, out IdReporte);
            long IdRegistro;
            // An "Id" that is missing or not a number becomes 0, so the condition reads "Id=0".
            long.TryParse(Request.QueryString.Get("Id"), out IdRegistro);
            string InstruccionCampos = "IdReporte=" + IdReporte + ",Campo='" + TxtCampo.Text.Replace("'", "''") + "',Alias='" + TxtAlias.Text.Replace("'", "''") + "'";
            string InstruccionCondiciones = "Id=" + IdRegistro;
                        
            clsReportes ObjReportes = new clsReportes();
            clsRegistroActividades ObjRegistroActividades = new clsRegistroActividades();

            ObjReportes.ModificarCampos(InstruccionCampos, InstruccionCondiciones);

            // This uses the raw "Id" text, not the parsed value. If "Id" is absent, ToString
            // throws NullReferenceException.
            ObjRegistroActividades.Agregar(Request.QueryString.Get("Id").ToString(), "Rpt Campos", "Modificar", Session["Usuario"].ToString(), ObjReportes.ConsultaSQL());
        }

        protected bool RegistroValidar()
        {
            LblError.Text = "";
            return true;
        }

        protected void BtnGuardar_Click(object sender, EventArgs e)
        {
            // If "registro" is absent, ToString throws before either branch runs.
            if (Request.QueryString.Get("registro").ToString() == "IdNuevo")
            {
                RegistroNuevo();
                TxtCampo.Focus();
            }
            else
                RegistroGuardar();
            // Both branches end here. Response.Redirect(string) stops the rest of the request.
            Response.Redirect("listados.aspx?listado=Reportescampos");
        }

        protected void BtnCancelar_Click(object sender, EventArgs e)
        {
            Response.Redirect("listados.aspx?listado=Reportescampos");
        }

        protected void BtnAceptarPopup_Click(object sender, EventArgs e)
        {            
            clsAutorizacion ObjAutorizar = new clsAutorizacion();
            string Usuario = TxtUsuarioPopup.Text;
            string Contrasena = TxtContrasenaPopup.Text;
            Permiso = ObjAutorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), "ReportesConsultar");
            // On "0" the message is set and the popup is not shown again. Only "Error" shows it
            // again.
            if (Permiso == "0")
            {                
                LblUsuario.Text = "Ingresa un nombre de usuario y contraseña válidos";
            }
            else if (Permiso == "Error")
            {                
                LblUsuario.Text = "Nombre de usuario o contrsaeña incorrectos.";
                VarPermisosModalPopupExtender.Show();
            }

        }

        protected void BtnCancelarPopup_Click(object sender, EventArgs e)
        {                        
            string Origen = Request.QueryString["origen"];
            // Only origen "List" goes back to the listing. A missing or other value goes to
            // index.aspx.
            if (Origen == "List")
                Response.Redirect("listados.aspx?listado=Reportescampos");
            else
                Response.Redirect("index.aspx");
        }
           
    }
}

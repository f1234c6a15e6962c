using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;

using Ionic.Zip;
using ThoughtWorks.QRCode.Codec;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    public partial class reporteador : System.Web.UI.Page
    {
        /// <summary>
        /// ValidarPermiso and ListarReportes declare locals named Acceso and Reporte that hide
        /// these fields.
        /// </summary>
        private string Permiso;
        private clsAccesoDatos Acceso = new clsAccesoDatos();
        private clsReportes Reporte = new clsReportes();
        private DataSet TablasReporte = new DataSet();

        /*Métodos ejecutados por eventos de la página*/
        public void Page_Load(Object sender, EventArgs e)
        {
            // The first request checks the permission and binds the list. On a postback whose
            // __EVENTTARGET is "Ejecutar" the report runs from here, and the script literal is
            // then cleared. Page_Load runs before control event handlers, so a script set by a
            // click handler later in the same request is kept.
            if (!(IsPostBack))
            {
                ValidarPermiso();
                ListarReportes();
            }
            else
            {   
                //Evento del botón ejecutar
                if (Request.Form[postEventSourceID] == "Ejecutar")
                    this.EjecutarReporte();
                //Se reinicia el Js
                InstruccionJavaScript.Text = "";
            }            
            // This script is registered on every request, including partial postbacks, so
            // FuncionJS runs after each update. The string already carries its script tags, hence
            // false for addScriptTags.
            String Javascript;            
            Javascript = "<script type='text/javascript'> FuncionJS(); </script>";
            ScriptManager.RegisterStartupScript(this, typeof(Page), "invocarfuncion", Javascript, false);
        }           
                      
        /// <summary>
        ///  Ejecuta el reporte seleccionado y los parámetros.
        /// </summary>
        protected void Ejecutar(Object sender, System.EventArgs e)
        {            
            this.EjecutarReporte();
        }
               
        /// <summary>
        ///  Se reune la información del reporte a mostrar y se abre la ventana emergente de visualización.
        /// </summary>        
        private void EjecutarReporte() 
        {  
            // ViewState["Autorizado"] is set only by ValidarPermiso or PermisosAceptar. Without it
            // nothing is stored and the credentials popup opens.
            if (ViewState["Autorizado"] == null)
            {
                VarPermisosModalPopupExtender.Show();
                return;
            }
            // The report window is opened with no query string, so these Session keys carry the
            // whole selection. They are shared by every tab of the session, so a later run
            // replaces them.
            Session["ReporteFechaInicio"] = TxtFechaInicio.Text;
            Session["ReporteFechaFin"] = TxtFechaFin.Text;
            Session["ReporteCampo1"] = CmbCampo1.SelectedValue;
            Session["ReporteTipoCampo1"] = VarTipoCampo1.Value;
            Session["ReporteCriterio1"] = CmbCriterio1.SelectedValue;
            Session["ReporteValor1a"] = TxtValor1a.Text;
            Session["ReporteValor1b"] = TxtValor1b.Text;
            Session["ReporteCampo2"] = CmbCampo2.SelectedValue;
            Session["ReporteTipoCampo2"] = VarTipoCampo2.Value;
            Session["ReporteCriterio2"] = CmbCriterio2.SelectedValue;
            Session["ReporteValor2a"] = TxtValor2a.Text;
            Session["ReporteValor2b"] = TxtValor2b.Text;
            Session["ReporteCampoOrdenamiento"] = CmbCampoOrdenamiento.SelectedValue;
            Session["ReporteFormaOrdenamiento"] = CmbFormaOrdenamiento.SelectedValue;
            Session["ReporteIdReporte"] = VarIdReporte.Value;
            Session["ReporteNombreReporte"] = VarNombreReporte.Value;
            Session["ReporteRutaFisica"] = VarRutaReporte.Value;
            Session["ReporteCampoFecha"] = VarCampoFecha.Value;
            //Se despliega la ventana con el reporte
            InstruccionJavaScript.Text = "<script type='text/javascript'>window.open('reportesejecutar.aspx','_blank');</script>";
        }

        /// <summary>
        /// Comprueba si el usuario tiene permitido acceder a esta página.
        /// </summary>
        protected void ValidarPermiso() 
        {
            clsAutorizacion Acceso = new clsAutorizacion();
            // Both "0" and "Error" count as denied. Any other value is kept in ViewState and
            // unlocks ListarReportes and EjecutarReporte for this page's postbacks.
            Permiso = Acceso.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ReportesConsultar");
            //Si éste no tiene permisos el panel Permiso se hace emergente y se le muestran las opciones de acceso.
            if (Permiso == "0" || Permiso == "Error")
                VarPermisosModalPopupExtender.Show();
            else
                ViewState["Autorizado"] = Permiso;
        }
        

        /// <summary>
        ///  Búsqueda de los reportes
        /// </summary>
        private void ListarReportes() 
        {
            // Nothing is bound until the user is authorized; PermisosAceptar calls this again
            // after a successful login.
            if (ViewState["Autorizado"] == null) return;
            clsAccesoDatos Acceso = new clsAccesoDatos();
            // The calendars show the date only, so "dd/MM/yyyy HH:mm:ss" becomes "dd/MM/yyyy".
            // Only the exact text " HH:mm:ss", with its leading space, is removed.
            CalendarioFechaInicio.Format = Acceso.DatoConfiguracion("FormatoFecha").Replace(" HH:mm:ss", "");
            CalendarioFechaFin.Format = CalendarioFechaInicio.Format;
            clsReportes Reporte = new clsReportes();
            // DISTINCT gives one grid row per category, and each row then loads its own reports in
            // GrillaCategorias_RowDataBound.
            GrillaCategorias.DataSource = Reporte.ListadoAutocompletar("DISTINCT Categoria", "", 0);
            GrillaCategorias.DataBind();
        }

        /// <summary>
        /// Al enlazar cada categoría o fila del gridview se extraen los datos correspondientes a las categorías y se
        /// vinculan manualmente a la botonera de la plantilla
        /// </summary>        
        protected void GrillaCategorias_RowDataBound(Object sender, GridViewRowEventArgs e) 
        {   
            //Si la fila no es una fila de datos se omite
            if (e.Row.RowType != DataControlRowType.DataRow) return;
            string Categoria = Convert.ToString(DataBinder.Eval(e.Row.DataItem, "Categoria"));
            clsReportes Reporte = new clsReportes();
            //Se obtienen los datos de cada categoría
            GridView GrillaReportes = (GridView)e.Row.FindControl("GrillaReportes");
            // Quotes in the category are doubled for the SQL literal, so O'Neil becomes 'O''Neil'.
            GrillaReportes.DataSource = Reporte.ListadoAutocompletar("DISTINCT Nombre, Id", "Categoria='" + Categoria.Replace("'", "''") + "'", 0);
            GrillaReportes.DataBind();
        }        

        /// <summary>
        /// Evento para el paginador del GridView
        /// </summary>        
        protected void GrillaCategorias_PageIndexChanging(Object sender, GridViewPageEventArgs e) 
        {
            // The GridView shows the new page only after it is bound again.
            GrillaCategorias.PageIndex = e.NewPageIndex;
            ListarReportes();
        }

        /// <summary>
        /// Extrae de la base de datos la información correspondiente al reporte necesario.
        /// Generando los parámetros necesarios por los dropdownlist y del propio reporte.
        /// </summary>
        /// <param name="Id">Id del reporte seleccionado</param>
        protected void SeleccionarReporte(string Id) 
        {
            DataTable Consulta = new DataTable();
            DataTable Campos = new DataTable();
            DataTable CamposOrdenamiento = new DataTable();
            clsReportes Reporte = new clsReportes();
            try
            {
                // Id is placed in the filter without quotes, so it is compared as a number.
                Consulta = Reporte.ListadoAutocompletar("Archivo,Categoria,Nombre", "Id=" + Id, 0);
                //Se guarda la carga de datos completa
                VarIdReporte.Value = Id;
                // Any failure here, such as no report for the Id or no Fecha field, is swallowed
                // by the catch. Controls set before the failure keep their new values, and the
                // ones after it keep the previous report's values.
                VarRutaReporte.Value = Consulta.Rows[0]["Archivo"].ToString();
                VarNombreReporte.Value = Consulta.Rows[0]["Categoria"].ToString() + " - " + 
                                                          Consulta.Rows[0]["Nombre"].ToString();
                EtiNombreReporte.Text = VarNombreReporte.Value;
                //Se genera el dropdownlist de campos para el criterio1 de selección y el criterio2
                Campos = Reporte.ListadoAutocompletarFiltros(
                                                    "Campo, (Alias+' ('+Tipo+')') AS Alias",
                                                    "Tipo<>'Fecha' AND IdReporte=" + Id,
                                                    0);
                // The alias carries the type in parentheses, for example "Total (Numero)". The
                // CmbCampo handlers pick the criteria list by the "(Texto)" suffix. Fecha fields
                // are left out here, and the date field goes to VarCampoFecha below.
                CmbCampo1.DataSource = Campos;
                CmbCampo1.DataTextField = "Alias";
                CmbCampo1.DataValueField = "Campo";
                CmbCampo1.DataBind();
                // The placeholder's value "0" reaches Session unchanged if no field is picked.
                CmbCampo1.Items.Insert(0, new ListItem("-- Elige una opcion --", "0"));
                CmbCampo2.DataSource = Campos;
                CmbCampo2.DataTextField = "Alias";
                CmbCampo2.DataValueField = "Campo";
                CmbCampo2.DataBind();
                CmbCampo2.Items.Insert(0, new ListItem("-- Elige una opcion --", "0"));
                //Se genera el dropdownlist con el campo de ordenamiento, se usa el campo Alias en lugar del real
                //porque algunos campos tienen operaciones matemáticas o funciones SQL Server
                CamposOrdenamiento = Reporte.ListadoAutocompletarCampos("Campo,Alias", "IdReporte=" + Id, 0);
                // The text shows Campo while the value carries Alias, so ReporteCampoOrdenamiento
                // receives the alias.
                CmbCampoOrdenamiento.DataSource = CamposOrdenamiento;
                CmbCampoOrdenamiento.DataTextField = "Campo";
                CmbCampoOrdenamiento.DataValueField = "Alias";
                CmbCampoOrdenamiento.DataBind();
                CmbCampoOrdenamiento.Items.Insert(0, new ListItem("", "0"));
                //Y se busca el campo que almacena la fecha
                Campos = Reporte.ListadoAutocompletarFiltros(
                                                    "Campo", "Tipo='Fecha' AND IdReporte=" + Id, 0);
                // Only the first Fecha field is used.
                VarCampoFecha.Value = Campos.Rows[0]["Campo"].ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Evento del gridview de botones (Seleccionar/Ejecutar)
        /// </summary>
        protected void GrillaEjecutar(Object sender, GridViewCommandEventArgs e) 
        {
            // CommandArgument holds the report Id. For Ejecutar, the report is reloaded only when
            // it differs from VarIdReporte, because SeleccionarReporte rebinds the field lists and
            // would reset the fields already chosen.
            string Id = e.CommandArgument.ToString();
            //En el caso de que el botón elegido sea seleccionar se llama a la función
            //SeleccionarReporte, actualizando la ventana emergente
            if (e.CommandName == "Seleccionar")
            {
                SeleccionarReporte(Id);
                PopupEjecutar.Show();
            }
            //Si el botón es de ejecutar entonces se comprueba que no sea el mismo reporte
            else if (e.CommandName == "Ejecutar")
            {
                //Si no lo es (el mismo) entonces se actualiza la ventana
                if (VarIdReporte.Value != Id)
                    SeleccionarReporte(Id);
                //E independientemente de si era el mismo se ejecuta
                EjecutarReporte();
            }
        }

        /// <summary>
        /// Only BETWEEN needs the second value box; every other criterion hides it. Show is called
        /// on each of these postbacks to keep the popup open.
        /// </summary>
        protected void CmbCriterio1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            switch (CmbCriterio1.SelectedValue.Trim())
            {
                case "BETWEEN":
                    Etiy1.Visible = true;
                    TxtValor1b.Visible = true;
                    break;
                default:
                    Etiy1.Visible = false;
                    TxtValor1b.Visible = false;
                    break;
            }
            PopupEjecutar.Show();
        }

        /// <summary>
        /// Actualiza la lista de tipos de criterios dependiendo del tipo de campo que sea
        /// </summary>
        protected void CmbCampo1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //Se limpia la lista de criterios
            CmbCriterio1.Items.Clear();
            //Si el campo elegido es tipo Texto
            if (CmbCampo1.SelectedItem.Text.Contains("(Texto)"))
            {
                // The type travels with the selection into Session as ReporteTipoCampo1, and the
                // criterion values go there unchanged.
                VarTipoCampo1.Value = "Texto";
                CmbCriterio1.Items.Insert(0, new ListItem("Con la frase:", "LIKE"));
                CmbCriterio1.Items.Insert(1, new ListItem("Con alguna palabra:", "LIKE OR"));
                CmbCriterio1.Items.Insert(2, new ListItem("Con las palabras", "LIKE AND"));
                CmbCriterio1.Items.Insert(3, new ListItem("Diferente a la frase:", "NOT LIKE"));
            }
            //En otros casos (Numero o Entero) entonces se actualiza a numérico
            else
            {
                // Any alias without "(Texto)", the placeholder included, lands here and gets the
                // numeric criteria.
                VarTipoCampo1.Value = "Numero";
                CmbCriterio1.Items.Insert(0, new ListItem("Igual a:", "="));
                CmbCriterio1.Items.Insert(1, new ListItem("Entre los valores:", "BETWEEN"));
                CmbCriterio1.Items.Insert(2, new ListItem("Contiene los valores:", "IN")); 
                CmbCriterio1.Items.Insert(3, new ListItem("Mayor que:", ">"));
                CmbCriterio1.Items.Insert(4, new ListItem("Menor que:", "<"));
                CmbCriterio1.Items.Insert(5, new ListItem("Diferente de:", "<>"));
            }
            PopupEjecutar.Show();
        }

        /// <summary>
        /// Actualiza la lista de tipos de criterios dependiendo del tipo de campo que sea
        /// </summary>
        protected void CmbCampo2_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //Limpiamos la lista de criterios
            CmbCriterio2.Items.Clear();
            //Si el campo seleccionado es un campo tipo Texto
            if (CmbCampo2.SelectedItem.Text.Contains("(Texto)"))
            {
                VarTipoCampo2.Value = "Texto";
                CmbCriterio2.Items.Insert(0, new ListItem("Con la frase:", "LIKE"));
                CmbCriterio2.Items.Insert(1, new ListItem("Con alguna palabra:", "LIKE OR"));
                CmbCriterio2.Items.Insert(2, new ListItem("Con las palabras", "LIKE AND"));
                CmbCriterio2.Items.Insert(3, new ListItem("Diferente a la frase:", "NOT LIKE"));
            }
            //Si el campo seleccionado es un campo número entonces se actualiza el criterio a Números
            else
            {
                VarTipoCampo2.Value = "Numero";
                CmbCriterio2.Items.Insert(0, new ListItem("Igual a:", "="));
                CmbCriterio2.Items.Insert(1, new ListItem("Entre los valores:", "BETWEEN"));
                CmbCriterio2.Items.Insert(2, new ListItem("Contiene los valores:", "IN"));
                CmbCriterio2.Items.Insert(3, new ListItem("Mayor que:", ">"));
                CmbCriterio2.Items.Insert(4, new ListItem("Menor que:", "<"));
                CmbCriterio2.Items.Insert(5, new ListItem("Diferente de:", "<>"));
            }
            PopupEjecutar.Show();
        }

        /// <summary>
        /// This works the same as CmbCriterio1, except that the value is not trimmed.
        /// </summary>
        protected void CmbCriterio2_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            switch (CmbCriterio2.SelectedValue)
            {
                case "BETWEEN":
                    Etiy2.Visible = true;
                    TxtValor2b.Visible = true;
                    break;
                default:
                    Etiy2.Visible = false;
                    TxtValor2b.Visible = false;
                    break;
            }
            PopupEjecutar.Show();
        }
        
        /// <summary>
        /// Evento del botón para validar los datos al abrir el popup de seguridad.
        /// (Botón extra - Botón aceptar)
        /// </summary>
        protected void PermisosAceptar(Object sender, System.EventArgs e) 
        {
            //Se llama a la clase de permisos para comprobar los datos ingresados
            clsAutorizacion Autorizacion = new clsAutorizacion();
            string Usuario = this.TxtUsuarioPopup.Text;
            string Password = this.TxtContrasenaPopup.Text;
            // This always checks the report permission.
            Permiso = Autorizacion.Confirmar(
                                            Usuario,
                                            Password,
                                            Session["IdEmpresa"].ToString(),
                                            "ReportesConsultar");
            //Si los datos ingresados son incorrectos entonces manda un 0, pide que se ingrese mejor
            if (Permiso == "0")
            {
                LblUsuario.Text = "Ingresa un nombre de usuario y contraseña válidos";
                VarPermisosModalPopupExtender.Show();
            }
            //Si el usuario no tiene permiso arroja el mensaje de error.
            else if (Permiso == "Error")
            {
                LblUsuario.Text = "Nombre de usuario o contraseña incorrectos.";
                VarPermisosModalPopupExtender.Show();
            }
            else
            {
                // The first load skipped binding while the user was unauthorized, so the report
                // list is filled now.
                ViewState["Autorizado"] = Permiso;
                ListarReportes();
            }
        }
    }
}

/*
 * Edit page for one report filter row holding a report id, field, alias and type. On first load it
 * checks the ReportesConsultar permission and, unless the query string has registro=IdNuevo, fills
 * the boxes from the row whose Id is in the query string. Saving either inserts or updates the row
 * through clsReportes, logs the action through clsRegistroActividades and returns to the filters
 * list. When permission is denied, a modal popup asks for credentials, which its accept button
 * checks again with clsAutorizacion.Confirmar.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;//Directoria
using System.Web.Services;//Transferencia de Datos Asincrónica
using System.Web.Mail;//Mensajes Mail.Message*
using System.Drawing;//Tamaño de letra
using System.Collections.Generic;//ListBox
using System.Globalization;//CultureInfo
using System.Data.OleDb;//Conexion directa a Base de Datos MDB
using Ionic.Zip;// Manejo de Archivos ZIP

namespace BririRen.galnorel.sistema
{
    public partial class reportesfiltros : System.Web.UI.Page
    {
        /// <summary>
        /// Last permission result for this request; the values "0" and "Error" are treated as
        /// denial and any other value lets the page proceed.
        /// </summary>
        String Permiso;
        #region Eventos Genericos
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
                RegistroLlenar();
        }
        #endregion
        #region Llenado de Registro
        protected void RegistroLlenar()
        {
            sistema.clases.clsAutorizacion Autorizacion = new sistema.clases.clsAutorizacion();
            // Session values Usuario and IdEmpresa must exist, since calling ToString on a missing
            // session entry throws.
            Permiso = Autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ReportesConsultar");
            // Showing the popup does not return from the method, so the boxes below are still
            // filled.
            if (Permiso == "0" || Permiso == "Error")
                VarPermisosModalPopupExtender.Show();
            // Any value other than "IdNuevo", including a missing parameter, loads an existing
            // row; Rows[0] requires SeleccionarFiltros to return at least one row.
            if (Request.QueryString.Get("registro") != "IdNuevo")
            {
                sistema.clases.clsReportes Reportes = new sistema.clases.clsReportes();
                DataTable Filtros = Reportes.SeleccionarFiltros(Request.QueryString.Get("Id"));
                TxtIdReporte.Text = Filtros.Rows[0]["IdReporte"].ToString();
                TxtCampo.Text = Filtros.Rows[0]["Campo"].ToString();
                TxtAlias.Text = Filtros.Rows[0]["Alias"].ToString();
                CmbTipo.Text = Filtros.Rows[0]["Tipo"].ToString();
            }
        }
        #endregion
        #region Nuevo, Guardar, Eliminar
        protected void RegistroNuevo()
        {
            sistema.clases.clsAutorizacion Autorizacion = new sistema.clases.clsAutorizacion();
            Permiso = Autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ReportesConsultar");
            if (Permiso == "0" || Permiso == "Error")
                VarPermisosModalPopupExtender.Show();
            String Cadena;
            Int32 IdReporte;
            // When the text is not a number, TryParse leaves IdReporte at 0 and that value is
            // written.
            Int32.TryParse(TxtIdReporte.Text, out IdReporte);
            sistema.clases.clsReportes Reportes = new sistema.clases.clsReportes();
            sistema.clases.clsAccesoDatos ado = new sistema.clases.clsAccesoDatos();
            sistema.clases.clsRegistroActividades Registro = new sistema.clases.clsRegistroActividades();
            // Builds the column list and VALUES clause as text; each single quote is doubled so a
            // value stays one SQL string literal, for example a'b becomes 'a''b'.
            Cadena = "(IdReporte, Campo, Alias,Tipo) VALUES (" + IdReporte.ToString() + ",'" + TxtCampo.Text.Replace("'", "''") + "','" + TxtAlias.Text.Replace("'", "''") + "','" + CmbTipo.Text.Replace("'", "''") + "')";
            Reportes.AgregarFiltros(Cadena);
            // The table name joins the session Rfc, Sucursal and "ReportesFiltros", so RFC ABC and
            // branch 01 give ABC01ReportesFiltros; the highest Id in that table is logged as the
            // record id, together with the text from Reportes.ConsultaSQL().
            Registro.Agregar(ado.DatoTablas("SELECT TOP 1 Id FROM " + Session["Rfc"] + Session["Sucursal"] + "ReportesFiltros ORDER BY Id DESC"), "Rpt Filtros", "Agregar", Session["Usuario"].ToString(), Reportes.ConsultaSQL());
        }
        protected void RegistroGuardar()
        {
            String Cadena, Descripcion;
            Int32 IdReporte, Id;
            Int32.TryParse(TxtIdReporte.Text, out IdReporte);
            Int32.TryParse(Request.QueryString.Get("Id"), out Id);
            sistema.clases.clsReportes Reportes = new sistema.clases.clsReportes();
            sistema.clases.clsRegistroActividades Registro = new sistema.clases.clsRegistroActividades();
            // SET list for the update; Descripcion carries the matching condition, for example
            // Id=5 when the query string Id is 5.
            Cadena = "IdReporte=" + IdReporte.ToString() + ",Campo='" + TxtCampo.Text.Replace("'", "''") + "',Alias='" + TxtAlias.Text.Replace("'", "''") + "',Tipo='" + CmbTipo.Text.Replace("'", "''") + "'";
            Descripcion = "Id=" + Id.ToString();
            Reportes.ModificarFiltros(Cadena, Descripcion);
            // The log uses the raw query-string Id, while the update condition uses the parsed
            // value, which is 0 if parsing fails.
            Registro.Agregar(Request.QueryString.Get("Id").ToString(), "Rpt Filtros", "Modificar", Session["Usuario"].ToString(), Reportes.ConsultaSQL());
        }
        /// <summary>
        /// Clears the error label and returns true for any input.
        /// </summary>
        protected Boolean RegistroValidar()
        {
            LblError.Text = "";
            return true;
        }
        #endregion
        #region Botones Genericos
        protected void BtnGuardar_Click(object sender, EventArgs e)
        {
            // The registro parameter must be present here, because ToString on a missing query
            // value throws.
            if (Request.QueryString.Get("registro").ToString() == "IdNuevo")
            {
                RegistroNuevo();
                TxtCampo.Focus();
            }
            else
                RegistroGuardar();
            Response.Redirect("listados.aspx?listado=Reportesfiltros");
        }
        protected void BtnCancelar_Click(object sender, EventArgs e)
        {
            Response.Redirect("listados.aspx?listado=Reportesfiltros");
        }
        #endregion
        #region Botones Popup Usuario
        protected void BtnAceptarPopup_Click(object sender, EventArgs e)
        {
            sistema.clases.clsAutorizacion Autorizacion = new sistema.clases.clsAutorizacion();
            String Usuario = TxtUsuarioPopup.Text;
            String Contrasena = TxtContrasenaPopup.Text;
            // Confirmar checks the popup credentials against the company and permission; "0" and
            // "Error" each set their own message and reopen the popup, and any other result leaves
            // it hidden after the postback.
            Permiso = Autorizacion.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), "ReportesConsultar");
            if (Permiso == "0")
            {
                LblUsuario.Text = "Ingresa un nombre de usuario y contraseña válidos";
                VarPermisosModalPopupExtender.Show();
            }
            else
                if (Permiso == "Error")
                {
                    LblUsuario.Text = "Nombre de usuario o contraseña incorrectos.";
                    VarPermisosModalPopupExtender.Show();
                }
        }
        protected void BtnCancelarPopup_Click(object sender, EventArgs e)
        {
            // Only origen=List returns to the filters list; any other value, or a missing one,
            // goes to index.aspx.
            String Pantalla = Request.QueryString["origen"];
            if (Pantalla == "List")
                Response.Redirect("listados.aspx?listado=Reportesfiltros");
            else
                Response.Redirect("index.aspx");
        }
        #endregion
    }
}

/*
 * Edits one report definition record through a form. On first load it checks the
 * "ReportesConsultar" permission and, if granted, fills the text boxes from the record named by
 * the Id query value, unless the registro value is "IdNuevo". When the check returns "0" or
 * "Error", a popup asks for another user's credentials; a successful confirmation is stored in
 * ViewState["Autorizado"], which later checks accept in place of the session user's permission.
 * Saving rechecks permission, inserts or updates the record, logs the action and redirects to the
 * reports listing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace BririRen.galnorel.sistema
{
    public partial class reportes : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the latest result of ValidaPermiso or Confirmar; it is not kept across postbacks,
        /// so each handler sets it again before reading it.
        /// </summary>
        private string Permiso;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Filling only on the first request keeps postbacks from overwriting what the user
            // typed before saving.
            if (!IsPostBack) RegistroLlenar();

        }

        protected void RegistroLlenar()
        {
            clases.clsAutorizacion autorizacion = new clases.clsAutorizacion();
            Permiso = autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ReportesConsultar");
            // ViewState["Autorizado"] is set only by BtnAceptarPopup_Click, so after a popup
            // approval the record loads even though the session user still lacks the permission.
            if ((Permiso == "0" || Permiso == "Error") && ViewState["Autorizado"] == null)
            {
                VarPermisosModalPopupExtender.Show();
                return;
            }

            // A missing registro value is null, which is not equal to "IdNuevo", so the record
            // load runs in that case too.
            if (Request.QueryString.Get("registro") != "IdNuevo")
            {
                clases.clsReportes Datos = new clases.clsReportes();
                DataTable Reporte = Datos.Seleccionar(Request.QueryString.Get("Id"));
                // Only the first row is read; an empty result throws here.
                TxtCategoria.Text = Reporte.Rows[0]["Categoria"].ToString();
                TxtNombre.Text = Reporte.Rows[0]["Nombre"].ToString();
                TxtArchivo.Text = Reporte.Rows[0]["Archivo"].ToString();
                TxtTablas.Text = Reporte.Rows[0]["Tablas"].ToString();
                TxtCondiciones.Text = Reporte.Rows[0]["Condiciones"].ToString();
                TxtAgrupado.Text = Reporte.Rows[0]["Agrupado"].ToString();
                TxtNivelSeguridad.Text = Reporte.Rows[0]["NivelSeguridad"].ToString();
                TxtSubReporte.Text = Reporte.Rows[0]["SubReporte"].ToString();
                TxtUnionReporte.Text = Reporte.Rows[0]["UnionReporte"].ToString();
            }
        }

        protected void RegistroNuevo()
        {
            clases.clsAutorizacion autorizacion = new clases.clsAutorizacion();
            Permiso = autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ReportesConsultar");
            if (Permiso == "0" || Permiso == "Error")
                VarPermisosModalPopupExtender.Show();

            int NivelSeguridad;
            // TryParse leaves 0 when the text is not an integer, so "abc" is stored as
            // NivelSeguridad 0.
            int.TryParse(TxtNivelSeguridad.Text, out NivelSeguridad);
            // Builds the column list and VALUES clause passed to Agregar; each text value has its
            // single quotes doubled, so O'Brien becomes O''Brien inside the literal.
            string Consulta = "(Categoria,Nombre,Archivo,Tablas,Condiciones,Agrupado,NivelSeguridad,SubReporte,UnionReporte) VALUES ('" + TxtCategoria.Text.Replace("'", "''") + "','" + TxtNombre.Text.Replace("'", "''") + "','" + TxtArchivo.Text.Replace("'", "''") + "','" + TxtTablas.Text.Replace("'", "''") + "','" + TxtCondiciones.Text.Replace("'", "''") + "','" + TxtAgrupado.Text.Replace("'", "''") + "'," + NivelSeguridad.ToString() + ",'" + TxtSubReporte.Text.Replace("'", "''") + "','" + TxtUnionReporte.Text.Replace("'", "''") + "')";
            clases.clsReportes Datos = new clases.clsReportes();
            clases.clsRegistroActividades Registro = new clases.clsRegistroActividades();
            clases.clsAccesoDatos Acceso = new clases.clsAccesoDatos();
            Datos.Agregar(Consulta);

            // The new Id is taken as the highest Id in the table named by Session Rfc plus
            // Sucursal plus "Reportes", so this must run after Agregar for the new row to be the
            // one returned; the SQL that Datos ran is logged with it.
            Registro.Agregar(Acceso.DatoTablas("SELECT TOP 1 Id FROM " + Session["Rfc"] + Session["Sucursal"] + "Reportes ORDER BY Id DESC"), "Reportes", "Agregar", Session["Usuario"].ToString(), Datos.ConsultaSQL());

        }

        protected void RegistroGuardar()
        {
            int NivelSeguridad;
            int.TryParse(TxtNivelSeguridad.Text, out NivelSeguridad);
            int Id;
            // A missing or non-numeric Id gives 0, so the condition becomes Id=0.
            int.TryParse(Request.QueryString.Get("Id"), out Id);
            // SET list for Modificar, quoting text the same way as RegistroNuevo.
            string Consulta = "Categoria='" + TxtCategoria.Text.Replace("'", "''") + "',Nombre='" + TxtNombre.Text.Replace("'", "''") + "',Archivo='" + TxtArchivo.Text.Replace("'", "''") + "',Tablas='" + TxtTablas.Text.Replace("'", "''") + "',Condiciones='" + TxtCondiciones.Text.Replace("'", "''") + "',Agrupado='" + TxtAgrupado.Text.Replace("'", "''") + "',NivelSeguridad=" + NivelSeguridad.ToString() + ",SubReporte='" + TxtSubReporte.Text.Replace("'", "''") + "',UnionReporte='" + TxtUnionReporte.Text.Replace("'", "''") + "'";
            string Condicion = "Id=" + Id.ToString();
            clases.clsReportes Datos = new clases.clsReportes();
            clases.clsRegistroActividades Registro = new clases.clsRegistroActividades();

            Datos.Modificar(Consulta, Condicion);

            // Logs the raw query Id, not the parsed one.
            Registro.Agregar(Request.QueryString.Get("Id").ToString(), "Reportes", "Modificar", Session["Usuario"].ToString(), Datos.ConsultaSQL());
        }

        protected bool RegistroValidar()
        {
            // Clears any earlier export message before the check.
            LblError.Text = "";
            clases.clsAutorizacion autorizacion = new clases.clsAutorizacion();
            Permiso = autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ReportesConsultar");
            if ((Permiso == "0" || Permiso == "Error") && ViewState["Autorizado"] == null)
            {
                VarPermisosModalPopupExtender.Show();
                return false;
            }
            return true;
        }

        protected void BtnAceptarPopup_Click(object sender, EventArgs e)
        {
            clases.clsAutorizacion autorizacion = new clases.clsAutorizacion();
            string Usuario = TxtUsuarioPopup.Text;
            string Contra = TxtContrasenaPopup.Text;
            Permiso = autorizacion.Confirmar(Usuario, Contra, Session["IdEmpresa"].ToString(), "ReportesConsultar");
            // "0" and "Error" from Confirmar get different messages, and the popup is shown again
            // so the user can retry.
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
                // Any other result counts as approval and is kept in ViewState so it lasts through
                // later postbacks; the form is filled here because Page_Load skips filling on
                // postbacks.
                ViewState["Autorizado"] = Permiso;
                RegistroLlenar();
            }

        }

        protected void BtnCancelarPopup_Click(object sender, EventArgs e)
        {
            // An origen of "List" returns to the reports listing; any other value, or none, goes
            // to index.aspx.
            string Pagina = Request.QueryString["origen"];
            if (Pagina == "List")
                Response.Redirect("listados.aspx?listado=Reportes");
            else
                Response.Redirect("index.aspx");
        }

        protected void LnkGuardar_Click(object sender, EventArgs e)
        {
            if (RegistroValidar())
            {
                // Calling ToString on a missing registro value throws, so saving relies on the
                // query string carrying it.
                if (Request.QueryString.Get("registro").ToString() == "IdNuevo")
                    RegistroNuevo();
                else
                    RegistroGuardar();

                // The redirect runs only after the insert or update and its log entry finish.
                Response.Redirect("listados.aspx?listado=Reportes");
            }
        }

        protected void LnkCancelar_Click(object sender, EventArgs e)
        {
            Response.Redirect("listados.aspx?listado=Reportes");
        }

        protected void LnkExportar_Click(object sender, EventArgs e)
        {
            if (!RegistroValidar()) return;
            string Error = "";
            clases.clsExportarDatos Exportar = new clases.clsExportarDatos();
            // Exports the "reportes" data for the current Id; whatever text Exportar returns in
            // Error is shown in LblError.
            Exportar.Exportar(out Error, "reportes", Request.QueryString.Get("Id"), "");
            LblError.Text = Error;

        }
    }
}

/*
 * Loads an Excel, XML or zip file into a table, restores or exports tables, and runs typed update
 * and select statements; the mode is chosen by the tabla query parameter. On the first request
 * Page_Load shows or hides rows for that mode. On any request that carries a file with an accepted
 * extension, it saves the file under arc and records its name in TxtNombreArchivo and its
 * extension in VarExtension. BtnImportarDatos_Click reads those two stored values, not the upload
 * itself. Because Page_Load runs before click events, a file chosen in the same postback is
 * already saved when the button handler runs. The restore branches and the statement runner check
 * the EmpresasModificar permission first.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using BririRen.galnorel.sistema.clases;
namespace BririRen.galnorel.sistema
{
    public class importarexcel : System.Web.UI.Page
    {
        protected Label LblError;
        protected Label LblInfo;
        protected Label LblExito;
        protected Label LblAlerta;
        protected LinkButton LnkCancelar;
        protected Table Table1;
        protected TableRow CellArchivo;
        protected FileUpload SubirArchivo;
        protected TableRow CellNombreArchivo;
        protected TextBox TxtNombreArchivo;
        protected TableRow CellNombreHoja;
        protected TextBox TxtNombreHoja;
        protected TableRow CellNombreTabla;
        protected TextBox TxtNombreTabla;
        protected TableRow CellListaTablas;
        protected DropDownList CmbListaTablas;
        protected TableRow CellTxtId;
        protected TextBox TxtLimite1;
        protected TextBox TxtLimite2;
        protected CheckBox ChkEliminarAnteriores;
        protected Button BtnImportarDatos;
        protected Table TblInstrucciones;
        protected TextBox TxtActualizacion;
        protected TextBox TxtSeleccion;
        protected Button BtnEjecutarInstruccion;
        protected HiddenField VarIdAgregado;
        protected HiddenField VarExtension;
        protected Label Label1;
        protected GridView Grilla;

        //Carga la pagina y carga automaticamente la tabla a la que se le importara el archivo
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                string NomTabla;
                // tabla names both the target table and the sheet. The values importartodo,
                // exportartablas and importartablas switch the page into its other modes.
                NomTabla = Request.QueryString["tabla"];
                VarIdAgregado.Value = Request.QueryString["id"];
                TxtNombreHoja.Text = NomTabla;
                TxtNombreTabla.Text = NomTabla;
                // The table name comes from the query string, so it is HTML-encoded before it goes
                // into the label.
                LblInfo.Text = "Indique el archivo de excel o xml que contiene los datos para la tabla: " + HttpUtility.HtmlEncode(TxtNombreTabla.Text);
                if (NomTabla == "importartodo")
                {
                    CellNombreHoja.Visible = false;
                    CellNombreTabla.Visible = false;
                    TblInstrucciones.Visible = false;
                    ChkEliminarAnteriores.Visible = false;
                    CellListaTablas.Visible = false;
                    LblInfo.Text = "Indique el archivo zip con el respaldo de datos." + "<br/>" + "*Este proceso puede tardar varios minutos.";
                }
                if (NomTabla == "exportartablas" || NomTabla == "importartablas") {
                    clsAccesoDatos Acceso = new clsAccesoDatos();
                    // Lists only tables whose names contain the session Rfc followed by the
                    // sucursal value, with quotes in those values doubled inside the LIKE pattern.
                    // The CAST cuts each name to 50 characters.
                    string Consulta = "SELECT CAST(table_name AS VARCHAR(50)) AS NombreTabla FROM INFORMATION_SCHEMA.TABLES WHERE table_name LIKE '%" + Convert.ToString(Session["Rfc"]).Replace("'", "''") + Convert.ToString(Session["sucursal"]).Replace("'", "''") + "%'";

                    CellNombreHoja.Visible = false;
                    CellNombreTabla.Visible = false;
                    TblInstrucciones.Visible = false;
                    ChkEliminarAnteriores.Visible = false;
                    // Export needs no upload, so the file rows are hidden and the limit row is
                    // shown. The button is relabelled, and BtnImportarDatos_Click branches on
                    // tabla to export instead.
                    if (NomTabla == "exportartablas") {
                        CellArchivo.Visible = false;
                        CellNombreArchivo.Visible = false;
                        CellTxtId.Visible = true;
                        BtnImportarDatos.Text = "Exportar";
                    }
                    // Each item uses the table name as both its text and its value.
                    CmbListaTablas.DataSource = Acceso.RegistroConsultado(Consulta);
                    CmbListaTablas.DataTextField = "NombreTabla";
                    CmbListaTablas.DataValueField = "NombreTabla";
                    CmbListaTablas.DataBind();
                }
            }

            //Solo se guardan los archivos que el importador lee: excel, xml o zip
            if (SubirArchivo.HasFile && Array.IndexOf(new string[] { ".xls", ".xlsx", ".xml", ".zip" }, System.IO.Path.GetExtension(SubirArchivo.FileName).ToLower()) >= 0)
            {
                //Obtiene el nombre y la ruta del archivo a copiar
                string CopiarArchivo = System.Web.HttpContext.Current.Server.MapPath("arc\\" + System.IO.Path.GetFileName(SubirArchivo.FileName.Replace('\\', '/')));
                //Guarda la extencion del archivo
                VarExtension.Value = System.IO.Path.GetExtension(SubirArchivo.FileName);

                //Aqui se guarda el archivo con la ruta que anteriormente se asigno 
                SubirArchivo.SaveAs(CopiarArchivo);
                //Muestra el el textbox el nombre del archivo
                TxtNombreArchivo.Text = System.IO.Path.GetFileName(SubirArchivo.FileName.Replace('\\', '/'));
                // A stored file of an accepted type clears any earlier error. Files with other
                // extensions are ignored without a message, so TxtNombreArchivo keeps its previous
                // value.
                LblError.Text = "";
            }
        }

        //Metodo que manda a llamar las diferentes clases para importar los archivos xls 2003, 2007, 2010 o xml segun sea el caso
        protected void BtnImportarDatos_Click(object sender, System.EventArgs e)
        {
            // Error and Exito collect the outcome of whichever branch runs. At the end Error is
            // HTML-encoded but Exito is written as is, because it contains a <br> tag.
            string Error = "";
            string Exito = "";
            clsImportarExcel Importador = new clsImportarExcel();
            clsAccesoDatos AccDatos = new clsAccesoDatos();
            string TablaImportar = Request.QueryString["tabla"];
            if (TablaImportar == "importartodo")
            {
                clsAutorizacion Autorizacion = new clsAutorizacion();
                // ToString is called directly on the session values, so a missing Usuario or
                // IdEmpresa throws before the check. Results 1 and 2 both allow the action.
                string ValidaPermiso = Autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "EmpresasModificar");
                if (ValidaPermiso == "1" || ValidaPermiso == "2")
                {
                    // The extension is the one stored when the file was uploaded. Only .zip in all
                    // lower or all upper case passes, so .Zip is rejected.
                    if (VarExtension.Value == ".zip" || VarExtension.Value == ".ZIP")
                        Error = Importador.ImportarTodo(System.IO.Path.GetFileName(TxtNombreArchivo.Text.Replace('\\', '/')));
                    else
                        Error = "El archivo no contiene la extencion zip";
                    if (Error == "") Exito = "Proceso de recuperación exitoso.";
                }
                else Error = "No tiene permisos para realizar esta accion.";
            }
            else if (TablaImportar == "exportartablas")
            {
                clsExportarDatos Exportador = new clsExportarDatos();
                // Exports the selected table, passing both limit texts as typed. The Error it
                // returns is what the page reports.
                Exportador.ExportarTablas(out Error, CmbListaTablas.SelectedValue, TxtLimite1.Text, TxtLimite2.Text);
            }
            else if (TablaImportar == "importartablas")
            {
                // Same permission and extension checks as importartodo, but only the table chosen
                // in CmbListaTablas is restored.
                clsAutorizacion Autorizacion = new clsAutorizacion();
                string ValidaPermiso = Autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "EmpresasModificar");
                if (ValidaPermiso == "1" || ValidaPermiso == "2")
                {
                    if (VarExtension.Value == ".zip" || VarExtension.Value == ".ZIP")
                        Error = Importador.ImportarTablas(System.IO.Path.GetFileName(TxtNombreArchivo.Text.Replace('\\', '/')), CmbListaTablas.SelectedValue);
                    else
                        Error = "El archivo no contiene la extencion zip";
                    if (Error == "") Exito = "Proceso de recuperación exitoso.";
                }
                else Error = "No tiene permisos para realizar esta accion.";
            }
            else
            {
                // Backslashes are turned into slashes before GetFileName, so only the last path
                // part reaches the importer, e.g. C:\datos\x.xls becomes x.xls.
                if (TxtNombreArchivo.Text == "") Error = "No indicaste un archivo para importar los datos";
                    else Error = Importador.Importar(System.IO.Path.GetFileName(TxtNombreArchivo.Text.Replace('\\', '/')), VarExtension.Value, TxtNombreHoja.Text, TxtNombreTabla.Text, ChkEliminarAnteriores.Checked, VarIdAgregado.Value, "");
                // The name is cleared in every case, so a retry needs the file to be uploaded
                // again.
                TxtNombreArchivo.Text = "";
                if (Error != "")
                {
                    // On failure the grid shows the table's fields. ListarCampos writes its own
                    // result into Error through the out parameter, and the .xls hint is appended
                    // after that.
                    Grilla.DataSource = Importador.ListarCampos(out Error, TxtNombreTabla.Text);
                    Grilla.DataBind();
                    Error = Error + " Compruebe que el formato del archivo sea (.xls)";
                }
                else
                {
                    // ListarDatos also writes Error through its out parameter. The success text
                    // says the grid holds the last 100 rows added.
                    Grilla.DataSource = Importador.ListarDatos(out Error, TxtNombreTabla.Text);
                    Grilla.DataBind();                    
                    Exito = "Proceso exitoso, se muestran los ultimos 100 registros ingresados" + "<br>" + "Ha finalizado el proceso de importacion.";
                }
            }

            LblError.Text = HttpUtility.HtmlEncode(Error);
            LblExito.Text = Exito;
        }

        //Metodo que ejecuta instrucciones de actualizacion de datos o seleccion de datos
        protected void BtnEjecutarInstruccion_Click(object sender, EventArgs e)
        {
            clsAccesoDatos AccDatos = new clsAccesoDatos();
            clsAutorizacion Autorizacion = new clsAutorizacion();
            // Both boxes run only when the permission check returns 1 or 2. Otherwise the message
            // is shown and nothing is executed.
            string ValidaPermiso = Autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "EmpresasModificar");
            if (ValidaPermiso != "1" && ValidaPermiso != "2") { LblError.Text = "No tiene permisos para realizar esta accion."; return; }
            string Actualizar = TxtActualizacion.Text;
            string Mostrar = TxtSeleccion.Text;
            // Every occurrence of Tabla., dot included, is replaced with Rfc plus Sucursal. For
            // example, with Rfc ABC and Sucursal 01, SELECT * FROM Tabla.Clientes becomes SELECT *
            // FROM ABC01Clientes.
            Actualizar = Actualizar.Replace("Tabla.", Session["Rfc"].ToString() + Session["Sucursal"].ToString());
            Mostrar = Mostrar.Replace("Tabla.", Session["Rfc"].ToString() + Session["Sucursal"].ToString());
            try
            {
                // bd=general sends both statements to the methods ending in 2, and any other value
                // sends them to the plain ones.
                string TipoBase = Request.QueryString["bd"];
                // The update runs first and the select second, and either box can be left empty to
                // skip it.
                if (Actualizar != "")
                {
                    if (TipoBase == "general")
                        AccDatos.RegistroModificado2(Actualizar, "");
                    else
                        AccDatos.RegistroModificado(Actualizar, "");
                }
                if (Mostrar != "")
                {
                    if (TipoBase == "general")
                        Grilla.DataSource = AccDatos.RegistroConsultado2(Mostrar);
                    else
                        Grilla.DataSource = AccDatos.RegistroConsultado(Mostrar);
                    Grilla.DataBind();
                }
            }
            catch (Exception ex)
            {
                // An exception from either statement ends up here and is shown as its message
                // followed by a fixed note.
                LblError.Text = ex.Message + " No se pudo ejecutar la instrucción.";
            }
        }
    }
}

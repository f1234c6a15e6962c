/*
 * Maintains print-format settings: either one document format record (document, format, file) or a
 * grid of ticket layout rows filtered by the form name passed in the query string. The query
 * string parameters Id, Formato, Nuevo and Condicion are read again in each handler that needs
 * them, because the fields IdRecibe, TipoFormato and Nuevo do not survive between requests. The
 * ticket filter is kept in Condicion across postbacks, so saving, deleting and adding rows rebind
 * the grid with the same filter. Grid commands copy a row's Id into VarId, which the edit panel,
 * the delete confirmation and the save handler then act on.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using BririRen.galnorel.sistema.clases;
using System.Data.OleDb;

namespace BririRen.galnorel.sistema
{
    public class formatoimpresion : System.Web.UI.Page
    {
        protected Panel PnLitGrilla;
        protected Table Table3;
        protected DropDownList CmbBuscar;
        protected TextBox TxtBuscar;
        protected ImageButton BtnBuscar;
        protected Label LblError;
        protected Label LblInfo;
        protected Label LblExito;
        protected Label LblAlerta;
        protected LinkButton LnkExportar;
        protected LinkButton LnkCatalogos;
        protected LinkButton LinkButton1;
        protected Table TipoImpresion;
        protected TableRow TableRow1;
        protected TableCell TableCell1;
        protected TableCell TableCell2;
        protected DropDownList CmbDocumento;
        protected TableRow TableRow2;
        protected TableCell TableCell3;
        protected TableCell TableCell4;
        protected DropDownList CmbFormato;
        protected TableRow TableRow3;
        protected TableCell TableCell5;
        protected TableCell TableCell6;
        protected TextBox TxtArchivo;
        protected HiddenField VarId;

        //La condicion de busqueda queda en el estado de la pagina, que el navegador no puede alterar
        private string Condicion
        {
            // Before the first assignment this returns an empty string, because Convert.ToString
            // turns a missing view state entry into empty.
            get { return Convert.ToString(ViewState["Condicion"]); }
            set { ViewState["Condicion"] = value; }
        }
        protected HiddenField VarFormulario;
        protected HiddenField VarForma;
        protected HiddenField VarSector;
        protected HiddenField VarTipo;
        protected HiddenField VarActivado;
        protected HiddenField VarCampo;
        protected HiddenField VarAlineacion;
        protected HiddenField VarTamano;
        protected HiddenField VarRemarcado;
        protected HiddenField VarColumna;
        protected HiddenField VarFila;
        protected HiddenField VarAncho;
        protected HiddenField VarAlto;
        protected HiddenField VarRotacion;
        protected HiddenField VarComentarios;
        protected HiddenField VarAccion;
        protected Panel PnlGrillaTicket;
        protected GridView Grilla;
        protected HiddenField VarPermisos;
        /// <summary>
        /// This one extender serves both the delete confirmation panel Borrar and the edit panel
        /// PnlEdicion, and its target is switched before each Show.
        /// </summary>
        protected AjaxControlToolkit.ModalPopupExtender VarPermisosModalPopupExtender;
        protected Panel Borrar;
        protected Button BtnNo;
        protected Button BtnSi;
        protected Panel PnlEdicion;
        protected Table FormatoTicket;
        protected TextBox TxtFormulario;
        protected TextBox TxtForma;
        protected TextBox TxtSector;
        protected TextBox TxtTipo;
        protected TextBox TxtActivado;
        protected TextBox TxtCampo;
        protected TextBox TxtAlineacion;
        protected TextBox TxtTamano;
        protected TextBox TxtRemarcado;
        protected TextBox TxtColumna;
        protected TextBox TxtFila;
        protected TextBox TxtAncho;
        protected TextBox TxtAlto;
        protected TextBox TxtRotacion;
        protected TextBox TxtComentarios;
        protected LinkButton LnkGuardar;
        protected LinkButton LnkCancelar;

        /// <summary>
        /// These are copies of query string values for the current request only. Instance fields
        /// are lost between postbacks, so each handler fills them again before using them.
        /// </summary>
        private string IdRecibe;
        private string TipoFormato;
        private string Nuevo;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first request fills the page. On postbacks the handlers rebind the grid
            // themselves.
            if (!IsPostBack)
                LlenarRegistro();
        }

        //Duplica las comillas simples de un valor que se inserta en una condicion.
        private static string Escapar(string Valor)
        {
            // Null becomes empty, so a missing query parameter yields Formulario='' instead of an
            // exception. For example, O'Brien becomes O''Brien inside the quoted condition.
            return Valor == null ? "" : Valor.Replace("'", "''");
        }

        //Metodo que llena la informacion para seleccionar el registro.
        protected void LlenarRegistro()
        {
            clsAccesoDatos AccDatos = new clsAccesoDatos();
            clsDocumentos Documentos = new clsDocumentos();
            DataTable Registro = new DataTable();
            IdRecibe = Request.QueryString["Id"];
            TipoFormato = Request.QueryString["Formato"];
            Nuevo = Request.QueryString["Nuevo"];
            // The starting filter matches only the rows of the form named in Condicion. For
            // example, ?Condicion=Factura gives Formulario='Factura'. ListarPor later replaces it
            // with a version that adds a search term.
            Condicion = "Formulario='" + Escapar(Request.QueryString["Condicion"]) + "'";
            

            // When Nuevo is nuevo, nothing is loaded and the controls keep their markup defaults.
            if (Nuevo != "nuevo")
            {
                // The value ticket shows the editable grid and hides the single-record table. Any
                // other Formato value edits one formatoimpresion record chosen by Id.
                if (TipoFormato == "ticket")
                {
                    TipoImpresion.Visible = false;
                    FormatoTicket.Visible = true;
                    // LlenarFiltros runs only here, on the first load, so its items are added once
                    // and the drop-down keeps them afterwards.
                    LlenarFiltros();
                    clsFormatoImpresion FormatoImpresion = new clsFormatoImpresion();
                    Grilla.DataSource = FormatoImpresion.ListarTicket(Condicion, 0);
                    Grilla.DataBind();
                }
                else
                {
                    TipoImpresion.Visible = true;
                    FormatoTicket.Visible = false;
                    Registro = Documentos.Seleccionar(IdRecibe, "formatoimpresion");
                    // Rows[0] is read without checking the row count, so an Id that returns no
                    // rows raises an exception here.
                    CmbDocumento.SelectedValue = Registro.Rows[0]["Documento"].ToString();
                    CmbFormato.SelectedValue = Registro.Rows[0]["Formato"].ToString();
                    TxtArchivo.Text = Registro.Rows[0]["Archivo"].ToString();
                }
            }
        }

        //Metodo que guarda o modifica los datos.
        protected void LnkGuardar_Click(object sender, EventArgs e)
        {
            clsDocumentos Documentos = new clsDocumentos();
            clsFormatoImpresion ImprimirDocumentos = new clsFormatoImpresion();
            string Error = "";
            IdRecibe = Request.QueryString["Id"];
            TipoFormato = Request.QueryString["Formato"];
            Nuevo = Request.QueryString["Nuevo"];
            if (TipoFormato == "ticket")
            {
                // Formulario, Forma and Sector are the only required fields. The remaining fields
                // are passed on as the text typed.
                if (TxtFormulario.Text == "" || TxtForma.Text == "" || TxtSector.Text == "")
                    Error = "Debes llenar todos los datos para guardar un nuevo registro.";
                else
                {
                    // An empty VarId means no grid row was chosen for editing, so the fields
                    // create a new row. AccionGrilla sets VarId, and LnkNuevo_Click and a
                    // successful save clear it.
                    if (VarId.Value == "")
                    {
                        //Inserta un Nuevo formato para ticket.
                        ImprimirDocumentos.AgregarTicket(out Error, TxtFormulario.Text, TxtForma.Text, TxtSector.Text,
                            TxtTipo.Text, TxtActivado.Text, TxtCampo.Text, TxtAlineacion.Text, TxtTamano.Text, TxtRemarcado.Text,
                            TxtColumna.Text, TxtFila.Text, TxtAncho.Text, TxtAlto.Text, TxtRotacion.Text, TxtComentarios.Text);
                    }
                    else
                    {
                        //Modifica los datos seleccionados en la grilla.
                        ImprimirDocumentos.ModificarTicket(VarId.Value, TxtFormulario.Text, TxtForma.Text, TxtSector.Text,
                            TxtTipo.Text, TxtActivado.Text, TxtCampo.Text, TxtAlineacion.Text, TxtTamano.Text, TxtRemarcado.Text,
                            TxtColumna.Text, TxtFila.Text, TxtAncho.Text, TxtAlto.Text, TxtRotacion.Text, TxtComentarios.Text);
                    }
                }
                // Only the validation above or AgregarTicket can set Error. ModificarTicket takes
                // no error output here, so after an update this test finds Error still empty.
                if (Error != "")
                {
                    LblError.Text = Error;
                }
                else
                {
                    // Rebinding with the stored Condicion keeps the current search filter. The
                    // form is then reset to the same defaults LnkNuevo_Click uses (Activado 1,
                    // numeric fields 0), and VarId is cleared so the next save inserts.
                    Grilla.DataSource = ImprimirDocumentos.ListarTicket(Condicion, 0);
                    Grilla.DataBind();
                    TxtFormulario.Text = "";
                    TxtForma.Text = "";
                    TxtSector.Text = "";
                    TxtTipo.Text = "";
                    TxtActivado.Text = "1";
                    TxtCampo.Text = "";
                    TxtAlineacion.Text = "0";
                    TxtTamano.Text = "0";
                    TxtRemarcado.Text = "0";
                    TxtColumna.Text = "0";
                    TxtFila.Text = "0";
                    TxtAncho.Text = "0";
                    TxtAlto.Text = "0";
                    TxtRotacion.Text = "";
                    TxtComentarios.Text = "";
                    LblExito.Text = "Se guardo la informacion correctamente.";
                    VarId.Value = "";
                }
            }
            else
            {
                // The non-ticket path updates the single record named by Id. On success it leaves
                // for the format listing; on failure the page stays and shows the message.
                Documentos.ModificarFormatosImpresion(out Error, CmbDocumento.SelectedValue, CmbFormato.SelectedValue, TxtArchivo.Text,
                    "formatoimpresion", IdRecibe);

                if (Error != "")
                {
                    LblError.Text = Error;
                }
                else
                    Response.Redirect("listados.aspx?listado=Formatoimpresion");
            }
        }

        //Metodo que regresa a la pagina anterior.
        protected void BtnCancelar_Click(object sender, EventArgs e)
        {
            // Returns to the listing that matches the kind of format being edited: ticket goes to
            // Formatoticket, anything else to Formatoimpresion.
            TipoFormato = Request.QueryString["Formato"];
            if (TipoFormato != "ticket")
                Response.Redirect("listados.aspx?listado=Formatoimpresion");
            else
                Response.Redirect("listados.aspx?listado=Formatoticket");
        }

        //Metodo que se usa cuando se selecciona editar o borrar 
        protected void AccionGrilla(object sender, GridViewCommandEventArgs e)
        {
            //Obtiene el indice de la fila seleccionada
            int row = Convert.ToInt32(e.CommandArgument);
            //Asigna los elementos del row con el numero seleccionado
            GridViewRow grow = Grilla.Rows[row];        
            // Cell 0 of the row carries the record Id. It is stored in VarId so that the delete
            // confirmation, the edit panel and LnkGuardar_Click act on this row in later
            // postbacks.
            VarId.Value = grow.Cells[0].Text;

            // Guarda saves the values typed directly into the row's template text boxes, passing
            // them through the hidden fields. It opens no panel and does not rebind the grid.
            if (e.CommandName == "Guarda")
            {
                // Each lookup expects a TextBox with this id in the row template. If one is
                // missing, FindControl gives null and reading Text throws.
                VarFormulario.Value = ((TextBox)grow.FindControl("TxtFormulario")).Text;
                VarForma.Value = ((TextBox)grow.FindControl("TxtForma")).Text;
                VarSector.Value = ((TextBox)grow.FindControl("TxtSector")).Text;
                VarTipo.Value = ((TextBox)grow.FindControl("TxtTipo")).Text;
                VarActivado.Value = ((TextBox)grow.FindControl("TxtActivado")).Text;
                VarCampo.Value = ((TextBox)grow.FindControl("TxtCampo")).Text;
                VarAlineacion.Value = ((TextBox)grow.FindControl("TxtAlineacion")).Text;
                VarTamano.Value = ((TextBox)grow.FindControl("TxtTamano")).Text;
                VarRemarcado.Value = ((TextBox)grow.FindControl("TxtRemarcado")).Text;
                VarColumna.Value = ((TextBox)grow.FindControl("TxtColumna")).Text;
                VarFila.Value = ((TextBox)grow.FindControl("TxtFila")).Text;
                VarAncho.Value = ((TextBox)grow.FindControl("TxtAncho")).Text;
                VarAlto.Value = ((TextBox)grow.FindControl("TxtAlto")).Text;
                VarRotacion.Value = ((TextBox)grow.FindControl("TxtRotacion")).Text;
                VarComentarios.Value = ((TextBox)grow.FindControl("TxtComentarios")).Text;

                clsFormatoImpresion ImprimirDocumentos = new clsFormatoImpresion();
                ImprimirDocumentos.ModificarTicket(VarId.Value, VarFormulario.Value, VarForma.Value, VarSector.Value, VarTipo.Value, VarActivado.Value, VarCampo.Value, 
                    VarAlineacion.Value, VarTamano.Value, VarRemarcado.Value, VarColumna.Value, VarFila.Value, VarAncho.Value, VarAlto.Value, VarRotacion.Value, VarComentarios.Value);
                LblExito.Text = "Se guardo la informacion correctamente.";
            }
            else if (e.CommandName == "Borra")
            {
                //- Si selecciono borrar la grilla me salta un mensaje de pregunta para borrar o cancelar
                VarPermisosModalPopupExtender.PopupControlID = "Borrar";
                // Show only opens the confirmation. The delete itself runs in BtnSi_CLick, using
                // the VarId set above.
                VarPermisosModalPopupExtender.Show();
            }
            else if (e.CommandName == "Edita")
            {
                //Muestra el listado seleccionado por ID en pantalla
                clsFormatoImpresion ImprimirDocumentos = new clsFormatoImpresion();
                // The edit panel is filled from a fresh database read rather than from the grid
                // cells. Because VarId stays set, the next save updates this row.
                DataTable Registro = ImprimirDocumentos.SeleccionarTicket(VarId.Value);
                TxtFormulario.Text = Registro.Rows[0]["Formulario"].ToString();
                TxtForma.Text = Registro.Rows[0]["Forma"].ToString();
                TxtSector.Text = Registro.Rows[0]["Sector"].ToString();
                TxtTipo.Text = Registro.Rows[0]["Tipo"].ToString();
                TxtActivado.Text = Registro.Rows[0]["Activado"].ToString();
                TxtCampo.Text = Registro.Rows[0]["Campo"].ToString();
                TxtAlineacion.Text = Registro.Rows[0]["Alineacion"].ToString();
                TxtTamano.Text = Registro.Rows[0]["Tamano"].ToString();
                TxtRemarcado.Text = Registro.Rows[0]["Remarcado"].ToString();
                TxtColumna.Text = Registro.Rows[0]["Columna"].ToString();
                TxtFila.Text = Registro.Rows[0]["Fila"].ToString();
                TxtAncho.Text = Registro.Rows[0]["Ancho"].ToString();
                TxtAlto.Text = Registro.Rows[0]["Alto"].ToString();
                TxtRotacion.Text = Registro.Rows[0]["Rotacion"].ToString();
                TxtComentarios.Text = Registro.Rows[0]["Comentarios"].ToString();

                // PopupControlID must be set before Show, since the extender may still point at
                // Borrar from an earlier delete request.
                VarPermisosModalPopupExtender.PopupControlID = "PnlEdicion";
                VarPermisosModalPopupExtender.Show();
            }
        }

        protected void LlenarFiltros()
        {
            // Each item is inserted at index 0, so the final order is the reverse of these calls.
            // The list reads Formulario, Campo, Tipo, Forma, Sector, with Formulario first and
            // selected by default.
            CmbBuscar.Items.Insert(0, new ListItem("Sector", "Sector"));
            CmbBuscar.Items.Insert(0, new ListItem("Forma", "Forma"));
            CmbBuscar.Items.Insert(0, new ListItem("Tipo", "Tipo"));
            CmbBuscar.Items.Insert(0, new ListItem("Campo", "Campo"));
            CmbBuscar.Items.Insert(0, new ListItem("Formulario", "Formulario"));
        }

        protected void BuscarPor(Object sender, EventArgs e)
        {
            ListarPor();
        }
        protected void ListarPor()
        {
            // The selected item value becomes the column name, while the search text and form name
            // are quoted. For example, Campo with text tot gives Campo LIKE '%tot%' AND
            // Formulario='Factura'. An empty text gives LIKE '%%', which matches every non-null
            // value of that column for the form. The result is kept in Condicion so later
            // refreshes reuse it.
            Condicion = CmbBuscar.SelectedValue + " LIKE '%" + Escapar(TxtBuscar.Text) + "%' AND Formulario='" + Escapar(Request.QueryString["Condicion"]) + "'";
            if (TxtBuscar.Text == "")
                CrearLista(Condicion, "");
            else
                CrearLista(Condicion, CmbBuscar.SelectedValue);
        }

        //Metodo que crea la lista seleccionada.
        protected void CrearLista(string Condiciones, string OrdenarPor)
        {
            clsFormatoImpresion ImprimirDocumentos = new clsFormatoImpresion();
            Grilla.DataSource = ImprimirDocumentos.ListarTicket(Condiciones, 0);
            Grilla.DataBind();
            // LblAlerta is written only when the filter matches no rows.
            if (Grilla.Rows.Count == 0) LblAlerta.Text = "No se encontraron resultados";
        }

        //Metodo que borra el registro seleccionado!!!
        protected void BtnSi_CLick(object sender, EventArgs e)
        {
            clsFormatoImpresion ImprimirDocumentos = new clsFormatoImpresion();
            // Deletes the row whose Id AccionGrilla stored in VarId, then rebinds the grid with
            // the current filter.
            ImprimirDocumentos.EliminarTicket(VarId.Value);
            Grilla.DataSource = ImprimirDocumentos.ListarTicket(Condicion, 0);
            Grilla.DataBind();
        }

        //Metodo que limpia el texto para guardar un nuevo registro.
        protected void LnkNuevo_Click(object sender, EventArgs e)
        {
            clsFormatoImpresion ImprimirDocumentos = new clsFormatoImpresion();
            // Rebinding first keeps the grid filled behind the popup. Formulario and Forma are
            // prefilled from the query string parameters Condicion and Formato.
            Grilla.DataSource = ImprimirDocumentos.ListarTicket(Condicion, 0);
            Grilla.DataBind();
            TxtFormulario.Text = Request.QueryString["Condicion"];
            TxtForma.Text = Request.QueryString["Formato"];
            TxtSector.Text = "";
            TxtTipo.Text = "";
            TxtActivado.Text = "1";
            TxtCampo.Text = "";
            TxtAlineacion.Text = "0";
            TxtTamano.Text = "0";
            TxtRemarcado.Text = "0";
            TxtColumna.Text = "0";
            TxtFila.Text = "0";
            TxtAncho.Text = "0";
            TxtAlto.Text = "0";
            TxtRotacion.Text = "";
            TxtComentarios.Text = "";
            // Clearing VarId makes the next LnkGuardar_Click insert instead of update.
            VarId.Value = "";
            VarPermisosModalPopupExtender.PopupControlID = "PnlEdicion";
            VarPermisosModalPopupExtender.Show();
        }

        //Metodo que exporta los datos.
        protected void BtnDescargar_Click(object sender, EventArgs e)
        {
            clsExportarDatos ExportarDatos = new clsExportarDatos();
            string Error = "";
            string Forma = Request.QueryString["Formato"];
            string Formulario = Request.QueryString["Condicion"];
            // The export is limited to formatoticket rows whose Formulario and Forma match the
            // query string values, with quotes doubled.
            ExportarDatos.Exportar(out Error, "formatoticket", "", "Formulario='" + Escapar(Formulario) + "' AND Forma='" + Escapar(Forma) + "'");
        }
    }
}

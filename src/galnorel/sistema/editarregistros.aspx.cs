/*
 * Lets a user pick a catalog table, pick some of its columns, and then edit the last picked column
 * row by row in a grid, saving each value with an UPDATE on that row's Id. Choosing a table checks
 * the user's Modificar permission and lists the table's columns; each picked column goes into the
 * static Campos slots and is shown in GrillaCampos. BtnListar stores the table and editable column
 * in view state and builds Grilla with an Id column, read-only columns, a TextBox column and a
 * save-button column. The hidden VarFila field carries the row to save from the browser to
 * Guardar. A popup lets a user who holds the permission authorize the table for this page through
 * ViewState["Autorizado"].
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BririRen.galnorel.sistema.clases;
using System.Data;
using System.Data.SqlClient;


namespace BririRen.galnorel.sistema
{
    public partial class editarregistros : System.Web.UI.Page
    {
        /// <summary>
        /// Slots for the picked column names: null means free, and an empty string means picked and
        /// then removed. Being static, the array is one copy shared by every request and every user
        /// of the application, not kept per page or per session.
        /// </summary>
        static string[] Campos = new string[30];
        /// <summary>
        /// Instruccion and Permiso last for one request only, since each request gets a new page
        /// object; Permiso must be set earlier in the same request before CargarCampos reads it.
        /// </summary>
        private string Instruccion;
        private string Permiso;

        //La tabla y el campo a modificar quedan en el estado de la pagina, que el navegador no puede alterar
        private string TablaModificar
        {
            // Set only in BtnListar_Click; Guardar and ListarGrilla read it, so they keep working
            // on the table that was listed even if CmbTablas changes later. Before the first
            // listing it reads as an empty string.
            get { return Convert.ToString(ViewState["TablaModificar"]); }
            set { ViewState["TablaModificar"] = value; }
        }
        private string CampoModificar
        {
            get { return Convert.ToString(ViewState["CampoModificar"]); }
            set { ViewState["CampoModificar"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // On the first request the catalog comes from the Listado query value and is handled
            // as if the user had chosen it, which checks the permission and loads its columns.
            if (!IsPostBack)
            {
                LblInfo.Text = "*Selecciona el catalogo y los campos que deseas modificar.<br /> En la ultima posición el campo para modificar.";
                CmbTablas.SelectedValue = Request.QueryString["Listado"];
                CmbTablas_OnTextChanged(sender, e);

                // Clears the shared slots so a fresh visit starts with no picked columns.
                for (int i = 0; i < 30; i++)
                    Campos[i] = null;
            }
            else
            {
                // The template fields added in code keep their header text across postbacks but
                // lose their templates, so the cells come back empty. This puts a TextBox and a
                // save button with the same IDs back into the last two cells of each row; the
                // posted text then loads into the TextBox, and Guardar can find it by ID.
                for (int i = 0; i < Grilla.Rows.Count; i++)
                {
                    TextBox Text = new TextBox();
                    // The ID must equal "Txt" plus the column header, the same name
                    // GridViewItemTemplate gives the TextBox and Guardar searches for.
                    Text.ID = string.Format("Txt{0}", Grilla.Columns[Grilla.Columns.Count - 2].HeaderText);
                    Text.Attributes.Add("onFocus", "this.select()");
                    Text.Attributes.Add("onkeydown", "GuardarDato(event)");
                    Text.EnableViewState = true;
                    Grilla.Rows[i].Cells[Grilla.Columns.Count - 2].Controls.Add(Text);

                    ImageButton ImgButton = new ImageButton();
                    ImgButton.ID = string.Format("Btn{0}", Grilla.Columns[Grilla.Columns.Count - 1].HeaderText);
                    ImgButton.ImageUrl = "../imagenes/guardar.png";
                    ImgButton.CommandName = "Guardar";
                    ImgButton.EnableViewState = true;
                    ImgButton.AlternateText = "Guardar";
                    Grilla.Rows[i].Cells[Grilla.Columns.Count - 1].Controls.Add(ImgButton);
                }
            }
        }

        /// <summary>
        /// Fills the column picker and the filter picker from INFORMATION_SCHEMA for the table
        /// named "[Tabla]" followed by the chosen catalog, leaving out Id and FechaModificacion,
        /// sorted by name. With no catalog chosen, or when Permiso is "0" or "Error", both lists
        /// hold only their placeholder item.
        /// </summary>
        protected void CargarCampos()
        {
            clsAccesoDatos Datos = new clsAccesoDatos();

            if (CmbTablas.SelectedValue != "Selecciona un catalogo")
            {
                if (Permiso != "0" && Permiso != "Error")
                {
                    Instruccion = "SELECT CAST(COLUMN_NAME AS VARCHAR(50)) AS Columnas FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '[Tabla]" + CmbTablas.SelectedValue + "' AND CAST(COLUMN_NAME AS VARCHAR(50)) <> 'Id' AND CAST(COLUMN_NAME AS VARCHAR(50)) <> 'FechaModificacion' ORDER BY CAST(COLUMN_NAME AS VARCHAR(50)) ASC";
                    CmbCampos.DataSource = Datos.RegistroConsultado(Instruccion);
                    CmbCampos.DataTextField = "Columnas";
                    CmbCampos.DataValueField = "Columnas";
                    CmbCampos.DataBind();
                    // The "-" value marks the placeholder, which CmbCampos_OnTextChanged ignores.
                    CmbCampos.Items.Insert(0, new ListItem("Selecciona un campo", "-"));

                    CmbFiltro.DataSource = Datos.RegistroConsultado(Instruccion);
                    CmbFiltro.DataTextField = "Columnas";
                    CmbFiltro.DataValueField = "Columnas";
                    CmbFiltro.DataBind();
                    CmbFiltro.Items.Insert(0, new ListItem("Sin Filtro", "Sin Filtro"));
                }
                else
                {
                    CmbCampos.Items.Clear();
                    CmbCampos.Items.Insert(0, new ListItem("Selecciona un campo", "-"));
                    CmbFiltro.Items.Clear();
                    CmbFiltro.Items.Insert(0, new ListItem("Sin Filtro", "Sin Filtro"));
                }
            }
            else
            {
                CmbCampos.Items.Clear();
                CmbCampos.Items.Insert(0, new ListItem("Selecciona un campo", "-"));
                CmbFiltro.Items.Clear();
                CmbFiltro.Items.Insert(0, new ListItem("Sin Filtro", "Sin Filtro"));
            }

        }

        /// <summary>
        /// Runs when the catalog changes and on the first load: rechecks the permission and opens
        /// the authorization popup if it is refused. It then empties the picked columns and both
        /// grids, so no column from the previous table carries over.
        /// </summary>
        protected void CmbTablas_OnTextChanged(object sender, EventArgs e)
        {
            clsAutorizacion Autorizacion = new clsAutorizacion();

            if (CmbTablas.SelectedValue != "Selecciona un catalogo")
            {
                // The permission name is the catalog plus "Modificar", e.g. Clientes gives
                // ClientesModificar.
                Permiso = Autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), CmbTablas.SelectedValue + "Modificar");
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
            }

            for (int i = 0; i < 30; i++)
                Campos[i] = null;

            GrillaCampos.Columns.Clear();
            GrillaCampos.DataSource = null;
            GrillaCampos.DataBind();

            CargarCampos();

            Grilla.Columns.Clear();
            Grilla.DataSource = null;
            Grilla.DataBind();
        }

        /// <summary>
        /// Puts the chosen column into the first free (null) slot and redraws GrillaCampos. It
        /// stops without adding anything when the placeholder is chosen or the column is already
        /// picked. Slots emptied by RowDeleting hold "" and are never refilled, and once all 30
        /// slots are used nothing is added.
        /// </summary>
        protected void CmbCampos_OnTextChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < 30; i++)
            {
                if ((Campos[i] == CmbCampos.SelectedValue || CmbCampos.SelectedValue == "-"))
                    return;
                if (Campos[i] == null)
                {
                    Campos[i] = CmbCampos.SelectedValue;
                    ListarGrillaCampos();
                    PnlGrillaCampos.Visible = true;
                    return;
                }
            }
        }

        protected void CmbOrden_OnTextChanged(object sender, EventArgs e)
        {
            ListarGrilla();
        }

        protected void BtnFiltro_Click(object sender, EventArgs e)
        {
            if (Grilla.Rows.Count != 0)
                ListarGrilla();
        }

        /// <summary>
        /// The save button's command runs Guardar, which takes the row from VarFila, not from the
        /// command argument set in OcultarIdGrilla_RowDataBound.
        /// </summary>
        protected void BtnGrilla_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            int Indice;
            Indice = Convert.ToInt32(e.CommandArgument);

            if (e.CommandName == "Guardar")
                Guardar();
        }

        /// <summary>
        /// Saves only when the browser has set VarFila to a row.
        /// </summary>
        protected void BtnGuardar_Click(object sender, EventArgs e)
        {
            if (VarFila.Value != "" && VarFila.Value != null)
                Guardar();
        }

        /// <summary>
        /// Writes the TextBox value of the row in VarFila to CampoModificar of the row whose Id is
        /// in the first cell. It then moves VarFila and the focus to the next row, so repeated
        /// saves walk down the grid; on the last row they stay put. The permission is checked again
        /// on every save, and a popup authorization counts only if it was given for TablaModificar.
        /// </summary>
        protected void Guardar()
        {
            clsAccesoDatos Datos = new clsAccesoDatos();
            string Instruccion = "";
            string Valor;
            clsAutorizacion Autorizacion = new clsAutorizacion();
            Permiso = Autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), TablaModificar + "Modificar");
            if ((Permiso == "0" || Permiso == "Error") && Convert.ToString(ViewState["Autorizado"]) != TablaModificar)
            {
                VarPermisosModalPopupExtender.Show();
                return;
            }
            int Indice = Convert.ToInt32(VarFila.Value);
            // The Id cell is a BoundField, whose text is HTML-encoded, so it is decoded before
            // use.
            string Id = Server.HtmlDecode(Grilla.Rows[Indice].Cells[0].Text);

            // The editable column is always the second to last, e.g. with columns Id, Nombre,
            // Precio, Guardar the TextBox is in column 2 (Count 4 minus 2).
            Valor = ((TextBox)Grilla.Rows[Indice].Cells[Grilla.Columns.Count - 2].FindControl("Txt" + Grilla.Columns[Grilla.Columns.Count - 2].HeaderText)).Text;
            // Single quotes in the value are doubled so it stays inside the SQL literal; the value
            // is always written as quoted text, whatever the column's type.
            Instruccion = "UPDATE [Tabla]" + TablaModificar + " SET " + CampoModificar + "='" + Valor.Replace("'", "''") + "' WHERE Id=" + Id;
            Datos.RegistroModificado(Instruccion, TablaModificar);
            if (Indice + 1 < Grilla.Rows.Count)
            {
                ((TextBox)Grilla.Rows[Indice+1].Cells[Grilla.Columns.Count - 2].FindControl("Txt" + Grilla.Columns[Grilla.Columns.Count - 2].HeaderText)).Focus();
                VarFila.Value = Convert.ToString(Indice + 1);
            }
        }

        /// <summary>
        /// Cell 1 holds the column name, as ListarGrilla and BtnListar_Click also assume; the
        /// matching slot is set to "" rather than null, so it is skipped when listing but keeps its
        /// place.
        /// </summary>
        protected void GrillaCampos_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            string dato = GrillaCampos.Rows[e.RowIndex].Cells[1].Text;

            for (int i = 0; i < 30; i++)
            {
                if (Campos[i] == dato)
                {
                    Campos[i] = "";
                    ListarGrillaCampos();
                    return;
                }
            }
        }
        /// <summary>
        /// Rebuilds GrillaCampos from the non-empty slots in slot order, which is the order the
        /// columns were picked; the order matters because the first row sorts the list and the last
        /// row becomes the editable column.
        /// </summary>
        protected void ListarGrillaCampos()
        {
            DataTable Tabla = new DataTable();
            Tabla.Columns.Add("Campos", typeof(string));

            for (int i = 0; i < 30; i++)
            {
                if (Campos[i] != null && Campos[i] != "")
                {
                    DataRow TablaRow = Tabla.NewRow();
                    TablaRow["Campos"] = Campos[i];
                    Tabla.Rows.Add(TablaRow);
                }
            }
            GrillaCampos.DataSource = Tabla;
            GrillaCampos.DataBind();
        }

        /// <summary>
        /// The last picked column becomes the one to edit. After the permission check, the table
        /// and this column are stored in view state before listing so later saves use them; with no
        /// picked columns the field is "" and ListarGrilla clears the grid.
        /// </summary>
        protected void BtnListar_Click(object sender, EventArgs e)
        {
            string Ordenar = "";

            if(GrillaCampos.Rows.Count > 0)
                Ordenar = GrillaCampos.Rows[GrillaCampos.Rows.Count - 1].Cells[1].Text;
            clsAutorizacion Autorizacion = new clsAutorizacion();
            Permiso = Autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), CmbTablas.SelectedValue + "Modificar");
            if ((Permiso == "0" || Permiso == "Error") && Convert.ToString(ViewState["Autorizado"]) != CmbTablas.SelectedValue)
            {
                VarPermisosModalPopupExtender.Show();
                return;
            }
            TablaModificar = CmbTablas.SelectedValue;
            CampoModificar = Ordenar;
            

            ListarGrilla();
            PnlGrillaCampos.Visible = false;
        }
        /// <summary>
        /// Queries every column of TablaModificar, optionally filtered by a LIKE match on the
        /// filter column, and sorts by the first picked column in the CmbOrden direction. It then
        /// builds Grilla's columns in code: Id, a read-only column for each picked column but the
        /// last, a TextBox column for the last, and a save column. Example: picked Nombre, Codigo,
        /// Precio gives Id, Nombre, Codigo, Precio (TextBox), Guardar, sorted by Nombre.
        /// </summary>
        protected void ListarGrilla()
        {
            if(GrillaCampos.Rows.Count == 0)
            {
                Grilla.Columns.Clear();
                Grilla.DataSource = null;
                Grilla.DataBind();
            }
            else
            {
                clsAccesoDatos Datos = new clsAccesoDatos();
                DataTable Tabla = new DataTable();
                string Instruccion = "";

                // The filter text is wrapped as %text%, so it matches anywhere in the value;
                // quotes in it are doubled.
                if(CmbFiltro.SelectedValue != "Sin Filtro")
                    Instruccion = "SELECT * FROM [Tabla]" + TablaModificar + " WHERE " + CmbFiltro.SelectedValue + " LIKE '%" + TxtFiltro.Text.Replace("'", "''") + "%' ORDER BY " + GrillaCampos.Rows[0].Cells[1].Text + " " + CmbOrden.SelectedValue;
                else
                    Instruccion = "SELECT * FROM [Tabla]" + TablaModificar +  " ORDER BY " + GrillaCampos.Rows[0].Cells[1].Text + " " + CmbOrden.SelectedValue;
                Tabla = Datos.RegistroConsultado(Instruccion);

                // The columns are added in code on every listing, so they are cleared first or
                // they would pile up.
                Grilla.Columns.Clear();
                Grilla.DataSource = null;
                Grilla.DataSource = Tabla;
                BoundField DataBoundField = new BoundField();
                DataBoundField.HeaderText = "Id";
                DataBoundField.DataField = Tabla.Columns["Id"].ToString();
                Grilla.Columns.Add(DataBoundField);
                for (int i = 0; i < GrillaCampos.Rows.Count - 1; i++)
                {
                    BoundField DataBoundField1 = new BoundField();
                    DataBoundField1.HeaderText = GrillaCampos.Rows[i].Cells[1].Text;
                    DataBoundField1.DataField = Tabla.Columns[GrillaCampos.Rows[i].Cells[1].Text].ToString();
                    DataBoundField1.HeaderStyle.HorizontalAlign = HorizontalAlign.Left;
                    DataBoundField1.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
                    Grilla.Columns.Add(DataBoundField1);
                }
                
                TemplateField ColumnaModificar = new TemplateField();
                ColumnaModificar.ItemTemplate = new GridViewItemTemplate(GrillaCampos.Rows[GrillaCampos.Rows.Count-1].Cells[1].Text);
                ColumnaModificar.HeaderText = GrillaCampos.Rows[GrillaCampos.Rows.Count - 1].Cells[1].Text;
                ColumnaModificar.HeaderStyle.Width = 120;
                ColumnaModificar.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
                ColumnaModificar.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                Grilla.Columns.Add(ColumnaModificar);
                TemplateField ColumnaGuardar = new TemplateField();
                ColumnaGuardar.ItemTemplate = new GridViewItemTemplate("Guardar");
                ColumnaGuardar.HeaderText = "Guardar";
                ColumnaGuardar.HeaderStyle.Width = 60;
                ColumnaGuardar.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
                ColumnaGuardar.ItemStyle.HorizontalAlign = HorizontalAlign.Center;
                Grilla.Columns.Add(ColumnaGuardar);

                Grilla.DataBind();
            }
        }

        /// <summary>
        /// For each data row, hides the Id header and cell while keeping the Id text in the
        /// server-side cell for Guardar. It also stores the row index as the save button's command
        /// argument and adds a click handler that passes the index to the page script NumFila.
        /// </summary>
        protected void OcultarIdGrilla_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Grilla.HeaderRow.Cells[0].Visible = false;
                e.Row.Cells[0].Visible = false;
                TableCell NombreImagenColumna = e.Row.Cells[Grilla.Columns.Count - 1];
                ImageButton Imagenboton = null;
                foreach (Control control in NombreImagenColumna.Controls)
                {
                    Imagenboton = control as ImageButton;
                    if (Imagenboton != null)
                        if (Imagenboton.CommandName == "Guardar")
                            Imagenboton.CommandArgument = e.Row.RowIndex.ToString();
                }
                e.Row.Attributes.Add("onclick", "NumFila('" + e.Row.RowIndex + "')");
            }
        }

        /// <summary>
        /// Fills a Grilla cell for one column: for the name "Guardar" it adds a save image button
        /// with the command Guardar; for any other name it adds a TextBox with ID Txt plus the
        /// column name, which takes the row's value of that column when the row is data-bound.
        /// </summary>
        public class GridViewItemTemplate : ITemplate
        {
            private string columnName;
            public GridViewItemTemplate(string columnName)
            {
                this.columnName = columnName;
            }
            public void InstantiateIn(System.Web.UI.Control container)
            {
                if (columnName == "Guardar")
                {
                    ImageButton Imagenboton = new ImageButton();
                    Imagenboton.ID = string.Format("Btn{0}", columnName);
                    Imagenboton.ImageUrl = "../imagenes/guardar.png";
                    Imagenboton.CommandName = "Guardar";
                    Imagenboton.AlternateText = "Guardar";
                    Imagenboton.EnableViewState = true;
                    container.Controls.Add(Imagenboton);
                }
                else
                {
                    TextBox tb = new TextBox();

                    tb.ID = string.Format("Txt{0}", columnName);
                    tb.Attributes.Add("onFocus", "this.select()");
                    tb.Attributes.Add("onkeydown", "GuardarDato(event)");
                    tb.EnableViewState = true;
                    tb.DataBinding += new EventHandler(tb_DataBinding);

                    container.Controls.Add(tb);
                }
            }
            /// <summary>
            /// Reads the column from the row's data item through DataBinder.Eval; a database null
            /// becomes an empty string, because DBNull's ToString returns "".
            /// </summary>
            private void tb_DataBinding(object sender, EventArgs e)
            {
                TextBox tb = (TextBox)sender;
                GridViewRow container = (GridViewRow)tb.NamingContainer;
                string TextBoxValue = ((DataBinder.Eval(container.DataItem, columnName)).ToString());
                tb.EnableViewState = true;
                tb.Text = TextBoxValue;
            }
        }
        /// <summary>
        /// Checks the typed user and password against the catalog's Modificar permission. "0" and
        /// "Error" show a message and reopen the popup. Any other result records the catalog in
        /// ViewState["Autorizado"], which Guardar and BtnListar_Click accept in place of the user's
        /// own permission for that table, and loads its columns using the Permiso just returned.
        /// </summary>
        protected void BtnAceptarPopup_Click(object sender, EventArgs e)
        {
            clsAutorizacion Autorizacion = new clsAutorizacion();
            string Usuario = TxtUsuario.Text;
            string Contrasena = TxtContrasena.Text;

            Permiso = Autorizacion.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), CmbTablas.SelectedValue + "Modificar");

            if (Permiso == "0")
            {
                LblUsuario.Text = "Ingresa un nombre de usuario y contraseña válidos.";
                VarPermisosModalPopupExtender.Show();
            }
            else if (Permiso == "Error")
            {
                LblUsuario.Text = "Nombre de ususario o contrseña incorrectos";
                VarPermisosModalPopupExtender.Show();
            }
            else
            {
                ViewState["Autorizado"] = CmbTablas.SelectedValue;
                CargarCampos();
            }
        }
        /// <summary>
        /// Goes back to the URL kept in Session["UrlAnterior"]. When that is missing, ToString
        /// throws and the catch sends the user to the list page named with the singular of Listado,
        /// e.g. Clientes gives listados.aspx?listado=Cliente; any other value gives an empty
        /// listado.
        /// </summary>
        protected void BtnRegresar_Click(object sender, EventArgs e)
        {
            string Listado = Request.QueryString["Listado"];
            string Lvl = "";

            if (Listado == "Clientes")
            {
                Lvl = "Cliente";
            }
            if (Listado == "Articulos")
            {
                Lvl = "Articulo";
            }
            if (Listado == "Proveedores")
            {
                Lvl = "Proveedor";
            }
            try {
                Response.Redirect(Session["UrlAnterior"].ToString());
                }
            catch (Exception){
                Response.Redirect("listados.aspx?listado=" + Lvl);
                }
        }
    }
}

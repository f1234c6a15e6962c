using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    public partial class facturas : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the result of the last check. Only the text "Correcto" lets a step go on; any
        /// other text is shown to the user as the error.
        /// </summary>
        private string Comprobar;
        /// <summary>
        /// Taken from the "listado" query value on every request, postbacks included. It builds the
        /// permission name (Listado + "sCrear"), picks the header and the series and folio, and
        /// sets where the page returns to. "Credito" makes the document a credit note of type
        /// "egreso".
        /// </summary>
        private string Listado;
        /// <summary>
        /// "0" and "Error" both mean the user lacks the permission; any other value lets the action
        /// go ahead.
        /// </summary>
        private string Permiso;
        private const string FolioAux = "1"; //Folio de los conceptos en la tabla temporal de este documento
        private const string Desglosar = "Desglosar"; //Los impuestos se calculan aparte del precio
        private const string Version = "3.2";

        //La tabla temporal de los conceptos queda en el estado de la pagina, que el navegador no puede alterar
        private string TablaDocumento
        {
            get { return Convert.ToString(ViewState["TablaDocumento"]); }
            set { ViewState["TablaDocumento"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Read before the IsPostBack test because plain fields are empty on each request and
            // every click handler needs Listado.
            Listado = Request.QueryString["listado"];
            if (!IsPostBack)
            {
                // Runs on first load only. Running it again on a postback would reset the selected
                // client and article and create a new temporary table, losing the concepts already
                // added.
                LlenarRegistro();
            } //IsPostBack
        } //Page_Load

        protected void LlenarRegistro()
        {
            clsFacturas ObjFacturas = new clsFacturas();
            clsClientes ObjClientes = new clsClientes();
            clsArticulos ObjArticulos = new clsArticulos();
            clsAccesoDatos ObjAcceso = new clsAccesoDatos();
            clsAutorizacion ObjPermiso = new clsAutorizacion();

            // Loading still continues when the popup is shown; each action asks again through
            // Autorizado before doing anything.
            Permiso = ObjPermiso.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), Listado + "sCrear");
            if (Permiso == "0" || Permiso == "Error")
                VarPermisosModalPopupExtender.Show();

            LblCabecera.Text = Listado == "Credito" ? "Nota de crédito" : "Factura";
            // The same "CFDI" test in BtnGuardar_Click picks which document check runs on save.
            PnlTimbrado.Visible = Session["ServicioContratado"].ToString().Contains("CFDI");

            CmbCliente.DataSource = ObjClientes.Listar("", 0);
            CmbCliente.DataTextField = "RazonSocial";
            CmbCliente.DataValueField = "Id";
            CmbCliente.DataBind();

            CmbArticulo.DataSource = ObjArticulos.Listar("", 0);
            CmbArticulo.DataTextField = "Descripcion";
            CmbArticulo.DataValueField = "Id";
            CmbArticulo.DataBind();

            //Las consultas de clsFacturas agregan el prefijo de la empresa al nombre de la tabla
            TablaDocumento = ObjFacturas.CrearTablaDocumento().Replace(Session["Rfc"].ToString() + Session["Sucursal"].ToString(), "");
            TxtSerie.Text = ObjFacturas.SerieDocumento(Listado);
            TxtFolio.Text = ObjFacturas.FolioDocumento(Listado);
            TxtFecha.Text = ObjAcceso.FechaActual();
            // Binds the concepts and totals of the temporary table just created.
            ListarConceptos();
        } //LlenarRegistro

        protected void ListarConceptos()
        {
            clsFacturas ObjFacturas = new clsFacturas();

            // Every read and write on this page uses the same table name and folio FolioAux, so
            // all concepts added here share folio "1".
            GrillaConceptos.DataSource = ObjFacturas.ListarArticulo(TablaDocumento, FolioAux);
            GrillaConceptos.DataBind();
            GrillaImpuestos.DataSource = ObjFacturas.CalcularImpuestos(TablaDocumento, FolioAux);
            GrillaImpuestos.DataBind();

            DataTable Totales = ObjFacturas.CalcularTotales(TablaDocumento, FolioAux);
            // CalcularTotales must return at least one row, or Rows[0] throws.
            LblSubtotal.Text = Totales.Rows[0]["Importes"].ToString();
            LblDescuento.Text = Totales.Rows[0]["Descuento"].ToString();
            LblTrasladados.Text = Totales.Rows[0]["ImpuestosTrasladados"].ToString();
            LblRetenidos.Text = Totales.Rows[0]["ImpuestosRetenidos"].ToString();
            LblTotal.Text = Totales.Rows[0]["Total"].ToString();
        } //ListarConceptos

        //El usuario tiene el permiso de crear, o lo autorizo otro usuario en la ventana emergente
        private bool Autorizado()
        {
            clsAutorizacion ObjPermiso = new clsAutorizacion();
            Permiso = ObjPermiso.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), Listado + "sCrear");
            // ViewState["Autorizado"] is set only when another user passed the popup check. It
            // stays in the page state, so one approval covers every later click on this page.
            if ((Permiso == "0" || Permiso == "Error") && ViewState["Autorizado"] == null)
            {
                VarPermisosModalPopupExtender.Show();
                return false;
            }
            return true;
        } //Autorizado

        protected void BtnAgregar_Click(object sender, EventArgs e)
        {
            // The permission is queried again on each click because Permiso does not keep its
            // value between requests.
            if (!Autorizado()) return;
            clsFacturas ObjFacturas = new clsFacturas();
            clsClientes ObjClientes = new clsClientes();
            clsArticulos ObjArticulos = new clsArticulos();
            string Error;

            DataRow Articulo = ObjArticulos.SeleccionarArticulo(CmbArticulo.SelectedValue).Rows[0];
            // PrecioPreferente names the price column to read from the article row. A client with
            // "Precio3" is charged Articulo["Precio3"]; an empty value falls back to "Precio1".
            string Precio = ObjClientes.Seleccionar(CmbCliente.SelectedValue).Rows[0]["PrecioPreferente"].ToString();
            if (Precio == "") Precio = "Precio1";

            // Nothing is written to the temporary table unless this check returns "Correcto".
            Comprobar = ObjFacturas.ComprobarArticulo(Articulo["Descripcion"].ToString(), TxtCantidad.Text, CmbArticulo.SelectedValue, ChkInventario.Checked);
            if (Comprobar != "Correcto")
            {
                LblError.Text = Comprobar;
                return;
            }

            // The discount is passed as a percentage, and Desglosar keeps taxes apart from the
            // price. Convert.ToDecimal reads TxtCantidad with the server culture and throws on
            // text that is not a number.
            ObjFacturas.AgregarArticulo(out Error, TablaDocumento, FolioAux, Convert.ToInt32(CmbArticulo.SelectedValue), Articulo["CodigoBarras"].ToString(),
                Articulo["Descripcion"].ToString(), Convert.ToDecimal(TxtCantidad.Text), Convert.ToDouble(Articulo[Precio]), Convert.ToDouble(Articulo["Descuento"]),
                Convert.ToDecimal(Articulo["TasaIva"]), Convert.ToDecimal(Articulo["TasaRetenido"]), Convert.ToDecimal(Articulo["TasaIeps"]), Convert.ToDecimal(Articulo["TasaIsr"]),
                Articulo["UnidadMedida"].ToString(), "Porcentaje", Desglosar);
            LblError.Text = Error;
            ListarConceptos();
        } //BtnAgregar_Click

        protected void GrillaConceptos_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            clsFacturas ObjFacturas = new clsFacturas();
            // The key comes from the grid's DataKeys, which hold the rows as they were last bound.
            ObjFacturas.EliminarArticulo(TablaDocumento, FolioAux, GrillaConceptos.DataKeys[e.RowIndex].Value.ToString());
            ListarConceptos();
        } //GrillaConceptos_RowDeleting

        protected void BtnGuardar_Click(object sender, EventArgs e)
        {
            if (!Autorizado()) return;
            clsFacturas ObjFacturas = new clsFacturas();
            clsClientes ObjClientes = new clsClientes();
            clsAccesoDatos ObjAcceso = new clsAccesoDatos();
            string Error, Folio;

            //Datos del emisor (la empresa) y del receptor (el cliente)
            DataRow Emisor = ObjAcceso.DatosEmpresa(Session["Usuario"].ToString()).Rows[0];
            DataRow Receptor = ObjClientes.Seleccionar(CmbCliente.SelectedValue).Rows[0];
            // The concepts are counted from the temporary table at save time, not from the grid.
            int Conceptos = ObjFacturas.ListarArticulo(TablaDocumento, FolioAux).Rows.Count;
            // Municipio "Centro" and Estado "Tabasco" give "Centro, Tabasco".
            string LugarExpedicion = Emisor["Municipio"] + ", " + Emisor["Estado"];

            // Both checks return through Folio the folio to save; Agregar uses that value, not
            // TxtFolio.Text.
            if (Session["ServicioContratado"].ToString().Contains("CFDI"))
                Comprobar = ObjFacturas.ComprobarDocumentoCFDI(Version, TxtSerie.Text, TxtFolio.Text, out Folio, TxtFecha.Text, CmbFormaDePago.SelectedValue,
                    Dato(Emisor, "Rfc"), Dato(Emisor, "RazonSocial"), Dato(Emisor, "Calle"), Dato(Emisor, "Municipio"), Dato(Emisor, "Estado"), Dato(Emisor, "Pais"), Dato(Emisor, "CodigoPostal"), Dato(Emisor, "Pais"),
                    Dato(Receptor, "Rfc"), Dato(Receptor, "Pais"), Dato(Receptor, "Correo"), Conceptos, CmbTipoTimbrado.SelectedValue, LugarExpedicion, Dato(Emisor, "RegimenFiscal"),
                    Dato(Receptor, "MetodoDePago"), Dato(Receptor, "NumCtaPago"), Listado, FolioAux, ChkInventario.Checked, false);
            else
                Comprobar = ObjFacturas.ComprobarDocumentoCBB(Version, TxtSerie.Text, TxtFolio.Text, out Folio, TxtFecha.Text,
                    Dato(Emisor, "Rfc"), Dato(Emisor, "RazonSocial"), Dato(Emisor, "Calle"), Dato(Emisor, "Municipio"), Dato(Emisor, "Estado"), Dato(Emisor, "Pais"), Dato(Emisor, "CodigoPostal"),
                    Dato(Receptor, "Rfc"), Conceptos, Listado, FolioAux, ChkInventario.Checked, false);

            if (Comprobar != "Correcto")
            {
                LblError.Text = Comprobar;
                return;
            }

            // The totals are worked out again from the table so the saved amounts match the
            // concepts checked above.
            DataRow Totales = ObjFacturas.CalcularTotales(TablaDocumento, FolioAux).Rows[0];
            ObjFacturas.Agregar(out Error, "", "Porcentaje", Dato(Receptor, "PrecioPreferente"), Dato(Receptor, "Correo"), Version, "", "", "", "", "", Dato(Emisor, "Telefono"), Dato(Receptor, "Telefono"), "",
                TxtSerie.Text, Folio, TxtFecha.Text, CmbFormaDePago.SelectedValue, TxtCondicionesDePago.Text, Convert.ToDouble(Totales["Importes"]), Convert.ToDouble(Totales["Descuento"]), "",
                Convert.ToDouble(TxtTipoCambio.Text), CmbMoneda.SelectedValue, Convert.ToDouble(Totales["Total"]), Dato(Receptor, "MetodoDePago"), Listado == "Credito" ? "egreso" : "ingreso",
                Dato(Emisor, "Rfc"), Dato(Emisor, "RazonSocial"), Dato(Emisor, "Calle"), Dato(Emisor, "NoExterior"), Dato(Emisor, "NoInterior"), Dato(Emisor, "Colonia"), Dato(Emisor, "Localidad"), Dato(Emisor, "Referencia"),
                Dato(Emisor, "Municipio"), Dato(Emisor, "Estado"), Dato(Emisor, "Pais"), Dato(Emisor, "CodigoPostal"),
                Dato(Emisor, "Calle"), Dato(Emisor, "NoExterior"), Dato(Emisor, "NoInterior"), Dato(Emisor, "Colonia"), Dato(Emisor, "Localidad"), Dato(Emisor, "Referencia"),
                Dato(Emisor, "Municipio"), Dato(Emisor, "Estado"), Dato(Emisor, "Pais"), Dato(Emisor, "CodigoPostal"),
                "", Dato(Receptor, "Codigo"), Dato(Receptor, "Rfc"), Dato(Receptor, "RazonSocial"), Dato(Receptor, "NombreEmpresa"), Dato(Receptor, "Calle"), Dato(Receptor, "NoExterior"), Dato(Receptor, "NoInterior"), Dato(Receptor, "Colonia"),
                Dato(Receptor, "Localidad"), Dato(Receptor, "Referencia"), Dato(Receptor, "Municipio"), Dato(Receptor, "Estado"), Dato(Receptor, "Pais"), Dato(Receptor, "CodigoPostal"),
                "", "", "", "", "", "", "", "", "", "", "", "", "",
                Convert.ToDouble(Totales["ImpuestosRetenidos"]), Convert.ToDouble(Totales["ImpuestosTrasladados"]), TablaDocumento, FolioAux, Dato(Receptor, "NumCtaPago"),
                LugarExpedicion, Dato(Emisor, "RegimenFiscal"), Listado, "", CmbTipoTimbrado.SelectedValue, ChkInventario.Checked, Desglosar, CmbCliente.SelectedValue);

            // The page leaves only when Agregar returned an empty message;
            // Response.Redirect(string) ends the current response.
            if (Error != "")
                LblError.Text = Error;
            else
                Response.Redirect("listados.aspx?listado=" + Listado);
        } //BtnGuardar_Click

        //El valor de un campo como texto
        private static string Dato(DataRow Registro, string Campo)
        {
            // A DBNull value becomes "". A column name missing from the row throws
            // ArgumentException.
            return Registro[Campo].ToString();
        } //Dato

        protected void BtnCancelar_Click(object sender, EventArgs e)
        {
            Response.Redirect("listados.aspx?listado=" + Listado);
        } //BtnCancelar_Click

        protected void BtnAceptarPopup_Click(object sender, EventArgs e)
        {
            clsAutorizacion ObjPermiso = new clsAutorizacion();

            // Checks the credentials typed in the popup, which may belong to another user, for the
            // same permission name.
            Permiso = ObjPermiso.Confirmar(TxtUsuarioPopup.Text, TxtContrasenaPopup.Text, Session["IdEmpresa"].ToString(), Listado + "sCrear");

            // "0" and "Error" reopen the popup with a message. Any other value is stored as the
            // approval that Autorizado reads.
            if (Permiso == "0")
            { LblUsuario.Text = "Ingresa un nombre de usuario y contraseña válidos"; VarPermisosModalPopupExtender.Show(); }
            else
            if (Permiso == "Error")
            { LblUsuario.Text = "Nombre de usuario o contraseña incorrectos."; VarPermisosModalPopupExtender.Show(); }
            else ViewState["Autorizado"] = Permiso;
        } //BtnAceptarPopup_Click
    } //facturas
}

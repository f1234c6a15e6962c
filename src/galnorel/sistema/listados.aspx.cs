/*
 * Lists and manages many record kinds on one page, choosing the kind from the "listado"
 * query-string value and sending each grid action to the matching business class. Page_Load
 * recomputes the kind and the user's permission on every request; the first request also fills the
 * grid and the search combo, and later postbacks run handlers that rebind through ListadoLlenar or
 * redirect. Deleting spans two requests: RowDeleting keeps the row Id in view state and opens a
 * popup, and that popup's confirm button leads to Cancelar, CancelarDocumentos or
 * EliminarRegistro. Selecting an unpaid document under Cobrar or Pagar stores its Id and opens the
 * payment panel, whose buttons call AceptarCobros.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using BririRen.galnorel.sistema.clases;
using System.Data;

namespace BririRen.galnorel.sistema
{
    public partial class listados : System.Web.UI.Page
    {
        /// <summary>
        /// Every helper below is built with the page instance, so each request gets a fresh set.
        /// After a delete, the same instance's ConsultaSQL value is passed as the last argument to
        /// RActividades.Agregar, so the log call reads it from the helper that just ran the delete.
        /// </summary>
        BririRen.galnorel.sistema.clases.clsConfiguraciones Configuraciones = new BririRen.galnorel.sistema.clases.clsConfiguraciones();
        BririRen.galnorel.sistema.clases.clsArticulos Articulos = new BririRen.galnorel.sistema.clases.clsArticulos();
        BririRen.galnorel.sistema.clases.clsClientes Clientes = new BririRen.galnorel.sistema.clases.clsClientes();
        BririRen.galnorel.sistema.clases.clsProveedores Proveedores = new BririRen.galnorel.sistema.clases.clsProveedores();
        BririRen.galnorel.sistema.clases.clsUsuarios Usuarios = new BririRen.galnorel.sistema.clases.clsUsuarios();
        BririRen.galnorel.sistema.clases.clsEmpresas Empresas = new BririRen.galnorel.sistema.clases.clsEmpresas();
        BririRen.galnorel.sistema.clases.clsDocumentos Documentos = new BririRen.galnorel.sistema.clases.clsDocumentos();
        BririRen.galnorel.sistema.clases.clsRegistroActividades RActividades = new BririRen.galnorel.sistema.clases.clsRegistroActividades();
        BririRen.galnorel.sistema.clases.clsAutorizacion Autorizar = new BririRen.galnorel.sistema.clases.clsAutorizacion();
        BririRen.galnorel.sistema.clases.clsFacturas Facturas = new BririRen.galnorel.sistema.clases.clsFacturas();
        BririRen.galnorel.sistema.clases.clsReportes Reportes = new BririRen.galnorel.sistema.clases.clsReportes();
        BririRen.galnorel.sistema.clases.clsCobros Cobros = new BririRen.galnorel.sistema.clases.clsCobros();
        BririRen.galnorel.sistema.clases.clsAccesoDatos Acceso = new BririRen.galnorel.sistema.clases.clsAccesoDatos();
        BririRen.galnorel.sistema.clases.clsCorteCaja Corte = new BririRen.galnorel.sistema.clases.clsCorteCaja();
        BririRen.galnorel.sistema.clases.clsDescuentos Descuentos = new BririRen.galnorel.sistema.clases.clsDescuentos();
        BririRen.galnorel.sistema.clases.clsGrupos Grupos = new BririRen.galnorel.sistema.clases.clsGrupos();
        BririRen.galnorel.sistema.clases.clsFormatoImpresion FormatoImp = new BririRen.galnorel.sistema.clases.clsFormatoImpresion();
        
        /// <summary>
        /// Listing kind copied from the "listado" query-string value. As a plain field it does not
        /// survive a postback, which is why Page_Load and most handlers read the query string again
        /// before branching on it.
        /// </summary>
        private String Listado;
        /// <summary>
        /// Record Id taken from grid cell 3 of the selected row; it is valid only during the
        /// request that handled the selection.
        /// </summary>
        private String Id;
        /// <summary>
        /// Result of the permission lookups. Throughout the page "0" and "Error" mean denied; in
        /// the Usuario and Empresa listings "1" limits rows to the session's company and "2" shows
        /// every company.
        /// </summary>
        private String Permiso;
        /// <summary>
        /// Credentials typed into the permission popup, filled and used inside AceptarListar.
        /// </summary>
        private String Usuario;
        private String Contrasena;
        private String Busqueda;

        //La condicion de busqueda, el Id a eliminar y el documento a cobrar quedan en el estado de la pagina, que el navegador no puede alterar
        private String Condicion
        {
            // Convert.ToString turns a missing view-state entry into an empty string, so before
            // any search this reads "" and callers can decide whether to prepend " AND " by
            // testing for "". BtnBuscar_Click writes it; paging, page-size changes and the No
            // button of the cancel popup reuse it.
            get { return Convert.ToString(ViewState["Condicion"]); }
            set { ViewState["Condicion"] = value; }
        }
        private String IdEliminar
        {
            // Row Id chosen for deletion by GrillaListado_RowDeleting. It is read on a later
            // postback, after the user answers a popup, by Cancelar, CancelarDocumentos or
            // AceptarListar, so it has to travel in view state.
            get { return Convert.ToString(ViewState["IdEliminar"]); }
            set { ViewState["IdEliminar"] = value; }
        }
        private String IdDocumento
        {
            // Id of the row picked for a payment or a reprint. Under Cobrar and Pagar it is the
            // unpaid document later settled by AceptarCobros; under Cobro and Pago it is the
            // stored receipt that Imprimir prints.
            get { return Convert.ToString(ViewState["IdDocumento"]); }
            set { ViewState["IdDocumento"] = value; }
        }

        /// <summary>
        /// Running sums for the Cobrar and Pagar grid footer. OcultarIdGrilla_RowDataBound adds
        /// each data row's values and writes them when the footer row binds, which comes after the
        /// data rows of the page. For example, rows with totals 100 and 50 give a footer total of
        /// 150. The sums start at zero with every page instance.
        /// </summary>
        decimal Total = 0;
        decimal Abonos = 0;
        decimal Saldo = 0;

        /// <summary>
        /// Runs on every request before any event handler, so the permission it stores in Permiso
        /// is ready for the handlers that test it. Session must already hold Usuario and IdEmpresa;
        /// a missing entry throws when ToString is called on it.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Listado = Request.QueryString["listado"];

            // BtnNuevo_Click has no branch for configurations, and both New controls are hidden
            // for that listing.
            if (Listado == "Configuracion")
            {
                BtnNuevo.Visible = false;
                LnkNuevo.Visible = false;
            }
      
            // Four listing groups use a fixed permission key and all others go through
            // PedirPermiso with "Consultar", so Articulo needs "ArticulosConsultar" and Proveedor
            // needs "ProveedoresConsultar". Cobrar and Pagar are checked against the create rights
            // for cobros and pagos rather than a consult right.
            if (Listado == "Empresa")
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "EmpresasModificar");
           else if (Listado == "Reportes" || Listado == "Reportescampos" || Listado == "Reportesfiltros")
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ReportesConsultar");
            else if (Listado == "Cobrar") //PARA EDIT LIST DE COBRAR
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "CobrosCrear");
            else if (Listado == "Pagar") //Para editlist de Pagar
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "PagosCrear");   
            else
                Permiso = PedirPermiso(Listado, "Consultar");
            
      
            // First request only: remember this page's path and query in Session["UrlAnterior"],
            // bind the unfiltered listing, and build the search-column combo for the listing kind.
            if (!IsPostBack)
            {
                Session["UrlAnterior"] = Page.Request.Url.PathAndQuery;
                ListadoLlenar("");
                LlenarCmbBuscar(Listado);
                if (Listado == "Cobrar" || Listado == "Pagar")
                    InicializarLista();
            }
            else
            {
                // On a postback, postEventSourceID names the "__EVENTTARGET" form field; when it
                // carries the string "ListarImpresoras", Impresoras runs.
                if (Request.Form[postEventSourceID] == "ListarImpresoras")
                    Impresoras();
            }
        }

        /// <summary>
        /// Builds the permission key from the singular listing name, a plural suffix and the
        /// action: the four names that pluralise with "es" get that suffix, all others get "s". For
        /// example (Proveedor, Eliminar) asks for "ProveedoresEliminar" and (Venta, Cancelar) for
        /// "VentasCancelar". Besides returning the answer it also stores it in Permiso.
        /// </summary>
        protected string PedirPermiso(String Doc, String Tipo)
        {
            if (Doc == "Configuracion" || Doc == "Devolucion" || Doc == "Cotizacion" || Doc == "Proveedor")
            {
              Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), Doc + "es" + Tipo);
            }
            else
            {
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), Doc + "s" + Tipo);
            }
            return Permiso;
        }

        /// <summary>
        /// Maps the listing kind to its table name and lets clsExportarDatos export it; kinds with
        /// no mapping, such as Usuario, Empresa, Corte, Cobrar or Pagar, skip the call. Any message
        /// the exporter puts into Cadena is shown in LblError.
        /// </summary>
        protected void LnkExportar_Click(object sender, EventArgs e)
        {
            Listado = Request.QueryString["listado"];
            String Cadena = "";
            clsExportarDatos Exportar = new clsExportarDatos();

            if (Listado == "Articulo")
                Exportar.Exportar(out Cadena, "articulos", "", "");
            else if (Listado == "Cliente")
                Exportar.Exportar(out Cadena, "clientes", "", "");
            else if (Listado == "Cobro")
                Exportar.Exportar(out Cadena, "cobros", "", "");
            else if (Listado == "Configuracion")
                Exportar.Exportar(out Cadena, "configuraciones", "", "");
            else if (Listado == "Compra")
                Exportar.Exportar(out Cadena, "documentocompra", "", "");
            else if (Listado == "Cotizacion")
                Exportar.Exportar(out Cadena, "documentocotizacion", "", "");
            else if (Listado == "Credito")
                Exportar.Exportar(out Cadena, "documentocredito", "", "");
            else if (Listado == "Devolucion")
                Exportar.Exportar(out Cadena, "documentodevolucion", "", "");
            else if (Listado == "Factura")
                Exportar.Exportar(out Cadena, "documentofactura", "", "");
            else if (Listado == "Pedido")
                Exportar.Exportar(out Cadena, "documentopedido", "", "");
            else if (Listado == "Rechazo")
                Exportar.Exportar(out Cadena, "documentorechazo", "", "");
            else if (Listado == "Venta")
                Exportar.Exportar(out Cadena, "documentoventa", "", "");
            else if (Listado == "Formatoimpresion")
                Exportar.Exportar(out Cadena, "formatoimpresion", "", "");
            else if (Listado == "Pago")
                Exportar.Exportar(out Cadena, "pagos", "", "");
            else if (Listado == "Proveedor")
                Exportar.Exportar(out Cadena, "proveedores", "", "");
            else if (Listado == "Registroactividades")
                Exportar.Exportar(out Cadena, "registroactividades", "", "");
            else if (Listado == "Reportes")
                Exportar.Exportar(out Cadena, "reportes", "", "");
            else if (Listado == "Reportescampos")
                Exportar.Exportar(out Cadena, "reportescampos", "", "");
            else if (Listado == "Reportesfiltros")
                Exportar.Exportar(out Cadena, "reportesfiltros", "", "");
            else if (Listado == "Entrada")
                Exportar.Exportar(out Cadena, "documentoentrada", "", "");
            else if (Listado == "Salida")
                Exportar.Exportar(out Cadena, "documentosalida", "", "");
            else if (Listado == "Descuentos")
                Exportar.Exportar(out Cadena, "descuentos", "", "");
            else if (Listado == "Grupos")
                Exportar.Exportar(out Cadena, "grupos", "", "");
            else if (Listado == "Formatoticket")
                Exportar.Exportar(out Cadena, "formatoticket", "", "");

            if (Cadena != "")
                LblError.Text = Cadena;
        }


        /// <summary>
        /// Uses the same listing-to-table mapping as the export link and hands the table name to
        /// importarexcel.aspx in the tabla query value. A kind with no mapping redirects with an
        /// empty tabla value.
        /// </summary>
        protected void LnkImportar_Click(object sender, EventArgs e)
        {
            Listado = Request.QueryString["listado"];
            String Tabla = "";

            if (Listado == "Articulo")
                Tabla = "articulos";
            else if (Listado == "Cliente")
                Tabla = "clientes";
            else if(Listado == "Cobro")
                Tabla= "cobros";
            else if (Listado == "Configuracion")
                Tabla = "configuraciones";
            else if (Listado == "Compra")
                Tabla = "documentocompra";
            else if (Listado == "Cotizacion")
                Tabla = "documentocotizacion";
            else if (Listado == "Credito")
                Tabla = "documentocredito";
            else if (Listado == "Devolucion")
                Tabla = "documentodevolucion";
            else if (Listado == "Factura")
                Tabla = "documentofactura";
            else if (Listado == "Pedido")
                Tabla = "documentopedido";
            else if (Listado == "Rechazo")
                Tabla = "documentorechazo";
            else if (Listado == "Venta")
                Tabla = "documentoventa";
            else if (Listado == "Formatoimpresion")
                Tabla = "formatoimpresion";
            else if (Listado == "Pago")
                Tabla = "pagos";
            else if (Listado == "Proveedor")
                Tabla = "proveedores";
            else if (Listado == "Registroactividades")
                Tabla = "registroactividades";
            else if (Listado == "Reportes")
                Tabla = "reportes";
            else if (Listado == "Reportescampos")
                Tabla = "reportescampos";
            else if (Listado == "Reportesfiltros")
                Tabla = "reportesfiltros";
            else if (Listado == "Entrada")
                Tabla = "documentoEntrada";
            else if (Listado == "Salida")
                Tabla = "documentosalida";
            else if (Listado == "Descuentos")
                Tabla = "descuentos";
            else if (Listado == "Grupos")
                Tabla = "grupos";
            else if (Listado == "Formatoticket")
                Tabla = "formatoticket";

            Response.Redirect("importarexcel.aspx?tabla=" + Tabla);
        }
        
        /// <summary>
        /// Central binder for the grid. It re-reads the listing kind, sets the header, picks the
        /// business class and, in the branches that test Permiso, shows the permission popup
        /// instead of binding when it is "0" or "Error". Condiciones is an SQL condition fragment,
        /// empty for the full list, that reaches the business class as given except where a branch
        /// adds its own terms. An empty result sets a "No se encontraron resultados" alert.
        /// </summary>
        protected void ListadoLlenar(String Condiciones)
        {
            Listado = Request.QueryString["listado"];
            // Marks the pending action as listing, so that if the permission popup appears and the
            // user enters other credentials, AceptarListar repeats the listing instead of a
            // deletion.
            VarAccion.Value = "Listar";
            
            // Per-user, per-listing preference for cancelling related documents, stored as "1" or
            // "0" under keys like "CancelarDocRel.<user>.Venta". "1" becomes true through Int16;
            // an empty value means it was never saved and leaves the checkbox as it is.
            String Configmostrar = Acceso.DatoConfiguracion("CancelarDocRel." + Session["Usuario"].ToString() + "." + Listado);
            if (Configmostrar != "")
                ChkCancelarDocumentosRelacionados.Checked = Convert.ToBoolean(Convert.ToInt16(Configmostrar));
            
            if (Listado == "Articulo")
            {
                // Mass edit is offered for Articulo, Cliente and Proveedor, the three kinds
                // BtnModificacionMasiva_Click can redirect.
                PnlModificacionMasiva.Visible = true;
                LblCabecera.Text = "Listado de Articulos";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Articulos.Listar(Condiciones, 0);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Cliente")
            {
                PnlModificacionMasiva.Visible = true;
                LblCabecera.Text = "Listado de Clientes";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Clientes.Listar(Condiciones,0);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Proveedor")
            {
                PnlModificacionMasiva.Visible = true;
                LblCabecera.Text = "Listado de Proveedores";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Proveedores.Listar(Condiciones,0);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Configuracion")
            {
                LblCabecera.Text = "Listado de Configuraciones";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Configuraciones.Listar(Condiciones);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Usuario")
            {
                LblCabecera.Text = "Listado de Usuarios";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else if (Permiso == "1")
                {
                    // With permission "1" the list is limited to the session's company. For
                    // example a search "Nombre LIKE '%ana%'" and company 3 become "Nombre LIKE
                    // '%ana%' AND IdEmpresa = 3"; with no search it is just "IdEmpresa = 3". A
                    // value other than "0", "Error", "1" or "2" binds nothing.
                    if (Condiciones != "")
                        Condiciones += " AND ";
                    Condiciones += "IdEmpresa = " + Session["IdEmpresa"].ToString();
                    GrillaListado.DataSource = Usuarios.Listar(Condiciones,0);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
                else if (Permiso == "2")
                {
                    // Permission "2" lists users of every company with the search condition alone.
                    GrillaListado.DataSource = Usuarios.Listar(Condiciones,0);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Empresa")
            {
                LblCabecera.Text = "Listado de Empresas";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else if (Permiso == "1")
                {
                    // Same company limit as for users, but on the company table's own Id column,
                    // so a level "1" user only sees the session's company.
                    Condiciones += (Condiciones != "" ? " AND " : "") + "Id = " + Session["IdEmpresa"].ToString();
                    GrillaListado.DataSource = Empresas.Listar(Condiciones,0);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
                else if (Permiso == "2")
                {
                    GrillaListado.DataSource = Empresas.Listar(Condiciones,0);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Registroactividades")
            {
                LblCabecera.Text = "Registro de Actividades";
                GrillaListado.DataSource = RActividades.Listar(Condiciones,0);
                GrillaListado.DataBind();
                if (GrillaListado.Rows.Count == 0)
                    LblAlerta.Text = "No se encontraron resultados.";
            }
            else if (Listado == "Pedido")
            {
                LblCabecera.Text = "Listado de Pedidos";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Documentos.Listar(Condiciones, 0, "documentoPedido", "Id");
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Cotizacion")
            {
                LblCabecera.Text = "Listado de Cotizaciones";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Documentos.Listar(Condiciones, 0, "documentoCotizacion", "Id");
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Venta")
            {
                LblCabecera.Text = "Listado de Ventas";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Documentos.Listar(Condiciones, 0, "documentoVenta", "Id");
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Factura")
            {
                LblCabecera.Text = "Listado de Facturas";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Facturas.Listar(Condiciones, 0, "documentoFactura");
                    // Factura and Credito relabel the first two grid columns as Cancelar and
                    // Mostrar. The header text is set before DataBind so the header row is created
                    // with it.
                    GrillaListado.Columns[0].HeaderText = "Cancelar";
                    GrillaListado.Columns[1].HeaderText = "Mostrar";
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Credito")
            {
                LblCabecera.Text = "Listado de Notas de Credito";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Facturas.Listar(Condiciones, 0, "documentoCredito");
                    GrillaListado.Columns[0].HeaderText = "Cancelar";
                    GrillaListado.Columns[1].HeaderText = "Mostrar";
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Devolucion")
            {
                LblCabecera.Text = "Listado de Devoluciones";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Documentos.Listar(Condiciones, 0, "documentoDevolucion", "Id");
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Compra")
            {
                LblCabecera.Text = "Listado de Compras";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Documentos.Listar(Condiciones, 0, "documentoCompra", "Id");
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Rechazo")
            {
                LblCabecera.Text = "Listado de Rechazos";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Documentos.Listar(Condiciones, 0, "documentoRechazo", "Id");
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Entrada")
            {
                LblCabecera.Text = "Listado de Entradas";
                GrillaListado.DataSource = Documentos.Listar(Condiciones, 0, "documentoEntrada", "Id");
                GrillaListado.DataBind();
                if (GrillaListado.Rows.Count == 0)
                    LblAlerta.Text = "No se encontraron resultados.";
            }
            else if (Listado == "Salida")
            {
                LblCabecera.Text = "Listado de Salidas";
                GrillaListado.DataSource = Documentos.Listar(Condiciones, 0, "documentoSalida", "Id");
                GrillaListado.DataBind();
                if (GrillaListado.Rows.Count == 0)
                    LblAlerta.Text = "No se encontraron resultados.";
            }
            else if (Listado == "Reportes")
            {
                LblCabecera.Text = "Listado de Reportes";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Reportes.Listar(Condiciones, 0);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Reportescampos")
            {
                LblCabecera.Text = "Listado de Reportes";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Reportes.ListarCampos(Condiciones, 0);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Reportesfiltros")
            {
                LblCabecera.Text = "Listado de Reportes";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Reportes.ListarFiltros(Condiciones, 0);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Cobro")
            {
                // Receipt listings show BtnCobrar and preload the user's saved print type and
                // printer, stored under keys like "Impresion.<user>.Cobro" and
                // "Impresora.<user>.Cobro".
                BtnCobrar.Visible = true;
                // Configuracion Impresion
                String ConfigF = Acceso.DatoConfiguracion("Impresion." + Session["Usuario"].ToString() + "." + Listado);
                // The saved print type is selected only when an item with that exact value exists,
                // since assigning SelectedValue a value missing from a filled list throws.
                for (int i = 0; i < CmbTipoImpresion.Items.Count; i++)
                {
                    if (CmbTipoImpresion.Items[i].Value == ConfigF)
                        CmbTipoImpresion.SelectedValue = ConfigF;
                }
                // Configuracion Impresora
                String ConfigI = Acceso.DatoConfiguracion("Impresora." + Session["Usuario"].ToString() + "." + Listado);
                // The saved printer name is compared with each item's visible text; a name no
                // longer in the list leaves the current selection.
                for (int i = 0; i < CmbImpresora.Items.Count; i++)
                {
                    if (ConfigI == CmbImpresora.Items[i].Text)
                        CmbImpresora.SelectedValue = ConfigI;
                }
                // Listado:
                LblCabecera.Text = "Listado de Cobros";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Cobros.Listar(Condiciones, 0, Listado);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Pago")
            {
                BtnCobrar.Visible = true;
                // Configuracion Impresion
                String ConfigF = Acceso.DatoConfiguracion("Impresion." + Session["Usuario"].ToString() + "." + Listado);
                for (int i = 0; i < CmbTipoImpresion.Items.Count; i++)
                {
                    if (CmbTipoImpresion.Items[i].Value == ConfigF)
                        CmbTipoImpresion.SelectedValue = ConfigF;
                }
                // Configuracion Impresora
                String ConfigI = Acceso.DatoConfiguracion("Impresora." + Session["Usuario"].ToString() + "." + Listado);
                for (int i = 0; i < CmbImpresora.Items.Count; i++)
                {
                    if (ConfigI == CmbImpresora.Items[i].Text)
                        CmbImpresora.SelectedValue = ConfigI;
                }
                // Listado:
                LblCabecera.Text = "Listado de Pagos";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    GrillaListado.DataSource = Cobros.Listar(Condiciones, 0, Listado);
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Cobrar")
            {
                // Pending-sales listing: shows BtnCobro, loads the saved print settings, puts the
                // configured default exchange rate into TxtTipoCambio and restores the auto-print
                // checkbox through ChkImprimir.
                BtnCobro.Visible = true;
                // Configuracion Impresion
                String ConfigF = Acceso.DatoConfiguracion("Impresion." + Session["Usuario"].ToString() + "." + Listado);
                for (int i = 0; i < CmbTipoImpresion.Items.Count; i++)
                {
                    if (CmbTipoImpresion.Items[i].Value == ConfigF)
                        CmbTipoImpresion.SelectedValue = ConfigF;
                }
                // Configuracion Impresora
                String ConfigI = Acceso.DatoConfiguracion("Impresora." + Session["Usuario"].ToString() + "." + Listado);
                for (int i = 0; i < CmbImpresora.Items.Count; i++)
                {
                    if (ConfigI == CmbImpresora.Items[i].Text)
                        CmbImpresora.SelectedValue = ConfigI;
                }
                // Otros
                TxtTipoCambio.Text = Acceso.DatoConfiguracion("TipoCambioPredeterminado");
                ChkImprimir();

                // Listado:
                LblCabecera.Text = "Listado de Ventas";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {   
                    // Only documents that still owe money appear: not cancelled, balance above
                    // zero, and with a folio. The user's search terms, if any, go first and are
                    // joined with AND; for example "RazonSocialReceptor LIKE '%sol%'" is followed
                    // by " AND Estadodocumento <> 'Cancelado' AND Saldo > 0 AND Folio <> ''".
                    if (Condiciones != "")
                        Condiciones += " AND ";
                    // The footer row is where OcultarIdGrilla_RowDataBound writes the Total,
                    // Abonos and Saldo sums.
                    GrillaListado.ShowFooter = true;  

                    GrillaListado.DataSource = Documentos.Listar(Condiciones + "Estadodocumento <> 'Cancelado' AND Saldo > 0 AND Folio <> ''", 0, "documentoVenta", "Id");
                    // The first two column headers are renamed for this listing before binding, as
                    // in the Factura branch.
                    GrillaListado.Columns[0].HeaderText = "Adicional";
                    GrillaListado.Columns[1].HeaderText = "Cobrar";
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Pagar")
            {
                // Same flow as the Cobrar branch for purchases: the unpaid filter is applied to
                // documentoCompra, and print settings are read under the Pagar keys.
                BtnCobro.Visible = true;
                // Configuracion Impresion
                String ConfigF = Acceso.DatoConfiguracion("Impresion." + Session["Usuario"].ToString() + "." + Listado);
                for (int i = 0; i < CmbTipoImpresion.Items.Count; i++)
                {
                    if (CmbTipoImpresion.Items[i].Value == ConfigF)
                        CmbTipoImpresion.SelectedValue = ConfigF;
                }
                // Configuracion Impresora
                String ConfigI = Acceso.DatoConfiguracion("Impresora." + Session["Usuario"].ToString() + "." + Listado);
                for (int i = 0; i < CmbImpresora.Items.Count; i++)
                {
                    if (ConfigI == CmbImpresora.Items[i].Text)
                        CmbImpresora.SelectedValue = ConfigI;
                }
                // Otros
                    TxtTipoCambio.Text = Acceso.DatoConfiguracion("TipoCambioPredeterminado");
                    ChkImprimir();

                // Listado:
                LblCabecera.Text = "Listado de Compras";
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    if (Condiciones != "")
                        Condiciones += " AND ";
                    GrillaListado.ShowFooter = true;  

                    GrillaListado.DataSource = Documentos.Listar(Condiciones + "Estadodocumento <> 'Cancelado' AND Saldo > 0 AND Folio <> ''", 0, "documentoCompra", "Id");
                    GrillaListado.Columns[0].HeaderText = "Adicional";
                    GrillaListado.Columns[1].HeaderText = "Pagar";
                    GrillaListado.DataBind();
                    if (GrillaListado.Rows.Count == 0)
                        LblAlerta.Text = "No se encontraron resultados.";
                }
            }
            else if (Listado == "Formatoimpresion")
            {
                GrillaListado.DataSource = Documentos.ListarFormatosImpresion(Condiciones, 0, "formatoimpresion");
                GrillaListado.DataBind();
                if (GrillaListado.Rows.Count == 0)
                    LblAlerta.Text = "No se encontraron resultados.";
            }
            else if (Listado == "Corte")
            {
                LblCabecera.Text = "Corte de caja";
                GrillaListado.DataSource = Corte.ListarTodo(Condiciones, 0);
                GrillaListado.DataBind();
                if (GrillaListado.Rows.Count == 0)
                    LblAlerta.Text = "No se encontraron resultados.";
            }
            else if (Listado == "Descuentos")
            {
                LblCabecera.Text = "Descuentos";
                GrillaListado.DataSource = Descuentos.Listar(Condiciones, 0);
                GrillaListado.DataBind();
                if (GrillaListado.Rows.Count == 0)
                    LblAlerta.Text = "No se encontraron resultados.";
            }
            else if (Listado == "Grupos")
            {
                LblCabecera.Text = "Grupos";
                GrillaListado.DataSource = Grupos.Listar(Condiciones, 0);
                GrillaListado.DataBind();
                if (GrillaListado.Rows.Count == 0)
                    LblAlerta.Text = "No se encontraron resultados";
            }
            else if (Listado == "Formatoticket")
            {
                LblCabecera.Text = "Formato Impresion";    
                // The ticket-format listing takes no condition, so a search does not narrow it.
                GrillaListado.DataSource = FormatoImp.ListarTicketSector();
                GrillaListado.DataBind();
                if (GrillaListado.Rows.Count == 0)
                    LblAlerta.Text = "No se encontraron resultados";
            }
        }

        /// <summary>
        /// Grid cell 3 of each row holds the record Id; every branch below uses it in a redirect to
        /// the listing's edit or view page or in the action run here. Edit pages receive
        /// origen=List and registro=IdModificar along with the Id.
        /// </summary>
        protected void GrillaListado_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            Id = GrillaListado.Rows[e.NewSelectedIndex].Cells[3].Text;
            
            Listado = Request.QueryString["listado"];
            if (Listado == "Configuracion")
                Response.Redirect("configuraciones.aspx?origen=List&registro=IdModificar&Id=" + Id);
            else if (Listado == "Articulo")
                Response.Redirect("articulos.aspx?origen=List&registro=IdModificar&Id=" + Id);
            else if (Listado == "Cliente")
                Response.Redirect("clientes.aspx?origen=List&registro=IdModificar&Id=" + Id);
            else if (Listado == "Proveedor")
                Response.Redirect("proveedores.aspx?origen=List&registro=IdModificar&Id=" + Id);
            else if (Listado == "Empresa")
                Response.Redirect("empresas.aspx?origen=List&registro=IdModificar&Id=" + Id);
            else if (Listado == "Usuario")
                Response.Redirect("usuarios.aspx?origen=List&registro=IdModificar&Id=" + Id);
            else if (Listado == "Registroactividades")
                Response.Redirect("registroactividades.aspx?origen=List&registro=IdModificar&Id=" + Id);

            else if (Listado == "Venta") //Para Visualizar o Imprimir un ticket
            {
                // For sales, selecting a row prints a ticket instead of opening an editor: the
                // configured port, document kind "venta", ticket format and one copy go to
                // clsImpresionDirecta, and the string it returns is shown in LblError.
                clsImpresionDirecta ImpDirecta = new clsImpresionDirecta();
                String Puerto = Acceso.DatoConfiguracion("PuertoImpresora");
              
                LblError.Text = ImpDirecta.ImpresionDirecta(Puerto, "venta", Id, "ticket", "1"); //Al darle doble clic se imprime un ticket predeterminado
            }
            else if (Listado == "Factura" || Listado == "Credito" || Listado == "Acusecancelacion")
                Response.Redirect("mostrar.aspx?origen=List&Listado=" + Listado + "&Id=" + Id);
            else if (Listado == "Corte")
            {
                // Per-company tables are named by joining Session Rfc, Session Sucursal and the
                // base name; for example Rfc "AAA" and Sucursal "2" address "AAA2cortecaja". A cut
                // opens only when its EstadoCaja is non-empty; an empty value is reported as a
                // drawer that is still active.
                if (Acceso.DatoTablas("SELECT EstadoCaja FROM " + Session["Rfc"] + Session["Sucursal"] + "cortecaja WHERE Id=" + Id) != "")
                    Response.Redirect("mostrar.aspx?origen=List&Listado=" + Listado + "&Id=" + Id);
                else
                    LblError.Text = "Esta caja esta activa";
            }
            else if (Listado == "Reportes")
                Response.Redirect("reportes.aspx?origen=list&registro=IdModificar&Id=" + Id);
            else if (Listado == "Reportescampos")
                Response.Redirect("reportescampos.aspx?origen=list&registro=IdModificar&Id=" + Id);
            else if (Listado == "Reportesfiltros")
                Response.Redirect("reportesfiltros.aspx?origen=list&registro=IdModificar&Id=" + Id);
            else if (Listado == "Formatoimpresion")
                Response.Redirect("formatoimpresion.aspx?registro=IdModificar&Id=" + Id);

            else if (Listado == "Cobrar" || Listado == "Pagar")
            {
                String Ordenes = "";
                String Documento = "";
                String TablaDevoluciones = "";
                String TablaAbonos = "";

                // Kept in view state because the payment is completed on a later postback by one
                // of the Cerrar buttons.
                IdDocumento = Id;

                if (Listado == "Cobrar")
                {
                    Ordenes = "Cobros";
                    Documento = "documentoVenta";
                    TablaDevoluciones = "documentoDevolucion";
                }
                if (Listado == "Pagar")
                {
                    Ordenes = "Pagos";
                    Documento = "documentoCompra";
                    TablaDevoluciones = "documentoRechazo";
                }

                // Interest is recalculated from the document's stored percentage and current
                // interest before Saldo is read on the next line, so the amount offered for
                // payment reflects whatever CalcularIntereses writes.
                Documentos.CalcularIntereses(Id, Documento, Acceso.DatoTablas("SELECT PorcentajeIntereses FROM " + Session["Rfc"] + Session["Sucursal"] + Documento + " WHERE Id=" + Id), Acceso.DatoTablas("SELECT Intereses FROM " + Session["Rfc"] + Session["Sucursal"] + Documento + " WHERE Id=" + Id));
                LblTotalCobro.Text = Acceso.DatoTablas("SELECT Saldo FROM " + Session["Rfc"] + Session["Sucursal"] + Documento + " WHERE Id=" + IdDocumento);
                // The received amount is prefilled with the full balance, so accepting without
                // editing settles the document exactly and gives zero change.
                TxtEfectivoRecibido.Text = LblTotalCobro.Text;
                
                // A payment needs an open cash session in Session["IdCaja"]; with none, or with
                // "0", the modal shows the message panel instead of PnlCobros.
                if (Session["IdCaja"] == null || Session["IdCaja"].ToString() == "0")
                {
                    // One ModalPopupExtender serves every popup on the page; setting
                    // PopupControlID before Show chooses which panel appears.
                    VarPermisosModalPopupExtender.PopupControlID = "ConfirmacionEstado";
                    LblConfEstado.Text = "No hay cajas activas.";
                    VarPermisosModalPopupExtender.Show();
                }                
                else
                {
                    VarPermisosModalPopupExtender.PopupControlID = "PnlCobros";
                    VarPermisosModalPopupExtender.Show();
                }
            }
            else if (Listado == "Cobro" || Listado == "Pago")
            {   
                // For receipt listings the selected row is a stored cobro or pago, which Imprimir
                // reprints with the chosen format and number of copies.
                IdDocumento = Id;               
                Imprimir();
            }
            else if (Listado == "Descuentos")
                Response.Redirect("descuentos.aspx?origen=List&registro=IdModificar&Id=" + Id);
            else if (Listado == "Grupos")
                Response.Redirect("grupos.aspx?origen=List&registro=IdModificar&Id=" + Id);
            else if (Listado == "Formatoticket")
                Response.Redirect("formatoimpresion.aspx?Formato=ticket&Condicion=" + Id);
        }

        /// <summary>
        /// First step of deleting or cancelling: the row's Id is saved in view state for the
        /// confirming postback, then a popup is chosen. Document kinds check the document's state
        /// and the user's Cancelar right, Cobrar and Pagar return at once, and every other kind
        /// opens the Borrar panel.
        /// </summary>
        protected void GrillaListado_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            Listado = Request.QueryString["listado"];
            IdEliminar = GrillaListado.Rows[e.RowIndex].Cells[3].Text;

            if (Listado == "Pedido" || Listado == "Venta" || Listado == "Factura" || Listado == "Credito" || Listado == "Devolucion" || Listado == "Compra" || Listado == "Rechazo" || Listado == "Cotizacion")
            {
                // The related-documents option is shown only for the three kinds that Cancelar can
                // cancel in cascade.
                if (Listado == "Pedido" || Listado == "Venta" || Listado == "Factura")
                    ChkCancelarDocumentosRelacionados.Visible = true;

                String Estado = "";

                String Tabla = "";

                // Document tables are "documento" plus the listing name; Venta gives
                // "documentoVenta".
                Tabla = "documento" + Listado;

                Estado = Documentos.EstadoDocumento(IdEliminar, Tabla);
                
                Permiso = PedirPermiso(Listado, "Cancelar");

                // States that still allow cancelling are empty, Impreso, Prueba and Timbrado; in
                // the first branch any state containing "Facturado" is allowed too. For example a
                // Factura whose state is "Facturado" passes, while a Venta in "Facturado" gets the
                // message "Este documento esta Facturado". A non-empty message means the cancel is
                // blocked.
                if(Listado == "Devolucion" || Estado == "Rechazo" || Listado == "Factura" || Listado == "Credito")
                {
                    if (Estado != "" && Estado != "Impreso" && Estado != "Prueba" && Estado != "Timbrado" && !Estado.Contains("Facturado"))
                        Estado = "Este documento esta " + Estado;
                    else
                        Estado = "";
                }
                else
                {
                    if (Estado != "" && Estado != "Impreso" && Estado != "Prueba" && Estado != "Timbrado")
                        Estado = "Este documento esta " + Estado;
                    else
                        Estado = "";
                }

                // A blocked state is reported first; only an allowed state reaches the permission
                // check, which opens either the permission popup or the cancel confirmation.
                if (Estado != "")
                {
                    LblConfEstado.Text = Estado;
                    VarPermisosModalPopupExtender.PopupControlID = "ConfirmacionEstado";
                    VarPermisosModalPopupExtender.Show();
                }
                else
                {
                    if (Permiso == "0" || Permiso == "Error")
                    {
                        VarPermisosModalPopupExtender.PopupControlID = "PermisosListar";
                        VarPermisosModalPopupExtender.Show();
                    }
                    else
                    {
                        VarPermisosModalPopupExtender.PopupControlID = "PnlConfirmacionCancelar";
                        VarPermisosModalPopupExtender.Show();                        
                    }
                }
            }

            else if (Listado == "Cobrar" || Listado == "Pagar")
            {
                return;
            }
            else
            {
                VarPermisosModalPopupExtender.PopupControlID = "Borrar";
                VarPermisosModalPopupExtender.Show();
            }
        }

        /// <summary>
        /// Yes button of the cancel confirmation; IdEliminar comes back from view state and Listado
        /// from Page_Load.
        /// </summary>
        protected void BtnSiPopupCancelar_Click(object sender, EventArgs e)
        {
            Cancelar();
        }

        /// <summary>
        /// Cancels the document whose Id is in IdEliminar. With the related-documents box ticked,
        /// Pedido, Venta and Factura go to their cascading cancel methods and nothing else runs.
        /// Without it, returns and rejections first undo their credit on payments, invoices and
        /// credit notes go through Facturas.Eliminar, and the rest through Documentos.Eliminar with
        /// an activity-log entry. The grid is rebound without filter at the end in every case.
        /// </summary>
        protected void Cancelar()
        {
            String Mensaje = "";

            if (ChkCancelarDocumentosRelacionados.Checked)
            {
                if (Listado == "Pedido" || Listado == "Venta" || Listado == "Factura")
                {
                    if (Listado == "Pedido")
                        Documentos.CancelarPedido(IdEliminar, "");
                    else if (Listado == "Venta")
                        Documentos.CancelarVenta(IdEliminar);
                    else if (Listado == "Factura")
                        Documentos.CancelarFactura(IdEliminar);
                }
            }
          else
            {
                // A return (sales) or a rejection (purchases) may have been applied as credit on
                // payments: Ordenes names the payment table and Documento the document table whose
                // balances those payments changed.
                if (Listado == "Devolucion" || Listado == "Rechazo")
                {
                    String Ordenes = "";
                    String Documento = "";

                    if (Listado == "Devolucion")
                    {
                        Ordenes = "Cobros";
                        Documento = "documentoVenta";
                    }
                    else if (Listado == "Rechazo")
                    {
                        Ordenes = "Pagos";
                        Documento = "DocumentoCompra";
                    }

                    // Only Grupo "0" goes through the reversal; any other group sets a message,
                    // and that message later prevents the generic delete of the return.
                    String GrupoDevolucion = Acceso.DatoTablas("SELECT Grupo FROM [Tabla]documento" + Listado + " WHERE Id=" + IdEliminar);

                    String Consultar = "SELECT * FROM [Tabla]" + Ordenes + " WHERE IdCredito=" + IdEliminar;

                    DataTable Consulta = Acceso.RegistroConsultado(Consultar);

                    String AbonoTotalString;
  
                    
                    // Each payment linked to this return through IdCredito is reversed on its own,
                    // selected by its Id.
                    for (int i = 0; i < Consulta.Rows.Count; i++)
                    {
                       
                            if (GrupoDevolucion == "0")
                            {
                                // Takes the payment's Vale back off the paid document. T-SQL
                                // evaluates every SET expression on the row's values from before
                                // the update, so both CASE tests see the original Abonos. With
                                // Abonos 300 and Vale 100 the document ends at Abonos 200 and
                                // Saldo plus 100; with Abonos 50 and Vale 100 it ends at Abonos 0
                                // and Saldo plus 50.
                                Consultar = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Documento +
                                " SET Abonos = CASE WHEN Abonos < Vale THEN 0 ELSE Abonos-Vale END, Saldo = CASE WHEN Abonos < Vale THEN Saldo+Abonos ELSE Saldo+Vale END" +
                                " FROM " + Session["Rfc"] + Session["Sucursal"] + Documento + " d JOIN " + Session["Rfc"] + Session["Sucursal"] + Ordenes + " c" +
                                " ON d.Id = c.IdCuenta WHERE IdCredito=" + IdEliminar + " AND c.Id=" + Consulta.Rows[i]["Id"].ToString()
                                ;

                                Acceso.RegistroModificado(Consultar, "");

                                // Comes after the document update because that update reads Vale
                                // through the join; zeroing Vale first would leave the document
                                // unchanged. AbonoTotal drops by the same Vale.
                                Consultar = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Ordenes +
                            " SET AbonoTotal=AbonoTotal-Vale,Vale=0 WHERE IdCredito=" + IdEliminar + " AND Id=" + Consulta.Rows[i]["Id"].ToString();

                                Acceso.RegistroModificado(Consultar, "");


                                Consultar = "SELECT AbonoTotal FROM " + Session["Rfc"] + Session["Sucursal"] + Ordenes +
                                " WHERE IdCredito=" + IdEliminar;
                                // The new total is read again and stored in words through
                                // CantidadEnLetra; a lookup answer of "Error" skips that step.
                                AbonoTotalString = Acceso.DatoTablas(Consultar);

                                if (AbonoTotalString != "Error")
                                {
                                    Consultar = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Ordenes +
                                    " SET AbonoTotalLetra='" + Acceso.CantidadEnLetra(Convert.ToDouble(AbonoTotalString), "") +
                                    "' WHERE IdCredito=" + IdEliminar;

                                    Acceso.RegistroModificado(Consultar, "");
                                }
                            }
                            else
                                Mensaje = "No se puede cancelar esta devolucion porque esta relacionada con una nota de credito";
                                                       
                    }


                    // Once every payment has been reversed, any left with nothing, such as one
                    // whose AbonoTotal of 100 was all Vale, is deleted.
                    Consultar = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + Ordenes +
                        " WHERE AbonoTotal<=0 AND IdCredito=" + IdEliminar;

                    Acceso.RegistroModificado(Consultar, "");
                    
                    // Documents grouped under this return's Id are marked Cancelado.
                    Consultar = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Documento +
                        " SET EstadoDocumento='Cancelado' WHERE Grupo=" + IdEliminar;

                    Acceso.RegistroModificado(Consultar, "");
                }
                if (Listado == "Factura" || Listado == "Credito")
                {
                    Mensaje = "";

                    Facturas.Eliminar(IdEliminar, Listado, out Mensaje);

                    // Angle brackets are removed from the message before it goes into the label.
                    if (Mensaje != "")
                        LblError.Text = Mensaje.Replace("<", "").Replace(">", "");
                }
                else
                {
                    // The generic delete runs only when no message was raised above, then logs a
                    // Cancelar entry with the value of Documentos.ConsultaSQL().
                    if (Mensaje == "")
                    {
                        Documentos.Eliminar(IdEliminar, "documento" + Listado);
                        RActividades.Agregar(IdEliminar, Listado, "Cancelar", Session["Usuario"].ToString(), Documentos.ConsultaSQL());
                    }
                    else
                        LblError.Text = Mensaje;
                }
            }
            ListadoLlenar("");
        }

        /// <summary>
        /// Runs the final delete for the current listing, then logs it with the helper's
        /// ConsultaSQL value under a display name such as "Clientes" or "Rpt Campos". Cobro and
        /// Pago are logged as Cancelar. Document kinds go to Cancelar, which works on IdEliminar
        /// rather than the Id argument.
        /// </summary>
        protected void EliminarRegistro(String Id)
        {
            if (Listado == "Cliente")
            {
                Clientes.Eliminar(Id);
                RActividades.Agregar(Id, "Clientes", "Eliminar", Session["Usuario"].ToString(), Clientes.ConsultaSQL());
            }
            else if (Listado == "Articulo")
            {
                Articulos.Eliminar(Id);
                RActividades.Agregar(Id, "Artículos", "Eliminar", Session["Usuario"].ToString(), Articulos.ConsultaSQL());
            }
            else if (Listado == "Proveedor")
            {
                Proveedores.Eliminar(Id);
                RActividades.Agregar(Id, "Proveedores", "Eliminar", Session["Usuario"].ToString(), Proveedores.ConsultaSQL());
            }
            else if (Listado == "Usuario")
            {
                Usuarios.Eliminar(Id);
                RActividades.Agregar(Id, "Usuarios", "Eliminar", Session["Usuario"].ToString(), Usuarios.ConsultaSQL());
            }
            else if (Listado == "Reportes")
            {
                Reportes.Eliminar(Id);
                RActividades.Agregar(Id, "Reportes", "Eliminar", Session["Usuario"].ToString(), Reportes.ConsultaSQL());
            }
            else if (Listado == "Reportescampos")
            {
                Reportes.ELiminarCampos(Id);
                RActividades.Agregar(Id, "Rpt Campos", "Eliminar", Session["Usuario"].ToString(), Reportes.ConsultaSQL());
            }
            else if (Listado == "Reportesfiltros")
            {
                Reportes.EliminarFiltros(Id);
                RActividades.Agregar(Id, "Rpt Filtros", "Eliminar", Session["Usuario"].ToString(), Reportes.ConsultaSQL());
            }
            else if (Listado == "Cobro")
            {                
                Cobros.Eliminar(Id, "Cobros");
                RActividades.Agregar(Id, "Cobros", "Cancelar", Session["Usuario"].ToString(), Cobros.ConsultaSQL());
            }
            else if (Listado == "Pago")
            {
                Cobros.Eliminar(Id, "Pagos");
                RActividades.Agregar(Id, "Pagos", "Cancelar", Session["Usuario"].ToString(), Cobros.ConsultaSQL());
            }
            else if (Listado == "Pedido" || Listado == "Venta" || Listado == "Factura" || Listado == "Credito" || Listado == "Devolucion" || Listado == "Compra" || Listado == "Rechazo" || Listado == "Cotizacion")
            {                
                Cancelar();
            }
            else if (Listado == "Descuentos")
            {
                Descuentos.Eliminar(Id);
                RActividades.Agregar(Id, "Descuentos", "Eliminar", Session["Usuario"].ToString(), Descuentos.ConsultaSQL());
            }
            else if (Listado == "Grupos")
            {
                Grupos.Eliminar(Id);
                RActividades.Agregar(Id, "Grupos", "Eliminar", Session["Usuario"].ToString(), Grupos.ConsultaSQL());
            }
            ListadoLlenar("");
        }

        /// <summary>
        /// Sends the user to the creation page for the listing, with registro=IdNuevo and Id=0 for
        /// the editors that take them. Response.Redirect ends the response, so the first matching
        /// test wins even though the tests are not chained with else; kinds without a target do
        /// nothing.
        /// </summary>
        protected void BtnNuevo_Click(object sender, EventArgs e)
        {
            Listado = Request.QueryString["listado"];
            if (Listado == "Articulo")
            Response.Redirect("articulos.aspx?registro=IdNuevo&Id=0&origen=List");

            if (Listado == "Cliente")
                Response.Redirect("clientes.aspx?registro=IdNuevo&Id=0&origen=List");

            if (Listado == "Proveedor")
                Response.Redirect("proveedores.aspx?registro=IdNuevo&Id=0&origen=List");

            if (Listado == "Usuario")
                Response.Redirect("usuarios.aspx?registro=IdNuevo&Id=0&origen=List");

            if (Listado == "Compra")
                Response.Redirect("compras.aspx");

            if (Listado == "Factura" || Listado == "Credito")
                Response.Redirect("facturas.aspx?registro=IdNuevo&Id=0&origen=list&listado=" + Listado);

            if (Listado == "Reportes")
                Response.Redirect("reportes.aspx?registro=IdNuevo&Id=0&origen=List");
            
            if (Listado == "Reportescampos")
                Response.Redirect("reportescampos.aspx?registro=IdNuevo&Id=0&origen=List");
            
            if (Listado == "Reportesfiltros")
                Response.Redirect("reportesfiltros.aspx?registro=IdNuevo&Id=0&origen=List");

            if (Listado == "Corte")
                Response.Redirect("cortecaja.aspx?");
            if (Listado == "Descuentos")
                Response.Redirect("descuentos.aspx?registro=IdNuevo&Id=0&origen=List");
            if (Listado == "Grupos")
                Response.Redirect("grupos.aspx?registro=IdNuevo&Id=0&origen=List");
        }

        /// <summary>
        /// Retries an action with credentials typed into the permission popup. Confirm with
        /// "Usuario" first checks user and password, and "Error" reopens the popup with an error
        /// text. Otherwise VarAccion, set to "Listar" by ListadoLlenar or "Eliminar" by
        /// CancelarDocumentos, decides whether the listing is rebound or IdEliminar is deleted,
        /// each only if the typed user holds the matching right.
        /// </summary>
        protected void AceptarListar()
        {
            Listado = Request.QueryString["listado"];
            Usuario = TxtUsuarioListar.Text;
            Contrasena = TxtContrasenaListar.Text;

            String Tipo = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), "Usuario");

            if (Tipo == "Error")
            {
                LblUsuarioListado.Text = "Nombre de usuario o contraseña incorrectos.";
                VarPermisosModalPopupExtender.PopupControlID = "PermisosListar";
                VarPermisosModalPopupExtender.Show();
            }
            else
            {
                // Preset text shown the next time the popup opens, in case the typed user lacks
                // the right.
                LblUsuarioListado.Text = "Ingresa un nombre de usuario y contraseña válidos.";
                if (VarAccion.Value == "Listar")
                {
                    // Same key scheme as PedirPermiso, e.g. Cliente asks for "ClientesConsultar"
                    // and Cotizacion for "CotizacionesConsultar", but checked for the typed user
                    // instead of the session user.
                    if (Listado == "Configuracion" || Listado == "Devolucion" || Listado == "Cotizacion" || Listado == "Proveedor")
                        Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), Listado + "esConsultar");
                    else if (Listado == "Empresa")
                        Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), "EmpresasModificar");
                    else if (Listado == "Reportes" || Listado == "Reportescampos" || Listado == "Reportesfiltros")
                        Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), "ReportesConsultar");
                    else
                        Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), Listado + "sConsultar");
                    if (Permiso == "0" || Permiso == "Error")
                    {
                        VarPermisosModalPopupExtender.PopupControlID = "PermisosListar";
                        VarPermisosModalPopupExtender.Show();
                    }
                    else
                        ListadoLlenar("");
                }
                if (VarAccion.Value == "Eliminar")
                {
                    // Delete rights: catalogs need Eliminar, documents and receipts need Cancelar,
                    // e.g. Proveedor asks for "ProveedoresEliminar" and Pedido for
                    // "PedidosCancelar". A kind outside these tests keeps the Permiso computed in
                    // Page_Load.
                    if(Listado == "Proveedor")
                        Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), Listado + "esEliminar");
                    else if (Listado == "Devolucion" || Listado == "Cotizacion")
                        Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), Listado +"esCancelar");
                    else if(Listado == "Usuario" || Listado == "Cliente" || Listado == "Articulo")
                        Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), Listado + "sEliminar");
                    else if (Listado == "Pedido" || Listado == "Venta" || Listado == "Credito" || Listado == "Factura" 
                        || Listado == "Compra" || Listado == "Rechazo" || Listado == "Cobro" || Listado == "Pago")
                        Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), Listado + "sCancelar");
                    else if (Listado == "Reportes" || Listado == "Reportescampos" || Listado == "Reportesfiltros")
                        Permiso = Autorizar.Confirmar(Usuario, Contrasena, Session["IdEmpresa"].ToString(), "ReportesConsultar");
                    if (Permiso == "0" || Permiso == "Error")
                    {
                        VarPermisosModalPopupExtender.PopupControlID = "PermisosListar";
                        VarPermisosModalPopupExtender.Show();
                    }
                    else
                        EliminarRegistro(IdEliminar);
                }
            }
        }

        protected void BtnAceptarListar_Click(object sender, EventArgs e)
        {
            AceptarListar();
        }

        protected void BtnCancelarListar_click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Picks the image for the delete column: the greyed version for Configuracion, Empresa,
        /// Formatoimpresion, Corte, Entrada, Salida and the pending Cobrar and Pagar lists, the
        /// normal one for the rest. Paths are relative to this page's folder.
        /// </summary>
        protected string IcoEliminar()
        {
            Listado = Request.QueryString["listado"];
            if (Listado == "Configuracion" || Listado == "Empresa" || Listado == "Formatoimpresion" || Listado == "Corte" || Listado == "Entrada" || Listado == "Salida"
                || Listado == "Cobrar" || Listado == "Pagar")
                return "../imagenes/cancelarbyn.png";
            else
                return "../imagenes/cancelar.png";
        }

        /// <summary>
        /// Picks the image for the select column: a cash icon for the pending lists, a printer for
        /// Venta, Cobro and Pago, whose selection prints, and an edit icon elsewhere.
        /// </summary>
        protected string IcoEditar()
        {
            Listado = Request.QueryString["listado"];
            if (Listado == "Cobrar" || Listado == "Pagar")
                return "../imagenes/cobrar.png";
            else if(Listado == "Venta" || Listado == "Cobro" || Listado == "Pago")
                return "../imagenes/print35.png";
            else
                return "../imagenes/edit.png";
        }

        /// <summary>
        /// Returns false for the kinds in the long list. Catalogs ask PedirPermiso for the Eliminar
        /// right and receipts for Cancelar; any other kind reuses the Permiso from Page_Load. Only
        /// "0" gives false, so "Error" yields true.
        /// </summary>
        protected Boolean MostrarConfirmacion()
        {
            Listado = Request.QueryString["listado"];

            if (Listado == "Cliente" || Listado == "Articulo" || Listado == "Usuario" || Listado == "Proveedor")
                Permiso = PedirPermiso(Listado, "Eliminar");
            else if (Listado == "Cobro" || Listado == "Pago")
                Permiso = PedirPermiso(Listado, "Cancelar");
            else if (Listado == "Configuracion" || Listado == "Empresa" || Listado == "Pedido" || Listado == "Venta" || Listado == "Devolucion"
                || Listado == "Compra" || Listado == "Rechazo" || Listado == "Entrada" || Listado == "Salida" || Listado == "Cotizacion"
                || Listado == "Cobrar" || Listado == "Pagar" || Listado == "Formatoimpresion" || Listado == "Factura" || Listado == "Credito" || Listado == "Corte"
                )
                return false;

            if (Permiso == "0")
                return false;
            else
                return true;
        }

        /// <summary>
        /// Items are inserted at index 0, so each lands above the previous and the last inserted
        /// shows first; for Cliente the order becomes Nombre, Codigo Cliente, RFC, Domicilio, ahead
        /// of any items already in the combo. Each value is a column expression placed into the
        /// LIKE condition built by BtnBuscar_Click. The switch reads the Listado field, which
        /// Page_Load sets before calling this.
        /// </summary>
        protected void LlenarCmbBuscar(String condicion)
        {
            switch (Listado)
            {
                case "Configuracion":
                    CmbBuscar.Items.Insert(0, new ListItem("Configuración", "Valor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Dato", "Dato"));
                    break;

                case "Cliente":
                    // The columns are joined with +, so a word matches when it appears anywhere in
                    // the street and numbers taken together.
                    CmbBuscar.Items.Insert(0, new ListItem("Domicilio", "(Calle+NoInterior+NoExterior)"));
                    CmbBuscar.Items.Insert(0, new ListItem("RFC", "Rfc"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "Codigo"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre", "(NombreEmpresa+RazonSocial)"));
                    break;

                case "Articulo":
                    // Qualified names such as a.Descripcion and c.Grupo only work inside a listing
                    // query that defines those aliases.
                    CmbBuscar.Items.Insert(0, new ListItem("Grupo", "c.Grupo"));
                    CmbBuscar.Items.Insert(0, new ListItem("Código de Barras", "a.CodigoBarras"));
                    CmbBuscar.Items.Insert(0, new ListItem("Descripción del artículo", "a.Descripcion"));
                    break;

                case "Empresa":
                    CmbBuscar.Items.Insert(0, new ListItem("RFC", "Rfc"));
                    CmbBuscar.Items.Insert(0, new ListItem("Razón Social", "RazonSocial"));
                    break;

                case "Usuario":
                    CmbBuscar.Items.Insert(0, new ListItem("Usuario", "Usuario"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre", "Nombre"));
                    break;

                case "Proveedor":
                    CmbBuscar.Items.Insert(0, new ListItem("RFC", "Rfc"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Proveedor", "CodigoReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre", "(NombreEmpresa+RazonSocial)"));
                    break;

                case "Registroactividades":
                    CmbBuscar.Items.Insert(0, new ListItem("Referencia", "Referencia"));
                    CmbBuscar.Items.Insert(0, new ListItem("Objeto", "Objeto"));
                    CmbBuscar.Items.Insert(0, new ListItem("Actividad", "Actividad"));
                    CmbBuscar.Items.Insert(0, new ListItem("Usuario", "Usuario"));
                    break;

                case "Pedido":
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre corto", "NombreEmpresaReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "CodigoReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "RazonSocialReceptor"));
                    break;

                case "Cotizacion":
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre corto", "NombreEmpresaReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "CodigoReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "RazonSocialReceptor"));
                    break;

                case "Venta":
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre corto", "NombreEmpresaReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "CodigoReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "RazonSocialReceptor"));
                    break;

                case "Factura":                    
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));  
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre corto", "NombreEmpresaReceptor"));                    
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "RazonSocialReceptor"));   
                    break;

                case "Credito":
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre corto", "NombreEmpresaReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "RazonSocialReceptor"));
                    break;

                case "Devolucion":
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre corto", "NombreEmpresaReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "CodigoReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "RazonSocialReceptor"));
                    break;

                case "Compra":
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre corto", "NombreEmpresaReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Proveedor", "CodigoReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Proveedor", "RazonSocialReceptor"));
                    break;

                case "Rechazo":
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre corto", "NombreEmpresaReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Proveedor", "CodigoReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Proveedor", "RazonSocialReceptor"));
                    break;

                case "Entrada":
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "CodigoReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "RazonSocialReceptor"));
                    break;

                case "Salida":
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "CodigoReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "RazonSocialReceptor"));
                    break;

                case "Reportes":
                    CmbBuscar.Items.Insert(0, new ListItem("Archivo", "Archivo"));
                    CmbBuscar.Items.Insert(0, new ListItem("Categoria", "Categoria"));
                    CmbBuscar.Items.Insert(0, new ListItem("Nombre", "Nombre"));
                    break;

                case "Reportescampos":
                    CmbBuscar.Items.Insert(0, new ListItem("Campo", "Campo"));
                    CmbBuscar.Items.Insert(0, new ListItem("Alias", "Alias"));
                    CmbBuscar.Items.Insert(0, new ListItem("IdReporte", "IdReporte"));
                    break;

                case "Reportesfiltros":
                    CmbBuscar.Items.Insert(0, new ListItem("Campo", "Campo"));
                    CmbBuscar.Items.Insert(0, new ListItem("Alias", "Alias"));
                    CmbBuscar.Items.Insert(0, new ListItem("Tipo", "Tipo"));
                    CmbBuscar.Items.Insert(0, new ListItem("IdReporte", "IdReporte"));
                    break;

                case "Cobro":                    
                    CmbBuscar.Items.Insert(0, new ListItem("Usuario", "t.Usuario"));
                    CmbBuscar.Items.Insert(0, new ListItem("Folio Abono", "t.Folio"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "c.Codigo"));  
                    CmbBuscar.Items.Insert(0, new ListItem("NombreCorto", "c.NombreEmpresa"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "d.RazonSocialReceptor"));
                    break;
                
                case "Pago":                    
                    CmbBuscar.Items.Insert(0, new ListItem("USuario", "t.Usuario"));
                    CmbBuscar.Items.Insert(0, new ListItem("Folio Abono", "t.Folio"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "c.Codigo"));
                    CmbBuscar.Items.Insert(0, new ListItem("NombreCorto", "c.NombreEmpresa"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "d.RazonSocialReceptor"));
                    break;

                case "Cobrar":
                    CmbBuscar.Items.Insert(0, new ListItem("Folio de Factura", "EstadoDocumento"));  
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "Codigo"));                   
                    CmbBuscar.Items.Insert(0, new ListItem("NombreCorto", "NombreEmpresaReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "RazonSocialReceptor"));
                    break;

                case "Pagar":
                    CmbBuscar.Items.Insert(0, new ListItem("Estado", "EstadoDocumento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Codigo Cliente", "Codigo"));
                    CmbBuscar.Items.Insert(0, new ListItem("NombreCorto", "NombreEmpresaReceptor"));
                    CmbBuscar.Items.Insert(0, new ListItem("Cliente", "RazonSocialReceptor"));
                    break;
                case "Corte":            
                    CmbBuscar.Items.Insert(0, new ListItem("UsuarioCierre", "UsuarioCierre"));
                    CmbBuscar.Items.Insert(0, new ListItem("UsuarioApertura", "UsuarioApertura"));
                    break;
                case "Descuentos":            
                    CmbBuscar.Items.Insert(0, new ListItem("TipoDescuento", "TipoDescuento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Descuento", "Descuento"));
                    CmbBuscar.Items.Insert(0, new ListItem("Descripcion", "Descripcion"));
                    break;
                case "Grupos":
                    CmbBuscar.Items.Insert(0, new ListItem("Descripcion", "Descripcion"));
                    break;
             }
        }
        /// <summary>
        /// Builds the search condition word by word. A space is appended so the last word is
        /// flushed too; each word becomes "&lt;column&gt; LIKE '%word%'" with single quotes
        /// doubled, and words are joined with AND. For example "ana lopez" on Nombre gives "Nombre
        /// LIKE '%ana%' AND Nombre LIKE '%lopez%'", and repeated spaces add nothing because an
        /// empty word is skipped. An empty box leaves Condicion empty and lists everything.
        /// </summary>
        protected void BtnBuscar_Click(object sender, EventArgs e)
        {
            // Nothing happens when the combo's selected value is empty, so no condition is built
            // without a column.
            if (CmbBuscar.SelectedValue != "")
            {
                String Dato = "";
                String Cat = TxtBuscar.Text + " ";
                Condicion = "";
                Busqueda = "Activo";

                for (int i = 0; i < Cat.Length; i++)
                {
                    if (Cat.Substring(i, 1) == " " && Dato != "")
                    {
                        if (Condicion != "")
                            Condicion = Condicion + " AND ";
                        Condicion = Condicion + CmbBuscar.SelectedValue + " LIKE '%" + Dato.Replace("'", "''") + "%'";
                        Dato = "";
                    }
                    else
                        Dato += Cat.Substring(i, 1);
                }                
                ListadoLlenar(Condicion);
            }
        }

        /// <summary>
        /// Rebinds the requested page: the grid holds no data between requests, so each branch
        /// queries again with the saved Condicion and sets PageIndex before DataBind. Usuario and
        /// Empresa add the company limit unless Permiso is "2"; with Condicion "" and company 3
        /// that is "IdEmpresa = 3". Cobrar and Pagar rebuild the same unpaid filter and column
        /// headers as ListadoLlenar.
        /// </summary>
        protected void GrillaListado_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            Listado = Request.QueryString["listado"];

            if (Listado == "Articulo")
            {
                GrillaListado.DataSource = Articulos.Listar(Condicion, 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Cliente")
            {
                GrillaListado.DataSource = Clientes.Listar(Condicion, 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Proveedor")
            {
                GrillaListado.DataSource = Proveedores.Listar(Condicion, 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Usuario")
            {
                GrillaListado.DataSource = Usuarios.Listar(Condicion + (Permiso == "2" ? "" : (Condicion != "" ? " AND " : "") + "IdEmpresa = " + Session["IdEmpresa"].ToString()), 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Empresa")
            {
                GrillaListado.DataSource = Empresas.Listar(Condicion + (Permiso == "2" ? "" : (Condicion != "" ? " AND " : "") + "Id = " + Session["IdEmpresa"].ToString()), 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Configuracion")
            {
                GrillaListado.DataSource = Configuraciones.Listar(Condicion);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Registroactividades")
            {
                GrillaListado.DataSource = RActividades.Listar(Condicion, 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Pedido" || Listado == "Venta" || Listado == "Devolucion" || Listado == "Compra" || Listado == "Rechazo" || Listado == "Cotizacion" || Listado == "Entrada" || Listado == "Salida")
            {
                // Generic document kinds share one branch because their table name is "documento"
                // plus the listing name.
                GrillaListado.DataSource = Documentos.Listar(Condicion, 0, "documento" + Listado, "Id");
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Factura" || Listado == "Credito")
            {
                GrillaListado.DataSource = Facturas.Listar(Condicion, 0, "documento" + Listado);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Cobro" || Listado == "Pago")
            {
                GrillaListado.DataSource = Cobros.Listar(Condicion, 0, Listado);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Cobrar")
            {
                String Condiciones = Condicion;
                if (Condiciones != "")
                    Condiciones = Condiciones + " AND ";
                GrillaListado.ShowFooter = true;
                GrillaListado.DataSource = Documentos.Listar(Condiciones + "Estadodocumento <> 'Cancelado' AND Saldo > 0 AND Folio <> ''", 0, "documentoVenta", "Id");
                GrillaListado.Columns[0].HeaderText = "Adicional";
                GrillaListado.Columns[1].HeaderText = "Cobrar";
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Pagar")
            {
                String Condiciones = Condicion;
                if (Condiciones != "")
                    Condiciones = Condiciones + " AND ";
                GrillaListado.ShowFooter = true;
                GrillaListado.DataSource = Documentos.Listar(Condiciones + "Estadodocumento <> 'Cancelado' AND Saldo > 0 AND Folio <> ''", 0, "documentoCompra", "Id");
                GrillaListado.Columns[0].HeaderText = "Adicional";
                GrillaListado.Columns[1].HeaderText = "Pagar";
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Reportes")
            {
                GrillaListado.DataSource = Reportes.Listar(Condicion, 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }            
            else if (Listado == "Reportescampos")
            {
                GrillaListado.DataSource = Reportes.ListarCampos(Condicion, 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }            
            else if (Listado == "Reportesfiltros")
            {
                GrillaListado.DataSource = Reportes.ListarFiltros(Condicion, 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Corte")
            {
                GrillaListado.DataSource = Corte.ListarTodo(Condicion, 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Formatoimpresion")
            {
                GrillaListado.DataSource = Documentos.ListarFormatosImpresion(Condicion, 0, "formatoimpresion");
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Descuentos")
            {
                GrillaListado.DataSource = Descuentos.Listar(Condicion, 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
            else if (Listado == "Grupos")
            {
                GrillaListado.DataSource = Grupos.Listar(Condicion, 0);
                GrillaListado.PageIndex = e.NewPageIndex;
                GrillaListado.DataBind();
            }
        }

        protected void CmbList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo holds page sizes; Convert.ToInt16 throws on a value that is not a number.
            // The grid is rebound with the current search so the filter survives the size change.
            GrillaListado.PageSize = Convert.ToInt16(CmbList.SelectedValue);
            ListadoLlenar(Condicion);
        }

        /// <summary>
        /// Records one payment for IdDocumento under Cobrar (cobros on sales) or Pagar (pagos on
        /// purchases). It opens the cash drawer, reads the balance, puts the received amount under
        /// the chosen method, works out the change, saves the receipt with a new folio, lowers the
        /// document balance and prints when the checkbox is ticked.
        /// </summary>
        protected void AceptarCobros(String EfectivoRecibido, String TipoCambio, String FormaPago, String Observaciones)
        {
            clsFolios Folio = new clsFolios();
            clsImpresionDirecta ImpDirecta = new clsImpresionDirecta();
            
            String Archivo = "";
            String Documento = "";
            String Caja = "";
            double Cambio = 0;
            String Tabla = "";

            if (Listado == "Cobrar")
            {
                Tabla = "Cobros";
                Archivo = "cobro";
                Documento = "documentoVenta";
                // Session["IdCaja"] must hold a value here; the selection handler opens the
                // payment panel only when it is set and not "0".
                Caja = Session["IdCaja"].ToString();
            }
            if (Listado == "Pagar")
            {
                Tabla = "Pagos";
                Archivo = "pago";
                Documento = "documentoCompra";
                Caja = Session["IdCaja"].ToString();
            }

            // Drawer errors are only shown in LblError by AbrirCajonDinero, so the payment goes
            // on.
            AbrirCajonDinero();

            double EfectivoRecibi = Convert.ToDouble(EfectivoRecibido);
            double SaldoDoc = Convert.ToDouble(Acceso.DatoTablas("SELECT saldo FROM [Tabla]" + Documento + " WHERE Id=" + IdDocumento));
            
            double Efectivo = 0;
            double Vale = 0;
            double Tarjeta = 0;
            double Cheque = 0;
            double Deposito = 0;
            double Dolar = 0;

            double Pesos = 0;

            String Resultado = "";

            // The method code decides which of the six amounts receives the whole received sum;
            // the others stay 0 on the receipt.
            if (FormaPago == "EFECTIVO")
                Efectivo = EfectivoRecibi;
            if (FormaPago == "VALE")
                Vale = EfectivoRecibi;
            if (FormaPago == "TARJETA")
                Tarjeta = EfectivoRecibi;
            if (FormaPago == "CHEQUE")
                Cheque = EfectivoRecibi;
            if (FormaPago == "DEPOSITO")
                Deposito = EfectivoRecibi;
            if (FormaPago == "DOLAR")
                Dolar = EfectivoRecibi;

            // For dollars the change compares the balance converted with the exchange rate against
            // the received amount; for every other method it is received minus balance. For
            // example a balance of 150 paid with 200 in cash gives 50 change, while 100 gives -50,
            // which the next step clamps to 0.
            if (FormaPago == "DOLAR")
            {
                Pesos = SaldoDoc * Convert.ToDouble(TipoCambio);
                Cambio = Pesos - EfectivoRecibi;
            }
            else
                Cambio = EfectivoRecibi - SaldoDoc;
            
            if (Cambio < 0)
                Cambio = 0;

            String IdCobro;
            // A new folio for the receipt table is requested just before saving.
            String FolioCobro = Folio.FolioDocumento(Tabla, "");
             
            // IdCobro receives the new receipt's Id, used below for printing. A non-empty result
            // from Agregar is shown and the method returns before the balance or the printer is
            // touched.
            Resultado = Cobros.Agregar(out IdCobro, IdDocumento, FolioCobro, Acceso.FechaActual(), Session["Usuario"].ToString(), Cambio, Convert.ToDouble(EfectivoRecibido), Efectivo, Vale, Tarjeta, Cheque, Deposito, Dolar, Convert.ToDouble(TipoCambio),Tabla,0 , "0", Session["IdCaja"].ToString(),Observaciones);
            if (Resultado != "") { LblError.Text = Resultado; return; }
            // Amount taken off the balance: for non-dollar methods the received sum minus change,
            // so 200 on a balance of 150 applies 150 and 100 applies 100; for dollars the received
            // figure as entered.
            Documentos.ActualizarSaldo((FormaPago == "DOLAR" ? EfectivoRecibi : EfectivoRecibi - Cambio).ToString(), Documento, IdDocumento, "cobro");

            // Si se debe imprimir se guarda en una variable el resultado para que se muestre si surgio un problema.
            if (ChkImprimirCobros.Checked)
            {
                // Printing uses the same direct-print call as a receipt reprint, with the new
                // receipt's Id, the chosen format and copies; its result replaces any earlier
                // message.
                String Puerto = Acceso.DatoConfiguracion("PuertoImpresora");

                Resultado = ImpDirecta.ImpresionDirecta(Puerto, Archivo, IdCobro, CmbTipoImpresion.SelectedValue, TxtCopias.Text);
                LblError.Text = Resultado;
            }

            // Rebinding without filter drops the paid document once its balance is no longer above
            // zero.
            ListadoLlenar("");
        }

        protected void CmbNotasCredito_SelectedIndexChanged(object sender, EventArgs e)
        {     
        }

        /// <summary>
        /// Reprints a stored receipt. Listado picks the document kind sent to the printer, "cobro"
        /// or "pago", and IdDocumento holds the receipt Id saved on selection.
        /// </summary>
        protected void Imprimir()
        {
            clsImpresionDirecta ImpDirecta = new clsImpresionDirecta();
            String Tabla = "";
            String Resultado = "";

            if (Listado == "Cobro")
                Tabla = "cobro";
            if (Listado == "Pago")
                Tabla = "pago";

            String Puerto = Acceso.DatoConfiguracion("PuertoImpresora");

            Resultado = ImpDirecta.ImpresionDirecta(Puerto, Tabla, IdDocumento, CmbTipoImpresion.SelectedValue, TxtCopias.Text);
            LblError.Text = Resultado;
        }

        public void Impresoras()
        {

        }

        private void InicializarLista()
        {
        }

        /// <summary>
        /// Adjusts each grid row as it binds: hides cell 2 or, for invoices without
        /// AcuseCancelacion, clears it; hides the Id in cell 3 except for Corte and Formatoticket;
        /// and for Cobrar and Pagar adds to the footer sums. Header cells are hidden from data-row
        /// events because the header row already exists when data rows bind.
        /// </summary>
        protected void OcultarIdGrilla_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (Listado == "Factura" || Listado == "Credito") {
                    // One query per bound row reads the document's AcuseCancelacion; the document
                    // must exist, since Rows[0] is read without a check. An empty acuse clears
                    // cell 2.
                    DataTable Acuse = Acceso.RegistroConsultado("SELECT AcuseCancelacion FROM [Tabla]documento" + Listado + " WHERE id=" + e.Row.Cells[3].Text);

                    if (Acuse.Rows[0]["AcuseCancelacion"].ToString() == "")
                        e.Row.Cells[2].Text = null;
                }

                if (Listado != "Factura" && Listado != "Credito") {
                    GrillaListado.HeaderRow.Cells[2].Visible = false;
                    e.Row.Cells[2].Visible = false;
                }

                // Cell 2 is hidden for every listing except Corte.
                if (Listado != "Corte")
                {
                    GrillaListado.HeaderRow.Cells[2].Visible = false;
                    e.Row.Cells[2].Visible = false;
                }

                if (Listado == "Venta")
                    GrillaListado.HeaderRow.Cells[1].Text = "Imprimir";
            }
            if (Listado == "Factura" || Listado == "Credito")
            { 
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    DataTable Acuse = Acceso.RegistroConsultado("SELECT AcuseCancelacion FROM [Tabla]documento" + Listado + " WHERE id=" + e.Row.Cells[3].Text);

                    if (Acuse.Rows[0]["AcuseCancelacion"].ToString() == "")
                        e.Row.Cells[2].Text = null;
                }
            }
            else
            {
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    GrillaListado.HeaderRow.Cells[2].Visible = false;
                    e.Row.Cells[2].Visible = false;
                }
            }

            // The Id cell stays visible only for Corte; the selection and delete handlers read the
            // Id from cell 3.
            if (Listado != "Corte")
            {
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    GrillaListado.HeaderRow.Cells[3].Visible = false;
                    e.Row.Cells[3].Visible = false;
                }
            }
            
           // Formatoticket shows the Id cell again after the step above hid it.
           if (Listado == "Formatoticket")
           {
               if (e.Row.RowType == DataControlRowType.DataRow)
               {
                   GrillaListado.HeaderRow.Cells[3].Visible = true;
                   e.Row.Cells[3].Visible = true;
               }
           }

            // Each data row adds its Total, Abonos and Saldo from cells 9, 10 and 11, each guarded
            // by the row's cell count so a narrower grid is not indexed past its end;
            // Convert.ToDecimal uses the current culture.
            if (Listado == "Cobrar" || Listado == "Pagar")
            {
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                   
                    if(e.Row.Cells.Count >= 10)
                    Total += Convert.ToDecimal(e.Row.Cells[9].Text);
                    if(e.Row.Cells.Count >= 11)
                    Abonos += Convert.ToDecimal(e.Row.Cells[10].Text);
                    if(e.Row.Cells.Count >= 12)
                     Saldo += Convert.ToDecimal(e.Row.Cells[11].Text);
                }

                // The footer labels cell 6 and prints the three sums in cells 7, 8 and 9. For
                // example rows of 100/40/60 and 50/0/50 give 150, 40 and 110.
                if (e.Row.RowType == DataControlRowType.Footer)
                {
                    e.Row.Cells[6].Text = "Totales:";
                    if(e.Row.Cells.Count >= 9)
                     e.Row.Cells[7].Text = Total.ToString();
                    if(e.Row.Cells.Count >= 10)
                     e.Row.Cells[8].Text = Abonos.ToString();
                    if(e.Row.Cells.Count >= 11)
                     e.Row.Cells[9].Text = Saldo.ToString();
                }
            }
        }

        protected void CmbImpresora_SelectedIndexChanged(object sender, EventArgs e)
        {            
        }

        protected void CmbTipoImpresion_SelectedIndexChanged(object sender, EventArgs e)
        {            
        }

        /// <summary>
        /// Restores the payment panel's auto-print checkbox from "Imprimir.&lt;user&gt;.Cobros" or
        /// "Imprimir.&lt;user&gt;.Pagos"; "1" ticks it, "0" clears it, and an empty value leaves it
        /// unchanged.
        /// </summary>
        protected void ChkImprimir()
        {
            String Automatico = "";

            if (Listado == "Cobrar")
                Automatico = "Cobros";

            if (Listado == "Pagar")
                Automatico = "Pagos";
           
            String ConfigCheck = Acceso.DatoConfiguracion("Imprimir." + Session["Usuario"].ToString() + "." + Automatico);

            if (ConfigCheck != "")
                ChkImprimirCobros.Checked = Convert.ToBoolean(Convert.ToInt16(ConfigCheck));
        }

        protected void ChkCancelarDocumentos_OnCheckedChanged(object sender, EventArgs e)
        {
            // Saves the checkbox as "1" or "0" under the same key ListadoLlenar reads, so the
            // choice comes back on the next visit. The postback that raised this event closes the
            // modal, so the cancel confirmation is opened again.
            Acceso.GuardarenConfiguraciones("CancelarDocRel." + Session["Usuario"].ToString() + "." + Listado, Convert.ToInt16(ChkCancelarDocumentosRelacionados.Checked).ToString(), "Indica si se desean borrar los documentos relacionados al que se esta cancelando (1 Activado, 0 Desactivado)");
            VarPermisosModalPopupExtender.PopupControlID = "PnlConfirmacionCancelar";
            VarPermisosModalPopupExtender.Show(); 
        }

        /// <summary>
        /// Redirects to the mass editor with the plural table name, e.g. "Clientes", "Articulos" or
        /// "Proveedores".
        /// </summary>
        protected void BtnModificacionMasiva_Click(object sender, EventArgs e)
        {
            if(Listado == "Cliente" || Listado == "Articulo")
                Response.Redirect("editarregistros.aspx?Listado=" + Listado + "s");
            if (Listado == "Proveedor")
                Response.Redirect("editarregistros.aspx?Listado=" + Listado + "es");
        }

        /// <summary>
        /// Handles the Acuse row command: CommandArgument carries the row index, the Id comes from
        /// cell 3, and a script written into the response opens imprimirpantalla.aspx in a new
        /// window with the acuse format. The grid is then rebound without filter.
        /// </summary>
        protected void AccionGrilla(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Acuse")
            {
                int Indice = Convert.ToInt32(e.CommandArgument);
                GridViewRow row = GrillaListado.Rows[Indice];

                String Id = row.Cells[3].Text;

                Response.Write("<script type='text/javascript'>window.open('imprimirpantalla.aspx?Documento=" + Listado + "&Id=" + Id + "&Formato=Acuse&TipoDts=Acusecancelacion&Mostrar=false');</script>");

                ListadoLlenar("");
            }       
        }

        /// <summary>
        /// Confirm handler of the Borrar popup. VarAccion becomes "Eliminar" and the permission
        /// panel is preselected, so if the session user lacks the right, credentials typed there
        /// make AceptarListar delete IdEliminar; with the right, EliminarRegistro runs at once.
        /// Descuentos and Formatoticket delete directly, while Cobrar, Pagar and unlisted kinds do
        /// nothing.
        /// </summary>
        protected void CancelarDocumentos()
        {
            Listado = Request.QueryString["listado"];
            VarAccion.Value = "Eliminar";
            VarPermisosModalPopupExtender.PopupControlID = "PermisosListar";

            if (Listado == "Articulo")
            {
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ArticulosEliminar");
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    EliminarRegistro(IdEliminar);
                }
            }
            else if (Listado == "Cliente")
            {
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ClientesEliminar");
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                { 
                    EliminarRegistro(IdEliminar);
                }
            }
            else if (Listado == "Proveedor")
            {
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ProveedoresEliminar");
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    EliminarRegistro(IdEliminar);
                }
            }
            else if (Listado == "Usuario")
            {
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "UsuariosEliminar");
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    EliminarRegistro(IdEliminar);
                }
            }
            else if (Listado == "Reportes" || Listado == "Reportescampos" || Listado == "Reportesfiltros")
            {
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "ReportesConsultar");
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    EliminarRegistro(IdEliminar);
                }
            }
            else if (Listado == "Cobro")
            {
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "CobrosCancelar");
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    EliminarRegistro(IdEliminar);
                }
            }
            else if (Listado == "Cobrar")
            {                
                return;
            }
            else if (Listado == "Pago")
            {
                Permiso = Autorizar.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "PagosCancelar");
                if (Permiso == "0" || Permiso == "Error")
                    VarPermisosModalPopupExtender.Show();
                else
                {
                    EliminarRegistro(IdEliminar);
                }
            }
            else if (Listado == "Pagar")
            {
                return;
            }
            else if (Listado == "Descuentos")
            {                
                Descuentos.Eliminar(IdEliminar);
            }
            else if (Listado == "Formatoticket")
            {
                FormatoImp.EliminarFormato(IdEliminar);
                // The activity entry for a ticket format uses "0" as its reference rather than the
                // deleted Id.
                RActividades.Agregar("0", "FormatoImp", "Eliminar", Session["Usuario"].ToString(), FormatoImp.ConsultaSQL());
            }
        }

        protected void BtnSiCancelarDocumentos_CLick(object sender, EventArgs e)
        {
            CancelarDocumentos();
        }

        protected void BtnNoCancelarDocumentos_CLick(object sender, EventArgs e)
        {
            // Declining rebinds the grid with the current search.
            ListadoLlenar( Condicion);
        }

        /// <summary>
        /// Each Cerrar button passes the same panel fields plus a fixed payment-method code that
        /// AceptarCobros maps to one of its six amounts.
        /// </summary>
        protected void CerrarEfectivo_Click(object sender, EventArgs e)
        {
            AceptarCobros(TxtEfectivoRecibido.Text, TxtTipoCambio.Text, "EFECTIVO", TxtObservacionesCobros.Text);
        }

        protected void CerrarCheque_Click(object sender, EventArgs e)
        {
            AceptarCobros(TxtEfectivoRecibido.Text, TxtTipoCambio.Text, "CHEQUE", TxtObservacionesCobros.Text);
        }

        protected void CerrarTarjeta_Click(object sender, EventArgs e)
        {
            AceptarCobros(TxtEfectivoRecibido.Text, TxtTipoCambio.Text, "TARJETA", TxtObservacionesCobros.Text);
        }

        protected void CerrarDolar_Click(object sender, EventArgs e)
        {
            AceptarCobros(TxtEfectivoRecibido.Text, TxtTipoCambio.Text, "DOLAR", TxtObservacionesCobros.Text);    
        }

        protected void CerrarDeposito_Click(object sender, EventArgs e)
        {
            AceptarCobros(TxtEfectivoRecibido.Text, TxtTipoCambio.Text, "DEPOSITO", TxtObservacionesCobros.Text);
        }

        protected void CerrarVale_Click(object sender, EventArgs e)
        {
            AceptarCobros(TxtEfectivoRecibido.Text, TxtTipoCambio.Text, "VALE", TxtObservacionesCobros.Text);
        }

        /// <summary>
        /// Switches from a pending list to its receipt listing by reloading this page with the
        /// other listado value.
        /// </summary>
        protected void BtnCobrar_Click(object sender, EventArgs e)
        {
            Listado = Request.QueryString["listado"];

            if (Listado == "Cobrar")
                Response.Redirect("listados.aspx?listado=Cobro");
            else if (Listado == "Pagar")
                Response.Redirect("listados.aspx?listado=Pago");
        }

        /// <summary>
        /// Switches from a receipt listing back to its pending list the same way.
        /// </summary>
        protected void BtnCobro_Click(object sender, EventArgs e)
        {
            Listado = Request.QueryString["listado"];

            if (Listado == "Cobro")
                Response.Redirect("listados.aspx?listado=Cobrar");
            else if (Listado == "Pago")
                Response.Redirect("listados.aspx?listado=Pagar");
        }

        protected void AbrirCajon_Click(object sender, EventArgs e)
        {
            AbrirCajonDinero();
        }

        /// <summary>
        /// Opens the cash drawer through clsImpresionDirecta; any exception is caught and its
        /// message shown, so callers such as AceptarCobros keep going.
        /// </summary>
        public void AbrirCajonDinero()
        {
            clsImpresionDirecta Imp = new clsImpresionDirecta();

            try { Imp.AbrirCajon(); }
            catch(Exception ex_abrir_cajon) { LblError.Text = ex_abrir_cajon.Message; }
        }
    }
}

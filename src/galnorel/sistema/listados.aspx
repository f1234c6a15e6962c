<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="listados.aspx.cs" Inherits="BririRen.galnorel.sistema.listados" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2><asp:Label ID="LblCabecera" runat="server" /></h2>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="busqueda" runat="server">
    <asp:Panel ID="Buscar" runat="server" DefaultButton="BtnBuscar">
        <asp:Table ID="Table3" runat="server">
            <asp:TableRow runat="server">
                <asp:TableCell runat="server">Buscar por: <asp:DropDownList ID="CmbBuscar" runat="server" /></asp:TableCell>
                <asp:TableCell runat="server">Texto: <asp:TextBox ID="TxtBuscar" runat="server" /></asp:TableCell>
                <asp:TableCell runat="server">
                    <asp:ImageButton ID="BtnBuscar" runat="server" ImageUrl="~/galnorel/imagenes/buscar.png" AlternateText="Buscar" ToolTip="Buscar" OnClick="BtnBuscar_Click" />
                    <asp:ImageButton ID="BtnCobrar" runat="server" Visible="false" ImageUrl="~/galnorel/imagenes/cobrar.png" AlternateText="Ver documentos con saldo" ToolTip="Ver documentos con saldo" OnClick="BtnCobro_Click" />
                    <asp:ImageButton ID="BtnCobro" runat="server" Visible="false" ImageUrl="~/galnorel/imagenes/cobro.png" AlternateText="Ver cobros o pagos hechos" ToolTip="Ver cobros o pagos hechos" OnClick="BtnCobrar_Click" />
                    <asp:ImageButton ID="BtnConfig" runat="server" ImageUrl="~/galnorel/imagenes/configuracion.png" AlternateText="Opciones del listado" ToolTip="Opciones del listado" />
                    <asp:ImageButton ID="BtnNuevo" runat="server" ImageUrl="~/galnorel/imagenes/nuevo.png" AlternateText="Nuevo registro" ToolTip="Nuevo registro" OnClick="BtnNuevo_Click" />
                </asp:TableCell>
                <asp:TableCell runat="server">Registros por página:
                    <asp:DropDownList ID="CmbList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="CmbList_SelectedIndexChanged">
                        <asp:ListItem Value="10">10</asp:ListItem>
                        <asp:ListItem Value="20">20</asp:ListItem>
                        <asp:ListItem Value="50">50</asp:ListItem>
                        <asp:ListItem Value="100">100</asp:ListItem>
                    </asp:DropDownList>
                </asp:TableCell>
            </asp:TableRow>
        </asp:Table>
    </asp:Panel>
    <asp:Panel ID="PnlConfiguraciones" runat="server" CssClass="popup" style="display:none">
        <p>Opciones del listado</p>
        <p>
            <asp:LinkButton ID="LnkNuevo" runat="server" Text="Nuevo" OnClick="BtnNuevo_Click" />
            | <asp:LinkButton ID="LnkImportar" runat="server" Text="Importar" OnClick="LnkImportar_Click" />
            | <asp:LinkButton ID="LnkExportar" runat="server" Text="Exportar" OnClick="LnkExportar_Click" />
        </p>
        <asp:Panel ID="PnlModificacionMasiva" runat="server" Visible="false">
            <asp:LinkButton ID="LnkModificacionMasiva" runat="server" Text="Modificación masiva" OnClick="BtnModificacionMasiva_Click" />
        </asp:Panel>
        <p>Impresora:
            <asp:DropDownList ID="CmbImpresora" runat="server" OnSelectedIndexChanged="CmbImpresora_SelectedIndexChanged">
                <asp:ListItem>Guardar en PDF</asp:ListItem>
                <asp:ListItem>Mostrar en pantalla</asp:ListItem>
                <asp:ListItem>ImpresoraTicket</asp:ListItem>
            </asp:DropDownList>
        </p>
        <p>Copias: <asp:TextBox ID="TxtCopias" runat="server" Text="1" /></p>
        <p>Tipo de impresión:
            <asp:DropDownList ID="CmbTipoImpresion" runat="server" OnSelectedIndexChanged="CmbTipoImpresion_SelectedIndexChanged">
                <asp:ListItem Value="Ticket">Ticket</asp:ListItem>
                <asp:ListItem Value="NotaA">Nota A</asp:ListItem>
                <asp:ListItem Value="NotaB">Nota B</asp:ListItem>
            </asp:DropDownList>
        </p>
        <p>
            <asp:Button ID="BtnConfiguracionesGuardar" runat="server" Text="Guardar" />
            <asp:Button ID="BtnConfiguracionesSalir" runat="server" Text="Salir" />
        </p>
    </asp:Panel>
    <ajaxToolkit:ModalPopupExtender ID="PopupConfiguraciones" runat="server" TargetControlID="BtnConfig" PopupControlID="PnlConfiguraciones" CancelControlID="BtnConfiguracionesSalir" BackgroundCssClass="modalFondo" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblInfo" runat="server" />
    <asp:Label ID="LblExito" runat="server" ForeColor="Green" />
    <asp:Label ID="LblAlerta" runat="server" ForeColor="DarkOrange" />
</asp:Content>
<asp:Content ID="Content4" ContentPlaceHolderID="contenido" runat="server">
    <asp:HiddenField ID="VarAccion" runat="server" />
    <asp:HiddenField ID="VarImpresora" runat="server" />
    <asp:HiddenField ID="VarDatosSerializado" runat="server" />
    <asp:HiddenField ID="VarListaImpresoras" runat="server" />
    <asp:HiddenField ID="VarCopias" runat="server" />

    <asp:GridView ID="GrillaListado" runat="server" AutoGenerateColumns="true" AllowPaging="true" ShowHeader="true"
        OnRowDeleting="GrillaListado_RowDeleting" OnSelectedIndexChanging="GrillaListado_SelectedIndexChanging"
        OnPageIndexChanging="GrillaListado_PageIndexChanging" OnRowDataBound="OcultarIdGrilla_RowDataBound" OnRowCommand="AccionGrilla">
        <PagerSettings Mode="Numeric" />
        <Columns>
            <asp:TemplateField HeaderText="Borrar">
                <ItemTemplate>
                    <asp:ImageButton ID="BtnBorrar" runat="server" CommandName="Delete" ImageUrl='<%# IcoEliminar() %>' AlternateText="Borrar o cancelar" ToolTip="Borrar o cancelar" />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Editar">
                <ItemTemplate>
                    <asp:ImageButton ID="BtnSeleccionar" runat="server" CommandName="Select" ImageUrl='<%# IcoEditar() %>' AlternateText="Abrir" ToolTip="Abrir" />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="Acuse">
                <ItemTemplate>
                    <asp:ImageButton ID="BtnAcuse" runat="server" CommandName="Acuse" CommandArgument='<%# Container.DisplayIndex %>' ImageUrl="~/galnorel/imagenes/acuse.png" AlternateText="Acuse de cancelación" ToolTip="Acuse de cancelación" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>

    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="PermisosListar" BackgroundCssClass="modalFondo" />

    <asp:Panel ID="PermisosListar" runat="server" CssClass="popup" style="display:none">
        <p>No tienes permiso para esta acción. Un usuario con permiso puede autorizarla:</p>
        <asp:Table ID="Table4" runat="server">
            <asp:TableRow ID="TableRow3" runat="server">
                <asp:TableCell ID="TableCell39" runat="server">Usuario:</asp:TableCell>
                <asp:TableCell ID="TableCell40" runat="server"><asp:TextBox ID="TxtUsuarioListar" runat="server" MaxLength="15" /></asp:TableCell>
            </asp:TableRow>
            <asp:TableRow ID="TableRow15" runat="server">
                <asp:TableCell ID="TableCell41" runat="server">Contraseña:</asp:TableCell>
                <asp:TableCell ID="TableCell42" runat="server"><asp:TextBox ID="TxtContrasenaListar" runat="server" TextMode="Password" /></asp:TableCell>
            </asp:TableRow>
        </asp:Table>
        <p><asp:Label ID="LblUsuarioListado" runat="server" ForeColor="Red" /></p>
        <asp:Button ID="AceptarPopup" runat="server" Text="Aceptar" OnClick="BtnAceptarListar_Click" />
        <asp:Button ID="CancelarPopup" runat="server" Text="Cancelar" OnClick="BtnCancelarListar_click" />
    </asp:Panel>

    <asp:Panel ID="PnlConfirmacionCancelar" runat="server" CssClass="popup" style="display:none">
        <p>¿Deseas cancelar este documento?</p>
        <p><asp:CheckBox ID="ChkCancelarDocumentosRelacionados" runat="server" Visible="false" AutoPostBack="true" Text="Cancelar también los documentos relacionados" OnCheckedChanged="ChkCancelarDocumentos_OnCheckedChanged" /></p>
        <asp:Button ID="SiPopupCancelar" runat="server" Text="Sí" OnClick="BtnSiPopupCancelar_Click" />
        <asp:Button ID="NoPopupCancela" runat="server" Text="No" OnClick="BtnNoCancelarDocumentos_CLick" />
    </asp:Panel>

    <asp:Panel ID="ConfirmacionEstado" runat="server" CssClass="popup" style="display:none">
        <p><asp:Label ID="LblConfEstado" runat="server" /></p>
        <asp:Button ID="BtnAceptarEstado" runat="server" Text="Aceptar" />
    </asp:Panel>

    <asp:Panel ID="Borrar" runat="server" CssClass="popup" style="display:none">
        <p>¿Deseas borrar este registro?</p>
        <asp:Button ID="BtnSi" runat="server" Text="Sí" OnClick="BtnSiCancelarDocumentos_CLick" />
        <asp:Button ID="BtnNo" runat="server" Text="No" OnClick="BtnNoCancelarDocumentos_CLick" />
    </asp:Panel>

    <asp:Panel ID="PnlCobros" runat="server" CssClass="popup" style="display:none">
        <asp:Table ID="TablaCobros" runat="server">
            <asp:TableRow runat="server">
                <asp:TableCell runat="server">
                    <asp:Panel ID="PnlLblCobro" runat="server">Saldo: <asp:Label ID="LblTotalCobro" runat="server" /></asp:Panel>
                </asp:TableCell>
            </asp:TableRow>
            <asp:TableRow runat="server">
                <asp:TableCell runat="server">Cantidad recibida: <asp:TextBox ID="TxtEfectivoRecibido" runat="server" /></asp:TableCell>
            </asp:TableRow>
            <asp:TableRow runat="server">
                <asp:TableCell runat="server">Tipo de cambio: <asp:TextBox ID="TxtTipoCambio" runat="server" /></asp:TableCell>
            </asp:TableRow>
            <asp:TableRow runat="server">
                <asp:TableCell runat="server">Observaciones: <asp:TextBox ID="TxtObservacionesCobros" runat="server" /></asp:TableCell>
            </asp:TableRow>
        </asp:Table>
        <asp:Table ID="Table5" runat="server">
            <asp:TableRow runat="server">
                <asp:TableCell runat="server"><asp:LinkButton ID="BtnEfectivo" runat="server" Text="Efectivo" OnClick="CerrarEfectivo_Click" /></asp:TableCell>
                <asp:TableCell runat="server"><asp:LinkButton ID="BtnCheque" runat="server" Text="Cheque" OnClick="CerrarCheque_Click" /></asp:TableCell>
                <asp:TableCell runat="server"><asp:LinkButton ID="BtnTarjeta" runat="server" Text="Tarjeta" OnClick="CerrarTarjeta_Click" /></asp:TableCell>
            </asp:TableRow>
        </asp:Table>
        <ajaxToolkit:Accordion ID="Accordion" runat="server">
            <Panes>
                <ajaxToolkit:AccordionPane ID="AccordionPane1" runat="server">
                    <Header>Otras formas de pago</Header>
                    <Content>
                        <asp:LinkButton ID="BtnVale" runat="server" Text="Vale" OnClick="CerrarVale_Click" />
                        | <asp:LinkButton ID="BtnDeposito" runat="server" Text="Depósito" OnClick="CerrarDeposito_Click" />
                        | <asp:LinkButton ID="BtnDolar" runat="server" Text="Dólares" OnClick="CerrarDolar_Click" />
                    </Content>
                </ajaxToolkit:AccordionPane>
            </Panes>
        </ajaxToolkit:Accordion>
        <p>
            <asp:CheckBox ID="ChkImprimirCobros" runat="server" Text="Imprimir el comprobante" />
            <asp:LinkButton ID="LinkButton1" runat="server" Text="Abrir cajón" OnClick="AbrirCajon_Click" />
        </p>
        <asp:Button ID="BtnCancelarCobro" runat="server" Text="Cancelar" />
    </asp:Panel>
</asp:Content>

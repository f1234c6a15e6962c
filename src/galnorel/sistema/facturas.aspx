<%@ Page Title="Factura" Language="C#" AutoEventWireup="true" CodeBehind="facturas.aspx.cs" Inherits="BririRen.galnorel.sistema.facturas" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2><asp:Label ID="LblCabecera" runat="server" /></h2>
    <asp:LinkButton ID="LnkGuardar" runat="server" Text="Guardar" OnClick="BtnGuardar_Click" />
    | <asp:LinkButton ID="LnkCancelar" runat="server" Text="Cancelar" OnClick="BtnCancelar_Click" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <table>
        <tr><td>Serie:</td><td><asp:TextBox ID="TxtSerie" runat="server" /></td></tr>
        <tr><td>Folio:</td><td><asp:TextBox ID="TxtFolio" runat="server" /></td></tr>
        <tr><td>Fecha:</td><td><asp:TextBox ID="TxtFecha" runat="server" /></td></tr>
        <tr><td>Cliente:</td><td><asp:DropDownList ID="CmbCliente" runat="server" /></td></tr>
        <tr><td>Forma de pago:</td><td><asp:DropDownList ID="CmbFormaDePago" runat="server">
            <asp:ListItem>Pago en una sola exhibición</asp:ListItem><asp:ListItem>En parcialidades</asp:ListItem>
        </asp:DropDownList></td></tr>
        <tr><td>Condiciones de pago:</td><td><asp:TextBox ID="TxtCondicionesDePago" runat="server" /></td></tr>
        <tr><td>Moneda:</td><td><asp:DropDownList ID="CmbMoneda" runat="server">
            <asp:ListItem>MXN</asp:ListItem><asp:ListItem>USD</asp:ListItem><asp:ListItem>EUR</asp:ListItem>
        </asp:DropDownList></td></tr>
        <tr><td>Tipo de cambio:</td><td><asp:TextBox ID="TxtTipoCambio" runat="server" Text="1" /></td></tr>
    </table>
    <asp:Panel ID="PnlTimbrado" runat="server">Timbrado:
        <asp:DropDownList ID="CmbTipoTimbrado" runat="server"><asp:ListItem>Prueba</asp:ListItem><asp:ListItem>Timbrado</asp:ListItem></asp:DropDownList>
    </asp:Panel>
    <p><asp:CheckBox ID="ChkInventario" runat="server" Checked="true" Text="Descontar los artículos de las existencias" /></p>

    <h3>Conceptos</h3>
    <p>Artículo: <asp:DropDownList ID="CmbArticulo" runat="server" />
        Cantidad: <asp:TextBox ID="TxtCantidad" runat="server" Text="1" />
        <asp:Button ID="BtnAgregar" runat="server" Text="Agregar" OnClick="BtnAgregar_Click" /></p>
    <asp:GridView ID="GrillaConceptos" runat="server" AutoGenerateColumns="true" DataKeyNames="Id" OnRowDeleting="GrillaConceptos_RowDeleting">
        <Columns>
            <asp:TemplateField HeaderText="Eliminar">
                <ItemTemplate>
                    <asp:ImageButton ID="BtnEliminar" runat="server" CommandName="Delete" ImageUrl="~/galnorel/imagenes/cancelar.png" AlternateText="Eliminar concepto" ToolTip="Eliminar concepto" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:GridView ID="GrillaImpuestos" runat="server" AutoGenerateColumns="true" />
    <table>
        <tr><td>Subtotal:</td><td><asp:Label ID="LblSubtotal" runat="server" /></td></tr>
        <tr><td>Descuento:</td><td><asp:Label ID="LblDescuento" runat="server" /></td></tr>
        <tr><td>Impuestos trasladados:</td><td><asp:Label ID="LblTrasladados" runat="server" /></td></tr>
        <tr><td>Impuestos retenidos:</td><td><asp:Label ID="LblRetenidos" runat="server" /></td></tr>
        <tr><td>Total:</td><td><asp:Label ID="LblTotal" runat="server" /></td></tr>
    </table>

    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="Permisos" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="Permisos" runat="server" CssClass="popup" style="display:none">
        <p>No tienes permiso para esta acción: autoriza con otro usuario.</p>
        <p><asp:Label ID="LblUsuario" runat="server" ForeColor="Red" /></p>
        <p>Usuario: <asp:TextBox ID="TxtUsuarioPopup" runat="server" /></p>
        <p>Contraseña: <asp:TextBox ID="TxtContrasenaPopup" runat="server" TextMode="Password" /></p>
        <asp:Button ID="AceptarPopup" runat="server" Text="Aceptar" OnClick="BtnAceptarPopup_Click" />
        <asp:Button ID="CancelarPopup" runat="server" Text="Cancelar" OnClick="BtnCancelar_Click" />
    </asp:Panel>
</asp:Content>

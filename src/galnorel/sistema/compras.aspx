<%@ Page Title="Compra" Language="C#" AutoEventWireup="true" CodeBehind="compras.aspx.cs" Inherits="BririRen.galnorel.sistema.compras" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Compra</h2>
    <asp:LinkButton ID="LnkCerrar" runat="server" Text="Cerrar compra" OnClick="BtnCerrar_Click" />
    | <asp:LinkButton ID="LnkCancelar" runat="server" Text="Cancelar" OnClick="BtnCancelar_Click" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <p>Proveedor: <asp:DropDownList ID="CmbProveedor" runat="server" /></p>
    <p>Artículo: <asp:DropDownList ID="CmbArticulo" runat="server" />
        Cantidad: <asp:TextBox ID="TxtCantidad" runat="server" Text="1" />
        <asp:Button ID="BtnAgregar" runat="server" Text="Agregar" OnClick="BtnAgregar_Click" /></p>
    <asp:GridView ID="GrillaArticulos" runat="server" AutoGenerateColumns="true" DataKeyNames="Id" OnRowDeleting="GrillaArticulos_RowDeleting">
        <Columns>
            <asp:TemplateField HeaderText="Eliminar">
                <ItemTemplate>
                    <asp:ImageButton ID="BtnEliminar" runat="server" CommandName="Delete" ImageUrl="~/galnorel/imagenes/cancelar.png" AlternateText="Eliminar artículo" ToolTip="Eliminar artículo" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <p>Total: <asp:Label ID="LblTotal" runat="server" /></p>
    <table>
        <tr><td>Forma de pago:</td><td><asp:DropDownList ID="CmbFormaPago" runat="server">
            <asp:ListItem>EFECTIVO</asp:ListItem><asp:ListItem>CHEQUE</asp:ListItem><asp:ListItem>TARJETA</asp:ListItem><asp:ListItem>DEPOSITO</asp:ListItem>
        </asp:DropDownList></td></tr>
        <tr><td>Cantidad pagada:</td><td><asp:TextBox ID="TxtPagado" runat="server" /></td></tr>
        <tr><td>Observaciones:</td><td><asp:TextBox ID="TxtObservaciones" runat="server" /></td></tr>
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

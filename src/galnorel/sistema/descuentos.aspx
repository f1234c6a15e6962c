<%@ Page Title="Descuento" Language="C#" AutoEventWireup="true" CodeBehind="descuentos.aspx.cs" Inherits="BririRen.galnorel.sistema.descuentos" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Descuento</h2>
    <asp:LinkButton ID="LnkGuardar" runat="server" Text="Guardar" OnClick="BtnGuardar_Click" />
    | <asp:LinkButton ID="LnkCancelar" runat="server" Text="Cancelar" OnClientClick="location.href='listados.aspx?listado=Descuentos'; return false;" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <table>
        <tr><td>Descripción:</td><td><asp:TextBox ID="TxtDescripcion" runat="server" /></td></tr>
        <tr><td>Descuento:</td><td><asp:TextBox ID="TxtDescuento" runat="server" /></td></tr>
        <tr><td>Tipo de descuento:</td><td><asp:DropDownList ID="CmbTipoDescuento" runat="server">
            <asp:ListItem Value="Porcentaje" /><asp:ListItem Value="Dinero" />
        </asp:DropDownList></td></tr>
        <tr><td>Aplica desde (cantidad o importe):</td><td><asp:TextBox ID="TxtFechaAplica" runat="server" /></td></tr>
        <tr><td>Aplica por:</td><td><asp:DropDownList ID="CmbAplica" runat="server">
            <asp:ListItem Value="Unidades" /><asp:ListItem Value="Dinero" />
        </asp:DropDownList></td></tr>
    </table>
</asp:Content>

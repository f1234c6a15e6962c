<%@ Page Title="Filtro de reporte" Language="C#" AutoEventWireup="true" CodeBehind="reportesfiltros.aspx.cs" Inherits="BririRen.galnorel.sistema.reportesfiltros" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Filtro de reporte</h2>
    <asp:LinkButton ID="LnkGuardar" runat="server" Text="Guardar" OnClick="BtnGuardar_Click" />
    | <asp:LinkButton ID="LnkCatalogos" runat="server" Text="Cancelar" OnClick="BtnCancelar_Click" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <table>
        <tr><td>Id del reporte:</td><td><asp:TextBox ID="TxtIdReporte" runat="server" /></td></tr>
        <tr><td>Campo:</td><td><asp:TextBox ID="TxtCampo" runat="server" MaxLength="200" /></td></tr>
        <tr><td>Alias:</td><td><asp:TextBox ID="TxtAlias" runat="server" MaxLength="30" /></td></tr>
        <tr><td>Tipo:</td><td><asp:DropDownList ID="CmbTipo" runat="server">
            <asp:ListItem Value="Texto" /><asp:ListItem Value="Numero" /><asp:ListItem Value="Fecha" />
        </asp:DropDownList></td></tr>
    </table>

    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="Permisos" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="Permisos" runat="server" CssClass="popup" style="display:none">
        <p>No tienes permiso para esta acción: autoriza con otro usuario.</p>
        <p><asp:Label ID="LblUsuario" runat="server" ForeColor="Red" /></p>
        <p>Usuario: <asp:TextBox ID="TxtUsuarioPopup" runat="server" /></p>
        <p>Contraseña: <asp:TextBox ID="TxtContrasenaPopup" runat="server" TextMode="Password" /></p>
        <asp:ImageButton ID="AceptarPopup" runat="server" ImageUrl="~/galnorel/imagenes/aceptar.png" AlternateText="Aceptar" ToolTip="Aceptar" OnClick="BtnAceptarPopup_Click" />
        <asp:ImageButton ID="CancelarPopup" runat="server" ImageUrl="~/galnorel/imagenes/cancelar.png" AlternateText="Cancelar" ToolTip="Cancelar" OnClick="BtnCancelarPopup_Click" />
    </asp:Panel>
</asp:Content>

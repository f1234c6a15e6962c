<%@ Page Title="Reporte" Language="C#" AutoEventWireup="true" CodeBehind="reportes.aspx.cs" Inherits="BririRen.galnorel.sistema.reportes" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Reporte</h2>
    <asp:LinkButton ID="LnkGuardar" runat="server" Text="Guardar" OnClick="LnkGuardar_Click" />
    | <asp:LinkButton ID="LnkCatalogos" runat="server" Text="Cancelar" OnClick="LnkCancelar_Click" />
    | <asp:LinkButton ID="LnkExportar" runat="server" Text="Exportar (XML)" OnClick="LnkExportar_Click" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <table>
        <tr><td>Categoría:</td><td><asp:TextBox ID="TxtCategoria" runat="server" MaxLength="30" /></td></tr>
        <tr><td>Nombre:</td><td><asp:TextBox ID="TxtNombre" runat="server" MaxLength="30" /></td></tr>
        <tr><td>Archivo (.rdlc):</td><td><asp:TextBox ID="TxtArchivo" runat="server" MaxLength="150" /></td></tr>
        <tr><td>Nivel de seguridad:</td><td><asp:TextBox ID="TxtNivelSeguridad" runat="server" /></td></tr>
        <tr><td>Tablas:</td><td><asp:TextBox ID="TxtTablas" runat="server" TextMode="MultiLine" /></td></tr>
        <tr><td>Condiciones:</td><td><asp:TextBox ID="TxtCondiciones" runat="server" TextMode="MultiLine" /></td></tr>
        <tr><td>Agrupado:</td><td><asp:TextBox ID="TxtAgrupado" runat="server" /></td></tr>
        <tr><td>Subreporte:</td><td><asp:TextBox ID="TxtSubReporte" runat="server" MaxLength="30" /></td></tr>
        <tr><td>Unión con el reporte:</td><td><asp:TextBox ID="TxtUnionReporte" runat="server" MaxLength="30" /></td></tr>
    </table>

    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="Permisos" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="Permisos" runat="server" CssClass="popup" style="display:none">
        <p>No tienes permiso para esta acción: autoriza con otro usuario.</p>
        <p><asp:Label ID="LblUsuario" runat="server" ForeColor="Red" /></p>
        <p>Usuario: <asp:TextBox ID="TxtUsuarioPopup" runat="server" /></p>
        <p>Contraseña: <asp:TextBox ID="TxtContrasenaPopup" runat="server" TextMode="Password" /></p>
        <asp:Button ID="AceptarPopup" runat="server" Text="Aceptar" OnClick="BtnAceptarPopup_Click" />
        <asp:Button ID="CancelarPopup" runat="server" Text="Cancelar" OnClick="BtnCancelarPopup_Click" />
    </asp:Panel>
</asp:Content>

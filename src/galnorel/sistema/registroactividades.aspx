<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="registroactividades.aspx.cs" Inherits="BririRen.galnorel.sistema.registroactividades" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Registro de actividad</h2>
    <asp:LinkButton ID="LnkCatalogos" runat="server" Text="Regresar al listado" OnClick="BtnCancelar_Click" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblInfo" runat="server" />
    <asp:Label ID="LblExito" runat="server" ForeColor="Green" />
    <asp:Label ID="LblAlerta" runat="server" ForeColor="DarkOrange" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <asp:HiddenField ID="VarId" runat="server" />
    <table>
        <tr><td>Id del objeto:</td><td><asp:TextBox ID="TxtIdObjeto" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>Objeto:</td><td><asp:TextBox ID="TxtObjeto" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>Actividad:</td><td><asp:TextBox ID="TxtActividad" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>Fecha:</td><td><asp:TextBox ID="TxtFecha" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>Usuario:</td><td><asp:TextBox ID="TxtUsuario" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>Referencia:</td><td><asp:TextBox ID="TxtReferencia" runat="server" ReadOnly="true" TextMode="MultiLine" Rows="8" Columns="80" /></td></tr>
    </table>
</asp:Content>

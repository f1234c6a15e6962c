<%@ Page Title="Migrar sistema" Language="C#" AutoEventWireup="true" CodeBehind="migrarsistema.aspx.cs" Inherits="BririRen.galnorel.sistema.migrarsistema" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Migrar sistema</h2>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <p><asp:Label ID="EtiInstruccion" runat="server" Text="Copia los artículos, clientes y facturas de la versión anterior a las tablas de esta sucursal." /></p>
    <table>
        <tr><td>RFC de las tablas anteriores:</td><td><asp:TextBox ID="TxtRfc" runat="server" /></td></tr>
        <tr><td>Base de datos de origen:</td><td><asp:TextBox ID="TxtBDorigen" runat="server" /></td></tr>
        <tr><td>Base de datos de destino:</td><td><asp:TextBox ID="TxtBDdestino" runat="server" /></td></tr>
    </table>
    <asp:Button ID="BtnImportar" runat="server" Text="Migrar" OnClick="BtnImportarDatos_Click" />
</asp:Content>

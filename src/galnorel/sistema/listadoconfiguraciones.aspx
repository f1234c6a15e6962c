<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="listadoconfiguraciones.aspx.cs" Inherits="BririRen.galnorel.sistema.listadoconfiguraciones" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Opciones de configuración</h2>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblInfo" runat="server" />
    <asp:Label ID="LblExito" runat="server" ForeColor="Green" />
    <asp:Label ID="LblAlerta" runat="server" ForeColor="DarkOrange" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <ul>
        <li><asp:LinkButton ID="LinkButton1" runat="server" Text="Respaldar (descarga las tablas de la empresa)" OnClick="BtnRespaldar_Click" /></li>
        <li><asp:LinkButton ID="LinkButton2" runat="server" Text="Configuraciones" PostBackUrl="configuraciones.aspx" /></li>
        <li><asp:LinkButton ID="LinkButton3" runat="server" Text="Usuarios" PostBackUrl="listados.aspx?listado=Usuario" /></li>
        <li><asp:LinkButton ID="LinkButton4" runat="server" Text="Empresa" PostBackUrl="listados.aspx?listado=Empresa" /></li>
        <li><asp:LinkButton ID="LinkButton5" runat="server" Text="Registro de actividades" PostBackUrl="listados.aspx?listado=Registroactividades" /></li>
        <li><asp:LinkButton ID="LnkDescuentos" runat="server" Text="Descuentos" PostBackUrl="listados.aspx?listado=Descuentos" /></li>
        <li><asp:LinkButton ID="LnkGrupos" runat="server" Text="Grupos" PostBackUrl="listados.aspx?listado=Grupos" /></li>
        <li><asp:LinkButton ID="LnkImpPedido" runat="server" Text="Formatos de impresión" PostBackUrl="listados.aspx?listado=Formatoimpresion" /></li>
        <li><asp:LinkButton ID="LinkButton6" runat="server" Text="Formato de ticket" PostBackUrl="listados.aspx?listado=Formatoticket" /></li>
        <li><asp:LinkButton ID="LnkCancelar" runat="server" Text="Regresar al inicio" PostBackUrl="index.aspx" /></li>
    </ul>
</asp:Content>

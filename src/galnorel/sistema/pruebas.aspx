<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="pruebas.aspx.cs" Inherits="BririRen.galnorel.sistema.pruebas" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Pruebas</h2>
    <asp:ImageButton ID="BtnPrueba" runat="server" ImageUrl="~/galnorel/imagenes/aceptar.png" AlternateText="Crear pestañas" ToolTip="Crear pestañas" OnClick="BtnPrueba_Click" />
    <asp:ImageButton ID="BtnRegresar" runat="server" ImageUrl="~/galnorel/imagenes/regresar.png" AlternateText="Regresar al inicio" ToolTip="Regresar al inicio" OnClick="BtnRegresar_Click" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblInfo" runat="server" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <asp:Panel ID="Panel" runat="server" />
</asp:Content>

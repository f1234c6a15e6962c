<%@ Page Title="Reporte" Language="C#" AutoEventWireup="true" CodeBehind="reportesejecutar.aspx.cs" Inherits="BririRen.galnorel.sistema.reportesejecutar" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    Descargar: <a href="javascript:__doPostBack('Pdf','')">Pdf</a>
    | <a href="javascript:__doPostBack('Excel','')">Excel</a>
    | <a href="javascript:__doPostBack('Xml','')">Xml (definición del reporte)</a>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <asp:Literal ID="InstruccionJavaScript" runat="server" />
    <rsweb:ReportViewer ID="ReportViewer1" runat="server" ProcessingMode="Local" ShowToolBar="false" />
</asp:Content>

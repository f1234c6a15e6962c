<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="imprimirpantalla.aspx.cs" Inherits="BririRen.galnorel.sistema.imprimirpantalla" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Imprimir</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="sm1" runat="server" />
        <asp:Label ID="LblError" runat="server" ForeColor="Red" />
        <rsweb:ReportViewer ID="ReportViewer1" runat="server" ProcessingMode="Local" />
    </form>
</body>
</html>

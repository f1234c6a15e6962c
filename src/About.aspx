<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="About.aspx.cs" Inherits="BririRen.About" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Acerca de</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>

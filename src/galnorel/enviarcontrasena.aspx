<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="enviarcontrasena.aspx.cs" Inherits="BririRen.galnorel.enviarcontrasena" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Selvenix L15 - Enviar contraseña</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Enviar contraseña</h1>
        <p>Indica el RFC de la empresa y tu nombre de usuario; te enviaremos la contraseña por correo electrónico.</p>
        <asp:Table ID="Table2" runat="server">
            <asp:TableRow ID="TableRow3" runat="server">
                <asp:TableCell ID="TableCell4" runat="server"><label for="TxtRFC">RFC:</label></asp:TableCell>
                <asp:TableCell ID="TableCell5" runat="server"><asp:TextBox ID="TxtRFC" runat="server" MaxLength="13" /></asp:TableCell>
            </asp:TableRow>
            <asp:TableRow ID="TableRow4" runat="server">
                <asp:TableCell ID="TableCell8" runat="server"><label for="TxtUsuario">Usuario:</label></asp:TableCell>
                <asp:TableCell ID="TableCell9" runat="server"><asp:TextBox ID="TxtUsuario" runat="server" MaxLength="15" /></asp:TableCell>
            </asp:TableRow>
        </asp:Table>
        <p>
            <asp:ImageButton ID="CmdAceptar" runat="server" ImageUrl="~/galnorel/imagenes/aceptar.png" AlternateText="Enviar contraseña" ToolTip="Enviar contraseña" OnClick="CmdAceptar_Click" /> Enviar
            <asp:ImageButton ID="CmdCancelar" runat="server" ImageUrl="~/galnorel/imagenes/cancelar.png" AlternateText="Cancelar y volver a iniciar sesión" ToolTip="Cancelar y volver a iniciar sesión" PostBackUrl="index.aspx" /> Cancelar
        </p>
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="registroexitoso.aspx.cs" Inherits="BririRen.galnorel.registroexitoso" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Selvenix L15 - Registro exitoso</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Registro exitoso</h1>
        <p>Tu empresa quedó registrada. Te enviamos por correo electrónico tu nombre de usuario y contraseña.</p>
        <p>
            <asp:ImageButton ID="CmdAcepto" runat="server" ImageUrl="~/galnorel/imagenes/aceptar.png" AlternateText="Aceptar e ir a iniciar sesión" ToolTip="Aceptar e ir a iniciar sesión" OnClick="CmdAcepto_Click" /> Aceptar
        </p>
    </form>
</body>
</html>

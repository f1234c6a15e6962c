<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="terminosdeuso.aspx.cs" Inherits="BririRen.galnorel.terminosdeuso" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Selvenix L15 - Términos de uso</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Términos de uso</h1>
        <p>El uso de Selvenix L15 implica que aceptas que los datos que registras (empresa, certificados, usuarios y documentos) se guardan en el servidor del servicio para emitir tus comprobantes.</p>
        <p>Eres responsable de la veracidad de los datos fiscales que registras y de resguardar tu nombre de usuario y contraseña.</p>
        <p>
            <asp:ImageButton ID="CmdAceptar" runat="server" ImageUrl="~/galnorel/imagenes/aceptar.png" AlternateText="Aceptar y cerrar" ToolTip="Aceptar y cerrar" OnClick="CmdAceptar_Click" /> Aceptar
        </p>
    </form>
</body>
</html>

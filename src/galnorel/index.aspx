<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="index.aspx.cs" Inherits="BririRen.galnorel.index" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Selvenix L15 - Iniciar sesión</title>
</head>
<body>
    <form id="form1" runat="server" onsubmit="document.getElementById('VarWidth').value = screen.width; document.getElementById('VarHeight').value = screen.height;">
        <asp:Panel ID="Panel1" runat="server">
            <h1>Selvenix L15</h1>
            <asp:HiddenField ID="VarWidth" runat="server" />
            <asp:HiddenField ID="VarHeight" runat="server" />
            <p>
                <label for="TxtUsuario">Usuario:</label>
                <asp:TextBox ID="TxtUsuario" runat="server" MaxLength="15" />
            </p>
            <p>
                <label for="TxtContrasena">Contraseña:</label>
                <asp:TextBox ID="TxtContrasena" runat="server" TextMode="Password" />
            </p>
            <p>
                <asp:ImageButton ID="CmdIngresar" runat="server" ImageUrl="~/galnorel/imagenes/ingresar.png" AlternateText="Ingresar" ToolTip="Ingresar" OnClick="BtnIngresar_Click" /> Ingresar
            </p>
            <p><asp:Label ID="LblError" runat="server" ForeColor="Red" /></p>
            <p>
                <asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="registro.aspx" Text="Registrar una empresa" />
                |
                <asp:HyperLink ID="HyperLink2" runat="server" NavigateUrl="enviarcontrasena.aspx" Text="¿Olvidaste tu contraseña?" />
            </p>
        </asp:Panel>
    </form>
</body>
</html>

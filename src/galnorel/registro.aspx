<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="registro.aspx.cs" Inherits="BririRen.galnorel.registro" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Selvenix L15 - Registro de empresa</title>
</head>
<body>
    <form id="form1" runat="server">
        <ajaxToolkit:ToolkitScriptManager ID="ScriptManager" runat="server" />
        <h1>Registro de empresa</h1>
        <p>Los campos indicados con * son obligatorios.</p>
        <h2>Empresa</h2>
        <table>
            <tr><td><label for="TxtRFC">RFC *:</label></td><td><asp:TextBox ID="TxtRFC" runat="server" MaxLength="13" /></td></tr>
            <tr><td><label for="TxtRazonSocial">Razón social *:</label></td><td><asp:TextBox ID="TxtRazonSocial" runat="server" /></td></tr>
            <tr><td><label for="TxtCurp">CURP:</label></td><td><asp:TextBox ID="TxtCurp" runat="server" MaxLength="18" /></td></tr>
            <tr><td><label for="TxtSucursal">Sucursal * (solo letras y números):</label></td><td><asp:TextBox ID="TxtSucursal" runat="server" /></td></tr>
            <tr><td><label for="TxtCalle">Calle *:</label></td><td><asp:TextBox ID="TxtCalle" runat="server" /></td></tr>
            <tr><td><label for="TxtNoExterior">No. exterior:</label></td><td><asp:TextBox ID="TxtNoExterior" runat="server" MaxLength="15" /></td></tr>
            <tr><td><label for="TxtNoInterior">No. interior:</label></td><td><asp:TextBox ID="TxtNoInterior" runat="server" /></td></tr>
            <tr><td><label for="TxtColonia">Colonia:</label></td><td><asp:TextBox ID="TxtColonia" runat="server" /></td></tr>
            <tr><td><label for="TxtMunicipio">Municipio *:</label></td><td><asp:TextBox ID="TxtMunicipio" runat="server" /></td></tr>
            <tr><td><label for="TxtLocalidad">Localidad:</label></td><td><asp:TextBox ID="TxtLocalidad" runat="server" /></td></tr>
            <tr><td><label for="TxtReferencia">Referencia:</label></td><td><asp:TextBox ID="TxtReferencia" runat="server" /></td></tr>
            <tr><td><label for="TxtEstado">Estado *:</label></td><td><asp:TextBox ID="TxtEstado" runat="server" /></td></tr>
            <tr><td><label for="TxtPais">País *:</label></td><td><asp:TextBox ID="TxtPais" runat="server" /></td></tr>
            <tr><td><label for="TxtCodigoPostal">Código postal *:</label></td><td><asp:TextBox ID="TxtCodigoPostal" runat="server" /></td></tr>
            <tr><td><label for="TxtTelefono">Teléfono:</label></td><td><asp:TextBox ID="TxtTelefono" runat="server" /></td></tr>
            <tr><td><label for="SubirLogotipo">Logotipo (imagen):</label></td><td><asp:FileUpload ID="SubirLogotipo" runat="server" /></td></tr>
            <tr><td><label for="SubirCedulaFiscal">Cédula fiscal (imagen):</label></td><td><asp:FileUpload ID="SubirCedulaFiscal" runat="server" /></td></tr>
        </table>
        <ajaxToolkit:FilteredTextBoxExtender ID="FilNoExterior" runat="server" TargetControlID="TxtNoExterior" FilterType="Custom, Numbers, UppercaseLetters, LowercaseLetters" ValidChars=" -/" />
        <h2>Contacto</h2>
        <table>
            <tr><td><label for="TxtNombreContacto">Nombre del contacto *:</label></td><td><asp:TextBox ID="TxtNombreContacto" runat="server" /></td></tr>
            <tr><td><label for="TxtTelefonoContacto">Teléfono del contacto:</label></td><td><asp:TextBox ID="TxtTelefonoContacto" runat="server" /></td></tr>
            <tr><td><label for="TxtCelularContacto">Celular del contacto:</label></td><td><asp:TextBox ID="TxtCelularContacto" runat="server" /></td></tr>
            <tr><td><label for="TxtCorreoElectronico">Correo electrónico *:</label></td><td><asp:TextBox ID="TxtCorreoElectronico" runat="server" /></td></tr>
            <tr><td><label for="TxtConfirmarCorreoElectronico">Confirmar correo electrónico *:</label></td><td><asp:TextBox ID="TxtConfirmarCorreoElectronico" runat="server" /></td></tr>
        </table>
        <h2>Servicio</h2>
        <p>
            <asp:RadioButton ID="OptCFDI" runat="server" GroupName="Servicio" Text="Factura electrónica (CFDI)" Checked="true" AutoPostBack="true" OnCheckedChanged="OptCFDI_CheckedChanged" />
            <asp:RadioButton ID="OptCFCBB" runat="server" GroupName="Servicio" Text="Factura con código de barras bidimensional (CBB)" AutoPostBack="true" OnCheckedChanged="OptCFCBB_CheckedChanged" />
        </p>
        <h3>CFDI</h3>
        <table>
            <tr><td><label for="SubirCertificadoDigital">Certificado digital (.cer):</label></td><td><asp:FileUpload ID="SubirCertificadoDigital" runat="server" /></td></tr>
            <tr><td><label for="TxtContrasena">Contraseña de la clave privada:</label></td><td><asp:TextBox ID="TxtContrasena" runat="server" TextMode="Password" /></td></tr>
            <tr><td><label for="SubirClavePrivada">Clave privada (.key):</label></td><td><asp:FileUpload ID="SubirClavePrivada" runat="server" /></td></tr>
            <tr><td><label for="CmbRegimenFiscal">Régimen fiscal:</label></td><td>
                <asp:DropDownList ID="CmbRegimenFiscal" runat="server">
                    <asp:ListItem Value="Regimen General de Ley Personas Morales">Regimen General de Ley Personas Morales</asp:ListItem>
                    <asp:ListItem Value="Regimen de las Personas Fisicas con Actividades Empresariales y Profesionales">Regimen de las Personas Fisicas con Actividades Empresariales y Profesionales</asp:ListItem>
                    <asp:ListItem Value="Regimen Intermedio de las Personas Fisicas con Actividades Empresariales">Regimen Intermedio de las Personas Fisicas con Actividades Empresariales</asp:ListItem>
                    <asp:ListItem Value="Regimen de Arrendamiento">Regimen de Arrendamiento</asp:ListItem>
                    <asp:ListItem Value="Regimen de las Presonas Fisicas con Intereses">Regimen de las Presonas Fisicas con Intereses</asp:ListItem>
                    <asp:ListItem Value="Regimen de los Demas Ingresos de las Personas Fisicas">Regimen de los Demas Ingresos de las Personas Fisicas</asp:ListItem>
                    <asp:ListItem Value="Regimen de Consolidacion Fiscal de las Personas Morales">Regimen de Consolidacion Fiscal de las Personas Morales</asp:ListItem>
                    <asp:ListItem Value="Regimen Simplificado de Ley Personas Morales">Regimen Simplificado de Ley Personas Morales</asp:ListItem>
                    <asp:ListItem Value="Personas Morales con Fines no Lucrativos">Personas Morales con Fines no Lucrativos</asp:ListItem>
                </asp:DropDownList></td></tr>
        </table>
        <h3>CBB</h3>
        <table>
            <tr><td><label for="SubirCBB">Código de barras bidimensional (imagen):</label></td><td><asp:FileUpload ID="SubirCBB" runat="server" Enabled="false" /></td></tr>
            <tr><td><label for="TxtFechaAprobacion">Fecha de aprobación:</label></td><td><asp:TextBox ID="TxtFechaAprobacion" runat="server" MaxLength="15" Enabled="false" /></td></tr>
            <tr><td><label for="TxtNumeroAprobacion">Número de aprobación:</label></td><td><asp:TextBox ID="TxtNumeroAprobacion" runat="server" MaxLength="15" Enabled="false" /></td></tr>
            <tr><td><label for="TxtCadenaAprobacion">Cadena de aprobación:</label></td><td><asp:TextBox ID="TxtCadenaAprobacion" runat="server" Enabled="false" /></td></tr>
        </table>
        <h2>Usuario</h2>
        <table>
            <tr><td><label for="TxtUsuario">Usuario *:</label></td><td><asp:TextBox ID="TxtUsuario" runat="server" MaxLength="15" /></td></tr>
            <tr><td><label for="TxtContrasenaUsuario">Contraseña *:</label></td><td><asp:TextBox ID="TxtContrasenaUsuario" runat="server" TextMode="Password" /></td></tr>
            <tr><td><label for="TxtConfirmarContrasena">Confirmar contraseña *:</label></td><td><asp:TextBox ID="TxtConfirmarContrasena" runat="server" TextMode="Password" /></td></tr>
        </table>
        <p>
            <asp:CheckBox ID="ChkAceptoCondiciones" runat="server" Text="Acepto los" />
            <asp:HyperLink ID="VinTerminos" runat="server" NavigateUrl="terminosdeuso.aspx" Target="_blank" Text="términos de uso" />
        </p>
        <p>
            <asp:ImageButton ID="CmdAceptar" runat="server" ImageUrl="~/galnorel/imagenes/aceptar.png" AlternateText="Registrar la empresa" ToolTip="Registrar la empresa" OnClick="CmdAceptar_Click" /> Registrar
            <asp:ImageButton ID="CmdCancelar" runat="server" ImageUrl="~/galnorel/imagenes/cancelar.png" AlternateText="Cancelar y volver a iniciar sesión" ToolTip="Cancelar y volver a iniciar sesión" PostBackUrl="index.aspx" /> Cancelar
        </p>
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="empresas.aspx.cs" Inherits="BririRen.galnorel.sistema.empresas" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Empresa</h2>
    <asp:LinkButton ID="LnkGuardar" runat="server" Text="Guardar" OnClick="CmdAceptar_Click" />
    | <asp:LinkButton ID="LnkCatalogos" runat="server" Text="Regresar al listado" OnClick="CmdCancelar_Click" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblInfo" runat="server" />
    <asp:Label ID="LblExito" runat="server" ForeColor="Green" />
    <asp:Label ID="LblAlerta" runat="server" ForeColor="DarkOrange" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <asp:HiddenField ID="VarId" runat="server" />
    <asp:HiddenField ID="VarServicioContratado" runat="server" />
    <p>Los campos indicados con * son obligatorios.</p>
    <table>
        <tr><td>RFC *:</td><td><asp:TextBox ID="TxtRFC" runat="server" MaxLength="13" /></td></tr>
        <tr><td>Sucursal *:</td><td><asp:TextBox ID="TxtSucursal" runat="server" /></td></tr>
        <tr><td>Razón social *:</td><td><asp:TextBox ID="TxtRazonSocial" runat="server" /></td></tr>
        <tr><td>CURP:</td><td><asp:TextBox ID="TxtCurp" runat="server" MaxLength="18" /></td></tr>
        <tr><td>Calle *:</td><td><asp:TextBox ID="TxtCalle" runat="server" /></td></tr>
        <tr><td>No. exterior:</td><td><asp:TextBox ID="TxtNoExterior" runat="server" MaxLength="15" /></td></tr>
        <tr><td>No. interior:</td><td><asp:TextBox ID="TxtNoInterior" runat="server" /></td></tr>
        <tr><td>Referencia:</td><td><asp:TextBox ID="TxtReferencia" runat="server" /></td></tr>
        <tr><td>Colonia:</td><td><asp:TextBox ID="TxtColonia" runat="server" /></td></tr>
        <tr><td>Municipio *:</td><td><asp:TextBox ID="TxtMunicipio" runat="server" /></td></tr>
        <tr><td>Localidad:</td><td><asp:TextBox ID="TxtLocalidad" runat="server" /></td></tr>
        <tr><td>Estado *:</td><td><asp:TextBox ID="TxtEstado" runat="server" /></td></tr>
        <tr><td>País *:</td><td><asp:TextBox ID="TxtPais" runat="server" /></td></tr>
        <tr><td>Código postal *:</td><td><asp:TextBox ID="TxtCodigoPostal" runat="server" /></td></tr>
        <tr><td>Teléfono:</td><td><asp:TextBox ID="TxtTelefono" runat="server" /></td></tr>
        <tr><td>Logotipo (imagen):</td><td><asp:FileUpload ID="SubirLogotipo" runat="server" /></td></tr>
    </table>
    <ajaxToolkit:FilteredTextBoxExtender ID="FilNoExterior" runat="server" TargetControlID="TxtNoExterior" FilterType="Custom, Numbers, UppercaseLetters, LowercaseLetters" ValidChars=" -/" />
    <h3>Contacto</h3>
    <table>
        <tr><td>Nombre del contacto *:</td><td><asp:TextBox ID="TxtNombreContacto" runat="server" /></td></tr>
        <tr><td>Teléfono del contacto:</td><td><asp:TextBox ID="TxtTelefonoContacto" runat="server" /></td></tr>
        <tr><td>Celular del contacto:</td><td><asp:TextBox ID="TxtCelularContacto" runat="server" /></td></tr>
        <tr><td>Correo electrónico *:</td><td><asp:TextBox ID="TxtCorreoElectronico" runat="server" /></td></tr>
        <tr><td>Confirmar correo electrónico *:</td><td><asp:TextBox ID="TxtConfirmarCorreoElectronico" runat="server" /></td></tr>
    </table>
    <h3>Servicio</h3>
    <p>
        <asp:RadioButton ID="OptCFDI" runat="server" GroupName="Servicio" Text="Factura electrónica (CFDI)" />
        <asp:RadioButton ID="OptCFCBB" runat="server" GroupName="Servicio" Checked="true" Text="Factura con código de barras bidimensional (CBB)" />
    </p>
    <table>
        <tr><td>Certificado digital (.cer):</td><td><asp:FileUpload ID="SubirCertificadoDigital" runat="server" /></td></tr>
        <tr><td>Contraseña del certificado (en blanco la conserva):</td><td><asp:TextBox ID="TxtContrasena" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Clave privada (.key):</td><td><asp:FileUpload ID="SubirClavePrivada" runat="server" /></td></tr>
        <tr><td>Régimen fiscal:</td><td>
            <asp:DropDownList ID="CmbRegimenFiscal" runat="server">
                <asp:ListItem Value=""></asp:ListItem>
                <asp:ListItem>Regimen General de Ley Personas Morales</asp:ListItem>
                <asp:ListItem>Regimen de las Personas Fisicas con Actividades Empresariales y Profesionales</asp:ListItem>
                <asp:ListItem>Regimen Intermedio de las Personas Fisicas con Actividades Empresariales</asp:ListItem>
                <asp:ListItem>Regimen de Arrendamiento</asp:ListItem>
                <asp:ListItem>Regimen de las Presonas Fisicas con Intereses</asp:ListItem>
                <asp:ListItem>Regimen de los Demas Ingresos de las Personas Fisicas</asp:ListItem>
                <asp:ListItem>Regimen de Consolidacion Fiscal de las Personas Morales</asp:ListItem>
                <asp:ListItem>Regimen Simplificado de Ley Personas Morales</asp:ListItem>
                <asp:ListItem>Personas Morales con Fines no Lucrativos</asp:ListItem>
            </asp:DropDownList></td></tr>
        <tr><td>Cédula fiscal (imagen):</td><td><asp:FileUpload ID="SubirCedulaFiscal" runat="server" /></td></tr>
        <tr><td>Código de barras bidimensional (imagen):</td><td><asp:FileUpload ID="SubirCBB" runat="server" /></td></tr>
        <tr><td>Fecha de aprobación:</td><td><asp:TextBox ID="TxtFechaAprobacion" runat="server" MaxLength="15" /></td></tr>
        <tr><td>Número de aprobación:</td><td><asp:TextBox ID="TxtNumeroAprobacion" runat="server" MaxLength="15" /></td></tr>
        <tr><td>Cadena de aprobación:</td><td><asp:TextBox ID="TxtCadenaAprobacion" runat="server" /></td></tr>
    </table>
    <asp:Panel ID="PnlDatosConfiguracion" runat="server" Visible="false">
        <h3>Datos del servicio</h3>
        <table>
            <tr><td>Activo (1/0):</td><td><asp:TextBox ID="TxtActivo" runat="server" /></td></tr>
            <tr><td>Fecha de corte:</td><td><asp:TextBox ID="TxtFechaCorte" runat="server" /></td></tr>
            <tr><td>Base de datos:</td><td><asp:TextBox ID="TxtNombreBD" runat="server" /></td></tr>
            <tr><td>Folio de corte:</td><td><asp:TextBox ID="TxtFolioCorte" runat="server" /></td></tr>
            <tr><td>Servicio contratado:</td><td><asp:TextBox ID="TxtServicioContratado" runat="server" /></td></tr>
            <tr><td>Folio de corte de créditos:</td><td><asp:TextBox ID="TxtFolioCorteCreditos" runat="server" /></td></tr>
        </table>
        <ajaxToolkit:CalendarExtender ID="CalendarioFechaInicio" runat="server" TargetControlID="TxtFechaCorte" Format="dd/MM/yyyy" />
    </asp:Panel>

    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="Permisos" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="Permisos" runat="server" CssClass="popup" style="display:none">
        <p>No tienes permiso para modificar la empresa. Un usuario con permiso puede autorizarlo:</p>
        <p>Usuario: <asp:TextBox ID="TxtUsuarioPopup" runat="server" MaxLength="15" /></p>
        <p>Contraseña: <asp:TextBox ID="TxtContrasenaPopup" runat="server" TextMode="Password" /></p>
        <p><asp:Label ID="LblUsuario" runat="server" ForeColor="Red" /></p>
        <asp:ImageButton ID="AceptarPopup" runat="server" ImageUrl="~/galnorel/imagenes/aceptar.png" AlternateText="Autorizar" ToolTip="Autorizar" OnClick="BtnAceptarPopup_Click" />
        <asp:ImageButton ID="CancelarPopup" runat="server" ImageUrl="~/galnorel/imagenes/cancelar.png" AlternateText="Cancelar y regresar al listado" ToolTip="Cancelar y regresar al listado" OnClick="BtnCancelarPopup_Click" />
    </asp:Panel>
    <asp:Panel ID="Confirmacion" runat="server" CssClass="popup" style="display:none">
        <p><asp:Label ID="LblConfirmacion" runat="server" ForeColor="Red" /></p>
        <asp:ImageButton ID="Btn1" runat="server" ImageUrl="~/galnorel/imagenes/aceptar.png" AlternateText="Cerrar el mensaje" ToolTip="Cerrar el mensaje" />
    </asp:Panel>
</asp:Content>

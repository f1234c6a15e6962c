<%@ Page Title="Cliente" Language="C#" AutoEventWireup="true" CodeBehind="clientes.aspx.cs" Inherits="BririRen.galnorel.sistema.clientes" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Cliente</h2>
    <asp:LinkButton ID="LnkGuardar" runat="server" Text="Guardar" OnClick="BtnGuardar_Click" />
    | <asp:LinkButton ID="LnkCancelar" runat="server" Text="Cancelar" OnClick="BtnCancelar_Click" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <asp:HiddenField ID="VarId" runat="server" />
    <p>* Campos obligatorios</p>
    <table>
        <tr><td>Código:</td><td><asp:TextBox ID="TxtCodigo" runat="server" /></td></tr>
        <tr><td>* Nombre corto:</td><td><asp:TextBox ID="TxtNombreEmpresa" runat="server" /></td></tr>
        <tr><td>RFC:</td><td><asp:TextBox ID="TxtRfc" runat="server" MaxLength="13" /></td></tr>
        <tr><td>* Razón social:</td><td><asp:TextBox ID="TxtRazonSocial" runat="server" /></td></tr>
        <tr><td>Calle:</td><td><asp:TextBox ID="TxtCalle" runat="server" /></td></tr>
        <tr><td>No. exterior:</td><td><asp:TextBox ID="TxtNoExterior" runat="server" /></td></tr>
        <tr><td>No. interior:</td><td><asp:TextBox ID="TxtNoInterior" runat="server" /></td></tr>
        <tr><td>Colonia:</td><td><asp:TextBox ID="TxtColonia" runat="server" /></td></tr>
        <tr><td>Localidad:</td><td><asp:TextBox ID="TxtLocalidad" runat="server" /></td></tr>
        <tr><td>Referencia:</td><td><asp:TextBox ID="TxtReferencia" runat="server" /></td></tr>
        <tr><td>Municipio:</td><td><asp:TextBox ID="TxtMunicipio" runat="server" /></td></tr>
        <tr><td>Estado:</td><td><asp:TextBox ID="TxtEstado" runat="server" /></td></tr>
        <tr><td>* País:</td><td><asp:TextBox ID="TxtPais" runat="server" /></td></tr>
        <tr><td>Código postal:</td><td><asp:TextBox ID="TxtCodigoPostal" runat="server" /></td></tr>
        <tr><td>Teléfono:</td><td><asp:TextBox ID="TxtTelefono" runat="server" /></td></tr>
        <tr><td>Correo:</td><td><asp:TextBox ID="TxtCorreo" runat="server" /></td></tr>
        <tr><td>Precio preferente:</td><td><asp:DropDownList ID="CmbPrecioPreferente" runat="server">
            <asp:ListItem Value="Precio1" Text="Precio 1" /><asp:ListItem Value="Precio2" Text="Precio 2" /><asp:ListItem Value="Precio3" Text="Precio 3" />
            <asp:ListItem Value="Precio4" Text="Precio 4" /><asp:ListItem Value="Precio5" Text="Precio 5" />
        </asp:DropDownList></td></tr>
        <tr><td>Condición de pago:</td><td><asp:TextBox ID="TxtCondicionPago" runat="server" MaxLength="15" /></td></tr>
        <tr><td>Días de crédito:</td><td><asp:TextBox ID="TxtDiasCredito" runat="server" />
            <ajaxToolkit:FilteredTextBoxExtender ID="fildiascredito" runat="server" TargetControlID="TxtDiasCredito" FilterType="Numbers" /></td></tr>
        <tr><td>Límite de crédito:</td><td><asp:TextBox ID="TxtLimiteCredito" runat="server" />
            <ajaxToolkit:FilteredTextBoxExtender ID="fillimitecredito" runat="server" TargetControlID="TxtLimiteCredito" FilterType="Custom, Numbers" ValidChars="." /></td></tr>
        <tr><td>Vendedor:</td><td><asp:TextBox ID="TxtVendedor" runat="server" /></td></tr>
        <tr><td>Ruta:</td><td><asp:TextBox ID="TxtRuta" runat="server" /></td></tr>
        <tr><td>Método de pago:</td><td><asp:DropDownList ID="CmbMetodoDePago" runat="server">
            <asp:ListItem Value="No identificado" /><asp:ListItem Value="Efectivo" /><asp:ListItem Value="Cheque" />
            <asp:ListItem Value="Transferencia" /><asp:ListItem Value="Tarjeta de crédito" /><asp:ListItem Value="Tarjeta de débito" />
        </asp:DropDownList></td></tr>
        <tr><td>Número de cuenta de pago:</td><td><asp:TextBox ID="TxtNumCuenta" runat="server" MaxLength="15" /></td></tr>
        <tr><td>Descuento:</td><td><asp:DropDownList ID="CmbDescuentos" runat="server" /></td></tr>
        <tr><td>Adicional 1:</td><td><asp:TextBox ID="TxtAdicional1" runat="server" /></td></tr>
        <tr><td>Adicional 2:</td><td><asp:TextBox ID="TxtAdicional2" runat="server" /></td></tr>
        <tr><td>Adicional 3:</td><td><asp:TextBox ID="TxtAdicional3" runat="server" /></td></tr>
        <tr><td>Adicional 4:</td><td><asp:TextBox ID="TxtAdicional4" runat="server" /></td></tr>
        <tr><td>Adicional 5:</td><td><asp:TextBox ID="TxtAdicional5" runat="server" /></td></tr>
        <tr><td>Última modificación:</td><td><asp:Label ID="LblFechaModificacion" runat="server" /></td></tr>
    </table>

    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="Permisos" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="Permisos" runat="server" CssClass="popup" style="display:none">
        <p>No tienes permiso para esta acción: autoriza con otro usuario.</p>
        <p><asp:Label ID="LblUsuario" runat="server" ForeColor="Red" /></p>
        <p>Usuario: <asp:TextBox ID="TxtUsuarioPopup" runat="server" /></p>
        <p>Contraseña: <asp:TextBox ID="TxtContrasenaPopup" runat="server" TextMode="Password" /></p>
        <asp:Button ID="AceptarPopup" runat="server" Text="Aceptar" OnClick="BtnAceptarPopup_Click" />
        <asp:Button ID="CancelarPopup" runat="server" Text="Cancelar" OnClick="BtnCancelarPopup_Click" />
    </asp:Panel>
</asp:Content>

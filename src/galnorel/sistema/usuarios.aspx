<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="usuarios.aspx.cs" Inherits="BririRen.galnorel.sistema.usuarios" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Usuario</h2>
    <asp:LinkButton ID="LnkGuardar" runat="server" Text="Guardar" OnClick="BtnGuardar_Click" />
    | <asp:LinkButton ID="LnkCatalogos" runat="server" Text="Regresar al listado" OnClick="BtnCancelar_Click" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblInfo" runat="server" />
    <asp:Label ID="LblExito" runat="server" ForeColor="Green" />
    <asp:Label ID="LblAlerta" runat="server" ForeColor="DarkOrange" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <asp:HiddenField ID="VarId" runat="server" />
    <asp:HiddenField ID="VarUsuario" runat="server" />
    <p>Los campos indicados con * son obligatorios. En una modificación, la contraseña en blanco conserva la actual.</p>
    <table>
        <tr><td>Usuario *:</td><td><asp:TextBox ID="TxtUsuario" runat="server" MaxLength="15" /></td></tr>
        <tr><td>Contraseña *:</td><td><asp:TextBox ID="TxtContrasena" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Confirmar contraseña *:</td><td><asp:TextBox ID="TxtConfirmarContrasena" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Nombre:</td><td><asp:TextBox ID="TxtNombre" runat="server" /></td></tr>
        <tr><td>Empresa:</td><td><asp:DropDownList ID="CmbIdEmpresas" runat="server" /></td></tr>
        <tr><td>Estado del usuario:</td><td>
            <asp:DropDownList ID="CmbActivo" runat="server">
                <asp:ListItem Value="1">Activo</asp:ListItem>
                <asp:ListItem Value="0">Inactivo</asp:ListItem>
            </asp:DropDownList></td></tr>
        <tr><td>Calle:</td><td><asp:TextBox ID="TxtCalle" runat="server" /></td></tr>
        <tr><td>No. exterior:</td><td><asp:TextBox ID="TxtNoExterior" runat="server" /></td></tr>
        <tr><td>No. interior:</td><td><asp:TextBox ID="TxtNoInterior" runat="server" /></td></tr>
        <tr><td>Colonia:</td><td><asp:TextBox ID="TxtColonia" runat="server" /></td></tr>
        <tr><td>Localidad:</td><td><asp:TextBox ID="TxtLocalidad" runat="server" /></td></tr>
        <tr><td>Referencia:</td><td><asp:TextBox ID="TxtReferencia" runat="server" /></td></tr>
        <tr><td>Municipio:</td><td><asp:TextBox ID="TxtMunicipio" runat="server" /></td></tr>
        <tr><td>Estado:</td><td><asp:TextBox ID="TxtEstado" runat="server" /></td></tr>
        <tr><td>País:</td><td><asp:TextBox ID="TxtPais" runat="server" /></td></tr>
        <tr><td>Código postal:</td><td><asp:TextBox ID="TxtCodigoPostal" runat="server" /></td></tr>
        <tr><td>Teléfono:</td><td><asp:TextBox ID="TxtTelefono" runat="server" /></td></tr>
        <tr><td>Correo electrónico:</td><td><asp:TextBox ID="TxtCorreo" runat="server" /></td></tr>
    </table>
    <h3>Permisos</h3>
    <table>
        <tr><td>Configuraciones:</td><td><asp:CheckBox ID="ChkConfiguracionesConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkConfiguracionesModificar" runat="server" Text="Modificar" /></td></tr>
        <tr><td>Clientes:</td><td><asp:CheckBox ID="ChkClientesCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkClientesConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkClientesModificar" runat="server" Text="Modificar" /> <asp:CheckBox ID="ChkClientesEliminar" runat="server" Text="Eliminar" /></td></tr>
        <tr><td>Proveedores:</td><td><asp:CheckBox ID="ChkProveedoresCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkProveedoresConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkProveedoresModificar" runat="server" Text="Modificar" /> <asp:CheckBox ID="ChkProveedoresEliminar" runat="server" Text="Eliminar" /></td></tr>
        <tr><td>Artículos:</td><td><asp:CheckBox ID="ChkArticulosCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkArticulosConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkArticulosModificar" runat="server" Text="Modificar" /> <asp:CheckBox ID="ChkArticulosEliminar" runat="server" Text="Eliminar" /></td></tr>
        <tr><td>Pedidos:</td><td><asp:CheckBox ID="ChkPedidosCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkPedidosConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkPedidosModificar" runat="server" Text="Modificar" /> <asp:CheckBox ID="ChkPedidosCancelar" runat="server" Text="Cancelar" /></td></tr>
        <tr><td>Cotizaciones:</td><td><asp:CheckBox ID="ChkCotizacionesCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkCotizacionesConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkCotizacionesModificar" runat="server" Text="Modificar" /> <asp:CheckBox ID="ChkCotizacionesCancelar" runat="server" Text="Cancelar" /></td></tr>
        <tr><td>Ventas:</td><td><asp:CheckBox ID="ChkVentasCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkVentasConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkVentasModificar" runat="server" Text="Modificar" /> <asp:CheckBox ID="ChkVentasCancelar" runat="server" Text="Cancelar" /></td></tr>
        <tr><td>Compras:</td><td><asp:CheckBox ID="ChkComprasCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkComprasConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkComprasModificar" runat="server" Text="Modificar" /> <asp:CheckBox ID="ChkComprasCancelar" runat="server" Text="Cancelar" /></td></tr>
        <tr><td>Facturas:</td><td><asp:CheckBox ID="ChkFacturasCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkFacturasConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkFacturasCancelar" runat="server" Text="Cancelar" /></td></tr>
        <tr><td>Notas de crédito:</td><td><asp:CheckBox ID="ChkCreditosCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkCreditosConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkCreditosCancelar" runat="server" Text="Cancelar" /></td></tr>
        <tr><td>Devoluciones:</td><td><asp:CheckBox ID="ChkDevolucionesCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkDevolucionesConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkDevolucionesCancelar" runat="server" Text="Cancelar" /></td></tr>
        <tr><td>Cobros:</td><td><asp:CheckBox ID="ChkCobrosCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkCobrosConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkCobrosCancelar" runat="server" Text="Cancelar" /></td></tr>
        <tr><td>Rechazos:</td><td><asp:CheckBox ID="ChkRechazosCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkRechazosConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkRechazosCancelar" runat="server" Text="Cancelar" /></td></tr>
        <tr><td>Pagos:</td><td><asp:CheckBox ID="ChkPagosCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkPagosConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkPagosCancelar" runat="server" Text="Cancelar" /></td></tr>
        <tr><td>Reportes:</td><td><asp:CheckBox ID="ChkReportesConsultar" runat="server" Text="Consultar" /></td></tr>
        <tr><td>Usuarios:</td><td><asp:CheckBox ID="ChkUsuariosCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkUsuariosConsultar" runat="server" Text="Consultar" /> <asp:CheckBox ID="ChkUsuariosModificar" runat="server" Text="Modificar" /> <asp:CheckBox ID="ChkUsuariosEliminar" runat="server" Text="Eliminar" /></td></tr>
        <tr><td>Empresa:</td><td><asp:CheckBox ID="ChkEmpresasModificar" runat="server" Text="Modificar" /></td></tr>
        <tr><td>Entradas:</td><td><asp:CheckBox ID="ChkEntradasCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkEntradasConsultar" runat="server" Text="Consultar" /></td></tr>
        <tr><td>Salidas:</td><td><asp:CheckBox ID="ChkSalidasCrear" runat="server" Text="Crear" /> <asp:CheckBox ID="ChkSalidasConsultar" runat="server" Text="Consultar" /></td></tr>
        <tr><td>Ventas:</td><td><asp:CheckBox ID="ChkDescuentoVentaModificar" runat="server" Text="Modificar descuentos" /></td></tr>
        <tr><td>Caja:</td><td><asp:CheckBox ID="ChkCrearCaja" runat="server" Text="Abrir caja" /></td></tr>
    </table>

    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="Permisos" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="Permisos" runat="server" CssClass="popup" style="display:none">
        <p>No tienes permiso para esta acción. Un usuario con permiso puede autorizarla:</p>
        <p>Usuario: <asp:TextBox ID="TxtUsuarioPopup" runat="server" MaxLength="15" /></p>
        <p>Contraseña: <asp:TextBox ID="TxtContrasenaPopup" runat="server" TextMode="Password" /></p>
        <p><asp:Label ID="LblUsuario" runat="server" ForeColor="Red" /></p>
        <asp:Button ID="AceptarPopup" runat="server" Text="Aceptar" OnClick="BtnAceptarPopup_Click" />
        <asp:Button ID="CancelarPopup" runat="server" Text="Cancelar" OnClick="BtnCancelarPopup_Click" />
    </asp:Panel>
</asp:Content>

<%@ Page Title="Artículo" Language="C#" AutoEventWireup="true" CodeBehind="articulos.aspx.cs" Inherits="BririRen.galnorel.sistema.articulos" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Artículo</h2>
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
        <tr><td>Código de barras:</td><td><asp:TextBox ID="TxtCodigoBarras" runat="server" MaxLength="15" /></td></tr>
        <tr><td>* Descripción:</td><td><asp:TextBox ID="TxtDescripcion" runat="server" /></td></tr>
        <tr><td>Imagen:</td><td><asp:FileUpload ID="SubirArchivo" runat="server" /></td></tr>
        <tr><td>Grupo:</td><td><asp:DropDownList ID="CmbGrupos" runat="server" /></td></tr>
        <tr><td>Orden:</td><td><asp:TextBox ID="TxtOrdenamiento" runat="server" /></td></tr>
        <tr><td>Unidad de medida:</td><td><asp:DropDownList ID="CmbUnidadMedida" runat="server">
            <asp:ListItem Value="Pieza" /><asp:ListItem Value="Kilogramo" /><asp:ListItem Value="Gramo" /><asp:ListItem Value="Litro" />
            <asp:ListItem Value="Metro" /><asp:ListItem Value="Caja" /><asp:ListItem Value="Paquete" /><asp:ListItem Value="Servicio" /><asp:ListItem Value="No aplica" />
        </asp:DropDownList></td></tr>
        <tr><td>Categoría:</td><td><asp:DropDownList ID="CmbCategoria" runat="server">
            <asp:ListItem Value="Producto" /><asp:ListItem Value="Servicio" />
        </asp:DropDownList></td></tr>
        <tr><td>Estado:</td><td><asp:DropDownList ID="CmbEstado" runat="server">
            <asp:ListItem Value="Activo" /><asp:ListItem Value="Inactivo" />
        </asp:DropDownList></td></tr>
        <tr><td>Último costo:</td><td><asp:TextBox ID="TxtUltimoCosto" runat="server" /></td></tr>
        <tr><td>Costo promedio:</td><td><asp:TextBox ID="TxtCostoPromedio" runat="server" /></td></tr>
        <tr><td>Precio 1:</td><td><asp:TextBox ID="TxtPrecio1" runat="server" /></td></tr>
        <tr><td>Precio 2:</td><td><asp:TextBox ID="TxtPrecio2" runat="server" /></td></tr>
        <tr><td>Precio 3:</td><td><asp:TextBox ID="TxtPrecio3" runat="server" /></td></tr>
        <tr><td>Precio 4:</td><td><asp:TextBox ID="TxtPrecio4" runat="server" /></td></tr>
        <tr><td>Precio 5:</td><td><asp:TextBox ID="TxtPrecio5" runat="server" /></td></tr>
        <tr><td>Descuento:</td><td><asp:TextBox ID="TxtDescuento" runat="server" /></td></tr>
        <tr><td>Descuento automático:</td><td><asp:DropDownList ID="CmbDescuentos" runat="server" /></td></tr>
        <tr><td>Tasa IVA:</td><td><asp:TextBox ID="TxtTasaIva" runat="server" /></td></tr>
        <tr><td>Tasa IEPS:</td><td><asp:TextBox ID="TxtTasaIeps" runat="server" /></td></tr>
        <tr><td>Tasa retención IVA:</td><td><asp:TextBox ID="TxtTasaRetenido" runat="server" /></td></tr>
        <tr><td>Tasa ISR:</td><td><asp:TextBox ID="TxtTasaIsr" runat="server" /></td></tr>
        <tr><td>Existencias:</td><td><asp:TextBox ID="TxtExistencias" runat="server" /></td></tr>
        <tr><td>Existencias óptimas:</td><td><asp:TextBox ID="TxtExistenciasOptimas" runat="server" /></td></tr>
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

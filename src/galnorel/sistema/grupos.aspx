<%@ Page Title="Grupos" Language="C#" AutoEventWireup="true" CodeBehind="grupos.aspx.cs" Inherits="BririRen.galnorel.sistema.grupos" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <script type="text/javascript">function FuncionJS() { }</script>
    <h2>Grupos</h2>
    <asp:LinkButton ID="LnkCancelar" runat="server" Text="Regresar" OnClientClick="location.href='listados.aspx?listado=Grupos'; return false;" />
    | <asp:ImageButton ID="BtnConfig" runat="server" ImageUrl="../imagenes/configuracion.png" AlternateText="Opciones" ToolTip="Opciones" />
    <ajaxToolkit:ModalPopupExtender ID="PopupConfiguraciones" runat="server" TargetControlID="BtnConfig" PopupControlID="PnlConfiguraciones" CancelControlID="BtnConfiguracionesSalir" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="PnlConfiguraciones" runat="server" CssClass="popup" style="display:none">
        <p><asp:LinkButton ID="LnkImportar" runat="server" Text="Importar" OnClick="LnkImportar_Click" /></p>
        <p><asp:LinkButton ID="LnkExportar" runat="server" Text="Exportar a XML" OnClick="LnkExportar_Click" /></p>
        <asp:Button ID="BtnConfiguracionesSalir" runat="server" Text="Salir" />
    </asp:Panel>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <asp:HiddenField ID="VarIdGrupo" runat="server" />
    <p>Nuevo grupo:
        Descripción: <asp:TextBox ID="TxtDescripcion" runat="server" />
        Orden: <asp:TextBox ID="TxtOrden" runat="server" />
        Imagen: <asp:FileUpload ID="SubirArchivo" runat="server" />
        <asp:ImageButton ID="BtnNuevo" runat="server" ImageUrl="../imagenes/nuevo.png" AlternateText="Agregar grupo" ToolTip="Agregar grupo" OnClick="BtnGuardar_Click" />
    </p>
    <asp:GridView ID="Grilla" runat="server" AutoGenerateColumns="False" OnRowCommand="AccionGrilla">
        <Columns>
            <asp:TemplateField><ItemTemplate>
                <asp:Button ID="BtnGuarda" runat="server" Text="Guardar" CommandName="Guarda" CommandArgument='<%# Container.DataItemIndex %>' />
            </ItemTemplate></asp:TemplateField>
            <asp:TemplateField><ItemTemplate>
                <asp:Button ID="BtnBorrar" runat="server" Text="Borrar" CommandName="Borrar" CommandArgument='<%# Container.DataItemIndex %>' />
            </ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="Id" HeaderText="Id" />
            <asp:ImageField DataImageUrlField="Id" DataImageUrlFormatString="zimagen.ashx?img={0}&amp;sz=35&amp;tabla=grupo" AlternateText="Imagen del grupo" HeaderText="Imagen" />
            <asp:TemplateField HeaderText="Descripción"><ItemTemplate>
                <asp:TextBox ID="TxtDescripcionG" runat="server" Text='<%# Eval("Descripcion") %>' />
            </ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Orden"><ItemTemplate>
                <asp:TextBox ID="TxtOrdenamiento" runat="server" Text='<%# Eval("Ordenamiento") %>' />
            </ItemTemplate></asp:TemplateField>
        </Columns>
    </asp:GridView>

    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="Permisos" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="Permisos" runat="server" CssClass="popup" style="display:none">
        <p>No tienes permiso para esta acción: autoriza con otro usuario.</p>
        <p><asp:Label ID="LblUsuario" runat="server" ForeColor="Red" /></p>
        <p>Usuario: <asp:TextBox ID="TxtUsuarioPopup" runat="server" /></p>
        <p>Contraseña: <asp:TextBox ID="TxtContrasenaPopup" runat="server" TextMode="Password" /></p>
        <asp:Button ID="AceptarPopup" runat="server" Text="Aceptar" OnClick="BtnAceptarPopup_Click" />
        <asp:Button ID="CancelarPopup" runat="server" Text="Cancelar" />
    </asp:Panel>
    <asp:Panel ID="PnlConfirmacionCancelar" runat="server" CssClass="popup" style="display:none">
        <p>¿Eliminar el grupo?</p>
        <asp:Button ID="SiPopupCancelar" runat="server" Text="Sí" OnClick="BtnSiPopupCancelar_Click" />
        <asp:Button ID="NoPopupCancela" runat="server" Text="No" />
    </asp:Panel>
</asp:Content>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="configuraciones.aspx.cs" Inherits="BririRen.galnorel.sistema.configuraciones" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Configuraciones</h2>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="busqueda" runat="server">
    <asp:Table ID="Table3" runat="server">
        <asp:TableRow runat="server">
            <asp:TableCell runat="server">Buscar por: <asp:DropDownList ID="CmbBuscar" runat="server" /></asp:TableCell>
            <asp:TableCell runat="server">Texto: <asp:TextBox ID="TxtBuscar" runat="server" /></asp:TableCell>
            <asp:TableCell runat="server"><asp:ImageButton ID="BtnBuscar" runat="server" ImageUrl="~/galnorel/imagenes/buscar.png" AlternateText="Buscar" ToolTip="Buscar" OnClick="BuscarPor" /></asp:TableCell>
            <asp:TableCell runat="server">Registros por página:
                <asp:DropDownList ID="CmbList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="CmbList_SelectedIndexChanged">
                    <asp:ListItem Value="10">10</asp:ListItem>
                    <asp:ListItem Value="20">20</asp:ListItem>
                    <asp:ListItem Value="50">50</asp:ListItem>
                    <asp:ListItem Value="100">100</asp:ListItem>
                </asp:DropDownList>
            </asp:TableCell>
        </asp:TableRow>
    </asp:Table>
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblInfo" runat="server" />
    <asp:Label ID="LblExito" runat="server" ForeColor="Green" />
    <asp:Label ID="LblAlerta" runat="server" ForeColor="DarkOrange" />
</asp:Content>
<asp:Content ID="Content4" ContentPlaceHolderID="contenido" runat="server">
    <asp:Literal ID="InstruccionJavaScript" runat="server" />
    <asp:HiddenField ID="VarActividad" runat="server" />
    <asp:HiddenField ID="VarId" runat="server" />
    <asp:HiddenField ID="VarDato" runat="server" />
    <asp:HiddenField ID="VarValor" runat="server" />
    <asp:HiddenField ID="VarDescripcion" runat="server" />

    <asp:GridView ID="Grilla" runat="server" AutoGenerateColumns="false" AllowPaging="true"
        OnPageIndexChanging="GrillaListado_PageIndexChanging" OnRowCommand="AccionGrilla">
        <PagerSettings Mode="Numeric" />
        <Columns>
            <asp:BoundField DataField="Id" HeaderText="Id" />
            <asp:BoundField DataField="Dato" HeaderText="Dato" HtmlEncode="false" />
            <asp:TemplateField HeaderText="Valor">
                <ItemTemplate><asp:TextBox ID="TxtValor" runat="server" Text='<%# Eval("Valor") %>' /></ItemTemplate>
            </asp:TemplateField>
            <asp:ButtonField CommandName="Guarda" ButtonType="Button" Text="Guardar" />
            <asp:BoundField DataField="Descripcion" HeaderText="Descripción" HtmlEncode="false" />
        </Columns>
    </asp:GridView>

    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="Permisos" CancelControlID="CancelarPopup" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="Permisos" runat="server" CssClass="popup" style="display:none">
        <p>No tienes permiso para esta acción. Un usuario con permiso puede autorizarla:</p>
        <asp:Table ID="Table4" runat="server">
            <asp:TableRow ID="TableRow14" runat="server">
                <asp:TableCell ID="TableCell39" runat="server">Usuario:</asp:TableCell>
                <asp:TableCell ID="TableCell40" runat="server"><asp:TextBox ID="TxtUsuarioPopup" runat="server" MaxLength="15" /></asp:TableCell>
            </asp:TableRow>
            <asp:TableRow ID="TableRow15" runat="server">
                <asp:TableCell ID="TableCell41" runat="server">Contraseña:</asp:TableCell>
                <asp:TableCell ID="TableCell42" runat="server"><asp:TextBox ID="TxtContrasenaPopup" runat="server" TextMode="Password" /></asp:TableCell>
            </asp:TableRow>
        </asp:Table>
        <p><asp:Label ID="LblUsuario" runat="server" ForeColor="Red" /></p>
        <asp:Button ID="AceptarPopup" runat="server" Text="Aceptar" OnClick="PermisosAceptar" />
        <asp:Button ID="CancelarPopup" runat="server" Text="Cancelar" />
    </asp:Panel>
</asp:Content>

<%@ Page Title="Documento" Language="C#" AutoEventWireup="true" CodeBehind="mostrar.aspx.cs" Inherits="BririRen.galnorel.sistema.mostrar" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <script type="text/javascript">
        function ListaImpresoras() {
            document.getElementById('<%= VarListaImpresoras.ClientID %>').value = '[]';
            __doPostBack('ListarImpresoras', '');
        }
        function ImprimirJS() {
            var b = atob(document.getElementById('<%= VarDatosSerializado.ClientID %>').value), a = new Uint8Array(b.length);
            for (var i = 0; i < b.length; i++) a[i] = b.charCodeAt(i);
            var w = window.open(URL.createObjectURL(new Blob([a], { type: 'application/pdf' })));
            if (w) w.onload = function () { w.print(); };
        }
    </script>
    <asp:LinkButton ID="LnkImprimir" runat="server" Text="Imprimir" OnClick="BtnImprimir_Click" />
    | <asp:LinkButton ID="LnkCatalogos" runat="server" Text="Regresar" OnClick="BtnRegresar_Click" />
    | <asp:ImageButton ID="BtnConfig" runat="server" ImageUrl="../imagenes/configuracion.png" AlternateText="Opciones de impresión" ToolTip="Opciones de impresión" />
    <ajaxToolkit:ModalPopupExtender ID="PopupConfiguraciones" runat="server" TargetControlID="BtnConfig" PopupControlID="PnlConfiguraciones" CancelControlID="BtnConfiguracionesSalir" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="PnlConfiguraciones" runat="server" CssClass="popup" style="display:none">
        <p>Impresora: <asp:DropDownList ID="CmbImpresora" runat="server" AutoPostBack="True" OnSelectedIndexChanged="CmbImpresora_SelectedIndexChanged">
            <asp:ListItem>Guardar en PDF</asp:ListItem>
            <asp:ListItem>Mostrar en pantalla</asp:ListItem>
            <asp:ListItem>ImpresoraTicket</asp:ListItem>
        </asp:DropDownList></p>
        <p>Formato: <asp:DropDownList ID="CmbTipoImpresion" runat="server" AutoPostBack="True" OnSelectedIndexChanged="CmbTipoImpresion_SelectedIndexChanged">
            <asp:ListItem>Ticket</asp:ListItem>
            <asp:ListItem>NotaA</asp:ListItem>
            <asp:ListItem>NotaB</asp:ListItem>
        </asp:DropDownList></p>
        <p>Copias: <asp:TextBox ID="TxtCopias" runat="server" />
            <ajaxToolkit:NumericUpDownExtender ID="NumericUpDown" runat="server" TargetControlID="TxtCopias" Minimum="1" Maximum="10" /></p>
        <asp:Button ID="BtnConfiguracionesSalir" runat="server" Text="Salir" />
    </asp:Panel>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblExito" runat="server" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <asp:HiddenField ID="VarListado" runat="server" />
    <asp:HiddenField ID="VarImpresora" runat="server" />
    <asp:HiddenField ID="VarDatosSerializado" runat="server" />
    <asp:HiddenField ID="VarListaImpresoras" runat="server" />
    <asp:HiddenField ID="VarCopias" runat="server" />
    <asp:Table runat="server">
        <asp:TableRow ID="PnlEnviar" runat="server"><asp:TableCell>
            Correo: <asp:TextBox ID="TxtCorreo" runat="server" />
            <asp:Button runat="server" Text="Enviar por correo" OnClick="BtnEnviar_Click" />
            <asp:Button runat="server" Text="Enviar vista previa" OnClick="BtnPrevia_Click" />
            <asp:Button runat="server" Text="Vista previa" OnClick="BtnVistaPrevia_Click" />
        </asp:TableCell></asp:TableRow>
    </asp:Table>
    <rsweb:ReportViewer ID="ReportViewer1" runat="server" ProcessingMode="Local" />
</asp:Content>

<%@ Page Title="Corte de caja" Language="C#" AutoEventWireup="true" CodeBehind="cortecaja.aspx.cs" Inherits="BririRen.galnorel.sistema.cortecaja" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <script type="text/javascript">
        function FuncionJS() { }
        function FuncionTextBox() { }
        function ListaImpresoras() {
            document.getElementById('<%= VarListaImpresoras.ClientID %>').value = '[]';
            __doPostBack('ListarImpresoras', '');
        }
        function ImprimirJS() {
            var b = atob(document.getElementById('<%= VarDatosSerializado.ClientID %>').value), a = new Uint8Array(b.length);
            for (var i = 0; i < b.length; i++) a[i] = b.charCodeAt(i);
            var w = window.open(URL.createObjectURL(new Blob([a], { type: 'application/pdf' })));
            if (w) w.onload = function () { w.print(); };
            var e = document.getElementById('<%= VarEnlace.ClientID %>').value;
            if (e) location.href = e;
        }
    </script>
    <h2>Corte de caja <asp:Label ID="LblCaja" runat="server" /></h2>
    <asp:LinkButton ID="LnkCalcular" runat="server" Text="Calcular" OnClick="BtnCalcular_Click" />
    | <asp:LinkButton ID="LnkGuardar" runat="server" Text="Guardar" OnClick="BtnGuardar_Click" />
    | <asp:LinkButton ID="BtnImprimir" runat="server" Text="Imprimir" OnClick="BtnImprimir_Click" />
    | <asp:LinkButton ID="LinkButton1" runat="server" Text="Abrir cajón" OnClick="AbrirCajon_Click" />
    | <asp:LinkButton ID="LnkRegresar" runat="server" Text="Regresar" OnClientClick="location.href='listados.aspx?listado=Corte'; return false;" />
    | <asp:ImageButton ID="BtnConfig" runat="server" ImageUrl="../imagenes/configuracion.png" AlternateText="Opciones de impresión" ToolTip="Opciones de impresión" />
    <ajaxToolkit:ModalPopupExtender ID="PopupConfiguraciones" runat="server" TargetControlID="BtnConfig" PopupControlID="PnlConfiguraciones" CancelControlID="BtnConfiguracionesSalir" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="PnlConfiguraciones" runat="server" CssClass="popup" style="display:none">
        <p>Impresora: <asp:DropDownList ID="CmbImpresora" runat="server">
            <asp:ListItem>Guardar en PDF</asp:ListItem>
            <asp:ListItem>Mostrar en pantalla</asp:ListItem>
            <asp:ListItem>ImpresoraTicket</asp:ListItem>
        </asp:DropDownList></p>
        <p>Formato: <asp:DropDownList ID="CmbTipoImpresion" runat="server">
            <asp:ListItem>Ticket</asp:ListItem>
            <asp:ListItem>NotaA</asp:ListItem>
            <asp:ListItem>NotaB</asp:ListItem>
        </asp:DropDownList></p>
        <p>Copias: <asp:TextBox ID="TxtCopias" runat="server" /></p>
        <asp:Button ID="BtnConfiguracionesGuardar" runat="server" Text="Guardar" OnClick="BtnGuardarConfiguraciones_Click" />
        <asp:Button ID="BtnConfiguracionesSalir" runat="server" Text="Salir" />
    </asp:Panel>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblAlerta" runat="server" />
    <asp:Label ID="LblExito" runat="server" />
    <asp:Label ID="LblInfo" runat="server" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <asp:HiddenField ID="VarId" runat="server" />
    <asp:HiddenField ID="VarEstado" runat="server" />
    <asp:HiddenField ID="VarEfectivoRegistrado" runat="server" />
    <asp:HiddenField ID="VarListaImpresoras" runat="server" />
    <asp:HiddenField ID="VarDatosSerializado" runat="server" />
    <asp:HiddenField ID="VarImpresora" runat="server" />
    <asp:HiddenField ID="VarCopias" runat="server" />
    <asp:HiddenField ID="VarEnlace" runat="server" />
    <p>Saldo inicial: <asp:TextBox ID="TxtDineroCaja" runat="server" />
        Caja chica: <asp:TextBox ID="TxtCajaChica" runat="server" />
        Gastos: <asp:TextBox ID="TxtGastos" runat="server" />
        Tipo de cambio: <asp:TextBox ID="TxtTipoCambio" runat="server" /></p>
    <asp:Panel ID="PnlDejarCaja" runat="server">Dejar en caja: <asp:TextBox ID="TxtDejarCaja" runat="server" /></asp:Panel>
    <table>
        <tr><th>Denominación</th><th>Cantidad</th><th>Importe</th></tr>
        <tr><td>1000</td><td><asp:TextBox ID="TxtNumMoneda1000" runat="server" /></td><td><asp:Label ID="TxtMoneda1000" runat="server" /></td></tr>
        <tr><td>500</td><td><asp:TextBox ID="TxtNumMoneda500" runat="server" /></td><td><asp:Label ID="TxtMoneda500" runat="server" /></td></tr>
        <tr><td>200</td><td><asp:TextBox ID="TxtNumMoneda200" runat="server" /></td><td><asp:Label ID="TxtMoneda200" runat="server" /></td></tr>
        <tr><td>100</td><td><asp:TextBox ID="TxtNumMoneda100" runat="server" /></td><td><asp:Label ID="TxtMoneda100" runat="server" /></td></tr>
        <tr><td>50</td><td><asp:TextBox ID="TxtNumMoneda50" runat="server" /></td><td><asp:Label ID="TxtMoneda50" runat="server" /></td></tr>
        <tr><td>20</td><td><asp:TextBox ID="TxtNumMoneda20" runat="server" /></td><td><asp:Label ID="TxtMoneda20" runat="server" /></td></tr>
        <tr><td>10</td><td><asp:TextBox ID="TxtNumMoneda10" runat="server" /></td><td><asp:Label ID="TxtMoneda10" runat="server" /></td></tr>
        <tr><td>5</td><td><asp:TextBox ID="TxtNumMoneda5" runat="server" /></td><td><asp:Label ID="TxtMoneda5" runat="server" /></td></tr>
        <tr><td>2</td><td><asp:TextBox ID="TxtNumMoneda2" runat="server" /></td><td><asp:Label ID="TxtMoneda2" runat="server" /></td></tr>
        <tr><td>1</td><td><asp:TextBox ID="TxtNumMoneda1" runat="server" /></td><td><asp:Label ID="TxtMoneda1" runat="server" /></td></tr>
        <tr><td>0.50</td><td><asp:TextBox ID="TxtNumMoneda" runat="server" /></td><td><asp:Label ID="TxtMoneda" runat="server" /></td></tr>
        <tr><td>0.20</td><td><asp:TextBox ID="TxtNumMoneda02" runat="server" /></td><td><asp:Label ID="TxtMoneda02" runat="server" /></td></tr>
        <tr><td>0.10</td><td><asp:TextBox ID="TxtNumMoneda01" runat="server" /></td><td><asp:Label ID="TxtMoneda01" runat="server" /></td></tr>
    </table>
    <table>
        <tr><th></th><th>Registrado</th><th>Contado</th><th>Diferencia</th></tr>
        <tr><td>Efectivo</td><td><asp:TextBox ID="TxtEfectivoRegistrado" runat="server" /></td><td><asp:TextBox ID="TxtEfectivoContado" runat="server" /></td><td><asp:TextBox ID="TxtEfectivoDiferencia" runat="server" /></td></tr>
        <tr><td>Vales</td><td><asp:TextBox ID="TxtValeRegistrado" runat="server" /></td><td><asp:TextBox ID="TxtValeContado" runat="server" /></td><td><asp:TextBox ID="TxtValeDiferencia" runat="server" /></td></tr>
        <tr><td>Tarjeta</td><td><asp:TextBox ID="TxtTarjetaRegistrado" runat="server" /></td><td><asp:TextBox ID="TxtTarjetaContado" runat="server" /></td><td><asp:TextBox ID="TxtTarjetaDiferencia" runat="server" /></td></tr>
        <tr><td>Cheque</td><td><asp:TextBox ID="TxtChequeRegistrado" runat="server" /></td><td><asp:TextBox ID="TxtChequeContado" runat="server" /></td><td><asp:TextBox ID="TxtChequeDiferencia" runat="server" /></td></tr>
        <tr><td>Depósito</td><td><asp:TextBox ID="TxtDepositoRegistrado" runat="server" /></td><td><asp:TextBox ID="TxtDepositoContado" runat="server" /></td><td><asp:TextBox ID="TxtDepositoDiferencia" runat="server" /></td></tr>
        <tr><td>Dólares</td><td><asp:TextBox ID="TxtDolarRegistrado" runat="server" /></td><td><asp:TextBox ID="TxtDolarContado" runat="server" /></td><td><asp:TextBox ID="TxtDolarDiferencia" runat="server" /></td></tr>
        <tr><td>Total</td><td><asp:TextBox ID="TxtTotalRegistrado" runat="server" /></td><td><asp:TextBox ID="TxtTotalContado" runat="server" /></td><td><asp:TextBox ID="TxtTotalDiferencia" runat="server" /></td></tr>
    </table>
    <p>Observaciones: <asp:TextBox ID="TxtObservaciones" runat="server" /></p>

    <asp:HiddenField ID="VarPopup" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPopupCaja" runat="server" TargetControlID="VarPopup" PopupControlID="PnlCaja" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="PnlCaja" runat="server" CssClass="popup" style="display:none">
        <p>Elige la caja a cerrar:</p>
        <asp:GridView ID="GrillaCajas" runat="server" AutoGenerateColumns="True" OnSelectedIndexChanging="GrillaListadoCajas_SelectedIndexChanging">
            <Columns><asp:CommandField ShowSelectButton="True" SelectText="Elegir" /></Columns>
        </asp:GridView>
        <asp:LinkButton ID="BtnCancelar" runat="server" Text="Cancelar" OnClientClick="location.href='listados.aspx?listado=Corte'; return false;" />
    </asp:Panel>
</asp:Content>

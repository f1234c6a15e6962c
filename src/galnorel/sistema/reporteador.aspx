<%@ Page Title="Reporteador" Language="C#" AutoEventWireup="true" CodeBehind="reporteador.aspx.cs" Inherits="BririRen.galnorel.sistema.reporteador" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Reporteador</h2>
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <script type="text/javascript">
        // Llamada por el código en cada carga de la página: nada que preparar en el navegador.
        function FuncionJS() { }
    </script>
    <asp:Literal ID="InstruccionJavaScript" runat="server" />

    <asp:GridView ID="GrillaCategorias" runat="server" AutoGenerateColumns="false" AllowPaging="true" ShowHeader="false"
        OnRowDataBound="GrillaCategorias_RowDataBound" OnPageIndexChanging="GrillaCategorias_PageIndexChanging">
        <Columns>
            <asp:TemplateField>
                <ItemTemplate>
                    <h3><%# Eval("Categoria") %></h3>
                    <asp:GridView ID="GrillaReportes" runat="server" AutoGenerateColumns="false" OnRowCommand="GrillaEjecutar">
                        <Columns>
                            <asp:BoundField DataField="Nombre" HeaderText="Reporte" />
                            <asp:TemplateField>
                                <ItemTemplate>
                                    <asp:Button ID="BtnSeleccionar" runat="server" Text="Seleccionar" CommandName="Seleccionar" CommandArgument='<%# Eval("Id") %>' />
                                    <asp:Button ID="BtnEjecutar" runat="server" Text="Ejecutar" CommandName="Ejecutar" CommandArgument='<%# Eval("Id") %>' />
                                </ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </asp:GridView>
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>

    <asp:HiddenField ID="VarEjecutar" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="PopupEjecutar" runat="server" TargetControlID="VarEjecutar" PopupControlID="PnlEjecutar" CancelControlID="BtnEjecutarNo" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="PnlEjecutar" runat="server" CssClass="popup" style="display:none">
        <h3><asp:Label ID="EtiNombreReporte" runat="server" /></h3>
        <asp:HiddenField ID="VarIdReporte" runat="server" />
        <asp:HiddenField ID="VarNombreReporte" runat="server" />
        <asp:HiddenField ID="VarCampoFecha" runat="server" />
        <asp:HiddenField ID="VarRutaReporte" runat="server" />
        <asp:HiddenField ID="VarTipoCampo1" runat="server" />
        <asp:HiddenField ID="VarTipoCampo2" runat="server" />
        <table>
            <tr><td>Desde la fecha:</td><td><asp:TextBox ID="TxtFechaInicio" runat="server" />
                <ajaxToolkit:CalendarExtender ID="CalendarioFechaInicio" runat="server" TargetControlID="TxtFechaInicio" /></td></tr>
            <tr><td>Hasta la fecha:</td><td><asp:TextBox ID="TxtFechaFin" runat="server" />
                <ajaxToolkit:CalendarExtender ID="CalendarioFechaFin" runat="server" TargetControlID="TxtFechaFin" /></td></tr>
            <tr><td>Filtro 1:</td><td>
                <asp:DropDownList ID="CmbCampo1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="CmbCampo1_SelectedIndexChanged" />
                <asp:DropDownList ID="CmbCriterio1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="CmbCriterio1_SelectedIndexChanged" />
                <asp:TextBox ID="TxtValor1a" runat="server" />
                <asp:Label ID="Etiy1" runat="server" Text="y" Visible="false" />
                <asp:TextBox ID="TxtValor1b" runat="server" Visible="false" /></td></tr>
            <tr><td>Filtro 2:</td><td>
                <asp:DropDownList ID="CmbCampo2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="CmbCampo2_SelectedIndexChanged" />
                <asp:DropDownList ID="CmbCriterio2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="CmbCriterio2_SelectedIndexChanged" />
                <asp:TextBox ID="TxtValor2a" runat="server" />
                <asp:Label ID="Etiy2" runat="server" Text="y" Visible="false" />
                <asp:TextBox ID="TxtValor2b" runat="server" Visible="false" /></td></tr>
            <tr><td>Ordenar por:</td><td>
                <asp:DropDownList ID="CmbCampoOrdenamiento" runat="server" />
                <asp:DropDownList ID="CmbFormaOrdenamiento" runat="server">
                    <asp:ListItem Value="ASC" Text="Ascendente" /><asp:ListItem Value="DESC" Text="Descendente" />
                </asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="BtnEjecutarSi" runat="server" Text="Ejecutar" OnClick="Ejecutar" />
        <asp:Button ID="BtnEjecutarNo" runat="server" Text="Cerrar" />
    </asp:Panel>

    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="Permisos" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="Permisos" runat="server" CssClass="popup" style="display:none">
        <p>No tienes permiso para esta acción: autoriza con otro usuario.</p>
        <p><asp:Label ID="LblUsuario" runat="server" ForeColor="Red" /></p>
        <p>Usuario: <asp:TextBox ID="TxtUsuarioPopup" runat="server" /></p>
        <p>Contraseña: <asp:TextBox ID="TxtContrasenaPopup" runat="server" TextMode="Password" /></p>
        <asp:Button ID="BtnPermisosAceptar" runat="server" Text="Aceptar" OnClick="PermisosAceptar" />
        <asp:Button ID="BtnPermisosCancelar" runat="server" Text="Cancelar" PostBackUrl="index.aspx" />
    </asp:Panel>
</asp:Content>

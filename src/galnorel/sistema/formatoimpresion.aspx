<%@ Page Title="Formato de impresión" Language="C#" AutoEventWireup="true" CodeBehind="formatoimpresion.aspx.cs" Inherits="BririRen.galnorel.sistema.formatoimpresion" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Formato de impresión</h2>
    <asp:LinkButton ID="LnkGuardar" runat="server" Text="Guardar" OnClick="LnkGuardar_Click" />
    | <asp:LinkButton ID="LinkButton1" runat="server" Text="Nueva línea de ticket" OnClick="LnkNuevo_Click" />
    | <asp:LinkButton ID="LnkExportar" runat="server" Text="Descargar XML" OnClick="BtnDescargar_Click" />
    | <asp:LinkButton ID="LnkCancelar" runat="server" Text="Regresar" OnClick="BtnCancelar_Click" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="busqueda" runat="server">
    Buscar en: <asp:DropDownList ID="CmbBuscar" runat="server" />
    <asp:TextBox ID="TxtBuscar" runat="server" />
    <asp:ImageButton ID="BtnBuscar" runat="server" ImageUrl="../imagenes/buscar.png" AlternateText="Buscar" ToolTip="Buscar" OnClick="BuscarPor" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblExito" runat="server" />
    <asp:Label ID="LblAlerta" runat="server" />
</asp:Content>
<asp:Content ID="Content4" ContentPlaceHolderID="contenido" runat="server">
    <asp:Table ID="TipoImpresion" runat="server">
        <asp:TableRow runat="server"><asp:TableCell runat="server">Documento:</asp:TableCell><asp:TableCell runat="server"><asp:DropDownList ID="CmbDocumento" runat="server">
            <asp:ListItem>compra</asp:ListItem><asp:ListItem>cotizacion</asp:ListItem><asp:ListItem>credito</asp:ListItem>
            <asp:ListItem>devolucion</asp:ListItem><asp:ListItem>factura</asp:ListItem><asp:ListItem>pedido</asp:ListItem>
            <asp:ListItem>rechazo</asp:ListItem><asp:ListItem>venta</asp:ListItem><asp:ListItem>cobros</asp:ListItem>
            <asp:ListItem>pagos</asp:ListItem><asp:ListItem>entrada</asp:ListItem><asp:ListItem>salida</asp:ListItem>
            <asp:ListItem>corte</asp:ListItem>
        </asp:DropDownList></asp:TableCell></asp:TableRow>
        <asp:TableRow runat="server"><asp:TableCell runat="server">Formato:</asp:TableCell><asp:TableCell runat="server"><asp:DropDownList ID="CmbFormato" runat="server">
            <asp:ListItem>Ticket</asp:ListItem><asp:ListItem>NotaA</asp:ListItem><asp:ListItem>NotaB</asp:ListItem>
        </asp:DropDownList></asp:TableCell></asp:TableRow>
        <asp:TableRow runat="server"><asp:TableCell runat="server">Archivo (.rdlc):</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtArchivo" runat="server" /></asp:TableCell></asp:TableRow>
    </asp:Table>
    <asp:HiddenField ID="VarId" runat="server" />
    <asp:HiddenField ID="VarFormulario" runat="server" />
    <asp:HiddenField ID="VarForma" runat="server" />
    <asp:HiddenField ID="VarSector" runat="server" />
    <asp:HiddenField ID="VarTipo" runat="server" />
    <asp:HiddenField ID="VarActivado" runat="server" />
    <asp:HiddenField ID="VarCampo" runat="server" />
    <asp:HiddenField ID="VarAlineacion" runat="server" />
    <asp:HiddenField ID="VarTamano" runat="server" />
    <asp:HiddenField ID="VarRemarcado" runat="server" />
    <asp:HiddenField ID="VarColumna" runat="server" />
    <asp:HiddenField ID="VarFila" runat="server" />
    <asp:HiddenField ID="VarAncho" runat="server" />
    <asp:HiddenField ID="VarAlto" runat="server" />
    <asp:HiddenField ID="VarRotacion" runat="server" />
    <asp:HiddenField ID="VarComentarios" runat="server" />
    <asp:HiddenField ID="VarPermisos" runat="server" />
    <ajaxToolkit:ModalPopupExtender ID="VarPermisosModalPopupExtender" runat="server" TargetControlID="VarPermisos" PopupControlID="PnlEdicion" BackgroundCssClass="modalFondo" />
    <asp:Panel ID="Borrar" runat="server" CssClass="popup" style="display:none">
        <p>¿Borrar la línea del formato?</p>
        <asp:Button ID="BtnSi" runat="server" Text="Sí" OnClick="BtnSi_CLick" />
        <asp:Button ID="BtnNo" runat="server" Text="No" />
    </asp:Panel>
    <asp:Panel ID="PnlEdicion" runat="server" CssClass="popup" style="display:none">
        <asp:Table ID="FormatoTicket" runat="server">
            <asp:TableRow runat="server"><asp:TableCell runat="server">Formulario:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtFormulario" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Forma:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtForma" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Sector:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtSector" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Tipo:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtTipo" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Activado:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtActivado" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Campo:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtCampo" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Alineación:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtAlineacion" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Tamaño:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtTamano" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Remarcado:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtRemarcado" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Columna:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtColumna" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Fila:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtFila" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Ancho:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtAncho" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Alto:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtAlto" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Rotación:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtRotacion" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell runat="server">Comentarios:</asp:TableCell><asp:TableCell runat="server"><asp:TextBox ID="TxtComentarios" runat="server" /></asp:TableCell></asp:TableRow>
        </asp:Table>
        <asp:Button ID="BtnGuardarTicket" runat="server" Text="Guardar" OnClick="LnkGuardar_Click" />
    </asp:Panel>

    <asp:GridView ID="Grilla" runat="server" AutoGenerateColumns="False" OnRowCommand="AccionGrilla">
        <Columns>
            <asp:BoundField DataField="Id" HeaderText="Id" />
            <asp:TemplateField HeaderText="Formulario"><ItemTemplate><asp:TextBox ID="TxtFormulario" runat="server" Text='<%# Eval("Formulario") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Forma"><ItemTemplate><asp:TextBox ID="TxtForma" runat="server" Text='<%# Eval("Forma") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Sector"><ItemTemplate><asp:TextBox ID="TxtSector" runat="server" Text='<%# Eval("Sector") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Tipo"><ItemTemplate><asp:TextBox ID="TxtTipo" runat="server" Text='<%# Eval("Tipo") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Activado"><ItemTemplate><asp:TextBox ID="TxtActivado" runat="server" Text='<%# Eval("Activado") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Campo"><ItemTemplate><asp:TextBox ID="TxtCampo" runat="server" Text='<%# Eval("Campo") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Alineación"><ItemTemplate><asp:TextBox ID="TxtAlineacion" runat="server" Text='<%# Eval("Alineacion") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Tamaño"><ItemTemplate><asp:TextBox ID="TxtTamano" runat="server" Text='<%# Eval("Tamano") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Remarcado"><ItemTemplate><asp:TextBox ID="TxtRemarcado" runat="server" Text='<%# Eval("Remarcado") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Columna"><ItemTemplate><asp:TextBox ID="TxtColumna" runat="server" Text='<%# Eval("Columna") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Fila"><ItemTemplate><asp:TextBox ID="TxtFila" runat="server" Text='<%# Eval("Fila") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Ancho"><ItemTemplate><asp:TextBox ID="TxtAncho" runat="server" Text='<%# Eval("Ancho") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Alto"><ItemTemplate><asp:TextBox ID="TxtAlto" runat="server" Text='<%# Eval("Alto") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Rotación"><ItemTemplate><asp:TextBox ID="TxtRotacion" runat="server" Text='<%# Eval("Rotacion") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="Comentarios"><ItemTemplate><asp:TextBox ID="TxtComentarios" runat="server" Text='<%# Eval("Comentarios") %>' /></ItemTemplate></asp:TemplateField>
            <asp:TemplateField><ItemTemplate>
                <asp:Button ID="BtnEdita" runat="server" Text="Editar" CommandName="Edita" CommandArgument='<%# Container.DisplayIndex %>' />
                <asp:Button ID="BtnGuarda" runat="server" Text="Guardar" CommandName="Guarda" CommandArgument='<%# Container.DisplayIndex %>' />
                <asp:Button ID="BtnBorra" runat="server" Text="Borrar" CommandName="Borra" CommandArgument='<%# Container.DisplayIndex %>' />
            </ItemTemplate></asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:Content>

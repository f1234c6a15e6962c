<%@ Page Title="Importar" Language="C#" AutoEventWireup="true" CodeBehind="importarexcel.aspx.cs" Inherits="BririRen.galnorel.sistema.importarexcel" MasterPageFile="~/galnorel/sistema/l15.Master" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cabecera" runat="server">
    <h2>Importar y exportar datos</h2>
    <asp:LinkButton ID="LnkCancelar" runat="server" Text="Regresar" OnClientClick="history.back(); return false;" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
    <asp:Label ID="LblInfo" runat="server" />
    <asp:Label ID="LblExito" runat="server" ForeColor="Green" />
    <asp:Label ID="LblAlerta" runat="server" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="contenido" runat="server">
    <asp:HiddenField ID="VarIdAgregado" runat="server" />
    <asp:HiddenField ID="VarExtension" runat="server" />
    <asp:Table ID="Table1" runat="server">
        <asp:TableRow ID="CellArchivo" runat="server"><asp:TableCell>Archivo (.xls, .xlsx, .xml o .zip):</asp:TableCell><asp:TableCell><asp:FileUpload ID="SubirArchivo" runat="server" /></asp:TableCell></asp:TableRow>
        <asp:TableRow ID="CellNombreArchivo" runat="server"><asp:TableCell>Archivo cargado:</asp:TableCell><asp:TableCell><asp:TextBox ID="TxtNombreArchivo" runat="server" ReadOnly="true" /></asp:TableCell></asp:TableRow>
        <asp:TableRow ID="CellNombreHoja" runat="server"><asp:TableCell>Hoja:</asp:TableCell><asp:TableCell><asp:TextBox ID="TxtNombreHoja" runat="server" /></asp:TableCell></asp:TableRow>
        <asp:TableRow ID="CellNombreTabla" runat="server"><asp:TableCell>Tabla:</asp:TableCell><asp:TableCell><asp:TextBox ID="TxtNombreTabla" runat="server" ReadOnly="true" /></asp:TableCell></asp:TableRow>
        <asp:TableRow ID="CellListaTablas" runat="server"><asp:TableCell>Tabla de la sucursal:</asp:TableCell><asp:TableCell><asp:DropDownList ID="CmbListaTablas" runat="server" /></asp:TableCell></asp:TableRow>
        <asp:TableRow ID="CellTxtId" runat="server" Visible="false"><asp:TableCell>Del Id:</asp:TableCell><asp:TableCell><asp:TextBox ID="TxtLimite1" runat="server" Text="0" /> al Id: <asp:TextBox ID="TxtLimite2" runat="server" Text="0" /> (0 y 0: todos)</asp:TableCell></asp:TableRow>
    </asp:Table>
    <p><asp:CheckBox ID="ChkEliminarAnteriores" runat="server" Text="Eliminar los registros anteriores" /></p>
    <p><asp:Button ID="BtnImportarDatos" runat="server" Text="Importar" OnClick="BtnImportarDatos_Click" /></p>
    <asp:Table ID="TblInstrucciones" runat="server">
        <asp:TableRow><asp:TableCell>Instrucción de actualización (Tabla. = tablas de la sucursal):</asp:TableCell><asp:TableCell><asp:TextBox ID="TxtActualizacion" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></asp:TableCell></asp:TableRow>
        <asp:TableRow><asp:TableCell>Instrucción de selección:</asp:TableCell><asp:TableCell><asp:TextBox ID="TxtSeleccion" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></asp:TableCell></asp:TableRow>
        <asp:TableRow><asp:TableCell /><asp:TableCell><asp:Button ID="BtnEjecutarInstruccion" runat="server" Text="Ejecutar" OnClick="BtnEjecutarInstruccion_Click" /></asp:TableCell></asp:TableRow>
    </asp:Table>
    <asp:GridView ID="Grilla" runat="server" AutoGenerateColumns="True" />
</asp:Content>

<%@ Page Title="Inicio" Language="C#" MasterPageFile="~/galnorel/sistema/l15.Master" AutoEventWireup="true" CodeBehind="index.aspx.cs" Inherits="BririRen.galnorel.sistema.index" %>
<asp:Content ID="Content1" ContentPlaceHolderID="error" runat="server">
    <asp:Label ID="LblError" runat="server" ForeColor="Red" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="contenido" runat="server">
    <asp:Panel ID="PnlCaja" runat="server" Visible="false">
        <h2>Abrir caja</h2>
        Saldo inicial: <asp:TextBox ID="TxtSaldoInicial" runat="server" Text="0" />
        Caja chica: <asp:TextBox ID="TxtCajaChica" runat="server" Text="0" />
        <asp:Button ID="BtnAbrirCaja" runat="server" Text="Abrir caja" OnClick="BtnAbrirCaja_Click" />
        <asp:Label ID="LblCaja" runat="server" />
    </asp:Panel>
    <h2>Listados</h2>
    <ul>
        <li><a href="listados.aspx?listado=Cliente">Clientes</a></li>
        <li><a href="listados.aspx?listado=Articulo">Artículos</a></li>
        <li><a href="listados.aspx?listado=Proveedor">Proveedores</a></li>
        <li><a href="listados.aspx?listado=Usuario">Usuarios</a></li>
        <li><a href="listados.aspx?listado=Empresa">Empresas</a></li>
        <li><a href="listados.aspx?listado=Configuracion">Configuraciones</a></li>
        <li><a href="listados.aspx?listado=Registroactividades">Registro de actividades</a></li>
        <li><a href="listados.aspx?listado=Pedido">Pedidos</a></li>
        <li><a href="listados.aspx?listado=Cotizacion">Cotizaciones</a></li>
        <li><a href="listados.aspx?listado=Venta">Ventas</a></li>
        <li><a href="listados.aspx?listado=Factura">Facturas</a></li>
        <li><a href="listados.aspx?listado=Credito">Notas de crédito</a></li>
        <li><a href="listados.aspx?listado=Devolucion">Devoluciones</a></li>
        <li><a href="listados.aspx?listado=Compra">Compras</a></li>
        <li><a href="listados.aspx?listado=Rechazo">Rechazos</a></li>
        <li><a href="listados.aspx?listado=Entrada">Entradas</a></li>
        <li><a href="listados.aspx?listado=Salida">Salidas</a></li>
        <li><a href="listados.aspx?listado=Cobro">Cobros</a></li>
        <li><a href="listados.aspx?listado=Pago">Pagos</a></li>
        <li><a href="listados.aspx?listado=Cobrar">Cuentas por cobrar</a></li>
        <li><a href="listados.aspx?listado=Pagar">Cuentas por pagar</a></li>
        <li><a href="listados.aspx?listado=Corte">Cortes de caja</a></li>
        <li><a href="listados.aspx?listado=Descuentos">Descuentos</a></li>
        <li><a href="listados.aspx?listado=Grupos">Grupos</a></li>
        <li><a href="listados.aspx?listado=Formatoimpresion">Formatos de impresión</a></li>
        <li><a href="listados.aspx?listado=Formatoticket">Formato de ticket</a></li>
        <li><a href="listados.aspx?listado=Reportes">Reportes</a></li>
        <li><a href="listados.aspx?listado=Reportescampos">Campos de reportes</a></li>
        <li><a href="listados.aspx?listado=Reportesfiltros">Filtros de reportes</a></li>
    </ul>
    <h2>Sistema</h2>
    <ul>
        <li><a href="configuraciones.aspx">Configuraciones</a></li>
        <li><a href="listadoconfiguraciones.aspx">Opciones de configuración</a></li>
        <li><a href="cortecaja.aspx">Corte de caja</a></li>
        <li><a href="reporteador.aspx">Reporteador</a></li>
        <li><a href="herramientas/migrarsistema.aspx">Migrar sistema</a></li>
    </ul>
</asp:Content>

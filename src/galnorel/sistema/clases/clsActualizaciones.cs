/*
 * Brings one company's database tables and settings up to the newest numbered revision, one step
 * at a time. Verificar reads the 'Actualizacion' value from configuraciones through
 * clsAccesoDatos. An empty value hands control to clsCrearEmpresa. A known number selects a switch
 * case that runs that revision's SQL through RegistroModificado and then writes the next number
 * back. The do-while loop reads the value again after every case, so a database at revision 5
 * passes through cases 5, 6, 7 and onward in one call, until a value with no case ends the loop.
 * Table names are built either from the session's Rfc and Sucursal values or from the literal
 * [Tabla] prefix.
 */
using System.Web;


namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Derives from System.Web.UI.Page, which lets Verificar reach Session["Rfc"] and
    /// Session["Sucursal"] through the inherited Session property; no page events are handled here.
    /// Putting the two values together gives the table prefix, so with Rfc "ABC" and Sucursal "01"
    /// the cobros table is ABC01cobros.
    /// </summary>
    public class clsActualizaciones : System.Web.UI.Page
    {
        /// <summary>
        /// Runs every pending revision and reports failure through Error. Error starts as an empty
        /// string and only clsCrearEmpresa.CrearEmpresa replaces it; none of the SQL calls write to
        /// it. An empty Error after return therefore says nothing about whether single statements
        /// succeeded. The method returns early only when company creation reports an error.
        /// </summary>
        public void Verificar(out string Error)
        {
            // A single clsAccesoDatos instance serves every read of the revision number and every
            // statement for the whole run.
            clsAccesoDatos Datos = new clsAccesoDatos();
            // Only the default case sets Bucle to false, once the stored revision has no case
            // below; every recognized case leaves it true so the loop reads the next revision.
            bool Bucle = true;
            // Error is an out parameter, so it must be assigned before any return; an empty string
            // means no error was reported.
            Error = "";
            do
            {
                // Read again on each pass, so the value written by the previous case's last UPDATE
                // picks the next case. Values are compared as strings: '5' matches case "5", but
                // '05' or ' 5' falls to default and ends the loop without running anything.
                string Actualizacion = Datos.DatoConfiguracion("Actualizacion");
                // An empty value is taken to mean the company's tables have not been set up yet.
                if (Actualizacion == "")
                {
                    clsCrearEmpresa Crear = new clsCrearEmpresa();
                    // If CrearEmpresa returns without an error, Bucle stays true and the next pass
                    // reads Actualizacion again. If the value is still empty, CrearEmpresa is
                    // called again, so the loop only moves on once creation leaves a non-empty
                    // value in configuraciones.
                    Crear.CrearEmpresa(out Error);
                    // Leaves at once with CrearEmpresa's message in Error and skips every revision
                    // step.
                    if (Error != "") return;
                }
                else
                {
                    // Every case has the same shape: run the revision's statements, then set Valor
                    // to the next number as its last statement. The return value of
                    // RegistroModificado is never read, so the bump runs whatever the earlier
                    // calls return. The bump is what keeps a case from running twice, so any new
                    // step has to end with it. The plain INSERT, CREATE and ALTER statements below
                    // depend on that to run only once.
                    switch (Actualizacion)
                    {
                        // Revision 1 makes no change to the tables; it only moves the counter to
                        // 2.
                        case "1":
                            // The table name is the session prefix followed by configuraciones,
                            // for example ABC01configuraciones; the WHERE clause limits the change
                            // to the single Actualizacion row.
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='2' WHERE Dato='Actualizacion'", "");
                            break;

                        case "2":
                            // Adds the IdCredito column to both cobros and pagos; case 15 later
                            // rewrites the non-zero cobros values.
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "cobros ADD IdCredito int DEFAULT 0", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "pagos ADD IdCredito int DEFAULT 0", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='3' WHERE Dato='Actualizacion'", "");
                            break;
                        case "3":
                            // All eight ALTERs run before the eight UPDATEs below, because each
                            // UPDATE writes the NombreEmpresaReceptor column that its ALTER
                            // creates.
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentocompra ADD NombreEmpresaReceptor nvarchar(100) DEFAULT ''", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentocotizacion ADD NombreEmpresaReceptor nvarchar(100) DEFAULT ''", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentocredito ADD NombreEmpresaReceptor nvarchar(100) DEFAULT ''", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentodevolucion ADD NombreEmpresaReceptor nvarchar(100) DEFAULT ''", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentofactura ADD NombreEmpresaReceptor nvarchar(100) DEFAULT ''", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentopedido ADD NombreEmpresaReceptor nvarchar(100) DEFAULT ''", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentorechazo ADD NombreEmpresaReceptor nvarchar(100) DEFAULT ''", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentoventa ADD NombreEmpresaReceptor nvarchar(100) DEFAULT ''", "");

                            // In SQL Server, adding a nullable column with a DEFAULT but without
                            // WITH VALUES leaves existing rows NULL. These UPDATEs are what give
                            // older documents a value, copying RazonSocialReceptor row by row into
                            // the new column.
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentocompra SET NombreEmpresaReceptor=RazonSocialReceptor", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentocotizacion SET NombreEmpresaReceptor=RazonSocialReceptor", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentocredito SET NombreEmpresaReceptor=RazonSocialReceptor", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentodevolucion SET NombreEmpresaReceptor=RazonSocialReceptor", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentofactura SET NombreEmpresaReceptor=RazonSocialReceptor", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentopedido SET NombreEmpresaReceptor=RazonSocialReceptor", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentorechazo SET NombreEmpresaReceptor=RazonSocialReceptor", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoventa SET NombreEmpresaReceptor=RazonSocialReceptor", "");

                            // The counter moves to 4 only after both the ALTERs and the copies
                            // have been sent.
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='4' WHERE Dato='Actualizacion'", "");
                            break;
                        case "4":
                            // Adds IdCaja to cobros and pagos in the same step that inserts the
                            // UsarCaja setting and creates the cortecaja table.
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "cobros ADD IdCaja int DEFAULT 0", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "pagos ADD IdCaja int DEFAULT 0", "");
                            // Inserts the UsarCaja setting with Valor 'Opcional'; case 7 later
                            // overwrites this row with 'Obligatorio' and a longer description.
                            Datos.RegistroModificado("INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "configuraciones (Valor,Dato,Descripcion) VALUES ('Opcional','UsarCaja','Registrar los abonos en caja')", "");
                            // The primary key constraint name is also built from the session
                            // prefix, here the prefix plus CORCAJ. Constraint names are objects in
                            // SQL Server and must be unique within a schema, so each company
                            // prefix gets its own, and the same pattern recurs for the tables
                            // created later. The datetime columns default to '', which SQL Server
                            // converts to 1900-01-01.
                            Datos.RegistroModificado("CREATE TABLE " + Session["Rfc"] + Session["Sucursal"] + "cortecaja (Id int IDENTITY(1,1) NOT NULL,FechaApertura datetime DEFAULT '',UsuarioApertura nvarchar(15) DEFAULT '',SaldoInicial money DEFAULT 0,CajaChica money DEFAULT 0,Gastos money DEFAULT 0,TipoCambio money DEFAULT 0,EfectivoRegistrado money DEFAULT 0,EstadoCaja nvarchar(15) DEFAULT '',EfectivoContado money DEFAULT 0,ValeRegistrado money DEFAULT 0,ValeContado money DEFAULT 0,TarjetaRegistrado money DEFAULT 0,TarjetaContado money DEFAULT 0,ChequeRegistrado money DEFAULT 0,ChequeContado money DEFAULT 0,DepositoRegistrado money DEFAULT 0,DepositoContado money DEFAULT 0,DolarRegistrado money DEFAULT 0,DolarContado money DEFAULT 0,FechaCierre datetime DEFAULT '',UsuarioCierre nvarchar(15) DEFAULT '',Moneda1000 money DEFAULT 0,Moneda500 money DEFAULT 0,Moneda200 money DEFAULT 0,Moneda100 money DEFAULT 0,Moneda50 money DEFAULT 0,Moneda20 money DEFAULT 0,Moneda10 money DEFAULT 0,Moneda5 money DEFAULT 0,Moneda2 money DEFAULT 0,Moneda1 money DEFAULT 0,Moneda money DEFAULT 0,CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "CORCAJ PRIMARY KEY (Id))", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='5' WHERE Dato='Actualizacion'", "");
                            break;
                        case "5":
                            // Codigo is added to both clientes and proveedores; case 15 copies
                            // these codes into each document's CodigoReceptor.
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "clientes ADD Codigo nvarchar(15) DEFAULT ''", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "proveedores ADD Codigo nvarchar(15) DEFAULT ''", "");
                            // Existing rows get NULL from the ALTERs above because the DEFAULT
                            // only fills new inserts. These UPDATEs set Codigo to '' so old rows
                            // match rows inserted later.
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "clientes SET Codigo = ''", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "proveedores SET Codigo = ''", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='6' WHERE Dato='Actualizacion'", "");
                            break;
                        case "6":
                            // Adds TipoCambio to cobros and pagos; the document tables get their
                            // own TipoCambio column in case 56.
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "cobros ADD TipoCambio money DEFAULT 0", "");
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "pagos ADD TipoCambio money DEFAULT 0", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='7' WHERE Dato='Actualizacion'", "");
                            break;
                        case "7":
                            // Rewrites the row that case 4 inserted, changing its value from
                            // 'Opcional' to 'Obligatorio' and listing the three accepted values in
                            // its description. Dato is set to the same name it is filtered on, so
                            // the key stays the same.
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='Obligatorio',Dato='UsarCaja',Descripcion='Permite usar una caja para registrar los abonos, Valores:(Obligatorio, Opcional, No usar)' WHERE Dato='UsarCaja'", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='8' WHERE Dato='Actualizacion'", "");
                            break;
                        case "8":
                            // Creates documentosalida with the same column layout as
                            // documentoentrada below. Each document table is paired with a line
                            // table (desglosesalida, desgloseentrada), and each of the four gets
                            // its own constraint suffix: SAL1, SAL2, ENT1 and ENT2.
                            Datos.RegistroModificado("CREATE TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentosalida (Id int IDENTITY(1,1) NOT NULL,Grupo int DEFAULT 0,Folio nvarchar(15) DEFAULT '',Documento nvarchar(15) DEFAULT '',FechaDocumento datetime DEFAULT '',FechaVencimiento datetime DEFAULT '',FechaIntereses datetime DEFAULT '',PorcentajeIntereses decimal(18, 4) DEFAULT 0,CondicionPago nvarchar(15) DEFAULT '',DiasCredito int DEFAULT 0,TipoDescuento nvarchar(15) DEFAULT '',PrecioPreferente nvarchar(15) DEFAULT '',EstadoDocumento nvarchar(15) DEFAULT '',DesglosarPrecio nvarchar(15) DEFAULT '',Vendedor nvarchar(100) DEFAULT '',Ruta nvarchar(100) DEFAULT '',Usuario nvarchar(15) DEFAULT '',Observaciones nvarchar(100) DEFAULT '',IdREceptor int DEFAULT 0,RfcReceptor nvarchar(15) DEFAULT '',RazonSocialReceptor nvarchar(100) DEFAULT '',NombreEmpresaReceptor nvarchar(100) DEFAULT '',CalleReceptor nvarchar(100) DEFAULT '',NoExteriorReceptor nvarchar(15) DEFAULT '',NoInteriorReceptor nvarchar(15) DEFAULT '',ColoniaReceptor nvarchar(100) DEFAULT '',LocalidadReceptor nvarchar(100) DEFAULT '',ReferenciaReceptor nvarchar(100) DEFAULT '',MunicipioReceptor nvarchar(100) DEFAULT '',EstadoReceptor nvarchar(100) DEFAULT '',PaisReceptor nvarchar(100) DEFAULT '',CodigoPostalReceptor nvarchar(100) DEFAULT '',TelefonoReceptor nvarchar(100) DEFAULT '',SubImporte money DEFAULT 0,Descuentos money DEFAULT 0,Importe money DEFAULT 0,IepsTotal money DEFAULT 0,IvaTotal money DEFAULT 0,RetencionTotal money DEFAULT 0,IsrTotal money DEFAULT 0,Total money DEFAULT 0,Abonos money DEFAULT 0,Devoluciones money DEFAULT 0,Intereses money DEFAULT 0,Saldo money DEFAULT 0,TotalLetra nvarchar(100) DEFAULT '',Adicional1 nvarchar(100) DEFAULT '',Adicional2 nvarchar(100) DEFAULT '',Adicional3 nvarchar(100) DEFAULT '',Adicional4 nvarchar(100) DEFAULT '',Adicional5 nvarchar(100) DEFAULT '',CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "SAL1 PRIMARY KEY (Id))", "");
                            // In the line tables, IdDocumento is meant to hold the Id of a
                            // document row; no foreign key is declared in these statements.
                            Datos.RegistroModificado("CREATE TABLE " + Session["Rfc"] + Session["Sucursal"] + "desglosesalida (ID int IDENTITY(1,1) NOT NULL,IdDocumento int DEFAULT 0,IdArticulo int DEFAULT 0,Cantidad decimal(18, 4) DEFAULT 0,UnidadMedida nvarchar(15) DEFAULT '',NoIdentificacion nvarchar(100) DEFAULT '',Descripcion nvarchar(100) DEFAULT '',ValorUnitario money DEFAULT 0,Descuento money DEFAULT 0,Ieps decimal(18, 4) DEFAULT 0,Iva decimal(18, 4) DEFAULT 0,Retencion decimal (18, 4) DEFAULT 0,Isr decimal (18, 4) DEFAULT 0,SubImporte money DEFAULT 0,Descuentos money DEFAULT 0,Importe money DEFAULT 0,IepsTotal money DEFAULT 0,IvaTotal money DEFAULT 0,RetencionTotal money DEFAULT 0,IsrTotal money DEFAULT 0,Total money DEFAULT 0,FechaReferencia datetime DEFAULT '',Actualizados decimal(18, 4) DEFAULT 0,Costo money DEFAULT 0,CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "SAL2 PRIMARY KEY (Id))", "");
                            // These CREATE TABLE statements have no existence check. Case 57 later
                            // drops documentoentrada and builds it again when it holds no rows.
                            Datos.RegistroModificado("CREATE TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentoentrada (Id int IDENTITY(1,1) NOT NULL,Grupo int DEFAULT 0,Folio nvarchar(15) DEFAULT '',Documento nvarchar(15) DEFAULT '',FechaDocumento datetime DEFAULT '',FechaVencimiento datetime DEFAULT '',FechaIntereses datetime DEFAULT '',PorcentajeIntereses decimal(18, 4) DEFAULT 0,CondicionPago nvarchar(15) DEFAULT '',DiasCredito int DEFAULT 0,TipoDescuento nvarchar(15) DEFAULT '',PrecioPreferente nvarchar(15) DEFAULT '',EstadoDocumento nvarchar(15) DEFAULT '',DesglosarPrecio nvarchar(15) DEFAULT '',Vendedor nvarchar(100) DEFAULT '',Ruta nvarchar(100) DEFAULT '',Usuario nvarchar(15) DEFAULT '',Observaciones nvarchar(100) DEFAULT '',IdREceptor int DEFAULT 0,RfcReceptor nvarchar(15) DEFAULT '',RazonSocialReceptor nvarchar(100) DEFAULT '',NombreEmpresaReceptor nvarchar(100) DEFAULT '',CalleReceptor nvarchar(100) DEFAULT '',NoExteriorReceptor nvarchar(15) DEFAULT '',NoInteriorReceptor nvarchar(15) DEFAULT '',ColoniaReceptor nvarchar(100) DEFAULT '',LocalidadReceptor nvarchar(100) DEFAULT '',ReferenciaReceptor nvarchar(100) DEFAULT '',MunicipioReceptor nvarchar(100) DEFAULT '',EstadoReceptor nvarchar(100) DEFAULT '',PaisReceptor nvarchar(100) DEFAULT '',CodigoPostalReceptor nvarchar(100) DEFAULT '',TelefonoReceptor nvarchar(100) DEFAULT '',SubImporte money DEFAULT 0,Descuentos money DEFAULT 0,Importe money DEFAULT 0,IepsTotal money DEFAULT 0,IvaTotal money DEFAULT 0,RetencionTotal money DEFAULT 0,IsrTotal money DEFAULT 0,Total money DEFAULT 0,Abonos money DEFAULT 0,Devoluciones money DEFAULT 0,Intereses money DEFAULT 0,Saldo money DEFAULT 0,TotalLetra nvarchar(100) DEFAULT '',Adicional1 nvarchar(100) DEFAULT '',Adicional2 nvarchar(100) DEFAULT '',Adicional3 nvarchar(100) DEFAULT '',Adicional4 nvarchar(100) DEFAULT '',Adicional5 nvarchar(100) DEFAULT '',CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "ENT1 PRIMARY KEY (Id))", "");
                            Datos.RegistroModificado("CREATE TABLE " + Session["Rfc"] + Session["Sucursal"] + "desgloseentrada (ID int IDENTITY(1,1) NOT NULL,IdDocumento int DEFAULT 0,IdArticulo int DEFAULT 0,Cantidad decimal(18, 4) DEFAULT 0,UnidadMedida nvarchar(15) DEFAULT '',NoIdentificacion nvarchar(100) DEFAULT '',Descripcion nvarchar(100) DEFAULT '',ValorUnitario money DEFAULT 0,Descuento money DEFAULT 0,Ieps decimal(18, 4) DEFAULT 0,Iva decimal(18, 4) DEFAULT 0,Retencion decimal (18, 4) DEFAULT 0,Isr decimal (18, 4) DEFAULT 0,SubImporte money DEFAULT 0,Descuentos money DEFAULT 0,Importe money DEFAULT 0,IepsTotal money DEFAULT 0,IvaTotal money DEFAULT 0,RetencionTotal money DEFAULT 0,IsrTotal money DEFAULT 0,Total money DEFAULT 0,FechaReferencia datetime DEFAULT '',Actualizados decimal(18, 4) DEFAULT 0,Costo money DEFAULT 0,CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "ENT2 PRIMARY KEY (Id))", "");
                            // Reached only after all four CREATE TABLE calls have been sent.
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='9' WHERE Dato='Actualizacion'", "");
                            break;
                        case "9":
                            // Registers three print layouts (Ticket, NotaA, NotaB) for both the
                            // entrada and the salida documents, each naming an .rdlc file; case 38
                            // does the same for corte.
                            Datos.RegistroModificado("INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion (Documento,Formato,Archivo) VALUES ('entrada','Ticket','entrada0001.rdlc')", "");
                            Datos.RegistroModificado("INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion (Documento,Formato,Archivo) VALUES ('entrada','NotaA','entrada0002.rdlc')", "");
                            Datos.RegistroModificado("INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion (Documento,Formato,Archivo) VALUES ('entrada','NotaB','entrada0003.rdlc')", "");
                            Datos.RegistroModificado("INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion (Documento,Formato,Archivo) VALUES ('salida','Ticket','salida0001.rdlc')", "");
                            Datos.RegistroModificado("INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion (Documento,Formato,Archivo) VALUES ('salida','NotaA','salida0002.rdlc')", "");
                            Datos.RegistroModificado("INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "formatoimpresion (Documento,Formato,Archivo) VALUES ('salida','NotaB','salida0003.rdlc')", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='10' WHERE Dato='Actualizacion'", "");
                            break;
                        case "10":
                            // Adds NumCtaPago to clientes only; proveedores gets no matching
                            // column.
                            Datos.RegistroModificado("ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "clientes ADD NumCtaPago nvarchar(15) DEFAULT ''", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='11' WHERE Dato='Actualizacion'", "");
                            break;
                        case "11":
                            // Unlike the earlier tables, every column here is NOT NULL with a
                            // default, Cantidad defaults to 1 instead of 0, and Descripcion allows
                            // 500 characters.
                            Datos.RegistroModificado("CREATE TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentoaux (Id int IDENTITY(1,1) NOT NULL,Folio int NOT NULL,IdArticulo int NOT NULL,NoIdentificacion nvarchar(100) NOT NULL DEFAULT '',Descripcion nvarchar(500) NOT NULL DEFAULT '',Cantidad decimal(18, 4) NOT NULL DEFAULT 1,ValorUnitario money NOT NULL DEFAULT 0,Descuento money NOT NULL DEFAULT 0,Ieps decimal(18, 4) NOT NULL DEFAULT 0,Iva decimal(18, 4) NOT NULL DEFAULT 0,Retencion decimal(18, 4) NOT NULL DEFAULT 0,Isr decimal(18, 4) NOT NULL DEFAULT 0,SubImporte money NOT NULL DEFAULT 0,Descuentos money NOT NULL DEFAULT 0,Importe money NOT NULL DEFAULT 0,IepsTotal money NOT NULL DEFAULT 0,IvaTotal money NOT NULL DEFAULT 0,RetencionTotal money NOT NULL DEFAULT 0,IsrTotal money NOT NULL DEFAULT 0,Total money NOT NULL DEFAULT 0,UnidadMedida nvarchar(15) NOT NULL DEFAULT '',IdDocumento int NOT NULL DEFAULT 0,CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "AUX PRIMARY KEY (Id))", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='12' WHERE Dato='Actualizacion'", "");
                            break;
                        case "12":
                            // Turns the Grupo links between document stages the other way round.
                            // Before, a pedido's Grupo held the Id of its cotizacion; after this
                            // UPDATE the cotizacion's Grupo holds the pedido's Id. Example: pedido
                            // 7 with Grupo 3 gives cotizacion 3 a Grupo of 7. Cotizaciones that no
                            // pedido points to keep their old Grupo.
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentocotizacion SET Grupo=p.Id " +
                                                     "FROM " + Session["Rfc"] + Session["Sucursal"] + "documentocotizacion c " +
                                                     "JOIN " + Session["Rfc"] + Session["Sucursal"] + "documentopedido p " +
                                                     "ON c.Id=p.Grupo", "");
                            // Must run after the cotizacion update, which reads pedido.Grupo
                            // before this statement overwrites it with the Id of the matching
                            // venta. Continuing the example, venta 12 with Grupo 7 gives pedido 7
                            // a Grupo of 12.
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoPedido SET Grupo=v.Id " +
                                                     "FROM " + Session["Rfc"] + Session["Sucursal"] + "documentopedido p " +
                                                     "JOIN " + Session["Rfc"] + Session["Sucursal"] + "documentoventa v " +
                                                     "ON p.Id=v.Grupo", "");
                            // The same shift one stage on: factura 20 with Grupo 12 gives venta 12
                            // a Grupo of 20. Running this before the pedido update would have
                            // replaced the venta Grupo values that the pedido update reads.
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoVenta SET Grupo=f.Id " +
                                                     "FROM " + Session["Rfc"] + Session["Sucursal"] + "documentoventa v " +
                                                     "JOIN " + Session["Rfc"] + Session["Sucursal"] + "documentofactura f " +
                                                     "ON v.Id=f.Grupo", "");
                            // Facturas are the last stage. Once their old Grupo values have been
                            // copied into documentoventa, they are all cleared to 0.
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "documentoFactura SET Grupo=0", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='13' WHERE Dato='Actualizacion'", "");
                            break;
                        case "13":
                            // IF NOT EXISTS keeps the table from being created a second time. The
                            // name checked and the name created use the literal [Tabla] prefix,
                            // while the constraint name uses the session prefix. More and more
                            // statements from here on use [Tabla], and the text is handed to
                            // RegistroModificado as it stands.
                            Datos.RegistroModificado("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='[Tabla]desgloseentrega') CREATE TABLE [Tabla]desgloseentrega (Id int IDENTITY(1,1) NOT NULL,IdDesgloseVenta int NOT NULL,Cambio decimal(18, 4) NOT NULL DEFAULT 0,Devolucion decimal(18, 4) NOT NULL DEFAULT 0,Entrega decimal(18, 4) NOT NULL DEFAULT 0,CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "ENT3 PRIMARY KEY (Id))", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='14' WHERE Dato='Actualizacion'", "");
                            break;
                        case "14":
                            // COLUMNPROPERTY returns NULL when the table or the column does not
                            // exist, so the ALTER runs only when Sugerido is missing. Most later
                            // column additions use this same check, which lets a step be sent
                            // again without an error from a column that is already there.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]desgloseentrega'),'Sugerido','AllowsNull') IS NULL ALTER TABLE " + Session["Rfc"] + Session["Sucursal"] + "desgloseentrega ADD Sugerido decimal(18, 4) DEFAULT 0", "");
                            Datos.RegistroModificado("UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='15' WHERE Dato='Actualizacion'", "");
                            break;
                        case "15":
                            // For each document table, CodigoReceptor is first added if missing,
                            // then filled from the party's Codigo, matching IdReceptor to the
                            // party's Id. The add and the fill are separate calls because SQL
                            // Server compiles a whole batch before running it, and an UPDATE that
                            // names a column the same batch adds fails to compile.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoCotizacion'),'CodigoReceptor','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoCotizacion ADD CodigoReceptor nvarchar(15) DEFAULT ''", "");
                            // Cotizacion, pedido, venta, devolucion and salida rows join to
                            // Clientes; rows whose IdReceptor matches no cliente keep whatever the
                            // ALTER left in the column.
                            Datos.RegistroModificado("UPDATE [Tabla]documentoCotizacion SET CodigoReceptor=c.Codigo FROM [Tabla]documentoCotizacion d JOIN [Tabla]Clientes c ON d.IdReceptor = c.Id", "");
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoPedido'),'CodigoReceptor','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoPedido ADD CodigoReceptor nvarchar(15) DEFAULT ''", "");
                            Datos.RegistroModificado("UPDATE [Tabla]documentoPedido SET CodigoReceptor=c.Codigo FROM [Tabla]documentoPedido d JOIN [Tabla]Clientes c ON d.IdReceptor = c.Id", "");
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoVenta'),'CodigoReceptor','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoVenta ADD CodigoReceptor nvarchar(15) DEFAULT ''", "");
                            Datos.RegistroModificado("UPDATE [Tabla]documentoVenta SET CodigoReceptor=c.Codigo FROM [Tabla]documentoVenta d JOIN [Tabla]Clientes c ON d.IdReceptor = c.Id", "");
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoDevolucion'),'CodigoReceptor','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoDevolucion ADD CodigoReceptor nvarchar(15) DEFAULT ''", "");
                            Datos.RegistroModificado("UPDATE [Tabla]documentoDevolucion SET CodigoReceptor=c.Codigo FROM [Tabla]documentoDevolucion d JOIN [Tabla]Clientes c ON d.IdReceptor = c.Id", "");
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoCompra'),'CodigoReceptor','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoCompra ADD CodigoReceptor nvarchar(15) DEFAULT ''", "");
                            // Compra, rechazo and entrada rows take their code from Proveedores
                            // instead of Clientes.
                            Datos.RegistroModificado("UPDATE [Tabla]documentoCompra SET CodigoReceptor=p.Codigo FROM [Tabla]documentoCompra d JOIN [Tabla]Proveedores p ON d.IdReceptor = p.Id", "");
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoRechazo'),'CodigoReceptor','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoRechazo ADD CodigoReceptor nvarchar(15) DEFAULT ''", "");
                            Datos.RegistroModificado("UPDATE [Tabla]documentoRechazo SET CodigoReceptor=p.Codigo FROM [Tabla]documentoRechazo d JOIN [Tabla]Proveedores p ON d.IdReceptor = p.Id", "");
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoEntrada'),'CodigoReceptor','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoEntrada ADD CodigoReceptor nvarchar(15) DEFAULT ''", "");
                            Datos.RegistroModificado("UPDATE [Tabla]documentoEntrada SET CodigoReceptor=p.Codigo FROM [Tabla]documentoEntrada d JOIN [Tabla]Proveedores p ON d.IdReceptor = p.Id", "");
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoSalida'),'CodigoReceptor','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoSalida ADD CodigoReceptor nvarchar(15) DEFAULT ''", "");
                            Datos.RegistroModificado("UPDATE [Tabla]documentoSalida SET CodigoReceptor=c.Codigo FROM [Tabla]documentoSalida d JOIN [Tabla]Clientes c ON d.IdReceptor = c.Id", "");
                            // Points non-zero IdCredito values in Cobros at a new target: a value
                            // equal to some devolucion's Grupo becomes that devolucion's own Id.
                            // Example: IdCredito 9, with devolucion 15 holding Grupo 9, becomes
                            // 15. Zero is skipped, and values that match no devolucion stay as
                            // they are.
                            Datos.RegistroModificado("UPDATE [Tabla]Cobros SET IdCredito=d.Id FROM [Tabla]Cobros c JOIN [Tabla]documentoDevolucion d ON d.Grupo = c.IdCredito WHERE c.IdCredito <> 0", "");
                            // From this step on, the counter row is also reached through the
                            // [Tabla] prefix instead of the session values.
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='16' WHERE Dato='Actualizacion'", "");
                            break;
                        case "16":
                            // MetodoDePago is added to Clientes as nvarchar(15) only when missing;
                            // case 18 widens it.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]Clientes'),'MetodoDePago','AllowsNull') IS NULL ALTER TABLE [Tabla]Clientes ADD MetodoDePago nvarchar(15) DEFAULT ''", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='17' WHERE Dato='Actualizacion'", "");
                            break;
                        case "17":
                            // SQL Server rejects ALTER COLUMN ... NOT NULL if any existing row
                            // holds NULL in MetodoDePago. The counter still moves to 18
                            // afterwards, since the result of the call is not read.
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentofactura ALTER COLUMN MetodoDePago nvarchar(100) NOT NULL", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='18' WHERE Dato='Actualizacion'", "");
                            break;
                        case "18":
                            // Widens MetodoDePago on clientes from the 15 characters it was added
                            // with in case 16 to 100.
                            Datos.RegistroModificado("ALTER TABLE [Tabla]clientes ALTER COLUMN MetodoDePago nvarchar(100)", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='19' WHERE Dato='Actualizacion'", "");
                            break;
                        case "19":
                            // Revisions 19 and 22 make no change besides the counter bump.
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='20' WHERE Dato='Actualizacion'", "");
                            break;
                        case "20":
                            // Widens EstadoDocumento to nvarchar(100) on all ten document tables,
                            // including entrada and salida from case 8, one call per table.
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentocompra ALTER COLUMN EstadoDocumento nvarchar(100)", "");
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentocotizacion ALTER COLUMN EstadoDocumento nvarchar(100)", "");
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentocredito ALTER COLUMN EstadoDocumento nvarchar(100)", "");
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentodevolucion ALTER COLUMN EstadoDocumento nvarchar(100)", "");
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentoentrada ALTER COLUMN EstadoDocumento nvarchar(100)", "");
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentofactura ALTER COLUMN EstadoDocumento nvarchar(100)", "");
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentopedido ALTER COLUMN EstadoDocumento nvarchar(100)", "");
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentorechazo ALTER COLUMN EstadoDocumento nvarchar(100)", "");
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentosalida ALTER COLUMN EstadoDocumento nvarchar(100)", "");
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentoventa ALTER COLUMN EstadoDocumento nvarchar(100)", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='21' WHERE Dato='Actualizacion'", "");
                            break;
                        case "21":
                            // Same NOT NULL widening as case 17, now on documentocredito; rows
                            // holding NULL would make SQL Server refuse it.
                            Datos.RegistroModificado("ALTER TABLE [Tabla]documentocredito ALTER COLUMN MetodoDePago nvarchar(100) NOT NULL", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='22' WHERE Dato='Actualizacion'", "");
                            break;
                        case "22":
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='23' WHERE Dato='Actualizacion'", "");
                            break;
                        case "23":
                            // Observaciones is added to Cobros and Pagos, each only when missing.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]Cobros'),'Observaciones','AllowsNull') IS NULL ALTER TABLE [Tabla]Cobros ADD Observaciones nvarchar(100) DEFAULT ''", "");
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]Pagos'),'Observaciones','AllowsNull') IS NULL ALTER TABLE [Tabla]Pagos ADD Observaciones nvarchar(100) DEFAULT ''", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='24' WHERE Dato='Actualizacion'", "");
                            break;
                        case "24":
                            // Case 24 installs the report definitions. Each line asks DatoTablas
                            // for the Nombre of one report in one Categoria and imports its XML
                            // file only when the returned text differs from the expected name, so
                            // a report already present is not imported again. The same Nombre,
                            // such as 'por folio' or 'por articulo', exists in several categories,
                            // which is why each query also filters by Categoria.
                            clsImportarExcel Importar = new clsImportarExcel();
                            // Every import call passes the same fixed arguments apart from the
                            // file name: ".xml", "reportes" twice, false, an empty string and the
                            // rgenerales\ folder.
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='compras y ventas' AND Categoria='Articulos'") != "compras y ventas") Importar.Importar("ART compras y ventas.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='inversion' AND Categoria='Articulos'") != "inversion") Importar.Importar("ART inversion.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='lista de precios 1' AND Categoria='Articulos'") != "lista de precios 1") Importar.Importar("ART lista de precios 1.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='lista de precios 2' AND Categoria='Articulos'") != "lista de precios 2") Importar.Importar("ART lista de precios 2.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='lista de precios 3' AND Categoria='Articulos'") != "lista de precios 3") Importar.Importar("ART lista de precios 3.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='lista de precios 4' AND Categoria='Articulos'") != "lista de precios 4") Importar.Importar("ART lista de precios 4.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='lista de precios 5' AND Categoria='Articulos'") != "lista de precios 5") Importar.Importar("ART lista de precios 5.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            // The Caja category holds two reports, checked and imported the same
                            // way.
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='ingresos en caja' AND Categoria='Caja'") != "ingresos en caja") Importar.Importar("CAJ ingresos en caja.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='ingresos y egresos desglosado' AND Categoria='Caja'") != "ingresos y egresos desglosado") Importar.Importar("CAJ ingresos y egresos desglosado.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            // Clientes reports; the name in each query and the file name are
                            // written out separately, so the check uses the name exactly as it is
                            // spelled in the query.
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='balanza general por cliente' AND Categoria='Clientes'") != "balanza general por cliente") Importar.Importar("CLI balanza general por cliente.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='movimentos por cliente' AND Categoria='Clientes'") != "movimentos por cliente") Importar.Importar("CLI movimientos por cliente.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por cliente o usuario' AND Categoria='Cobros'") != "por cliente o usuario") Importar.Importar("COB por cliente o usuario.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por forma de cobro' AND Categoria='Cobros'") != "por forma de cobro") Importar.Importar("COB por forma de cobro.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            // Compras and Notas de Credito both have a 'por folio' report; the
                            // Categoria filter keeps one from hiding the other.
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por articulo' AND Categoria='Compras'") != "por articulo") Importar.Importar("COM por articulo.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por folio' AND Categoria='Compras'") != "por folio") Importar.Importar("COM por folio.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por folio' AND Categoria='Notas de Credito'") != "por folio") Importar.Importar("CRE por folio.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            // Ctas. x Cobrar reports, then Ctas. x Pagar below, each checked by
                            // its own name and category.
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='CxC acumulado por cliente' AND Categoria='Ctas. x Cobrar'") != "CxC acumulado por cliente") Importar.Importar("CxC acumulado por cliente.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='desglosado por cliente' AND Categoria='Ctas. x Cobrar'") != "desglosado por cliente") Importar.Importar("CxC desglozado por cliente.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='desglosado por municipio' AND Categoria='Ctas. x Cobrar'") != "desglosado por municipio") Importar.Importar("CxC desglozado por municipio.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='CxP acumulado por proveedor' AND Categoria='Ctas. x Pagar'") != "CxP acumulado por proveedor") Importar.Importar("CxP acumulado por proveedor.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='desglosado por proveedor' AND Categoria='Ctas. x Pagar'") != "desglosado por proveedor") Importar.Importar("CxP desglozado por proveedor.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            // Facturas, Pagos, SubReportes, Utilidades and Ventas follow the same
                            // check-then-import pattern down to the end of the case.
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='abonadas en el mes' AND Categoria='Facturas'") != "abonadas en el mes") Importar.Importar("FAC abonadas en el mes.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por folio' AND Categoria='Facturas'") != "por folio") Importar.Importar("FAC por folio.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por forma de pago' AND Categoria='Pagos'") != "por forma de pago") Importar.Importar("PAG por forma de pago.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por proveedor o usuario' AND Categoria='Pagos'") != "por proveedor o usuario") Importar.Importar("PAG por proveedor o usuario.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='abonos por cliente' AND Categoria='SubReportes'") != "abonos por cliente") Importar.Importar("SUB abonos por cliente.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='articulos comprados' AND Categoria='SubReportes'") != "articulos comprados") Importar.Importar("SUB articulos comprados.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='ventas por articulo' AND Categoria='SubReportes'") != "ventas por articulo") Importar.Importar("SUB ventas por articulo.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='acumulado por cliente' AND Categoria='Utilidades'") != "acumulado por cliente") Importar.Importar("UTI acumulado por cliente.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='desglosado por cliente' AND Categoria='Utilidades'") != "desglosado por cliente") Importar.Importar("UTI desglosado por cliente.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por articulo' AND Categoria='Utilidades'") != "por articulo") Importar.Importar("UTI por articulo.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por articulo' AND Categoria='Ventas'") != "por articulo") Importar.Importar("VEN por articulo.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");
                            if (Datos.DatoTablas("SELECT Nombre FROM [Tabla]reportes WHERE Nombre='por folio' AND Categoria='Ventas'") != "por folio") Importar.Importar("VEN por folio.xml", ".xml", "reportes", "reportes", false, "", @"rgenerales\");

                            // The counter moves to 25 only after the last import call.
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='25' WHERE Dato='Actualizacion'", "");
                            break;
                        case "25":
                            // Two checked ALTERs sent as one batch, each adding AcuseCancelacion
                            // as a nullable image column to documentofactura or documentocredito
                            // only if that table lacks it.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentofactura'),'AcuseCancelacion','AllowsNull') IS NULL ALTER TABLE [Tabla]documentofactura ADD AcuseCancelacion image NULL IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentocredito'),'AcuseCancelacion','AllowsNull') IS NULL ALTER TABLE [Tabla]documentocredito ADD AcuseCancelacion image NULL ", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='26' WHERE Dato='Actualizacion'", "");
                            break;
                        case "26":
                            // The same two-in-one batch, adding PrecioPublico to the factura and
                            // credito line tables.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]desglosefactura'),'PrecioPublico','AllowsNull') IS NULL ALTER TABLE [Tabla]desglosefactura ADD PrecioPublico money DEFAULT 0 IF COLUMNPROPERTY(OBJECT_ID('[Tabla]desglosecredito'),'PrecioPublico','AllowsNull') IS NULL ALTER TABLE [Tabla]desglosecredito ADD PrecioPublico money DEFAULT 0 ", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='27' WHERE Dato='Actualizacion'", "");
                            break;
                        case "27":
                            // Renames setting keys. REPLACE swaps the long text for CancelarDocRel
                            // inside any Dato that contains it, so a key such as
                            // CancelarDocumentosRelacionadosVenta would become
                            // CancelarDocRelVenta. Keys without the text are not touched.
                            Datos.RegistroModificado("UPDATE [Tabla]Configuraciones SET Dato=REPLACE(Dato,'CancelarDocumentosRelacionados','CancelarDocRel') WHERE Dato LIKE '%CancelarDocumentosRelacionados%'", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='28' WHERE Dato='Actualizacion'", "");
                            break;
                        case "28":
                            // Widens Descripcion to nvarchar(500) NOT NULL on eight line tables in
                            // one batch, to match the width documentoaux already has; SQL Server
                            // refuses the NOT NULL change on any table holding a NULL Descripcion.
                            Datos.RegistroModificado("ALTER TABLE [Tabla]desglosecompra ALTER COLUMN Descripcion nvarchar(500) NOT NULL ALTER TABLE [Tabla]desglosecotizacion ALTER COLUMN Descripcion nvarchar(500) NOT NULL ALTER TABLE [Tabla]desglosedevolucion ALTER COLUMN Descripcion nvarchar(500) NOT NULL ALTER TABLE [Tabla]desgloseentrada ALTER COLUMN Descripcion nvarchar(500) NOT NULL ALTER TABLE [Tabla]desglosepedido ALTER COLUMN Descripcion nvarchar(500) NOT NULL ALTER TABLE [Tabla]desgloserechazo ALTER COLUMN Descripcion nvarchar(500) NOT NULL ALTER TABLE [Tabla]desglosesalida ALTER COLUMN Descripcion nvarchar(500) NOT NULL ALTER TABLE [Tabla]desgloseventa ALTER COLUMN Descripcion nvarchar(500) NOT NULL ", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='29' WHERE Dato='Actualizacion'", "");
                            break;
                        case "29":
                            // Cases 29 and 30 undo each other. Here 'No identificado' becomes
                            // 'NA', then case 30 turns every 'NA' into 'No identificado'. Traced
                            // through both, a row starting as 'No identificado' ends unchanged,
                            // and a row that already held 'NA' also ends as 'No identificado'.
                            Datos.RegistroModificado("UPDATE [Tabla]Clientes SET MetodoDePago='NA' WHERE MetodoDePago='No identificado'", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='30' WHERE Dato='Actualizacion'", "");
                            break;
                        case "30":
                            Datos.RegistroModificado("UPDATE [Tabla]Clientes SET MetodoDePago='No identificado' WHERE MetodoDePago='NA'", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='31' WHERE Dato='Actualizacion'", "");
                            break;
                        case "31":
                            // Adds the CalculoFactura setting as 'Predeterminado'; its description
                            // names 'Redondeo' as the other value.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Valor,Dato,Descripcion) VALUES ('Predeterminado','CalculoFactura','Forma de calcular los totales de la factura (Predeterminado, Redondeo)')", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='32' WHERE Dato='Actualizacion'", "");
                            break;
                        case "32":
                            // VerificarExistencias is stored as the text 'falso'; the description
                            // gives 'verdadero' and 'falso' as the accepted words.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Valor,Dato,Descripcion) VALUES ('falso','VerificarExistencias','Indica si requiere comprobar existencias al crear una factura (verdadero, falso)')", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='33' WHERE Dato='Actualizacion'", "");
                            break;
                        case "33":
                            // This ALTER has no check for an existing column; PuntoReorden uses
                            // decimal(14, 4), narrower than the decimal(18, 4) quantities in the
                            // line tables.
                            Datos.RegistroModificado("ALTER TABLE [Tabla]articulos ADD PuntoReorden decimal(14, 4) DEFAULT 0", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='34' WHERE Dato='Actualizacion'", "");
                            break;
                        case "34":
                            // Widens reportescampos.Campo to 500 characters NOT NULL.
                            Datos.RegistroModificado("ALTER TABLE [Tabla]reportescampos ALTER COLUMN Campo nvarchar(500) NOT NULL", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='35' WHERE Dato='Actualizacion'", "");
                            break;
                        case "35":
                            // Adds two more articulos columns with no check; the step runs once
                            // because of the bump that follows.
                            Datos.RegistroModificado("ALTER TABLE [Tabla]articulos ADD PorcentajeAumento decimal(14, 4) DEFAULT 0", "");
                            Datos.RegistroModificado("ALTER TABLE [Tabla]articulos ADD VentasUltimaSemana decimal(14, 4) DEFAULT 0", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='36' WHERE Dato='Actualizacion'", "");
                            break;
                        case "36":
                            // Inserts eight CamposListado...Articulos keys, one per document kind,
                            // each with an empty Valor and Descripcion.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Valor,Dato,Descripcion) VALUES ('','CamposListadoCompraArticulos','')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Valor,Dato,Descripcion) VALUES ('','CamposListadoCotizacionArticulos','')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Valor,Dato,Descripcion) VALUES ('','CamposListadoDevolucionArticulos','')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Valor,Dato,Descripcion) VALUES ('','CamposListadoEntradaArticulos','')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Valor,Dato,Descripcion) VALUES ('','CamposListadoPedidoArticulos','')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Valor,Dato,Descripcion) VALUES ('','CamposListadoRechazoArticulos','')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Valor,Dato,Descripcion) VALUES ('','CamposListadoSalidaArticulos','')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Valor,Dato,Descripcion) VALUES ('','CamposListadoVentaArticulos','')", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='37' WHERE Dato='Actualizacion'", "");
                            break;
                        case "37":
                            // The table name uses the session prefix while the constraint name
                            // uses the literal [Tabla] prefix plus CART, the reverse of the mix in
                            // case 13.
                            Datos.RegistroModificado("CREATE TABLE " + Session["Rfc"] + Session["Sucursal"] + "complementoarticulo (Id int IDENTITY(1,1) NOT NULL,IdArticulo int DEFAULT 0,CodigoBarras nvarchar(15) DEFAULT '',Grupo nvarchar(15) DEFAULT '',Imagen image NULL,CONSTRAINT [Tabla]CART PRIMARY KEY (Id))", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='38' WHERE Dato='Actualizacion'", "");
                            break;
                        case "38":
                            // Registers Ticket, NotaA and NotaB layouts for the corte document, in
                            // the same way case 9 did for entrada and salida.
                            Datos.RegistroModificado("INSERT INTO [Tabla]formatoimpresion (Documento,Formato,Archivo) VALUES ('corte','Ticket','corte0001.rdlc')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]formatoimpresion (Documento,Formato,Archivo) VALUES ('corte','NotaA','corte0002.rdlc')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]formatoimpresion (Documento,Formato,Archivo) VALUES ('corte','NotaB','corte0003.rdlc')", "");
                            // Doubled quotes are SQL escapes, so the stored Valor is the text + '
                            // - ' + Codigo + ' ' + NombreEmpresa + ' - ' + Calle + ' ' +
                            // NoExterior + ' ' + NoInterior, a piece of SQL string joining kept as
                            // a setting. The proveedor key below gets the same text.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('BusquedaListaCliente','+ '' - '' + Codigo + '' '' + NombreEmpresa + '' - '' + Calle + '' '' + NoExterior + '' '' + NoInterior','Texto - Indica los campos que aparecen en la busqueda de empresas al crear un servicio o documento.')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('BusquedaListaProveedor','+ '' - '' + Codigo + '' '' + NombreEmpresa + '' - '' + Calle + '' '' + NoExterior + '' '' + NoInterior','Texto - Indica los campos que aparecen en la busqueda de empresas al crear un servicio o documento.')", "");
                            // The article search key stores the shorter piece + Descripcion.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('BusquedaListaNombreArticulo','+ Descripcion','Texto - Indica los campos que aparecen en la busqueda de articulos al agregarlos a un servicio o documento.')", "");

                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='39' WHERE Dato='Actualizacion'", "");
                            break;
                        case "39":
                            // Creates formatoticket and descuentos with no existence check; both
                            // take constraint names from the session prefix (FTK, DES).
                            Datos.RegistroModificado("CREATE TABLE " + Session["Rfc"] + Session["Sucursal"] + "formatoticket (Id int IDENTITY(1,1) NOT NULL,Formulario nvarchar(15) DEFAULT '',Forma nvarchar(15) DEFAULT '',Sector nvarchar(15) DEFAULT '',Tipo nvarchar(15) DEFAULT '',Activado int DEFAULT 0,Campo nvarchar(100) DEFAULT '',Alineacion nvarchar(15) DEFAULT '',Tamano int DEFAULT 0,Remarcado int DEFAULT 0,Columna int DEFAULT 0,Fila int DEFAULT 0,Ancho int DEFAULT 0,Alto int DEFAULT 0,Comentarios nvarchar(100) DEFAULT '',Rotacion nvarchar(15) DEFAULT '',CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "FTK PRIMARY KEY (Id))", "");
                            Datos.RegistroModificado("CREATE TABLE " + Session["Rfc"] + Session["Sucursal"] + "descuentos (Id int IDENTITY(1,1) NOT NULL,Descripcion nvarchar(500) DEFAULT '',Descuento money DEFAULT 0,TipoDescuento nvarchar(15) DEFAULT '',AplicaDesde nvarchar(15) DEFAULT '',TipoAplica nvarchar(15) DEFAULT '',CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "DES PRIMARY KEY (Id))", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='40' WHERE Dato='Actualizacion'", "");
                            break;
                        case "40":
                            // IdDescuento is added to articulos only if missing, while the grupos
                            // table below is created with no check.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]articulos'),'IdDescuento','AllowsNull') IS NULL ALTER TABLE [Tabla]articulos ADD IdDescuento int DEFAULT 0 ", "");
                            Datos.RegistroModificado("CREATE TABLE [Tabla]grupos (Id int IDENTITY(1,1) NOT NULL,Descripcion nvarchar(100) DEFAULT '',Imagen image NULL,CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "GRUP PRIMARY KEY (Id))", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='41' WHERE Dato='Actualizacion'", "");
                            break;
                        case "41":
                            // Adds Moneda02 and Moneda01 to cortecaja, which case 4 created with
                            // Moneda1000 down to Moneda1 and a plain Moneda column.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]cortecaja'),'Moneda02','AllowsNull') IS NULL ALTER TABLE [Tabla]cortecaja ADD Moneda02 money DEFAULT 0 ", "");
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]cortecaja'),'Moneda01','AllowsNull') IS NULL ALTER TABLE [Tabla]cortecaja ADD Moneda01 money DEFAULT 0 ", "");

                            // PuertoImpresora starts with the value 'LPT3'.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('PuertoImpresora','LPT3','Nombre del puerto donde esta conectada la impresora')", "");

                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='42' WHERE Dato='Actualizacion'", "");
                            break;
                        case "42":
                            // Adds Ordenamiento to grupos and IdDescuento to clientes, each only
                            // if missing; articulos got IdDescuento in case 40.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]grupos'),'Ordenamiento','AllowsNull') IS NULL ALTER TABLE [Tabla]grupos ADD Ordenamiento int DEFAULT 0 ", "");
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]clientes'),'IdDescuento','AllowsNull') IS NULL ALTER TABLE [Tabla]clientes ADD IdDescuento int DEFAULT 0 ", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='43' WHERE Dato='Actualizacion'", "");
                            break;
                        case "43":
                            // AnchoPestana starts at '70', a pixel width according to its
                            // description.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('AnchoPestana','70','Indica el ancho en pixeles de la pestaña de grupos')", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='44' WHERE Dato='Actualizacion'", "");
                            break;
                        case "44":
                            // Widens complementoarticulo.grupo from the nvarchar(15) it was
                            // created with in case 37 to nvarchar(100) NOT NULL.
                            Datos.RegistroModificado("ALTER TABLE [Tabla]complementoarticulo ALTER COLUMN grupo nvarchar(100) NOT NULL", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='45' WHERE Dato='Actualizacion'", "");
                            break;
                        case "45":
                            // articulos gets its own Ordenamiento column, added only if missing,
                            // as grupos did in case 42.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]articulos'),'Ordenamiento','AllowsNull') IS NULL ALTER TABLE [Tabla]articulos ADD Ordenamiento int DEFAULT 0 ", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='46' WHERE Dato='Actualizacion'", "");
                            break;
                        case "46":
                            // One batch with two checks, adding DejarCaja and Observaciones to
                            // cortecaja.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]cortecaja'),'DejarCaja','AllowsNull') IS NULL ALTER TABLE [Tabla]cortecaja ADD DejarCaja money DEFAULT 0 IF COLUMNPROPERTY(OBJECT_ID('[Tabla]cortecaja'),'Observaciones','AllowsNull') IS NULL ALTER TABLE [Tabla]cortecaja ADD Observaciones nvarchar(100) DEFAULT '' ", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='47' WHERE Dato='Actualizacion'", "");
                            break;
                        case "47":
                            // Both ticket settings start at '1', which their descriptions give as
                            // "Si".
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('ImprimirTicketEntrada','1','Indica si se imprime el ticket de entrada de caja Si(1), No(0)')", "");
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('ImprimirTicketSalida','1','Indica si se imprime el ticket de salida de caja Si(1), No(0)')", "");

                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='48' WHERE Dato='Actualizacion'", "");
                            break;
                        case "48":
                            // AbrirCajonCaja starts at '1'; its description gives 1 for yes and 0
                            // for no.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('AbrirCajonCaja','1','Indica si se abre el cajon de dinero al crear la caja Si(1), No(0)')", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='49' WHERE Dato='Actualizacion'", "");
                            break;
                        case "49":
                            // CodigoCajon is stored comma-separated here; case 50 rewrites both
                            // the value and its description to use semicolons.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('CodigoCajon','chr112,0,chr112,0','Los codigos que se utilizan para abrir el cajon de dinero, separados por (,)')", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='50' WHERE Dato='Actualizacion'", "");
                            break;
                        case "50":
                            // One batch holding eight checked ALTERs that add NumDocumento
                            // nvarchar(15) with default '0' to every document table shown here
                            // except documentofactura and documentocredito.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoventa'),'NumDocumento','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoventa ADD NumDocumento nvarchar(15) DEFAULT '0' IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentocompra'),'NumDocumento','AllowsNull') IS NULL ALTER TABLE [Tabla]documentocompra ADD NumDocumento nvarchar(15) DEFAULT '0' IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentocotizacion'),'NumDocumento','AllowsNull') IS NULL ALTER TABLE [Tabla]documentocotizacion ADD NumDocumento nvarchar(15) DEFAULT '0' IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentodevolucion'),'NumDocumento','AllowsNull') IS NULL ALTER TABLE [Tabla]documentodevolucion ADD NumDocumento nvarchar(15) DEFAULT '0' IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoentrada'),'NumDocumento','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoentrada ADD NumDocumento nvarchar(15) DEFAULT '0' IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentopedido'),'NumDocumento','AllowsNull') IS NULL ALTER TABLE [Tabla]documentopedido ADD NumDocumento nvarchar(15) DEFAULT '0' IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentorechazo'),'NumDocumento','AllowsNull') IS NULL ALTER TABLE [Tabla]documentorechazo ADD NumDocumento nvarchar(15) DEFAULT '0' IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentosalida'),'NumDocumento','AllowsNull') IS NULL ALTER TABLE [Tabla]documentosalida ADD NumDocumento nvarchar(15) DEFAULT '0' ", "");
                            // The ALTERs above leave existing rows NULL, so this second batch sets
                            // NumDocumento to '0' on every row of all eight tables. It is a
                            // separate call because SQL Server compiles a batch before running it,
                            // and an UPDATE of a column added in the same batch would fail to
                            // compile.
                            Datos.RegistroModificado("UPDATE [Tabla]documentoventa SET NumDocumento='0'" +
                                                     "UPDATE [Tabla]documentocompra SET NumDocumento='0'" +
                                                     "UPDATE [Tabla]documentocotizacion SET NumDocumento='0'" +
                                                     "UPDATE [Tabla]documentodevolucion SET NumDocumento='0'" +
                                                     "UPDATE [Tabla]documentoentrada SET NumDocumento='0'" +
                                                     "UPDATE [Tabla]documentopedido SET NumDocumento='0'" +
                                                     "UPDATE [Tabla]documentorechazo SET NumDocumento='0'" +
                                                     "UPDATE [Tabla]documentosalida SET NumDocumento='0'", "");
                            // Rewrites the CodigoCajon row from case 49 with ';' as the separator
                            // and a description to match.
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET  Valor='chr112;0;chr112;0', Descripcion='Los codigos que se utilizan para abrir el cajon de dinero, separados por (;)' WHERE Dato='CodigoCajon'", "");

                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='51' WHERE Dato='Actualizacion'", "");
                            break;
                        case "51":
                            // DefinicionVenta holds three parts separated by semicolons, which its
                            // description explains in order: the name, the cliente part and the
                            // automatic numbering.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('DefinicionVenta','Venta;none;Numeracion','Definicion de la venta(Nombre que queramos); Nombre del cliente (Cliente); Numeracion automatica (Numeracion)')", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='52' WHERE Dato='Actualizacion'", "");
                            break;
                        case "52":
                            // CodigoCorte starts empty; its description says codes are separated
                            // by semicolons, like CodigoCajon.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('CodigoCorte','','codigos para corte en impresora (chr27;i)separados por (;)')", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='53' WHERE Dato='Actualizacion'", "");
                            break;
                        case "53":
                            // Rows whose Grupo is the text '0' get 'Sin Grupo'; all other rows are
                            // left alone.
                            Datos.RegistroModificado("UPDATE [Tabla]complementoarticulo SET Grupo='Sin Grupo' WHERE Grupo='0'", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='54' WHERE Dato='Actualizacion'", "");
                            break;
                        case "54":
                            // AbrirCajon starts at '1'; its description gives 1 for with the print
                            // and 0 for before it.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('AbrirCajon','1','Permite abrir el cajon de dinero antes ó junto a la impresion valores(1 = junto a la impreion, 0 = antes de la impresion)  ')", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='55' WHERE Dato='Actualizacion'", "");
                            break;
                        case "55":
                            // SaldoCaja starts at '0'.
                            Datos.RegistroModificado("INSERT INTO [Tabla]configuraciones (Dato,Valor,Descripcion) VALUES ('SaldoCaja','0','Cantidad de efectivo para iniciar una caja, valor predefinido (0)')", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='56' WHERE Dato='Actualizacion'", "");
                            break;
                        case "56":
                            // Adds TipoCambio to eight document tables, each only if missing, in
                            // one batch; factura and credito are not in the list, and cobros and
                            // pagos got theirs in case 6.
                            Datos.RegistroModificado("IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoventa'),'TipoCambio','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoventa ADD TipoCambio money DEFAULT 0 " +
                                                     "IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentocotizacion'),'TipoCambio','AllowsNull') IS NULL ALTER TABLE [Tabla]documentocotizacion ADD TipoCambio money DEFAULT 0 " +
                                                     "IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentodevolucion'),'TipoCambio','AllowsNull') IS NULL ALTER TABLE [Tabla]documentodevolucion ADD TipoCambio money DEFAULT 0 " +
                                                     "IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentopedido'),'TipoCambio','AllowsNull') IS NULL ALTER TABLE [Tabla]documentopedido ADD TipoCambio money DEFAULT 0 " +
                                                     "IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentorechazo'),'TipoCambio','AllowsNull') IS NULL ALTER TABLE [Tabla]documentorechazo ADD TipoCambio money DEFAULT 0 " +
                                                     "IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentosalida'),'TipoCambio','AllowsNull') IS NULL ALTER TABLE [Tabla]documentosalida ADD TipoCambio money DEFAULT 0 " +
                                                     "IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentoentrada'),'TipoCambio','AllowsNull') IS NULL ALTER TABLE [Tabla]documentoentrada ADD TipoCambio money DEFAULT 0 " +
                                                     "IF COLUMNPROPERTY(OBJECT_ID('[Tabla]documentocompra'),'TipoCambio','AllowsNull') IS NULL ALTER TABLE [Tabla]documentocompra ADD TipoCambio money DEFAULT 0 ", "");
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='57' WHERE Dato='Actualizacion'", "");
                            break;
                        case "57":
                            // Drops documentoentrada only when it holds no rows. If it has rows it
                            // stays, the existence check below finds it, and nothing is created.
                            // If it was empty, it is built again with the full current layout,
                            // which adds CodigoReceptor, TipoCambio and NumDocumento directly
                            // instead of through the checked ALTERs of cases 15, 50 and 56.
                            Datos.RegistroModificado("IF NOT EXISTS (SELECT * FROM [Tabla]documentoentrada) DROP TABLE [Tabla]documentoentrada", "");
                            // The existence check and the new table use the session prefix, while
                            // the DROP above uses [Tabla]. The constraint name, prefix plus ENT1,
                            // is the same one case 8 used, and it is free again once the old table
                            // has been dropped.
                            Datos.RegistroModificado("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='" + Session["Rfc"] + Session["Sucursal"] + "documentoentrada') CREATE TABLE " + Session["Rfc"] + Session["Sucursal"] + "documentoentrada (Id int IDENTITY(1,1) NOT NULL,Grupo int DEFAULT 0,Folio nvarchar(15) DEFAULT '',Documento nvarchar(15) DEFAULT '',FechaDocumento datetime DEFAULT '',FechaVencimiento datetime DEFAULT '',FechaIntereses datetime DEFAULT '',PorcentajeIntereses decimal(18, 4) DEFAULT 0,CondicionPago nvarchar(15) DEFAULT '',DiasCredito int DEFAULT 0,TipoDescuento nvarchar(15) DEFAULT '',PrecioPreferente nvarchar(15) DEFAULT '',EstadoDocumento nvarchar(15) DEFAULT '',DesglosarPrecio nvarchar(15) DEFAULT '',Vendedor nvarchar(100) DEFAULT '',Ruta nvarchar(100) DEFAULT '',Usuario nvarchar(15) DEFAULT '',Observaciones nvarchar(100) DEFAULT '',IdREceptor int DEFAULT 0,RfcReceptor nvarchar(15) DEFAULT '',RazonSocialReceptor nvarchar(100) DEFAULT '',NombreEmpresaReceptor nvarchar(100) DEFAULT '',CalleReceptor nvarchar(100) DEFAULT '',NoExteriorReceptor nvarchar(15) DEFAULT '',NoInteriorReceptor nvarchar(15) DEFAULT '',ColoniaReceptor nvarchar(100) DEFAULT '',LocalidadReceptor nvarchar(100) DEFAULT '',ReferenciaReceptor nvarchar(100) DEFAULT '',MunicipioReceptor nvarchar(100) DEFAULT '',EstadoReceptor nvarchar(100) DEFAULT '',PaisReceptor nvarchar(100) DEFAULT '',CodigoPostalReceptor nvarchar(100) DEFAULT '',TelefonoReceptor nvarchar(100) DEFAULT '',SubImporte money DEFAULT 0,Descuentos money DEFAULT 0,Importe money DEFAULT 0,IepsTotal money DEFAULT 0,IvaTotal money DEFAULT 0,RetencionTotal money DEFAULT 0,IsrTotal money DEFAULT 0,Total money DEFAULT 0,Abonos money DEFAULT 0,Devoluciones money DEFAULT 0,Intereses money DEFAULT 0,Saldo money DEFAULT 0,TotalLetra nvarchar(100) DEFAULT '',Adicional1 nvarchar(100) DEFAULT '',Adicional2 nvarchar(100) DEFAULT '',Adicional3 nvarchar(100) DEFAULT '',Adicional4 nvarchar(100) DEFAULT '',Adicional5 nvarchar(100) DEFAULT '',CodigoReceptor nvarchar(15) DEFAULT '',TipoCambio money DEFAULT 0, NumDocumento  nvarchar(15) DEFAULT '0', CONSTRAINT " + Session["Rfc"] + Session["Sucursal"] + "ENT1 PRIMARY KEY (Id))", "");

                            // Moves the counter to 58, which has no case, so the next pass reaches
                            // default and the loop ends.
                            Datos.RegistroModificado("UPDATE [Tabla]configuraciones SET Valor='58' WHERE Dato='Actualizacion'", "");
                            break;
                        // Any value without a case, including the '58' written by case 57, ends
                        // the loop; a later revision would go in as case "58" and end by writing
                        // '59'.
                        default:
                            Bucle = false;
                            break;
                    }
                }
            } while (Bucle == true);
        }
    }
}

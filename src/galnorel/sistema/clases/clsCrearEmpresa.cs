/*
 * Creates the database tables for one company and branch, and seeds two of them with starting
 * rows. One method sends a fixed series of CREATE TABLE and INSERT statements, each built as a
 * plain string and passed to a data-access object. A helper turns each short suffix into a
 * bracket-quoted name that starts with the Rfc and Sucursal values held in the current session.
 * Every table name, every primary-key constraint name and every INSERT target goes through that
 * helper. That lets the same schema exist side by side for several company and branch pairs in one
 * database. Seed rows come right after the CREATE TABLE of the table they belong to, and the
 * session must hold both values before the method runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Xml.Serialization;
using Ionic.Zip;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Deriving from System.Web.UI.Page gives this class its Session property, which Identificador
    /// reads for every name it builds. The class keeps no fields of its own, so all the state it
    /// depends on lives in that session. An instance is only useful inside a request whose session
    /// already holds the Rfc and Sucursal entries.
    /// </summary>
    public class clsCrearEmpresa : System.Web.UI.Page
    {
        /// <summary>
        /// Sends the full schema as one fixed sequence of statements, each handed to
        /// clsAccesoDatos.RegistroModificado as soon as it is built. Order matters in two places:
        /// configuraciones must be created before its nineteen seed rows, and formatoimpresion
        /// before its thirty, because an INSERT into a table that does not exist yet fails. No
        /// statement declares a foreign key, so the CREATE TABLE statements do not depend on one
        /// another and can be reordered without breaking a later one.
        /// </summary>
        public void CrearEmpresa(out string Error)
        {
            // C# requires an out parameter to be assigned on every path before the method returns.
            // Here it is set to the empty string before any statement is sent.
            Error = "";
            // One data-access object serves every statement that follows. Each call passes the
            // complete SQL text as its first argument and an empty string as its second. No
            // parameters are bound, so every seed value is written into the SQL text as a literal.
            var Datos = new clsAccesoDatos();
            // Creates the key-value settings table: Dato holds the setting name, Valor its text
            // value and Descripcion an optional note. Dato allows 50 characters; the longest
            // seeded name, CamposListadoConfiguraciones, has 28. IDENTITY(1,1) starts Id at 1 and
            // adds 1 per row, so on a fresh table where every insert succeeds the seed rows get
            // Ids 1 to 19 in the order written, HorarioLocal first and Actualizacion last. The
            // constraint name also goes through Identificador, so each company prefix gets its own
            // constraint name.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("configuraciones") + " (Id int IDENTITY(1,1) NOT NULL," +
                "Dato nvarchar(50) DEFAULT ''," +
                "Valor nvarchar(500) DEFAULT ''," +
                "Descripcion nvarchar(500) DEFAULT ''," +
                "CONSTRAINT " + Identificador("CON1") + " PRIMARY KEY (Id))","");
            // Only Dato and Valor are listed, so Descripcion takes its DEFAULT of ''. Valor is
            // nvarchar even for numeric settings: '-6' is stored as that two-character text, and
            // whatever reads it must convert it itself.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('HorarioLocal','-6')","");
            // The value is a .NET custom date and time pattern, and its letter case matters. MM is
            // the month and mm the minutes, HH is the hour on a 24-hour clock, dd and ss are the
            // two-digit day and seconds, and yyyy is the four-digit year.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('FormatoFecha','dd-MM-yyyy HH:mm:ss')","");
            // The four tax percentages that follow are stored as text like every other setting:
            // '0' here and '16' for PorcentajeIva. They are separate from the per-article rate
            // columns TasaIeps, TasaIva, TasaRetenido and TasaIsr in articulos. Those columns are
            // decimal(18, 4) and default to 0 on their own.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('PorcentajeIeps','0')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('PorcentajeIva','16')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('PorcentajeRetencion','0')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('PorcentajeIsr','0')","");
            // MXN is the three-letter ISO 4217 currency code, stored as text. The invoice tables
            // also keep Moneda and TipoCambio as nvarchar(15) text, so this default and the
            // exchange-rate default of '1' after it are in the same text form as those columns.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('MonedaPredeterminada','MXN')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('TipoCambioPredeterminado','1')","");
            // '3.2' matches the DEFAULT '3.2' on the Version column of documentofactura and
            // documentocredito. These are two separate literals, so changing one does not change
            // the other.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('VersionCFDI','3.2')","");
            // The value starts with a comma and then lists column names: Precio1 to Precio5 are
            // the five money price columns of articulos. Every CamposListado value seeded here
            // uses the same comma-first form.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('CamposListadoArticulos',',Precio1,Precio2,Precio3,Precio4,Precio5')","");
            // Inside a T-SQL string literal, two single quotes stand for one, so Valor receives
            // ,Calle+' '+NoExterior+' '+NoInterior AS Domicilio,PrecioPreferente AS Precio. When
            // that text runs as SQL, + joins the three address columns with spaces: Calle
            // 'Centro', NoExterior '12' and NoInterior '' give 'Centro 12 ', with a trailing
            // space. Under the default CONCAT_NULL_YIELDS_NULL setting, a NULL in any of the three
            // makes Domicilio NULL. The DEFAULT '' on those clientes columns keeps them non-null
            // when an insert leaves them out.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('CamposListadoClientes',',Calle+'' ''+NoExterior+'' ''+NoInterior AS Domicilio,PrecioPreferente AS Precio')","");
            // Same expression as the clientes row, aimed at proveedores, which has the same
            // address and PrecioPreferente columns. T-SQL ignores the extra space before
            // +NoExterior, so the stored text evaluates the same way.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('CamposListadoProveedores',',Calle+'' '' +NoExterior+'' ''+NoInterior AS Domicilio,PrecioPreferente AS Precio')","");
            // A comma-first list of two plain column names, Usuario and Nombre, with no aliases.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('CamposListadoUsuarios',',Usuario,Nombre')","");
            // Names the columns of configuraciones itself: Dato, Valor under the alias
            // Configuracion, and Descripcion. Renaming any of those columns in the CREATE TABLE
            // above also requires changing this text.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('CamposListadoConfiguraciones',',Dato,Valor AS Configuracion,Descripcion')","");
            // Uses the same doubled-quote escaping as the clientes and proveedores rows. The
            // stored text builds Domicilio from Calle, NoExterior and NoInterior, alongside Rfc,
            // RazonSocial and Sucursal.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('CamposListadoEmpresas',',Rfc,RazonSocial,Calle+'' ''+NoExterior+'' ''+NoInterior AS Domicilio,Sucursal')","");
            // Each column named here (Folio, FechaDocumento, EstadoDocumento, Total, Abonos,
            // Saldo) exists in all six tables created below with the shared header layout. Those
            // are documentopedido, documentocotizacion, documentoventa, documentodevolucion,
            // documentocompra and documentorechazo.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('CamposListadoDocumentos',',Folio,FechaDocumento AS Fecha,EstadoDocumento AS Estado,Total,Abonos,Saldo')","");
            // Targets the invoice layout, whose date column is Fecha rather than FechaDocumento.
            // Serie+Folio joins two nvarchar(15) columns, so Serie 'A' with Folio '15' gives
            // 'A15'. Both documentofactura and documentocredito have every column named here, so
            // the text works against either table.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('CamposListadoFacturas',',Serie+Folio AS Folio,RazonSocialReceptor AS Cliente,Fecha,EstadoDocumento AS Estado,Total')","");
            // The only seed row that fills Descripcion. Its text names Simple and Avanzada as the
            // accepted values, and Simple is the one stored. The description is under 130
            // characters, inside the nvarchar(500) limit.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor,Descripcion) VALUES ('InterfazDocumento','Simple','Texto - (Simple,Avanzada) Indica si el formulario donde se crea la factura muestra todos los datos o solo los mas utilizados.')","");
            // Last of the nineteen settings rows; like the others, its value '1' is stored as text
            // in Valor.
            Datos.RegistroModificado("INSERT INTO " + Identificador("configuraciones") + " (Dato,Valor) VALUES ('Actualizacion','1')","");
            // Customer table. Text columns default to '' and numeric ones to 0, so a row inserted
            // with only a few columns has no NULLs in the rest. An explicit NULL is still
            // accepted, because no column except Id is NOT NULL. LimiteCredito is money, which
            // keeps four decimal places, while DiasCredito is a whole int. FechaModificacion is
            // datetime with DEFAULT ''; SQL Server converts an empty string to the zero datetime,
            // the same value DEFAULT 0 gives in the invoice tables.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("clientes") + " (Id int IDENTITY(1,1) NOT NULL," +
                "NombreEmpresa nvarchar(100) DEFAULT ''," +
                "Rfc nvarchar(15) DEFAULT ''," +
                "RazonSocial nvarchar(100) DEFAULT '',"+
                "Calle nvarchar(100) DEFAULT ''," +
                "NoExterior nvarchar(15) DEFAULT ''," +
                "NoInterior nvarchar(15) DEFAULT ''," +
                "Colonia nvarchar(100) DEFAULT ''," +
                "Localidad nvarchar(100) DEFAULT ''," +
                "Referencia nvarchar(100) DEFAULT ''," +
                "Municipio nvarchar(100) DEFAULT ''," +
                "Estado nvarchar(100) DEFAULT ''," +
                "Pais nvarchar(100) DEFAULT ''," +
                "CodigoPostal nvarchar(15) DEFAULT ''," +
                "Telefono nvarchar(100) DEFAULT '',"+
                "Correo nvarchar(100) DEFAULT '',"+
                "PrecioPreferente nvarchar(15) DEFAULT ''," +
                "CondicionPago nvarchar(15) DEFAULT ''," +
                "DiasCredito int DEFAULT 0," +
                "LimiteCredito money DEFAULT 0," +
                "Vendedor nvarchar(100) DEFAULT ''," +
                "Ruta nvarchar(100) DEFAULT ''," +
                "FechaModificacion datetime DEFAULT ''," +
                "Adicional1 nvarchar(100) DEFAULT ''," +
                "Adicional2 nvarchar(100) DEFAULT ''," +
                "Adicional3 nvarchar(100) DEFAULT ''," +
                "Adicional4 nvarchar(100) DEFAULT ''," +
                "Adicional5 nvarchar(100) DEFAULT '',"+
                "CONSTRAINT " + Identificador("CLI1") + " PRIMARY KEY (Id))", "");
            // Article table with two costs, five price levels and four tax rates. Rates and
            // Existencias are decimal(18, 4), allowing 14 digits before the point and 4 after.
            // ExistenciasOptimas is decimal(14, 4), allowing only 10 before the point, so
            // 12345678901 fits Existencias but overflows ExistenciasOptimas. CodigoBarras holds at
            // most 15 characters, so a 13-digit code fits. Under default ANSI settings a longer
            // code is rejected rather than cut.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("articulos") + " (Id int IDENTITY(1,1) NOT NULL," +
                "CodigoBarras nvarchar(15) DEFAULT ''," +
                "Descripcion nvarchar(500) DEFAULT ''," +
                "UnidadMedida nvarchar(15) DEFAULT ''," +
                "UltimoCosto money DEFAULT 0," +
                "CostoPromedio money DEFAULT 0," +
                "Precio1 money DEFAULT 0," +
                "Precio2 money DEFAULT 0," +
                "Precio3 money DEFAULT 0," +
                "Precio4 money DEFAULT 0," +
                "Precio5 money DEFAULT 0," +
                "Descuento money DEFAULT 0," +
                "TasaIva decimal(18, 4) DEFAULT 0," +
                "TasaIeps decimal(18, 4) DEFAULT 0," +
                "TasaRetenido decimal(18, 4) DEFAULT 0," +
                "TasaIsr decimal(18, 4) DEFAULT 0," +
                "Categoria nvarchar(15) DEFAULT ''," +
                "Existencias decimal(18, 4) DEFAULT 0," +
                "ExistenciasOptimas decimal(14, 4) DEFAULT 0," +
                "Estado nvarchar(15) DEFAULT ''," +
                "FechaModificacion datetime DEFAULT ''," +
                "Adicional1 nvarchar(100) DEFAULT ''," +
                "Adicional2 nvarchar(100) DEFAULT ''," +
                "Adicional3 nvarchar(100) DEFAULT ''," +
                "Adicional4 nvarchar(100) DEFAULT ''," +
                "Adicional5 nvarchar(100) DEFAULT ''," +
                "CONSTRAINT " + Identificador("ART1") + " PRIMARY KEY (Id))", "");
            // Supplier table with the same column list and defaults as clientes, which is why
            // CamposListadoProveedores can reuse the clientes address expression. Its constraint
            // suffix is PRO1, distinct from CLI1 under the same company prefix.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("proveedores") + " (Id int IDENTITY(1,1) NOT NULL," +
                "NombreEmpresa nvarchar(100) DEFAULT ''," +
                "Rfc nvarchar(15) DEFAULT ''," +
                "RazonSocial nvarchar(100) DEFAULT ''," +
                "Calle nvarchar(100) DEFAULT ''," +
                "NoExterior nvarchar(15) DEFAULT ''," +
                "NoInterior nvarchar(15) DEFAULT ''," +
                "Colonia nvarchar(100) DEFAULT ''," +
                "Localidad nvarchar(100) DEFAULT ''," +
                "Referencia nvarchar(100) DEFAULT ''," +
                "Municipio nvarchar(100) DEFAULT ''," +
                "Estado nvarchar(100) DEFAULT ''," +
                "Pais nvarchar(100) DEFAULT ''," +
                "CodigoPostal nvarchar(15) DEFAULT ''," +
                "Telefono nvarchar(100) DEFAULT ''," +
                "Correo nvarchar(100) DEFAULT ''," +
                "PrecioPreferente nvarchar(15) DEFAULT ''," +
                "CondicionPago nvarchar(15) DEFAULT ''," +
                "DiasCredito int DEFAULT 0," +
                "LimiteCredito money DEFAULT 0," +
                "Vendedor nvarchar(100) DEFAULT ''," +
                "Ruta nvarchar(100) DEFAULT ''," +
                "FechaModificacion datetime DEFAULT ''," +
                "Adicional1 nvarchar(100) DEFAULT ''," +
                "Adicional2 nvarchar(100) DEFAULT ''," +
                "Adicional3 nvarchar(100) DEFAULT ''," +
                "Adicional4 nvarchar(100) DEFAULT ''," +
                "Adicional5 nvarchar(100) DEFAULT '',"+
                "CONSTRAINT " + Identificador("PRO1") + " PRIMARY KEY (Id))", "");
            // Header table with the layout shared by six document tables; the five later ones
            // repeat this column list under other names and constraint suffixes. Besides
            // IdREceptor, it stores the receiver's Rfc, name and address in its own *Receptor
            // columns, so those values stay as written even if the clientes row changes later. The
            // money totals from SubImporte to Saldo are ordinary columns defaulting to 0; the
            // database computes none of them. CodigoPostalReceptor is nvarchar(100), wider than
            // the nvarchar(15) CodigoPostal of clientes, so a copied postal code fits.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("documentopedido") + " (Id int IDENTITY(1,1) NOT NULL,"+
                "Grupo int DEFAULT 0,"+
                "Folio nvarchar(15) DEFAULT ''," +
                "Documento nvarchar(15) DEFAULT ''," +
                "FechaDocumento datetime DEFAULT ''," +
                "FechaVencimiento datetime DEFAULT ''," +
                "FechaIntereses datetime DEFAULT ''," +
                "PorcentajeIntereses decimal(18, 4) DEFAULT 0," +
                "CondicionPago nvarchar(15) DEFAULT ''," +
                "DiasCredito int DEFAULT 0," +
                "TipoDescuento nvarchar(15) DEFAULT ''," +
                "PrecioPreferente nvarchar(15) DEFAULT ''," +
                "EstadoDocumento nvarchar(15) DEFAULT ''," +
                "DesglosarPrecio nvarchar(15) DEFAULT ''," +
                "Vendedor nvarchar(100) DEFAULT ''," +
                "Ruta nvarchar(100) DEFAULT ''," +
                "Usuario nvarchar(15) DEFAULT ''," +
                "Observaciones nvarchar(100) DEFAULT ''," +
                "IdREceptor int DEFAULT 0," +
                "RfcReceptor nvarchar(15) DEFAULT ''," +
                "RazonSocialReceptor nvarchar(100) DEFAULT ''," +
                "CalleReceptor nvarchar(100) DEFAULT ''," +
                "NoExteriorReceptor nvarchar(15) DEFAULT ''," +
                "NoInteriorReceptor nvarchar(15) DEFAULT ''," +
                "ColoniaReceptor nvarchar(100) DEFAULT ''," +
                "LocalidadReceptor nvarchar(100) DEFAULT ''," +
                "ReferenciaReceptor nvarchar(100) DEFAULT ''," +
                "MunicipioReceptor nvarchar(100) DEFAULT ''," +
                "EstadoReceptor nvarchar(100) DEFAULT ''," +
                "PaisReceptor nvarchar(100) DEFAULT ''," +
                "CodigoPostalReceptor nvarchar(100) DEFAULT ''," +
                "TelefonoReceptor nvarchar(100) DEFAULT ''," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "Abonos money DEFAULT 0," +
                "Devoluciones money DEFAULT 0," +
                "Intereses money DEFAULT 0," +
                "Saldo money DEFAULT 0," +
                "TotalLetra nvarchar(100) DEFAULT ''," +
                "Adicional1 nvarchar(100) DEFAULT ''," +
                "Adicional2 nvarchar(100) DEFAULT ''," +
                "Adicional3 nvarchar(100) DEFAULT ''," +
                "Adicional4 nvarchar(100) DEFAULT ''," +
                "Adicional5 nvarchar(100) DEFAULT ''," +
                "CONSTRAINT " + Identificador("PEDI1") + " PRIMARY KEY (Id))", "");
            // Line table for documentopedido. IdDocumento holds the Id of a documentopedido row
            // and IdArticulo that of an articulos row, but no FOREIGN KEY is declared. The
            // database therefore checks neither value, and deleting a header leaves its lines in
            // place. Per-line rates are decimal(18, 4) while amounts are money. Descripcion is
            // nvarchar(100) here against nvarchar(500) in articulos, so a longer article
            // description does not fit a line.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("desglosepedido") + " (ID int IDENTITY(1,1) NOT NULL," +
                "IdDocumento int DEFAULT 0," +
                "IdArticulo int DEFAULT 0," +
                "Cantidad decimal(18, 4) DEFAULT 0," +
                "UnidadMedida nvarchar(15) DEFAULT ''," +
                "NoIdentificacion nvarchar(100) DEFAULT ''," +
                "Descripcion nvarchar(100) DEFAULT ''," +
                "ValorUnitario money DEFAULT 0," +
                "Descuento money DEFAULT 0," +
                "Ieps decimal(18, 4) DEFAULT 0," +
                "Iva decimal(18, 4) DEFAULT 0," +
                "Retencion decimal (18, 4) DEFAULT 0," +
                "Isr decimal (18, 4) DEFAULT 0," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "FechaReferencia datetime DEFAULT ''," +
                "Actualizados decimal(18, 4) DEFAULT 0,"+
                "Costo money DEFAULT 0," +
                "CONSTRAINT " + Identificador("PEDI2") + " PRIMARY KEY (Id))", "");
            // Same column list as documentopedido; only the table name and the COTI1 constraint
            // suffix differ. A column added to one of the six header tables has to be added to
            // each of them by hand for them to stay alike.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("documentocotizacion") + " (Id int IDENTITY(1,1) NOT NULL," +
                "Grupo int DEFAULT 0," +
                "Folio nvarchar(15) DEFAULT ''," +
                "Documento nvarchar(15) DEFAULT ''," +
                "FechaDocumento datetime DEFAULT ''," +
                "FechaVencimiento datetime DEFAULT ''," +
                "FechaIntereses datetime DEFAULT ''," +
                "PorcentajeIntereses decimal(18, 4) DEFAULT 0," +
                "CondicionPago nvarchar(15) DEFAULT ''," +
                "DiasCredito int DEFAULT 0," +
                "TipoDescuento nvarchar(15) DEFAULT ''," +
                "PrecioPreferente nvarchar(15) DEFAULT ''," +
                "EstadoDocumento nvarchar(15) DEFAULT ''," +
                "DesglosarPrecio nvarchar(15) DEFAULT ''," +
                "Vendedor nvarchar(100) DEFAULT ''," +
                "Ruta nvarchar(100) DEFAULT ''," +
                "Usuario nvarchar(15) DEFAULT ''," +
                "Observaciones nvarchar(100) DEFAULT ''," +
                "IdREceptor int DEFAULT 0," +
                "RfcReceptor nvarchar(15) DEFAULT ''," +
                "RazonSocialReceptor nvarchar(100) DEFAULT ''," +
                "CalleReceptor nvarchar(100) DEFAULT ''," +
                "NoExteriorReceptor nvarchar(15) DEFAULT ''," +
                "NoInteriorReceptor nvarchar(15) DEFAULT ''," +
                "ColoniaReceptor nvarchar(100) DEFAULT ''," +
                "LocalidadReceptor nvarchar(100) DEFAULT ''," +
                "ReferenciaReceptor nvarchar(100) DEFAULT ''," +
                "MunicipioReceptor nvarchar(100) DEFAULT ''," +
                "EstadoReceptor nvarchar(100) DEFAULT ''," +
                "PaisReceptor nvarchar(100) DEFAULT ''," +
                "CodigoPostalReceptor nvarchar(100) DEFAULT ''," +
                "TelefonoReceptor nvarchar(100) DEFAULT ''," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "Abonos money DEFAULT 0," +
                "Devoluciones money DEFAULT 0," +
                "Intereses money DEFAULT 0," +
                "Saldo money DEFAULT 0," +
                "TotalLetra nvarchar(100) DEFAULT ''," +
                "Adicional1 nvarchar(100) DEFAULT ''," +
                "Adicional2 nvarchar(100) DEFAULT ''," +
                "Adicional3 nvarchar(100) DEFAULT ''," +
                "Adicional4 nvarchar(100) DEFAULT ''," +
                "Adicional5 nvarchar(100) DEFAULT ''," +
                "CONSTRAINT " + Identificador("COTI1") + " PRIMARY KEY (Id))", "");
            // Same columns as desglosepedido, under the COTI2 suffix. As there, nothing in the
            // schema ties IdDocumento to a header row.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("desglosecotizacion") + " (ID int IDENTITY(1,1) NOT NULL," +
                "IdDocumento int DEFAULT 0," +
                "IdArticulo int DEFAULT 0," +
                "Cantidad decimal(18, 4) DEFAULT 0," +
                "UnidadMedida nvarchar(15) DEFAULT ''," +
                "NoIdentificacion nvarchar(100) DEFAULT ''," +
                "Descripcion nvarchar(100) DEFAULT ''," +
                "ValorUnitario money DEFAULT 0," +
                "Descuento money DEFAULT 0," +
                "Ieps decimal(18, 4) DEFAULT 0," +
                "Iva decimal(18, 4) DEFAULT 0," +
                "Retencion decimal (18, 4) DEFAULT 0," +
                "Isr decimal (18, 4) DEFAULT 0," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "FechaReferencia datetime DEFAULT ''," +
                "Actualizados decimal(18, 4) DEFAULT 0,"+
                "Costo money DEFAULT 0," +
                "CONSTRAINT " + Identificador("COTI2") + " PRIMARY KEY (Id))", "");
            // Sales header with the documentopedido layout and the VNT1 suffix. Its Folio,
            // FechaDocumento, EstadoDocumento, Total, Abonos and Saldo columns are the ones the
            // CamposListadoDocumentos setting names.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("documentoventa") + " (Id int IDENTITY(1,1) NOT NULL," +
                "Grupo int DEFAULT 0," +
                "Folio nvarchar(15) DEFAULT ''," +
                "Documento nvarchar(15) DEFAULT ''," +
                "FechaDocumento datetime DEFAULT ''," +
                "FechaVencimiento datetime DEFAULT ''," +
                "FechaIntereses datetime DEFAULT ''," +
                "PorcentajeIntereses decimal(18, 4) DEFAULT 0," +
                "CondicionPago nvarchar(15) DEFAULT ''," +
                "DiasCredito int DEFAULT 0," +
                "TipoDescuento nvarchar(15) DEFAULT ''," +
                "PrecioPreferente nvarchar(15) DEFAULT ''," +
                "EstadoDocumento nvarchar(15) DEFAULT ''," +
                "DesglosarPrecio nvarchar(15) DEFAULT ''," +
                "Vendedor nvarchar(100) DEFAULT ''," +
                "Ruta nvarchar(100) DEFAULT ''," +
                "Usuario nvarchar(15) DEFAULT ''," +
                "Observaciones nvarchar(100) DEFAULT ''," +
                "IdREceptor int DEFAULT 0," +
                "RfcReceptor nvarchar(15) DEFAULT ''," +
                "RazonSocialReceptor nvarchar(100) DEFAULT ''," +
                "CalleReceptor nvarchar(100) DEFAULT ''," +
                "NoExteriorReceptor nvarchar(15) DEFAULT ''," +
                "NoInteriorReceptor nvarchar(15) DEFAULT ''," +
                "ColoniaReceptor nvarchar(100) DEFAULT ''," +
                "LocalidadReceptor nvarchar(100) DEFAULT ''," +
                "ReferenciaReceptor nvarchar(100) DEFAULT ''," +
                "MunicipioReceptor nvarchar(100) DEFAULT ''," +
                "EstadoReceptor nvarchar(100) DEFAULT ''," +
                "PaisReceptor nvarchar(100) DEFAULT ''," +
                "CodigoPostalReceptor nvarchar(100) DEFAULT ''," +
                "TelefonoReceptor nvarchar(100) DEFAULT ''," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "Abonos money DEFAULT 0," +
                "Devoluciones money DEFAULT 0," +
                "Intereses money DEFAULT 0," +
                "Saldo money DEFAULT 0," +
                "TotalLetra nvarchar(100) DEFAULT ''," +
                "Adicional1 nvarchar(100) DEFAULT ''," +
                "Adicional2 nvarchar(100) DEFAULT ''," +
                "Adicional3 nvarchar(100) DEFAULT ''," +
                "Adicional4 nvarchar(100) DEFAULT ''," +
                "Adicional5 nvarchar(100) DEFAULT ''," +
                "CONSTRAINT " + Identificador("VNT1") + " PRIMARY KEY (Id))", "");
            // Sales lines, with the same columns as desglosepedido, under suffix VNT2. Cantidad is
            // decimal(18, 4), so a fractional quantity such as 2.5 is stored exactly, while
            // UnidadMedida is free text of at most 15 characters.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("desgloseventa") + " (ID int IDENTITY(1,1) NOT NULL," +
                "IdDocumento int DEFAULT 0," +
                "IdArticulo int DEFAULT 0," +
                "Cantidad decimal(18, 4) DEFAULT 0," +
                "UnidadMedida nvarchar(15) DEFAULT ''," +
                "NoIdentificacion nvarchar(100) DEFAULT ''," +
                "Descripcion nvarchar(100) DEFAULT ''," +
                "ValorUnitario money DEFAULT 0," +
                "Descuento money DEFAULT 0," +
                "Ieps decimal(18, 4) DEFAULT 0," +
                "Iva decimal(18, 4) DEFAULT 0," +
                "Retencion decimal (18, 4) DEFAULT 0," +
                "Isr decimal (18, 4) DEFAULT 0," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "FechaReferencia datetime DEFAULT ''," +
                "Actualizados decimal(18, 4) DEFAULT 0,"+
                "Costo money DEFAULT 0," +
                "CONSTRAINT " + Identificador("VNT2") + " PRIMARY KEY (Id))", "");
            // Invoice header with its own layout, not the shared header layout. It holds four
            // address blocks (Emisor, ExpedidoEn, Receptor, Destinatario), Sello up to 500 and
            // Certificado up to 2000 characters, and a nullable image column, ArchivoXml, for
            // binary content. Fecha and FechaFolioFiscalOrig use DEFAULT 0, the same zero datetime
            // that '' gives elsewhere. Version, FormaDePago, TipoDeComprobante, TipoReceptor and
            // TipoDestinatario have non-empty text defaults, so an insert that omits them still
            // gets those values. Extra fields are named CampoAdicional1 to 5 here, not Adicional1
            // to 5.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("documentofactura") + " (Id int IDENTITY(1,1) NOT NULL," +
                "Grupo int DEFAULT 0," +
                "TipoCliente nvarchar(15) DEFAULT ''," +
                "TipoDescuento nvarchar(15) DEFAULT ''," +
                "PrecioPreferente nvarchar(15) DEFAULT ''," +
                "CorreoEnvio nvarchar(100) DEFAULT ''," +
                "EstadoDocumento nvarchar(15) DEFAULT ''," +
                "CampoAdicional1 nvarchar(100) DEFAULT ''," +
                "CampoAdicional2 nvarchar(100) DEFAULT ''," +
                "CampoAdicional3 nvarchar(100) DEFAULT ''," +
                "CampoAdicional4 nvarchar(100) DEFAULT ''," +
                "CampoAdicional5 nvarchar(100) DEFAULT ''," +
                "ArchivoXml image NULL," +
                "Version nvarchar(15) DEFAULT '3.2'," +
                "Serie nvarchar(15) DEFAULT ''," +
                "Folio nvarchar(15) DEFAULT ''," +
                "Fecha datetime DEFAULT 0," +
                "Sello nvarchar(500) DEFAULT ''," +
                "FormaDePago nvarchar(100) DEFAULT 'PAGO EN UNA SOLA EXHIBICION'," +
                "NoCertificado nvarchar(100) DEFAULT ''," +
                "Certificado nvarchar(2000) DEFAULT ''," +
                "UUID nvarchar(100) DEFAULT ''," +
                "CondicionesDePago nvarchar(15) DEFAULT ''," +
                "Subtotal money DEFAULT 0," +
                "Descuento money DEFAULT 0," +
                "MotivoDescuento nvarchar(15) DEFAULT ''," +
                "TipoCambio nvarchar(15) DEFAULT ''," +
                "Moneda nvarchar(15) DEFAULT ''," +
                "Total money DEFAULT 0," +
                "MetodoDePago nvarchar(15) DEFAULT ''," +
                "TipoDeComprobante nvarchar(15) DEFAULT 'Ingreso'," +
                "RfcEmisor nvarchar(15) DEFAULT ''," +
                "RazonSocialEmisor nvarchar(100) DEFAULT ''," +
                "CalleEmisor nvarchar(100) DEFAULT ''," +
                "NoExteriorEmisor nvarchar(15) DEFAULT ''," +
                "NoInteriorEmisor nvarchar(15) DEFAULT ''," +
                "ColoniaEmisor nvarchar(100) DEFAULT ''," +
                "LocalidadEmisor nvarchar(100) DEFAULT ''," +
                "ReferenciaEmisor nvarchar(100) DEFAULT ''," +
                "MunicipioEmisor nvarchar(100) DEFAULT ''," +
                "EstadoEmisor nvarchar(100) DEFAULT ''," +
                "PaisEmisor nvarchar(100) DEFAULT ''," +
                "CodigoPostalEmisor nvarchar(15) DEFAULT ''," +
                "TelefonoEmisor nvarchar(100) DEFAULT ''," +
                "CalleExpedidoEn nvarchar(100) DEFAULT ''," +
                "NoExteriorExpedidoEn nvarchar(15) DEFAULT ''," +
                "NoInteriorExpedidoEn nvarchar(15) DEFAULT ''," +
                "ColoniaExpedidoEn nvarchar(100) DEFAULT ''," +
                "LocalidadExpedidoEn nvarchar(100) DEFAULT ''," +
                "ReferenciaExpedidoEn nvarchar(100) DEFAULT ''," +
                "MunicipioExpedidoEn nvarchar(100) DEFAULT ''," +
                "EstadoExpedidoEn nvarchar(100) DEFAULT ''," +
                "PaisExpedidoEn nvarchar(100) DEFAULT ''," +
                "CodigoPostalExpedidoEn nvarchar(15) DEFAULT ''," +
                "TipoReceptor nvarchar(15) DEFAULT 'Remitente'," +
                "RfcReceptor nvarchar(15) DEFAULT ''," +
                "RazonSocialReceptor nvarchar(100) DEFAULT ''," +
                "CalleReceptor nvarchar(100) DEFAULT ''," +
                "NoExteriorReceptor nvarchar(15) DEFAULT ''," +
                "NoInteriorReceptor nvarchar(15) DEFAULT ''," +
                "ColoniaReceptor nvarchar(100) DEFAULT ''," +
                "LocalidadReceptor nvarchar(100) DEFAULT ''," +
                "ReferenciaReceptor nvarchar(100) DEFAULT ''," +
                "MunicipioReceptor nvarchar(100) DEFAULT ''," +
                "EstadoReceptor nvarchar(100) DEFAULT ''," +
                "PaisReceptor nvarchar(100) DEFAULT ''," +
                "CodigoPostalReceptor nvarchar(15) DEFAULT ''," +
                "TelefonoReceptor nvarchar(100) DEFAULT ''," +
                "TipoDestinatario nvarchar(15) DEFAULT 'Remitente'," +
                "RfcDestinatario nvarchar(15) DEFAULT ''," +
                "RazonSocialDestinatario nvarchar(100) DEFAULT ''," +
                "CalleDestinatario nvarchar(100) DEFAULT ''," +
                "NoExteriorDestinatario nvarchar(15) DEFAULT ''," +
                "NoInteriorDestinatario nvarchar(15) DEFAULT ''," +
                "ColoniaDestinatario nvarchar(100) DEFAULT ''," +
                "LocalidadDestinatario nvarchar(100) DEFAULT ''," +
                "ReferenciaDestinatario nvarchar(100) DEFAULT ''," +
                "MunicipioDestinatario nvarchar(100) DEFAULT ''," +
                "EstadoDestinatario nvarchar(100) DEFAULT ''," +
                "PaisDestinatario nvarchar(100) DEFAULT ''," +
                "CodigoPostalDestinatario nvarchar(15) DEFAULT ''," +
                "TelefonoDestinatario nvarchar(100) DEFAULT ''," +
                "TotalImpuestosRetenidos money DEFAULT 0," +
                "TotalImpuestosTrasladados money DEFAULT 0," +
                "LugarExpedicion nvarchar(100) DEFAULT ''," +
                "NumCtaPago nvarchar(15) DEFAULT ''," +
                "RegimenFiscal nvarchar(100) DEFAULT ''," +
                "FolioFiscalOrig nvarchar(100) DEFAULT ''," +
                "SerieFolioFiscalOrig nvarchar(100) DEFAULT ''," +
                "FechaFolioFiscalOrig datetime DEFAULT 0," +
                "MontoFolioFiscalOrig money DEFAULT 0," +
                "CONSTRAINT " + Identificador("FAC1") + " PRIMARY KEY (Id))", "");
            // Invoice lines. IdArticulo comes before IdDocumento, the reverse of the other line
            // tables; that matters only to an INSERT or SELECT that relies on column position
            // rather than names. The columns from Descuento to Total are NOT NULL DEFAULT 0, so an
            // explicit NULL in any of them is rejected, unlike the other line tables. The Parte*
            // columns repeat the quantity, unit, description, price and customs fields under a
            // Parte prefix, with customs dates kept as nvarchar(15) text. The suffix is CON2,
            // distinct from CON1 of configuraciones.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("desglosefactura") + " (Id int IDENTITY(1,1) NOT NULL," +
                "IdArticulo int DEFAULT 0," +
                "IdDocumento int DEFAULT 0," +
                "Cantidad decimal(18, 4) DEFAULT 0," +
                "UnidadMedida nvarchar(15) DEFAULT ''," +
                "NoIdentificacion nvarchar(100) DEFAULT ''," +
                "Descripcion nvarchar(500) DEFAULT ''," +
                "ValorUnitario money DEFAULT 0," +
                "InformacionAduaneraNumero nvarchar(100) DEFAULT ''," +
                "InformacionAduaneraFecha nvarchar(15) DEFAULT ''," +
                "InformacionAduaneraAduana nvarchar(15) DEFAULT ''," +
                "CuentaPredialNumero nvarchar(100) DEFAULT ''," +
                "ComplementoConcepto nvarchar(100) DEFAULT ''," +
                "ParteCantidad decimal(18, 4) DEFAULT 0," +
                "ParteUnidadMedida nvarchar(15) DEFAULT ''," +
                "ParteNoIdentificacion nvarchar(100) DEFAULT ''," +
                "ParteDescripcion nvarchar(500) DEFAULT ''," +
                "ParteValorUnitario money DEFAULT 0," +
                "ParteImporte money DEFAULT 0," +
                "ParteInformacionAduaneraNumero nvarchar(100) DEFAULT ''," +
                "ParteInformacionAduaneraFecha nvarchar(15) DEFAULT ''," +
                "ParteInformacionAduaneraAduana nvarchar(15) DEFAULT ''," +
                "Descuento money NOT NULL DEFAULT 0," +
                "Ieps decimal(18, 4) NOT NULL DEFAULT 0," +
                "Iva decimal(18, 4) NOT NULL DEFAULT 0," +
                "Retencion decimal(18, 4) NOT NULL DEFAULT 0," +
                "Isr decimal(18, 4) NOT NULL DEFAULT 0," +
                "SubImporte money NOT NULL DEFAULT 0," +
                "Descuentos money NOT NULL DEFAULT 0," +
                "Importe money NOT NULL DEFAULT 0," +
                "IepsTotal money NOT NULL DEFAULT 0," +
                "IvaTotal money NOT NULL DEFAULT 0," +
                "RetencionTotal money NOT NULL DEFAULT 0," +
                "IsrTotal money NOT NULL DEFAULT 0," +
                "Total money NOT NULL DEFAULT 0,"+
                "CONSTRAINT " + Identificador("CON2") + " PRIMARY KEY (Id))", "");
            // Second table with the invoice header layout; only the name and the CRED suffix
            // differ. CRED has no digit, which keeps it distinct from CRED1, used by
            // desglosecredito. SQL Server requires object names, constraints included, to be
            // unique within a schema, so two suffixes under one company prefix must never match.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("documentocredito") + " (Id int IDENTITY(1,1) NOT NULL," +
                "Grupo int DEFAULT 0," +
                "TipoCliente nvarchar(15) DEFAULT ''," +
                "TipoDescuento nvarchar(15) DEFAULT ''," +
                "PrecioPreferente nvarchar(15) DEFAULT ''," +
                "CorreoEnvio nvarchar(100) DEFAULT ''," +
                "EstadoDocumento nvarchar(15) DEFAULT ''," +
                "CampoAdicional1 nvarchar(100) DEFAULT ''," +
                "CampoAdicional2 nvarchar(100) DEFAULT ''," +
                "CampoAdicional3 nvarchar(100) DEFAULT ''," +
                "CampoAdicional4 nvarchar(100) DEFAULT ''," +
                "CampoAdicional5 nvarchar(100) DEFAULT ''," +
                "ArchivoXml image NULL," +
                "Version nvarchar(15) DEFAULT '3.2'," +
                "Serie nvarchar(15) DEFAULT ''," +
                "Folio nvarchar(15) DEFAULT ''," +
                "Fecha datetime DEFAULT 0," +
                "Sello nvarchar(500) DEFAULT ''," +
                "FormaDePago nvarchar(100) DEFAULT 'PAGO EN UNA SOLA EXHIBICION'," +
                "NoCertificado nvarchar(100) DEFAULT ''," +
                "Certificado nvarchar(2000) DEFAULT ''," +
                "UUID nvarchar(100) DEFAULT ''," +
                "CondicionesDePago nvarchar(15) DEFAULT ''," +
                "Subtotal money DEFAULT 0," +
                "Descuento money DEFAULT 0," +
                "MotivoDescuento nvarchar(15) DEFAULT ''," +
                "TipoCambio nvarchar(15) DEFAULT ''," +
                "Moneda nvarchar(15) DEFAULT ''," +
                "Total money DEFAULT 0," +
                "MetodoDePago nvarchar(15) DEFAULT ''," +
                "TipoDeComprobante nvarchar(15) DEFAULT 'Ingreso'," +
                "RfcEmisor nvarchar(15) DEFAULT ''," +
                "RazonSocialEmisor nvarchar(100) DEFAULT ''," +
                "CalleEmisor nvarchar(100) DEFAULT ''," +
                "NoExteriorEmisor nvarchar(15) DEFAULT ''," +
                "NoInteriorEmisor nvarchar(15) DEFAULT ''," +
                "ColoniaEmisor nvarchar(100) DEFAULT ''," +
                "LocalidadEmisor nvarchar(100) DEFAULT ''," +
                "ReferenciaEmisor nvarchar(100) DEFAULT ''," +
                "MunicipioEmisor nvarchar(100) DEFAULT ''," +
                "EstadoEmisor nvarchar(100) DEFAULT ''," +
                "PaisEmisor nvarchar(100) DEFAULT ''," +
                "CodigoPostalEmisor nvarchar(15) DEFAULT ''," +
                "TelefonoEmisor nvarchar(100) DEFAULT ''," +
                "CalleExpedidoEn nvarchar(100) DEFAULT ''," +
                "NoExteriorExpedidoEn nvarchar(15) DEFAULT ''," +
                "NoInteriorExpedidoEn nvarchar(15) DEFAULT ''," +
                "ColoniaExpedidoEn nvarchar(100) DEFAULT ''," +
                "LocalidadExpedidoEn nvarchar(100) DEFAULT ''," +
                "ReferenciaExpedidoEn nvarchar(100) DEFAULT ''," +
                "MunicipioExpedidoEn nvarchar(100) DEFAULT ''," +
                "EstadoExpedidoEn nvarchar(100) DEFAULT ''," +
                "PaisExpedidoEn nvarchar(100) DEFAULT ''," +
                "CodigoPostalExpedidoEn nvarchar(15) DEFAULT ''," +
                "TipoReceptor nvarchar(15) DEFAULT 'Remitente'," +
                "RfcReceptor nvarchar(15) DEFAULT ''," +
                "RazonSocialReceptor nvarchar(100) DEFAULT ''," +
                "CalleReceptor nvarchar(100) DEFAULT ''," +
                "NoExteriorReceptor nvarchar(15) DEFAULT ''," +
                "NoInteriorReceptor nvarchar(15) DEFAULT ''," +
                "ColoniaReceptor nvarchar(100) DEFAULT ''," +
                "LocalidadReceptor nvarchar(100) DEFAULT ''," +
                "ReferenciaReceptor nvarchar(100) DEFAULT ''," +
                "MunicipioReceptor nvarchar(100) DEFAULT ''," +
                "EstadoReceptor nvarchar(100) DEFAULT ''," +
                "PaisReceptor nvarchar(100) DEFAULT ''," +
                "CodigoPostalReceptor nvarchar(15) DEFAULT ''," +
                "TelefonoReceptor nvarchar(100) DEFAULT ''," +
                "TipoDestinatario nvarchar(15) DEFAULT 'Remitente'," +
                "RfcDestinatario nvarchar(15) DEFAULT ''," +
                "RazonSocialDestinatario nvarchar(100) DEFAULT ''," +
                "CalleDestinatario nvarchar(100) DEFAULT ''," +
                "NoExteriorDestinatario nvarchar(15) DEFAULT ''," +
                "NoInteriorDestinatario nvarchar(15) DEFAULT ''," +
                "ColoniaDestinatario nvarchar(100) DEFAULT ''," +
                "LocalidadDestinatario nvarchar(100) DEFAULT ''," +
                "ReferenciaDestinatario nvarchar(100) DEFAULT ''," +
                "MunicipioDestinatario nvarchar(100) DEFAULT ''," +
                "EstadoDestinatario nvarchar(100) DEFAULT ''," +
                "PaisDestinatario nvarchar(100) DEFAULT ''," +
                "CodigoPostalDestinatario nvarchar(15) DEFAULT ''," +
                "TelefonoDestinatario nvarchar(100) DEFAULT ''," +
                "TotalImpuestosRetenidos money DEFAULT 0," +
                "TotalImpuestosTrasladados money DEFAULT 0," +
                "LugarExpedicion nvarchar(100) DEFAULT ''," +
                "NumCtaPago nvarchar(15) DEFAULT ''," +
                "RegimenFiscal nvarchar(100) DEFAULT ''," +
                "FolioFiscalOrig nvarchar(100) DEFAULT ''," +
                "SerieFolioFiscalOrig nvarchar(100) DEFAULT ''," +
                "FechaFolioFiscalOrig datetime DEFAULT 0," +
                "MontoFolioFiscalOrig money DEFAULT 0," +
                "CONSTRAINT " + Identificador("CRED") + " PRIMARY KEY (Id))", "");
            // Same columns, column order and NOT NULL rules as desglosefactura, under the CRED1
            // suffix.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("desglosecredito") + " (Id int IDENTITY(1,1) NOT NULL," +
                "IdArticulo int DEFAULT 0," +
                "IdDocumento int DEFAULT 0," +
                "Cantidad decimal(18, 4) DEFAULT 0," +
                "UnidadMedida nvarchar(15) DEFAULT ''," +
                "NoIdentificacion nvarchar(100) DEFAULT ''," +
                "Descripcion nvarchar(500) DEFAULT ''," +
                "ValorUnitario money DEFAULT 0," +
                "InformacionAduaneraNumero nvarchar(100) DEFAULT ''," +
                "InformacionAduaneraFecha nvarchar(15) DEFAULT ''," +
                "InformacionAduaneraAduana nvarchar(15) DEFAULT ''," +
                "CuentaPredialNumero nvarchar(100) DEFAULT ''," +
                "ComplementoConcepto nvarchar(100) DEFAULT ''," +
                "ParteCantidad decimal(18, 4) DEFAULT 0," +
                "ParteUnidadMedida nvarchar(15) DEFAULT ''," +
                "ParteNoIdentificacion nvarchar(100) DEFAULT ''," +
                "ParteDescripcion nvarchar(500) DEFAULT ''," +
                "ParteValorUnitario money DEFAULT 0," +
                "ParteImporte money DEFAULT 0," +
                "ParteInformacionAduaneraNumero nvarchar(100) DEFAULT ''," +
                "ParteInformacionAduaneraFecha nvarchar(15) DEFAULT ''," +
                "ParteInformacionAduaneraAduana nvarchar(15) DEFAULT ''," +
                "Descuento money NOT NULL DEFAULT 0," +
                "Ieps decimal(18, 4) NOT NULL DEFAULT 0," +
                "Iva decimal(18, 4) NOT NULL DEFAULT 0," +
                "Retencion decimal(18, 4) NOT NULL DEFAULT 0," +
                "Isr decimal(18, 4) NOT NULL DEFAULT 0," +
                "SubImporte money NOT NULL DEFAULT 0," +
                "Descuentos money NOT NULL DEFAULT 0," +
                "Importe money NOT NULL DEFAULT 0," +
                "IepsTotal money NOT NULL DEFAULT 0," +
                "IvaTotal money NOT NULL DEFAULT 0," +
                "RetencionTotal money NOT NULL DEFAULT 0," +
                "IsrTotal money NOT NULL DEFAULT 0," +
                "Total money NOT NULL DEFAULT 0,"+
                "CONSTRAINT " + Identificador("CRED1") + " PRIMARY KEY (Id))", "");
            // Header with the documentopedido layout, under suffix DEV1. As in the other five
            // tables with this layout, Abonos, Devoluciones, Intereses and Saldo are stored money
            // values starting at 0. This statement declares no computed column linking them.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("documentodevolucion") + " (Id int IDENTITY(1,1) NOT NULL," +
                "Grupo int DEFAULT 0," +
                "Folio nvarchar(15) DEFAULT ''," +
                "Documento nvarchar(15) DEFAULT ''," +
                "FechaDocumento datetime DEFAULT ''," +
                "FechaVencimiento datetime DEFAULT ''," +
                "FechaIntereses datetime DEFAULT ''," +
                "PorcentajeIntereses decimal(18, 4) DEFAULT 0," +
                "CondicionPago nvarchar(15) DEFAULT ''," +
                "DiasCredito int DEFAULT 0," +
                "TipoDescuento nvarchar(15) DEFAULT ''," +
                "PrecioPreferente nvarchar(15) DEFAULT ''," +
                "EstadoDocumento nvarchar(15) DEFAULT ''," +
                "DesglosarPrecio nvarchar(15) DEFAULT ''," +
                "Vendedor nvarchar(100) DEFAULT ''," +
                "Ruta nvarchar(100) DEFAULT ''," +
                "Usuario nvarchar(15) DEFAULT ''," +
                "Observaciones nvarchar(100) DEFAULT ''," +
                "IdREceptor int DEFAULT 0," +
                "RfcReceptor nvarchar(15) DEFAULT ''," +
                "RazonSocialReceptor nvarchar(100) DEFAULT ''," +
                "CalleReceptor nvarchar(100) DEFAULT ''," +
                "NoExteriorReceptor nvarchar(15) DEFAULT ''," +
                "NoInteriorReceptor nvarchar(15) DEFAULT ''," +
                "ColoniaReceptor nvarchar(100) DEFAULT ''," +
                "LocalidadReceptor nvarchar(100) DEFAULT ''," +
                "ReferenciaReceptor nvarchar(100) DEFAULT ''," +
                "MunicipioReceptor nvarchar(100) DEFAULT ''," +
                "EstadoReceptor nvarchar(100) DEFAULT ''," +
                "PaisReceptor nvarchar(100) DEFAULT ''," +
                "CodigoPostalReceptor nvarchar(100) DEFAULT ''," +
                "TelefonoReceptor nvarchar(100) DEFAULT ''," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "Abonos money DEFAULT 0," +
                "Devoluciones money DEFAULT 0," +
                "Intereses money DEFAULT 0," +
                "Saldo money DEFAULT 0," +
                "TotalLetra nvarchar(100) DEFAULT ''," +
                "Adicional1 nvarchar(100) DEFAULT ''," +
                "Adicional2 nvarchar(100) DEFAULT ''," +
                "Adicional3 nvarchar(100) DEFAULT ''," +
                "Adicional4 nvarchar(100) DEFAULT ''," +
                "Adicional5 nvarchar(100) DEFAULT ''," +
                "CONSTRAINT " + Identificador("DEV1") + " PRIMARY KEY (Id))", "");
            // Lines with the same columns as desglosepedido, under suffix DEV2. FechaReferencia is
            // datetime DEFAULT '', so an omitted value reads back as the zero datetime rather than
            // NULL.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("desglosedevolucion") + " (ID int IDENTITY(1,1) NOT NULL," +
                "IdDocumento int DEFAULT 0," +
                "IdArticulo int DEFAULT 0," +
                "Cantidad decimal(18, 4) DEFAULT 0," +
                "UnidadMedida nvarchar(15) DEFAULT ''," +
                "NoIdentificacion nvarchar(100) DEFAULT ''," +
                "Descripcion nvarchar(100) DEFAULT ''," +
                "ValorUnitario money DEFAULT 0," +
                "Descuento money DEFAULT 0," +
                "Ieps decimal(18, 4) DEFAULT 0," +
                "Iva decimal(18, 4) DEFAULT 0," +
                "Retencion decimal (18, 4) DEFAULT 0," +
                "Isr decimal (18, 4) DEFAULT 0," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "FechaReferencia datetime DEFAULT ''," +
                "Actualizados decimal(18, 4) DEFAULT 0,"+ 
                "Costo money DEFAULT 0," +
                "CONSTRAINT " + Identificador("DEV2") + " PRIMARY KEY (Id))", "");
            // Purchase header with the shared layout, under suffix COMP1. The layout is the same
            // as on the sales-side tables, so the other party's details also go into the *Receptor
            // columns and IdREceptor here.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("documentocompra") + " (Id int IDENTITY(1,1) NOT NULL," +
                "Grupo int DEFAULT 0," +
                "Folio nvarchar(15) DEFAULT ''," +
                "Documento nvarchar(15) DEFAULT ''," +
                "FechaDocumento datetime DEFAULT ''," +
                "FechaVencimiento datetime DEFAULT ''," +
                "FechaIntereses datetime DEFAULT ''," +
                "PorcentajeIntereses decimal(18, 4) DEFAULT 0," +
                "CondicionPago nvarchar(15) DEFAULT ''," +
                "DiasCredito int DEFAULT 0," +
                "TipoDescuento nvarchar(15) DEFAULT ''," +
                "PrecioPreferente nvarchar(15) DEFAULT ''," +
                "EstadoDocumento nvarchar(15) DEFAULT ''," +
                "DesglosarPrecio nvarchar(15) DEFAULT ''," +
                "Vendedor nvarchar(100) DEFAULT ''," +
                "Ruta nvarchar(100) DEFAULT ''," +
                "Usuario nvarchar(15) DEFAULT ''," +
                "Observaciones nvarchar(100) DEFAULT ''," +
                "IdREceptor int DEFAULT 0," +
                "RfcReceptor nvarchar(15) DEFAULT ''," +
                "RazonSocialReceptor nvarchar(100) DEFAULT ''," +
                "CalleReceptor nvarchar(100) DEFAULT ''," +
                "NoExteriorReceptor nvarchar(15) DEFAULT ''," +
                "NoInteriorReceptor nvarchar(15) DEFAULT ''," +
                "ColoniaReceptor nvarchar(100) DEFAULT ''," +
                "LocalidadReceptor nvarchar(100) DEFAULT ''," +
                "ReferenciaReceptor nvarchar(100) DEFAULT ''," +
                "MunicipioReceptor nvarchar(100) DEFAULT ''," +
                "EstadoReceptor nvarchar(100) DEFAULT ''," +
                "PaisReceptor nvarchar(100) DEFAULT ''," +
                "CodigoPostalReceptor nvarchar(100) DEFAULT ''," +
                "TelefonoReceptor nvarchar(100) DEFAULT ''," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "Abonos money DEFAULT 0," +
                "Devoluciones money DEFAULT 0," +
                "Intereses money DEFAULT 0," +
                "Saldo money DEFAULT 0," +
                "TotalLetra nvarchar(100) DEFAULT ''," +
                "Adicional1 nvarchar(100) DEFAULT ''," +
                "Adicional2 nvarchar(100) DEFAULT ''," +
                "Adicional3 nvarchar(100) DEFAULT ''," +
                "Adicional4 nvarchar(100) DEFAULT ''," +
                "Adicional5 nvarchar(100) DEFAULT ''," +
                "CONSTRAINT " + Identificador("COMP1") + " PRIMARY KEY (Id))", "");
            // Purchase lines with the same columns as desglosepedido, under suffix COMP2. Costo
            // and ValorUnitario are separate money columns on each line, so a line can carry a
            // cost separate from its unit value.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("desglosecompra") + " (ID int IDENTITY(1,1) NOT NULL," +
                "IdDocumento int DEFAULT 0," +
                "IdArticulo int DEFAULT 0," +
                "Cantidad decimal(18, 4) DEFAULT 0," +
                "UnidadMedida nvarchar(15) DEFAULT ''," +
                "NoIdentificacion nvarchar(100) DEFAULT ''," +
                "Descripcion nvarchar(100) DEFAULT ''," +
                "ValorUnitario money DEFAULT 0," +
                "Descuento money DEFAULT 0," +
                "Ieps decimal(18, 4) DEFAULT 0," +
                "Iva decimal(18, 4) DEFAULT 0," +
                "Retencion decimal (18, 4) DEFAULT 0," +
                "Isr decimal (18, 4) DEFAULT 0," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "FechaReferencia datetime DEFAULT ''," +
                "Actualizados decimal(18, 4) DEFAULT 0," +
                "Costo money DEFAULT 0," +
                "CONSTRAINT " + Identificador("COMP2") + " PRIMARY KEY (Id))", "");
            // Header with the shared layout, under suffix REC1. The six tables using this layout
            // are pedido, cotizacion, venta, devolucion, compra and rechazo.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("documentorechazo") + " (Id int IDENTITY(1,1) NOT NULL," +
                "Grupo int DEFAULT 0," +
                "Folio nvarchar(15) DEFAULT ''," +
                "Documento nvarchar(15) DEFAULT ''," +
                "FechaDocumento datetime DEFAULT ''," +
                "FechaVencimiento datetime DEFAULT ''," +
                "FechaIntereses datetime DEFAULT ''," +
                "PorcentajeIntereses decimal(18, 4) DEFAULT 0," +
                "CondicionPago nvarchar(15) DEFAULT ''," +
                "DiasCredito int DEFAULT 0," +
                "TipoDescuento nvarchar(15) DEFAULT ''," +
                "PrecioPreferente nvarchar(15) DEFAULT ''," +
                "EstadoDocumento nvarchar(15) DEFAULT ''," +
                "DesglosarPrecio nvarchar(15) DEFAULT ''," +
                "Vendedor nvarchar(100) DEFAULT ''," +
                "Ruta nvarchar(100) DEFAULT ''," +
                "Usuario nvarchar(15) DEFAULT ''," +
                "Observaciones nvarchar(100) DEFAULT ''," +
                "IdREceptor int DEFAULT 0," +
                "RfcReceptor nvarchar(15) DEFAULT ''," +
                "RazonSocialReceptor nvarchar(100) DEFAULT ''," +
                "CalleReceptor nvarchar(100) DEFAULT ''," +
                "NoExteriorReceptor nvarchar(15) DEFAULT ''," +
                "NoInteriorReceptor nvarchar(15) DEFAULT ''," +
                "ColoniaReceptor nvarchar(100) DEFAULT ''," +
                "LocalidadReceptor nvarchar(100) DEFAULT ''," +
                "ReferenciaReceptor nvarchar(100) DEFAULT ''," +
                "MunicipioReceptor nvarchar(100) DEFAULT ''," +
                "EstadoReceptor nvarchar(100) DEFAULT ''," +
                "PaisReceptor nvarchar(100) DEFAULT ''," +
                "CodigoPostalReceptor nvarchar(100) DEFAULT ''," +
                "TelefonoReceptor nvarchar(100) DEFAULT ''," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "Abonos money DEFAULT 0," +
                "Devoluciones money DEFAULT 0," +
                "Intereses money DEFAULT 0," +
                "Saldo money DEFAULT 0," +
                "TotalLetra nvarchar(100) DEFAULT ''," +
                "Adicional1 nvarchar(100) DEFAULT ''," +
                "Adicional2 nvarchar(100) DEFAULT ''," +
                "Adicional3 nvarchar(100) DEFAULT ''," +
                "Adicional4 nvarchar(100) DEFAULT ''," +
                "Adicional5 nvarchar(100) DEFAULT ''," +
                "CONSTRAINT " + Identificador("REC1") + " PRIMARY KEY (Id))", "");
            // Lines under suffix REC2, the last table created with the desglosepedido column list.
            // The two line tables for the invoice layout use the desglosefactura columns instead.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("desgloserechazo") + " (ID int IDENTITY(1,1) NOT NULL," +
                "IdDocumento int DEFAULT 0," +
                "IdArticulo int DEFAULT 0," +
                "Cantidad decimal(18, 4) DEFAULT 0," +
                "UnidadMedida nvarchar(15) DEFAULT ''," +
                "NoIdentificacion nvarchar(100) DEFAULT ''," +
                "Descripcion nvarchar(100) DEFAULT ''," +
                "ValorUnitario money DEFAULT 0," +
                "Descuento money DEFAULT 0," +
                "Ieps decimal(18, 4) DEFAULT 0," +
                "Iva decimal(18, 4) DEFAULT 0," +
                "Retencion decimal (18, 4) DEFAULT 0," +
                "Isr decimal (18, 4) DEFAULT 0," +
                "SubImporte money DEFAULT 0," +
                "Descuentos money DEFAULT 0," +
                "Importe money DEFAULT 0," +
                "IepsTotal money DEFAULT 0," +
                "IvaTotal money DEFAULT 0," +
                "RetencionTotal money DEFAULT 0," +
                "IsrTotal money DEFAULT 0," +
                "Total money DEFAULT 0," +
                "FechaReferencia datetime DEFAULT ''," +
                "Actualizados decimal(18, 4) DEFAULT 0,"+
                "Costo money DEFAULT 0," +
                "CONSTRAINT " + Identificador("REC2") + " PRIMARY KEY (Id))", "");
            // Receipt table: each row has an IdCuenta int, a Folio, a Fecha and a user name. The
            // amounts are EfectivoRecibido, Cambio, AbonoTotal and one money column each for
            // Efectivo, Vale, Tarjeta, Cheque, Deposito and Dolar. All default to 0, and the table
            // declares no rule relating them, so whatever writes a row must keep them consistent.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("cobros") + " (Id int IDENTITY(1,1) NOT NULL, " +
                "IdCuenta int DEFAULT 0," +
                "Folio nvarchar(15) DEFAULT ''," +
                "Fecha datetime DEFAULT ''," +
                "Usuario nvarchar(15) DEFAULT ''," +
                "EfectivoRecibido money DEFAULT 0," +
                "Cambio money DEFAULT 0," +
                "AbonoTotal money DEFAULT 0," +
                "Efectivo money DEFAULT 0," +
                "Vale money DEFAULT 0," +
                "Tarjeta money DEFAULT 0," +
                "Cheque money DEFAULT 0," +
                "Deposito money DEFAULT 0," +
                "Dolar money DEFAULT 0," +
                "AbonoTotalLetra nvarchar(100) DEFAULT ''," +
                "CONSTRAINT " + Identificador("COB1") + " PRIMARY KEY (Id))", "");
            // Same column list as cobros, under the PAG1 suffix. A query written for one table
            // runs unchanged against the other apart from the table name. IdCuenta is again a
            // plain int with no foreign key.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("pagos") + " (Id int IDENTITY(1,1) NOT NULL, " +
                "IdCuenta int DEFAULT 0," +
                "Folio nvarchar(15) DEFAULT ''," +
                "Fecha datetime DEFAULT ''," +
                "Usuario nvarchar(15) DEFAULT ''," +
                "EfectivoRecibido money DEFAULT 0," +
                "Cambio money DEFAULT 0," +
                "AbonoTotal money DEFAULT 0," +
                "Efectivo money DEFAULT 0," +
                "Vale money DEFAULT 0," +
                "Tarjeta money DEFAULT 0," +
                "Cheque money DEFAULT 0," +
                "Deposito money DEFAULT 0," +
                "Dolar money DEFAULT 0," +
                "AbonoTotalLetra nvarchar(100) DEFAULT ''," +
                "CONSTRAINT " + Identificador("PAG1") + " PRIMARY KEY (Id))", "");
            // Activity log. Each entry stores an int IdObjeto, a 15-character Objeto, a
            // 15-character Actividad, the time, the user and up to 2000 characters of Referencia
            // text. No constraint ties IdObjeto to any table, so its meaning comes only from the
            // values written into it.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("registroactividades") + " (Id int IDENTITY(1,1) NOT NULL," +
                "IdObjeto int DEFAULT 0," +
                "Objeto nvarchar(15) DEFAULT ''," +
                "Actividad nvarchar(15) DEFAULT ''," +
                "Fecha datetime DEFAULT ''," +
                "Usuario nvarchar(15) DEFAULT ''," +
                "Referencia nvarchar(2000) DEFAULT ''," +
                "CONSTRAINT " + Identificador("ACT1") + " PRIMARY KEY (Id))", "");
            // Report definitions. Unlike configuraciones and formatoimpresion, this table gets no
            // seed rows here and starts empty. NivelSeguridad is an int defaulting to 0. Tablas,
            // Condiciones and Agrupado are capped at 500, 150 and 150 characters, so a Condiciones
            // text longer than 150 characters does not fit.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("reportes") + " (Id int IDENTITY(1,1) NOT NULL," +
                "Categoria nvarchar(30) DEFAULT ''," +
                "Nombre nvarchar(30) DEFAULT ''," +
                "Archivo nvarchar(150) DEFAULT ''," +
                "Tablas nvarchar(500) DEFAULT ''," +
                "Condiciones nvarchar(150) DEFAULT ''," +
                "Agrupado nvarchar(150) DEFAULT ''," +
                "NivelSeguridad int DEFAULT 0," +
                "SubReporte nvarchar(30) DEFAULT ''," +
                "UnionReporte nvarchar(30) DEFAULT ''," +
                "CONSTRAINT " + Identificador("REP1") + " PRIMARY KEY (Id))", "");
            // Field list for reports. IdReporte holds a reportes Id, with no foreign key, Campo
            // holds up to 200 characters and Alias up to 30. A report with several fields has
            // several rows sharing one IdReporte.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("reportescampos") + " (Id int IDENTITY(1,1) NOT NULL," +
                "IdReporte int DEFAULT 0," +
                "Campo nvarchar(200) DEFAULT ''," +
                "Alias nvarchar(30) DEFAULT ''," +
                "CONSTRAINT " + Identificador("CAMP1") + " PRIMARY KEY (Id))","");
            // Filter list with the same shape as reportescampos plus a 15-character Tipo. Its
            // suffix FILT1 keeps its constraint name apart from CAMP1.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("reportesfiltros") + " (Id int IDENTITY(1,1) NOT NULL," +
                "IdReporte int DEFAULT 0," +
                "Campo nvarchar(200) DEFAULT ''," +
                "Alias nvarchar(30) DEFAULT ''," +
                "Tipo nvarchar(15) DEFAULT ''," +
                "CONSTRAINT " + Identificador("FILT1") + " PRIMARY KEY (Id))","");
            // Print-format table that maps a document kind and a format name to a file name. It is
            // created right before its seed rows, because those INSERT statements would fail
            // against a missing table.
            Datos.RegistroModificado("CREATE TABLE " + Identificador("formatoimpresion") + " (Id int IDENTITY(1,1) NOT NULL," +
                "Documento nvarchar(15) DEFAULT ''," +
                "Formato nvarchar(15) DEFAULT ''," +
                "Archivo nvarchar(30) DEFAULT ''," +
                "CONSTRAINT " + Identificador("FORI") + " PRIMARY KEY (Id))","");
            // Thirty seed rows follow: ten document kinds (compra, cotizacion, credito,
            // devolucion, factura, pedido, rechazo, venta, cobros, pagos), each with three
            // formats. The formats are always Ticket, NotaA and NotaB, in that order, mapped to
            // file suffixes 0001, 0002 and 0003 with the .rdlc extension. On a fresh table where
            // every insert succeeds, this row gets Id 1 and the last pagos row Id 30.
            // 'compra0001.rdlc' has 15 characters, within the nvarchar(30) Archivo column.
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('compra','Ticket','compra0001.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('compra','NotaA','compra0002.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('compra','NotaB','compra0003.rdlc')","");
            // cotizacion gives the longest file names in the list: cotizacion0001.rdlc has 19
            // characters. Documento caps a kind name at 15 characters; with the 9-character suffix
            // 0001.rdlc, a file name built this way reaches at most 24 characters, inside the 30
            // Archivo allows.
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('cotizacion','Ticket','cotizacion0001.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('cotizacion','NotaA','cotizacion0002.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('cotizacion','NotaB','cotizacion0003.rdlc')","");
            // credito and factura each get their own three rows, one for each of the two tables
            // with the invoice header layout.
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('credito','Ticket','credito0001.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('credito','NotaA','credito0002.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('credito','NotaB','credito0003.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('devolucion','Ticket','devolucion0001.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('devolucion','NotaA','devolucion0002.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('devolucion','NotaB','devolucion0003.rdlc')","");
            // factura uses the same three format names as every other kind, so on a fresh table
            // each Documento and Formato pair matches exactly one row. No unique constraint keeps
            // it that way if duplicate rows are inserted later.
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('factura','Ticket','factura0001.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('factura','NotaA','factura0002.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('factura','NotaB','factura0003.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('pedido','Ticket','pedido0001.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('pedido','NotaA','pedido0002.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('pedido','NotaB','pedido0003.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('rechazo','Ticket','rechazo0001.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('rechazo','NotaA','rechazo0002.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('rechazo','NotaB','rechazo0003.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('venta','Ticket','venta0001.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('venta','NotaA','venta0002.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('venta','NotaB','venta0003.rdlc')","");
            // cobros and pagos use the same three format names, although their tables have a
            // different layout from the document headers. Their Documento text is the table suffix
            // itself, while the other kinds match the part of the table name after documento.
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('cobros','Ticket','cobros0001.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('cobros','NotaA','cobros0002.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('cobros','NotaB','cobros0003.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('pagos','Ticket','pagos0001.rdlc')","");
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('pagos','NotaA','pagos0002.rdlc')","");
            // Last of the thirty rows, pagos with NotaB and pagos0003.rdlc, and the last statement
            // the method sends.
            Datos.RegistroModificado("INSERT INTO " + Identificador("formatoimpresion") + " (Documento,Formato,Archivo) VALUES ('pagos','NotaB','pagos0003.rdlc')","");
        }

        /// <summary>
        /// Builds a bracket-quoted SQL Server name from the session's Rfc, then its Sucursal, then
        /// the given suffix. With Rfc 'AAA' and Sucursal '2', suffix 'clientes' gives
        /// [AAA2clientes] and suffix 'CLI1' gives [AAA2CLI1]. Every table and constraint name in
        /// CrearEmpresa comes from this method, so all objects of one company share one prefix.
        /// </summary>
        private string Identificador(string sufijo)
        {
            // string.Concat with object arguments writes a null entry as an empty string, so a
            // missing Sucursal gives just Rfc plus the suffix. Replace doubles any ']' in the
            // joined text, which is how T-SQL escapes that character inside square brackets:
            // Sucursal 'B]' with suffix 'pagos' gives [AAAB]]pagos]. SQL Server allows 128
            // characters in an identifier, and the longest suffixes here have 19, so Rfc and
            // Sucursal together can use at most 109.
            return "[" + string.Concat(Session["Rfc"], Session["Sucursal"], sufijo).Replace("]", "]]") + "]";
        }
    }
}

/*
 * Reads and writes supplier rows in a table whose name is the Rfc and Sucursal session values
 * joined in front of the Proveedores name, with every database call going through clsAccesoDatos.
 * Agregar and Modificar run ComprobarDatos first and write only when it returns an empty string;
 * otherwise they return its message unchanged. The other query methods keep the SQL they build in
 * the shared Instruccion field, so ConsultaSQL reports whichever of those statements was built
 * last on this instance. ObtenerId turns a text such as "Acme.15" into an id, which
 * SeleccionarProveedor then looks up. Most methods rethrow database errors as a plain Exception
 * that holds only the original message.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Derives from System.Web.UI.Page so its methods can read Session. The Rfc and Sucursal
    /// entries are concatenated straight ahead of the table name, so values R1 and S2 give
    /// R1S2Proveedores.
    /// </summary>
    public class clsProveedores : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the last SQL text built by a query method of this instance. Each call overwrites
        /// it and ConsultaSQL reads it back, so ConsultaSQL must come right after the call whose
        /// statement it should report.
        /// </summary>
        private string Instruccion;

        /// <summary>
        /// Método para comprobar que los datos sean correctos
        /// </summary>
        /// <param name="Codigo">Campo Código</param>
        /// <param name="NombreEmpresa">Campo NombreEmpresa</param>
        /// <param name="Rfc">Campo Rfc</param>
        /// <param name="RazonSocial">Campo RazonSocial</param>
        /// <param name="Calle">Campo Calle</param>
        /// <param name="Municipio">Campo Municipio</param>
        /// <param name="Estado">Campo Estado</param>
        /// <param name="Pais">Campo Pais</param>
        /// <param name="CodigoPostal">Campo CodigoPostal</param>
        /// <param name="Accion">Campo Accion</param>
        /// <param name="Id">Campo Id</param>
        public string ComprobarDatos(string Codigo, string NombreEmpresa, string Rfc, string RazonSocial, string Calle, string Municipio, string Estado, string Pais, string CodigoPostal, string Accion, int Id)
        {
            // Each database method creates its own clsAccesoDatos, and none is kept on the
            // instance between calls.
            clsAccesoDatos con = new clsAccesoDatos();
            // Only NombreEmpresa, RazonSocial and Pais are required, and the other fields may be
            // empty. An RFC of 13 characters passes, one of 14 is rejected, and no minimum length
            // is checked. A missing required field is reported before a long RFC because of this
            // order.
            if (NombreEmpresa == "" || RazonSocial == "" || Pais == "") //Campos vacíos
                return "Los campos marcados con * son obligatorios.";
            else if (Rfc.Length > 13) // Campo tamaño 13
                return "El campo RFC es incorrecto.";
            else
            {
                //Agregar


                if (Accion == "Agregar")
                {
                    // The ''<>@Codigo test keeps an empty Codigo from ever matching, so several
                    // suppliers may share a blank code, while any non-empty code must be unique.
                    // Any result other than the text "Error" is taken as an existing row.
                    string Existente = con.DatoTablas("SELECT Codigo FROM " + Session["Rfc"] + Session["Sucursal"] + "proveedores WHERE ''<>@Codigo AND Codigo=@Codigo", new SqlParameter("@Codigo", Codigo));
                    if (Existente != "Error")
                        return "Ya existe un proveedor registrado con ese Código.";
                }

                //Modificar
                if (Accion == "Modificar")
                {
                    // Uses the same duplicate test, but excludes the row being edited by its Id,
                    // so saving a supplier with its own unchanged code is not a clash.
                    string Existente = con.DatoTablas("SELECT Codigo FROM " + Session["Rfc"] + Session["Sucursal"] + "proveedores WHERE ''<>@Codigo AND Codigo=@Codigo AND Id <> '" + Id + "'", new SqlParameter("@Codigo", Codigo));

                    if (Existente != "Error")
                        return "Ya existe un proveedor registrado con ese Código.";

                }
                // The empty string is the success signal that Agregar and Modificar test before
                // writing.
                return "";
            }

        }//Comprobar datos
      
        /// <summary>
        /// Método para mostrar listado de Proveedores
        /// </summary>
        /// <param name="Limite">Campo Limite</param>
        public DataTable Listar(string Condicion, int Limite)
        {

            clsAccesoDatos con = new clsAccesoDatos();

            // The configured extra column list is inserted as raw text right after RazonSocial and
            // before FROM, so any columns it adds need their own leading commas to form valid SQL.
            Instruccion = con.DatoConfiguracion("CamposListadoProveedores");

            Instruccion = "SELECT Id, NombreEmpresa,Rfc,RazonSocial " + Instruccion + " FROM " + Session["Rfc"] + Session["Sucursal"] + "Proveedores";
            // Condicion is appended verbatim after WHERE, so it must be a complete SQL predicate.
            // An empty string lists every row.
            if(Condicion!=""){
                Instruccion += " WHERE " + Condicion; 
            }

            Instruccion += " ORDER BY Id DESC ";
            // Puts the newest rows first by Id. For example, Limite 10 adds LIMIT 10 after the
            // ORDER BY, while 0 or a negative value leaves the row count unlimited.
            if (Limite > 0)
            {
                Instruccion += " LIMIT " + Limite; //limite de resultados
            }
            try
            {
                return con.RegistroConsultado(Instruccion);
            }
            catch (Exception Excepcion)
            {
                // The new Exception keeps only the message text, so the original exception type,
                // stack trace and inner exception are not passed on. The empty finally block has
                // no effect.
                throw new Exception(Excepcion.Message);
            }
            finally
            {
                
            }
                        
        }//Listar

        /// <summary>
        /// Returns every column of the supplier whose Id equals the given text, which is sent as an
        /// SqlParameter rather than pasted into the SQL.
        /// </summary>
        public DataTable Seleccionar(string Id)
        {
            clsAccesoDatos con = new clsAccesoDatos();

            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "Proveedores WHERE Id = @Id";
            try
            {
                return con.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
            }
            catch (Exception Excepcion)
            {
                throw new Exception(Excepcion.Message);
            }
            finally
            {

            }
        }//Seleccionar

        /// <summary>
        /// Método para modificar proveedores
        /// </summary>
        /// <param name="Id">Campo Id</param>
        /// <param name="Codigo">Campo Codigo</param>
        /// <param name="NombreEmpresa">Campo NombreEmpresa</param>
        /// <param name="Rfc">Campo Rfc</param>
        /// <param name="RazonSocial">Campo RazonSocial</param>
        /// <param name="Calle">Campo Calle</param>
        /// <param name="NoExterior">Campo NoExterior</param>
        /// <param name="NoInterior">Campo NoInterior</param>
        /// <param name="Colonia">Campo Colonia</param>
        /// <param name="Localidad">Campo Localidad</param>
        /// <param name="Referencia">Campo Referencia</param>
        /// <param name="Municipio">Campo Municipio</param>
        /// <param name="Estado">Campo Estado</param>
        /// <param name="Pais">Campo Pais</param>
        /// <param name="CodigoPostal">Campo CodigoPostal</param>
        /// <param name="Telefono">Campo Telefono</param>
        /// <param name="Correo">Campo Correo</param>
        /// <param name="PrecioPreferente">Campo PrecioPreferente</param>
        /// <param name="CondicionPago">Campo CondicionPago</param>
        /// <param name="DiasCredito">Campo DiasCredito</param>
        /// <param name="LimiteCredito">Campo LimiteCredito</param>
        /// <param name="Vendedor">Campo Vendedor</param>
        /// <param name="Ruta">Campo Ruta</param>
        /// <param name="Adicional1">Campo Adicional1</param>
        /// <param name="Adicional2">Campo Adicional2</param>
        /// <param name="Adicional3">Campo Adicional3</param>
        /// <param name="Adicional4">Campo Adicional4</param>
        /// <param name="Adicional5">Campo Adicional5</param>
        public string Modificar(int Id, string Codigo, string NombreEmpresa, string Rfc, string RazonSocial, string Calle, string NoExterior, string NoInterior, string Colonia, string Localidad, string Referencia, string Municipio, string Estado, string Pais, string CodigoPostal, string Telefono, string Correo, string PrecioPreferente, string CondicionPago, int DiasCredito, Double LimiteCredito, string Vendedor, string Ruta, string Adicional1, string Adicional2, string Adicional3, string Adicional4, string Adicional5)
        {
            string Accion = "Modificar";
            // Validation runs before the UPDATE is built and receives the current Id, so the row's
            // own code is not seen as a duplicate. Any non-empty message is returned without
            // touching the database.
            string Mensaje = ComprobarDatos(Codigo, NombreEmpresa, Rfc, RazonSocial, Calle, Municipio, Estado, Pais, CodigoPostal, Accion, Id);
            clsAccesoDatos con = new clsAccesoDatos();
            if (Mensaje == "")
            {
                // The text fields go in as SqlParameters, while DiasCredito, LimiteCredito, the
                // FechaActual value and the Id are written into the SQL text itself.
                // FechaModificacion is refreshed on every successful edit.
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Proveedores SET Codigo = @Codigo,NombreEmpresa = @NombreEmpresa,Rfc = @Rfc"
                    + ",RazonSocial = @RazonSocial,Calle = @Calle,NoExterior = @NoExterior, NoInterior = @NoInterior,Colonia = @Colonia, Localidad = @Localidad,Referencia = @Referencia, Municipio = @Municipio,Estado = @Estado"
                    + ", Pais = @Pais,CodigoPostal = @CodigoPostal,Telefono = @Telefono, Correo = @Correo,PrecioPreferente = @PrecioPreferente"
                    + ", CondicionPago = @CondicionPago,DiasCredito = " + DiasCredito + ", LimiteCredito = " + LimiteCredito + ",Vendedor = @Vendedor, Ruta = @Ruta, Adicional1 = @Adicional1"
                    + ",Adicional2 = @Adicional2, Adicional3 = @Adicional3,Adicional4 = @Adicional4, Adicional5 = @Adicional5"
                    + ",FechaModificacion = '" + con.FechaActual() + "' WHERE Id = " + Id;
                try
                {
                    
                    // The 25 parameters here must match the @ names in the UPDATE one for one, and
                    // they are passed to RegistroModificado together with the statement and the
                    // "proveedores" argument.
                    con.RegistroModificado(Instruccion, "proveedores", new SqlParameter("@Codigo", Codigo), new SqlParameter("@NombreEmpresa", NombreEmpresa), new SqlParameter("@Rfc", Rfc),
                        new SqlParameter("@RazonSocial", RazonSocial), new SqlParameter("@Calle", Calle), new SqlParameter("@NoExterior", NoExterior), new SqlParameter("@NoInterior", NoInterior), new SqlParameter("@Colonia", Colonia), new SqlParameter("@Localidad", Localidad), new SqlParameter("@Referencia", Referencia), new SqlParameter("@Municipio", Municipio), new SqlParameter("@Estado", Estado),
                        new SqlParameter("@Pais", Pais), new SqlParameter("@CodigoPostal", CodigoPostal), new SqlParameter("@Telefono", Telefono), new SqlParameter("@Correo", Correo), new SqlParameter("@PrecioPreferente", PrecioPreferente),
                        new SqlParameter("@CondicionPago", CondicionPago), new SqlParameter("@Vendedor", Vendedor), new SqlParameter("@Ruta", Ruta), new SqlParameter("@Adicional1", Adicional1),
                        new SqlParameter("@Adicional2", Adicional2), new SqlParameter("@Adicional3", Adicional3), new SqlParameter("@Adicional4", Adicional4), new SqlParameter("@Adicional5", Adicional5));
                }
                catch (Exception Excepcion)
                {
                    throw new Exception(Excepcion.Message);
                }
                finally
                {

                }
                // Mensaje is empty at this point, so a successful edit returns "".
                return Mensaje;
            }
            else
                return Mensaje;
        }//Modificar

        /// <summary>
        /// Método para agregar
        /// </summary>
        /// <param name="Codigo">Campo Codigo</param>
        /// <param name="NombreEmpresa">Campo NombreEmpresa</param>
        /// <param name="Rfc">Campo Rfc</param>
        /// <param name="RazonSocial">Campo RazonSocial</param>
        /// <param name="Calle">Campo Calle</param>
        /// <param name="NoExterior">Campo NoExterior</param>
        /// <param name="NoInterior">Campo NoInterior</param>
        /// <param name="Colonia">Campo Colonia</param>
        /// <param name="Localidad">Campo Localidad</param>
        /// <param name="Referencia">Campo Referencia</param>
        /// <param name="Municipio">Campo Municipio</param>
        /// <param name="Estado">Campo Estado</param>
        /// <param name="Pais">Campo Pais</param>
        /// <param name="CodigoPostal">Campo CodigoPostal</param>
        /// <param name="Telefono">Campo Telefono</param>
        /// <param name="Correo">Campo Correo</param>
        /// <param name="PrecioPreferente">Campo PrecioPreferente</param>
        /// <param name="CondicionPago">Campo CondicionPago</param>
        /// <param name="DiasCredito">Campo DiasCredito</param>
        /// <param name="LimiteCredito">Campo LimiteCredito</param>
        /// <param name="Vendedor">Campo Vendedor</param>
        /// <param name="Ruta">Campo Ruta</param>
        /// <param name="Adicional1">Campo Adicional1</param>
        /// <param name="Adicional2">Campo Adicional2</param>
        /// <param name="Adicional3">Campo Adicional3</param>
        /// <param name="Adicional4">Campo Adicional4</param>
        /// <param name="Adicional5">Campo Adicional5</param>
        public string Agregar(string Codigo, string NombreEmpresa, string Rfc, string RazonSocial, string Calle, string NoExterior, string NoInterior, string Colonia, string Localidad, string Referencia, string Municipio, string Estado, string Pais, string CodigoPostal, string Telefono, string Correo, string PrecioPreferente, string CondicionPago, int DiasCredito, Double LimiteCredito, string Vendedor, string Ruta, string Adicional1, string Adicional2, string Adicional3, string Adicional4, string Adicional5)
        {
            string Accion = "Agregar";
            // Id 0 is passed only to fill the ComprobarDatos signature, since its Agregar branch
            // never reads Id.
            int Id = 0;
            string Mensaje = ComprobarDatos(Codigo, NombreEmpresa, Rfc, RazonSocial, Calle, Municipio, Estado, Pais, CodigoPostal, Accion, Id);
            clsAccesoDatos con = new clsAccesoDatos();

            if (Mensaje == "")
            {
                // The INSERT lists no Id column. As in Modificar, the credit values and the
                // FechaActual text are placed in the SQL, while the other fields go as parameters.
                Instruccion = "INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + "Proveedores (Codigo, NombreEmpresa, Rfc, RazonSocial, Calle, NoExterior, NoInterior, Colonia, Localidad, Referencia, Municipio, Estado, Pais, CodigoPostal, Telefono, Correo, PrecioPreferente, CondicionPago, DiasCredito, LimiteCredito, Vendedor, Ruta,  Adicional1, Adicional2,  Adicional3, Adicional4, Adicional5, FechaModificacion) VALUES (" +
                        "@Codigo,@NombreEmpresa,@Rfc,@RazonSocial,@Calle,@NoExterior,@NoInterior,@Colonia,@Localidad,@Referencia,@Municipio,@Estado,@Pais" +
                        ",@CodigoPostal,@Telefono,@Correo,@PrecioPreferente,@CondicionPago," + DiasCredito + "," + LimiteCredito + ",@Vendedor,@Ruta,@Adicional1,@Adicional2,@Adicional3,@Adicional4,@Adicional5"
                        + ",'" + con.FechaActual() + "')";

                try
                {
                    // Passes the same 25 parameters as the UPDATE, matched by name to the VALUES
                    // list.
                    con.RegistroModificado(Instruccion, "proveedores", new SqlParameter("@Codigo", Codigo), new SqlParameter("@NombreEmpresa", NombreEmpresa), new SqlParameter("@Rfc", Rfc), new SqlParameter("@RazonSocial", RazonSocial), new SqlParameter("@Calle", Calle), new SqlParameter("@NoExterior", NoExterior), new SqlParameter("@NoInterior", NoInterior), new SqlParameter("@Colonia", Colonia), new SqlParameter("@Localidad", Localidad), new SqlParameter("@Referencia", Referencia), new SqlParameter("@Municipio", Municipio), new SqlParameter("@Estado", Estado), new SqlParameter("@Pais", Pais),
                        new SqlParameter("@CodigoPostal", CodigoPostal), new SqlParameter("@Telefono", Telefono), new SqlParameter("@Correo", Correo), new SqlParameter("@PrecioPreferente", PrecioPreferente), new SqlParameter("@CondicionPago", CondicionPago), new SqlParameter("@Vendedor", Vendedor), new SqlParameter("@Ruta", Ruta), new SqlParameter("@Adicional1", Adicional1), new SqlParameter("@Adicional2", Adicional2), new SqlParameter("@Adicional3", Adicional3), new SqlParameter("@Adicional4", Adicional4), new SqlParameter("@Adicional5", Adicional5));
                }
                catch (Exception Excepcion)
                {
                    throw new Exception(Excepcion.Message);
                }
                finally
                {

                }
                // An empty string tells the caller the row was written.
                return Mensaje;
            }
            else
                return Mensaje;
        }//Agregar

        /// <summary>
        /// Método para eliminar Proveedores
        /// </summary>
        /// <param name="Id">Campo Id</param>
        public void Eliminar(string Id)
        {
            clsAccesoDatos con = new clsAccesoDatos();
            // The Id is sent as an SqlParameter, and the statement is stored in Instruccion like
            // the others.
            Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "Proveedores WHERE Id = @Id";
            try
            {
                con.RegistroModificado(Instruccion,"proveedores", new SqlParameter("@Id", Id));
            }
            catch (Exception Excepcion)
            {
                throw new Exception(Excepcion.Message);
            }
            finally
            {

            }
        }//Eliminar

        /// <summary>
        /// Método para retornar la cadena
        /// </summary>
        public string ConsultaSQL()
        {

            // Removes every single quote from the stored statement, so WHERE Nombre='A' becomes
            // WHERE Nombre=A and the result can differ from what was executed. If no query method
            // has run on this instance, Instruccion is null and Replace throws.
            return Instruccion.Replace("'", "");

        } //ConsultaSQL

        /// <summary>
        /// Método para mostrar listado de Proveedores
        /// </summary>
        public DataTable ListadoAutocompletar(string Campos, string Condicion, int Limite)
        {

            clsAccesoDatos con = new clsAccesoDatos();

            //Instrucción SELECT

            if (Limite > 0)
            {
                // A positive Limite becomes TOP, so Limite 5 with Campos "Id,Codigo" gives SELECT
                // TOP 5 Id,Codigo FROM the prefixed table. Campos is inserted as given and must be
                // a valid column list.
                Instruccion = "SELECT TOP " + Limite + " " + Campos + " FROM " + Session["Rfc"] + Session["Sucursal"] + "Proveedores";
            }
            else
            {
                // A Limite of zero or below returns all matching rows.
                Instruccion = "SELECT " + Campos + " FROM " + Session["Rfc"] + Session["Sucursal"] + "Proveedores";
            }

            // Condicion is used verbatim as the WHERE predicate. Unlike Listar, no ORDER BY is
            // added, so row order is whatever the database returns.
            if (Condicion != "") //Para el autoCompletar de seleccionar proveedor
                Instruccion = Instruccion + " WHERE " + Condicion;

            try
            {

                return con.RegistroConsultado(Instruccion);
            }
            catch (Exception Excepcion)
            {
                throw new Exception(Excepcion.Message);
            }
            finally
            {

            }
        }//ListarAutoCompletar

        /// <summary>
        /// Método para seleccionar proveedores
        /// </summary>
        /// <param name="Buscar">Campo Buscar</param>
        public void SeleccionarProveedor(string Buscar, out DataRow Datos)
        {
            clsAccesoDatos con = new clsAccesoDatos();

            string Error, IdProveedor;
            // The Error output of ObtenerId is not checked, so an unparseable Buscar yields Id "0"
            // and the query still runs with it.
            ObtenerId(out Error, out IdProveedor, Buscar);
            // This query names the table with the literal text [Tabla]proveedores, not the
            // session-based prefix the other methods build.
            Instruccion = "SELECT * FROM [Tabla]proveedores WHERE Id=@IdProveedor";
            DataTable dtTabla = con.RegistroConsultado(Instruccion, new SqlParameter("@IdProveedor", IdProveedor));
            // Only the first matching row is handed back. If no row matches, Rows[0] throws and
            // Datos is never assigned.
            Datos = dtTabla.Rows[0];

        }//SeleccionarProveedor

        /// <summary>
        /// Método para leer la cadena y sacar el ID
        /// </summary>
        public void ObtenerId(out string Error, out string IdProveedor, string CadenaTexto)
        {
            // Both outputs start empty so that every path assigns them, as out parameters require.
            IdProveedor = "";
            Error = "";

            try
            {
                // Splits on every dot and takes the second piece, so "Acme.15" gives "15" and
                // "A.B.C" gives "B".
                string[] Datos = CadenaTexto.Split('.');
                IdProveedor = Datos[1];
            }
            catch (Exception Excepcion)
            {
                // Text with no dot makes Datos[1] throw IndexOutOfRangeException, and a null
                // CadenaTexto throws NullReferenceException. Either message lands in Error.
                Error = Excepcion.Message;
            }
            // A failed parse, or a text ending in a dot such as "Acme.", leaves the id empty, and
            // it becomes "0" so later queries still receive a numeric value.
            if (IdProveedor == "")
                IdProveedor = "0";
        }

    }//Clase clsProveedores
}

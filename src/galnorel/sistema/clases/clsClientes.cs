/*
 * Reads and writes customer records in a table whose name is built from the session's Rfc and
 * Sucursal values followed by "Clientes". For example, Rfc "ABC" and Sucursal "01" give
 * ABC01Clientes. Each public method creates its own clsAccesoDatos, builds SQL text, and hands it
 * to that object to query or modify rows. Agregar and Modificar run ComprobarDatos first and
 * return its message without writing anything if it is not empty. Every method that builds SQL
 * stores the statement in Instruccion, and ConsultaSQL returns whichever statement was built last
 * on the same instance.
 */
namespace BririRen.galnorel.sistema.clases
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web.UI;

    /// <summary>
    /// Derives from Page only to reach Session, which supplies the table prefix for every
    /// statement.
    /// </summary>
    public class clsClientes : Page
    {
        /// <summary>
        /// Holds the most recently built statement. It is overwritten by each query or update
        /// method and read back by ConsultaSQL.
        /// </summary>
        private string Instruccion;

        /// <summary>
        /// Doubles each single quote so a value stays inside its quoted SQL literal, so O'Neil
        /// becomes O''Neil. Null is returned unchanged and concatenates as nothing, giving an empty
        /// literal.
        /// </summary>
        private static string Texto(string valor)
        {
            return (valor == null) ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Returns an empty string when the data passes, otherwise the first error message found.
        /// Calle, Municipio, Estado and CodigoPostal are accepted but not checked.
        /// </summary>
        public string ComprobarDatos(string Codigo, string NombreEmpresa, string Rfc, string RazonSocial, string Calle, string Municipio, string Estado, string Pais, string CodigoPostal, string Accion, string Id)
        {
            string resultado;
            clsAccesoDatos datos = new clsAccesoDatos();
            if ((((NombreEmpresa == "") || (RazonSocial == "")) || (Pais == "")))
            {
                return "Los campos marcados con * son obligatorios.";
            }
            // Thirteen characters pass, fourteen are rejected. Shorter values, including empty
            // ones, are not rejected here.
            if ((Rfc.Length > 13))
            {
                return "El campo RFC es incorrecto.";
            }
            if ((Accion == "Agregar"))
            {
                // The clause ''<>'Codigo' makes an empty Codigo match no row, so blank codes are
                // never reported as duplicates. Any result other than the string "Error" counts as
                // an existing customer.
                resultado = datos.DatoTablas(("SELECT Codigo FROM " + Session["Rfc"] + Session["Sucursal"] + "clientes WHERE ''<>'" + Texto(Codigo) + "' AND Codigo='" + Texto(Codigo) + "'"));
                if ((resultado != "Error"))
                {
                    return "Ya existe un cliente registrado con ese Código.";
                }
            }
            if ((Accion == "Modificar"))
            {
                // Same duplicate test as for adding, but the row being edited is excluded by its
                // Id, so saving a customer with its own unchanged code passes.
                resultado = datos.DatoTablas(string.Concat(new object[] { "SELECT Codigo FROM ", Session["Rfc"], Session["Sucursal"], "clientes WHERE ''<>'", Texto(Codigo), "' AND Codigo='", Texto(Codigo), "' AND Id <> '", Texto(Id), "'" }));
                if ((resultado != "Error"))
                {
                    return "Ya existe un cliente registrado con ese Código.";
                }
            }
            return "";
        }

        /// <summary>
        /// The extra columns come from the configuration value CamposListadoClientes, placed right
        /// after RazonSocial, so that value must begin with its own comma or be empty. Condicion is
        /// raw SQL appended after WHERE.
        /// </summary>
        public DataTable Listar(string Condicion, int Limite)
        {
            clsAccesoDatos datos = new clsAccesoDatos();
            this.Instruccion = datos.DatoConfiguracion("CamposListadoClientes");
            this.Instruccion = ("SELECT Id, NombreEmpresa,Rfc,RazonSocial " + this.Instruccion + " FROM " + Session["Rfc"] + Session["Sucursal"] + "Clientes");
            if ((Condicion != ""))
            {
                this.Instruccion += " WHERE " + Condicion;
            }
            // With an empty condition and Limite 10 the statement ends in "Clientes ORDER BY Id
            // DESC  LIMIT 10", newest Id first. Limite of 0 or less adds no limit.
            this.Instruccion += " ORDER BY Id DESC ";
            if ((Limite > 0))
            {
                this.Instruccion = this.Instruccion + " LIMIT " + Limite;
            }
            try
            {
                return datos.RegistroConsultado(this.Instruccion);
            }
            catch (Exception exception)
            {
                // Callers receive a plain Exception carrying only the original message, without
                // the original type or stack trace. The other methods rethrow in the same way.
                throw new Exception(exception.Message);
            }
        }

        public DataTable Seleccionar(string Id)
        {
            clsAccesoDatos datos = new clsAccesoDatos();
            // Only Id is passed as a parameter. The table name still comes from Session.
            this.Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + "Clientes WHERE Id = @Id";
            try
            {
                return datos.RegistroConsultado(this.Instruccion, new SqlParameter("@Id", Id));
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Validates first and returns the validation message unchanged if it is not empty. On
        /// success it returns that same empty string.
        /// </summary>
        public string Modificar(string Id, string Codigo, string NombreEmpresa, string Rfc, string RazonSocial, string Calle, string NoExterior, string NoInterior, string Colonia, string Localidad, string Referencia, string Municipio, string Estado, string Pais, string CodigoPostal, string Telefono, string Correo, string PrecioPreferente, string CondicionPago, int DiasCredito, double LimiteCredito, string Vendedor, string Ruta, string Adicional1, string Adicional2, string Adicional3, string Adicional4, string Adicional5, string NumCtaPago, string MetodoDePago, string IdDescuento)
        {
            string Accion = "Modificar";
            string mensaje = this.ComprobarDatos(Codigo, NombreEmpresa, Rfc, RazonSocial, Calle, Municipio, Estado, Pais, CodigoPostal, Accion, Id);
            clsAccesoDatos datos = new clsAccesoDatos();
            if ((mensaje != ""))
            {
                return mensaje;
            }
            // DiasCredito and LimiteCredito are written unquoted as numbers, and FechaModificacion
            // is set from datos.FechaActual() on every save. The row is matched by the quoted Id.
            this.Instruccion = string.Concat(new object[] { "UPDATE ", Session["Rfc"], Session["Sucursal"], "Clientes SET Codigo = '", Texto(Codigo), "',NombreEmpresa = '", Texto(NombreEmpresa), "',Rfc = '", Texto(Rfc), "',RazonSocial = '", Texto(RazonSocial), "',Calle = '", Texto(Calle), "',NoExterior = '", Texto(NoExterior), "', NoInterior = '", Texto(NoInterior), "',Colonia = '", Texto(Colonia), "', Localidad = '", Texto(Localidad), "',Referencia = '", Texto(Referencia), "', Municipio = '", Texto(Municipio), "',Estado = '", Texto(Estado), "', Pais = '", Texto(Pais), "',CodigoPostal = '", Texto(CodigoPostal), "',Telefono = '", Texto(Telefono), "', Correo = '", Texto(Correo), "',PrecioPreferente = '", Texto(PrecioPreferente), "', CondicionPago = '", 
                Texto(CondicionPago), "',DiasCredito = ", DiasCredito, ", LimiteCredito = ", LimiteCredito, ",Vendedor = '", Texto(Vendedor), "', Ruta = '", Texto(Ruta), "', Adicional1 = '", Texto(Adicional1), "',Adicional2 = '", Texto(Adicional2), "', Adicional3 = '", Texto(Adicional3), "',Adicional4 = '", Texto(Adicional4), "', Adicional5 = '", Texto(Adicional5), "', NumCtaPago='", Texto(NumCtaPago), "',MetodoDePago = '", Texto(MetodoDePago), "', FechaModificacion = '", datos.FechaActual(), "',IdDescuento = '", Texto(IdDescuento), 
                "' WHERE Id = '", Texto(Id), "'"
             });
            try
            {
                datos.RegistroModificado(this.Instruccion, "clientes");
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
            return mensaje;
        }

        public string Agregar(string Codigo, string NombreEmpresa, string Rfc, string RazonSocial, string Calle, string NoExterior, string NoInterior, string Colonia, string Localidad, string Referencia, string Municipio, string Estado, string Pais, string CodigoPostal, string Telefono, string Correo, string PrecioPreferente, string CondicionPago, int DiasCredito, double LimiteCredito, string Vendedor, string Ruta, string Adicional1, string Adicional2, string Adicional3, string Adicional4, string Adicional5, string NumCtaPago, string MetodoDePago, string IdDescuento)
        {
            string Accion = "Agregar";
            // Id "0" only fills the parameter, since the duplicate check for adding does not use
            // it.
            string Id = "0";
            string mensaje = this.ComprobarDatos(Codigo, NombreEmpresa, Rfc, RazonSocial, Calle, Municipio, Estado, Pais, CodigoPostal, Accion, Id);
            clsAccesoDatos datos = new clsAccesoDatos();
            if ((mensaje != ""))
            {
                return mensaje;
            }
            // The column list and the VALUES list must stay in the same order, because values are
            // matched by position.
            this.Instruccion = string.Concat(new object[] { "INSERT INTO ", Session["Rfc"], Session["Sucursal"], "Clientes (Codigo, NombreEmpresa, Rfc, RazonSocial, Calle, NoExterior, NoInterior, Colonia, Localidad, Referencia, Municipio, Estado, Pais, CodigoPostal, Telefono, Correo, PrecioPreferente, CondicionPago, DiasCredito, LimiteCredito, Vendedor, Ruta,  Adicional1, Adicional2,  Adicional3, Adicional4, Adicional5, NumCtaPago, MetodoDePago, FechaModificacion,IdDescuento) VALUES ('", Texto(Codigo), "','", Texto(NombreEmpresa), "','", Texto(Rfc), "','", Texto(RazonSocial), "','", Texto(Calle), "','", Texto(NoExterior), "','", Texto(NoInterior), "','", Texto(Colonia), "','", Texto(Localidad), "','", Texto(Referencia), "','", 
                Texto(Municipio), "','", Texto(Estado), "','", Texto(Pais), "','", Texto(CodigoPostal), "','", Texto(Telefono), "','", Texto(Correo), "','", Texto(PrecioPreferente), "','", Texto(CondicionPago), "',", DiasCredito, ",", LimiteCredito, ",'", Texto(Vendedor), "','", Texto(Ruta), "','", Texto(Adicional1), "','", Texto(Adicional2), "','", Texto(Adicional3), "','", Texto(Adicional4), "','", Texto(Adicional5), "','", Texto(NumCtaPago), "','", Texto(MetodoDePago), "','", datos.FechaActual(), "','", Texto(IdDescuento), "')"
             });
            try
            {
                datos.RegistroModificado(this.Instruccion, "clientes");
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
            return mensaje;
        }

        public void Eliminar(string Id)
        {
            clsAccesoDatos datos = new clsAccesoDatos();
            // Removes the row by parameterized Id without checking whether it exists.
            this.Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "Clientes WHERE Id = @Id";
            try
            {
                datos.RegistroModificado(this.Instruccion, "clientes", new SqlParameter("@Id", Id));
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Returns the last statement with all single quotes stripped. It is only meaningful after
        /// another method on this instance has set Instruccion.
        /// </summary>
        public string ConsultaSQL()
        {
            return this.Instruccion.Replace("'", "");
        }

        /// <summary>
        /// Runs no validation and updates only the address, contact and payment fields. Codigo,
        /// NombreEmpresa, credit, seller and route fields stay as they were, and FechaModificacion
        /// is not touched.
        /// </summary>
        public void ActualizarCliente(string Id, string RazonSocial, string Rfc, string Calle, string Telefono, string NoExterior, string NoInterior, string CodigoPostal, string Colonia, string Localidad, string Pais, string Estado, string Municipio, string Referencia, string CondicionPago, string PrecioPreferente, string Correo, string NumCtaPago, string MetodoDePago)
        {
            clsAccesoDatos datos = new clsAccesoDatos();
            this.Instruccion = string.Concat(new object[] { "UPDATE ", Session["Rfc"], Session["Sucursal"], "Clientes SET Rfc='", Texto(Rfc), "',RazonSocial='", Texto(RazonSocial), "',Calle = '", Texto(Calle), "',NoExterior = '", Texto(NoExterior), "', NoInterior = '", Texto(NoInterior), "',Colonia = '", Texto(Colonia), "', Localidad = '", Texto(Localidad), "',Referencia = '", Texto(Referencia), "', Municipio = '", Texto(Municipio), "',Estado = '", Texto(Estado), "', Pais = '", Texto(Pais), "',CodigoPostal = '", Texto(CodigoPostal), "',Telefono = '", Texto(Telefono), "', Correo = '", Texto(Correo), "',PrecioPreferente = '", Texto(PrecioPreferente), "', CondicionPago = '", 
                Texto(CondicionPago), "',NumCtaPago = '", Texto(NumCtaPago), "', MetodoDePago = '", Texto(MetodoDePago), "' WHERE Id=@Id"
             });
            try
            {
                datos.RegistroModificado(this.Instruccion, "clientes", new SqlParameter("@Id", Id));
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Campos is the raw column list. Limite above zero adds TOP n, and no ORDER BY is applied,
        /// so which rows TOP picks is up to the database.
        /// </summary>
        public DataTable ListadoAutocompletar(string Campos, string Condicion, int Limite)
        {
            clsAccesoDatos datos = new clsAccesoDatos();
            if ((Limite > 0))
            {
                this.Instruccion = string.Concat(new object[] { "SELECT TOP ", Limite, " ", Campos, " FROM ", Session["Rfc"], Session["Sucursal"], "Clientes" });
            }
            else
            {
                this.Instruccion = string.Concat(new object[] { "SELECT ", Campos, " FROM ", Session["Rfc"], Session["Sucursal"], "Clientes" });
            }
            if ((Condicion != ""))
            {
                this.Instruccion = this.Instruccion + " WHERE " + Condicion;
            }
            try
            {
                return datos.RegistroConsultado(this.Instruccion);
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        public DataTable ListarId(string Condicion, int Limite)
        {
            clsAccesoDatos datos = new clsAccesoDatos();
            // Same filter, ordering and limit handling as Listar, but only Id and NombreEmpresa
            // are returned.
            this.Instruccion = "SELECT Id, NombreEmpresa FROM " + Session["Rfc"] + Session["Sucursal"] + "Clientes";
            if ((Condicion != ""))
            {
                this.Instruccion += " WHERE " + Condicion;
            }
            this.Instruccion += " ORDER BY Id DESC ";
            if ((Limite > 0))
            {
                this.Instruccion = this.Instruccion + " LIMIT " + Limite;
            }
            try
            {
                return datos.RegistroConsultado(this.Instruccion);
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Wraps every Id in commas, so Ids 7 and 3 give ",7,,3,". A search for ",7," therefore
        /// cannot match 17. No rows give an empty string.
        /// </summary>
        public string ListaId(string Condicion)
        {
            string lista = "";
            DataTable clientes = this.ListarId(Condicion, 0);
            for (int i = 0; (i < clientes.Rows.Count); i++)
            {
                lista = lista + "," + clientes.Rows[i]["Id"].ToString() + ",";
            }
            return lista;
        }

        /// <summary>
        /// Tries the number after the first dot of Buscar as an Id, and also matches Buscar exactly
        /// against NombreEmpresa or RazonSocial. Only the first matching row is returned, or null
        /// if none match.
        /// </summary>
        public void SeleccionarCliente(string Buscar, out DataRow Datos, out string IdCliente)
        {
            string error;
            clsAccesoDatos datos = new clsAccesoDatos();
            DataTable table;
            // The parse error is ignored. A failed parse yields Id "0", and the name comparisons
            // still run.
            this.ObtenerId(out error, out IdCliente, Buscar);
            // The table name here is the literal text [Tabla]clientes rather than one built from
            // Session.
            this.Instruccion = "SELECT * FROM [Tabla]clientes WHERE Id=@IdCliente OR NombreEmpresa=@Buscar OR RazonSocial=@Buscar";
            if ((table = datos.RegistroConsultado(this.Instruccion, new SqlParameter("@IdCliente", IdCliente), new SqlParameter("@Buscar", Buscar))).Rows.Count > 0)
            {
                Datos = table.Rows[0];
            }
            else
            {
                Datos = null;
            }
        }

        /// <summary>
        /// Splits on dots and takes the second piece, so "Acme.25" gives "25" and "Acme.25.x" also
        /// gives "25". "Acme" throws on the missing piece, the message goes to Error, and the Id
        /// falls back to "0". "Acme." yields an empty piece, which also becomes "0".
        /// </summary>
        public void ObtenerId(out string Error, out string IdCliente, string CadenaTexto)
        {
            IdCliente = "";
            Error = "";
            try
            {
                // A null CadenaTexto throws here as well and ends the same way, with Error set and
                // IdCliente "0".
                string[] partes = CadenaTexto.Split(new char[] { '.' });
                IdCliente = partes[1];
            }
            catch (Exception exception)
            {
                Error = exception.Message;
            }
            if ((IdCliente == ""))
            {
                IdCliente = "0";
            }
        }
    }
}

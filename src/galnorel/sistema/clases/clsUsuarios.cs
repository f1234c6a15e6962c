/*
 * Validates and stores user accounts and their permission flags in the Usuarios table through
 * clsAccesoDatosGeneral, with no session-based table prefix. Agregar and Modificar first pass the
 * user name and passwords through ComprobarDatos. It returns "" when the data may be saved and an
 * error message when not. It returns the sentinel "Usuario con permisos" when both passwords are
 * blank and the session user holds the UsuariosModificar permission. Modificar turns that sentinel
 * into a save that keeps the stored password, while Agregar returns it like any other message and
 * inserts nothing. Each statement is kept in the shared Instruccion field that ConsultaSQL reads
 * back.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using ThoughtWorks.QRCode.Codec;
namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Derives from Page for access to Session, which supplies the Rfc for the company lookup and
    /// the user and company for the permission check.
    /// </summary>
    public class clsUsuarios : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the statement last built by Listar, Seleccionar or Eliminar, or by Modificar or
        /// Agregar when validation passed. ComprobarDatos never sets it.
        /// </summary>
        private string Instruccion;
        //Método que escapa un valor de texto para usarlo dentro de comillas en la consulta
        private static string Escapar(string Valor)
        {
            // Null is returned as is and concatenates as an empty literal ''.
            if (Valor == null) return Valor;
            // Only single quotes are doubled, so O'Neil becomes O''Neil. Backslashes pass through
            // unchanged, unlike the Escapar in clsFormatoImpresion.
            return Valor.Replace("'", "''");
        }
        //Método que verifica si los datos son correctos
        public string ComprobarDatos(string Usuario, string Contrasena, string ConfirmarContrasena, string Accion, string IdEmpresa, string Id)
        {
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            clsEmpresas Empresas = new clsEmpresas();
            DataTable Datos = new DataTable();
            // Both passwords blank means no new password is given. Whether that is accepted
            // depends on the session user's UsuariosModificar permission, not on the user being
            // saved.
            if (Contrasena == "" && ConfirmarContrasena == "")
            {
                clsAutorizacion Autorizacion = new clsAutorizacion();
                // Session["Usuario"] and Session["IdEmpresa"] must be set, since ToString on a
                // missing entry throws NullReferenceException.
                String Permiso = Autorizacion.ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "UsuariosModificar");
                // Modificar compares this sentinel text literally, so the two strings must stay
                // identical.
                if (Permiso == "1") return "Usuario con permisos";
                else return "Falta la contraseña.";
            }
            else
            {

                // Checks run in order and the first failure wins. A blank Usuario is reported
                // before a blank Contrasena. A blank Contrasena can only reach this branch when
                // ConfirmarContrasena is not blank.
                if (Usuario == "") return "Los campos marcados con * son obligatorios.";
                else if (Contrasena == "") return "Falta la Contraseña.";
                else if (Contrasena != ConfirmarContrasena) return "Las Contraseñas no coinciden.";
                else
                {

                    string Dato, Error;
                    // Looks up the company rows for the session Rfc, and the name checks below run
                    // once per row found. With no matching company the loop is skipped and "" is
                    // returned without checking names.
                    Datos = AccesoDatosGeneral.RegistroConsultado(out Error, "SELECT Id FROM Empresas WHERE Rfc = '" + Escapar(Convert.ToString(Session["Rfc"])) + "'");
                    for (int i = 0; i < Datos.Rows.Count; i++)
                    {
                        if (Accion == "Agregar")
                        {
                            // Any result other than the text "Error" is treated as an existing
                            // user with that name. The query has no company filter, so every row
                            // in usuarios counts.
                            Dato = AccesoDatosGeneral.DatoTablas(out Error, "SELECT Usuario FROM usuarios WHERE Usuario='" + Escapar(Usuario) + "'");
                            if (Dato != "Error") return "Este nombre de usuario ya fue registrado previamente.";
                        }
                        if (Accion == "Modificar")
                        {
                            // The user's own row is excluded through Id <>, so keeping one's
                            // current name is not reported as a duplicate.
                            Dato = AccesoDatosGeneral.DatoTablas(out Error, "SELECT Usuario FROM usuarios WHERE Usuario='" + Escapar(Usuario) + "' AND Id <> '" + Escapar(Id) + "'");
                            if (Dato != "Error") return "Este nombre de usuario ya fue registrado previamente1.";
                        }
                    }
                    // An empty string tells Agregar and Modificar the data may be saved.
                    return "";
                }
            }


        }
        //Método para listar datos
        public DataTable Listar(string Condicion, int Limite)
        {
            

            // clsAccesoDatos is used only to read the configured column list, and the query itself
            // runs through clsAccesoDatosGeneral.
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            // The CamposListadoUsuarios text is inserted right after SELECT Id, so it must be
            // empty or start with a comma. For example, ", Usuario, Nombre" gives SELECT Id ,
            // Usuario, Nombre FROM Usuarios.
            Instruccion = AccesoDatos.DatoConfiguracion("CamposListadoUsuarios");
            Instruccion = "SELECT Id " + Instruccion + " FROM Usuarios";
            // Condicion is raw SQL placed after WHERE, and an empty string skips it. A Limite
            // above zero adds LIMIT after the highest-Id-first ORDER BY.
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion += " ORDER BY Id DESC ";
            if(Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            
            
            try
            {
                String Error;
                // The out Error from the data layer is not examined, and only exceptions reach the
                // catch.
                return AccesoDatosGeneral.RegistroConsultado(out Error, Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para seleccionar un registro
        public DataTable Seleccionar(string Id)
        {
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            // Returns every column of the user whose Id matches the @Id parameter.
            Instruccion = "SELECT * FROM Usuarios WHERE Id = @Id";            
            try
            {
                String Error;
                return AccesoDatosGeneral.RegistroConsultado(out Error, Instruccion, new SqlParameter("@Id", Id));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para modificar registros
        public string Modificar(
            string Id,
            string IdEmpresa,
            string Usuario,
            string Nombre,
            string Correo,
            string Contrasena,
            string ConfirmarContrasena,
            string Calle,
            string NoExterior,
            string NoInterior,
            string Colonia,
            string Localidad,
            string Referencia,
            string Municipio,
            string Estado,
            string Pais,
            string CodigoPostal,
            string Telefono,
            int ConfiguracionesConsultar,
            int ConfiguracionesModificar,
            int ClientesCrear,
            int ClientesConsultar,
            int ClientesModificar,
            int ClientesEliminar,
            int ProveedoresCrear,
            int ProveedoresConsultar,
            int ProveedoresModificar,
            int ProveedoresEliminar,
            int ArticulosCrear,
            int ArticulosConsultar,
            int ArticulosModificar,
            int ArticulosEliminar,
            int PedidosCrear,
            int PedidosConsultar,
            int PedidosModificar,
            int PedidosCancelar,
            int CotizacionesCrear,
            int CotizacionesConsultar,
            int CotizacionesModificar,
            int CotizacionesCancelar,
            int VentasCrear,
            int VentasConsultar,
            int VentasModificar,
            int VentasCancelar,
            int FacturasCrear,
            int FacturasConsultar,
            int FacturasCancelar,
            int CreditosCrear,
            int CreditosConsultar,
            int CreditosCancelar,
            int DevolucionesCrear,
            int DevolucionesConsultar,
            int DevolucionesCancelar,
            int CobrosCrear,
            int CobrosConsultar,
            int CobrosCancelar,
            int ComprasCrear,
            int ComprasConsultar,
            int ComprasModificar,
            int ComprasCancelar,
            int RechazosCrear,
            int RechazosConsultar,
            int RechazosCancelar,
            int ReportesConsultar,
            int PagosCrear,
            int PagosConsultar,
            int PagosCancelar,
            int Activo,
            int UsuariosCrear,
            int UsuariosConsultar,
            int UsuariosModificar,
            int UsuariosEliminar,
            int EmpresasModificar,
            int EntradasCrear,
            int EntradasConsultar,
            int SalidasCrear,
            int SalidasConsultar,
            int DescuentoModificar,
            int CrearCaja
            )
        {
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            string Accion = "Modificar";
            // Validation runs before anything is written. Any message other than "" or the
            // sentinel is returned unchanged, and no update happens.
            string resultado = ComprobarDatos(Usuario, Contrasena, ConfirmarContrasena, Accion, IdEmpresa, Id);

            string Error;
            if(resultado == "Usuario con permisos")
            {
                // With blank passwords and the permission granted, the stored password is read
                // back by Id so the UPDATE below writes the same value instead of blanking it.
                // resultado is then cleared so the save goes ahead.
                Contrasena = AccesoDatosGeneral.DatoTablas(out Error, "SELECT Contrasena FROM usuarios WHERE id=@Id", new SqlParameter("@Id", Id));
                resultado = "";
            }
            if (resultado == "")
            {

                // Text fields are escaped quoted literals, while the permission flags are ints
                // written as bare numbers. The DescuentoModificar argument is stored in the
                // DescuentoVentasModificar column, and Id is matched as a quoted literal.
                Instruccion = "UPDATE Usuarios SET " +
                    "IdEmpresa = '" + Escapar(IdEmpresa) + "'," +
                    "Usuario = '" + Escapar(Usuario) + "'," +
                    "Nombre = '" + Escapar(Nombre) + "'," +
                    "Correo = '" + Escapar(Correo) + "'," +
                    "Contrasena = '" + Escapar(Contrasena) + "'," +
                    "Calle = '" + Escapar(Calle) + "'," +
                    "NoExterior = '" + Escapar(NoExterior) + "'," +
                    "NoInterior = '" + Escapar(NoInterior) + "'," +
                    "Colonia = '" + Escapar(Colonia) + "'," +
                    "Localidad = '" + Escapar(Localidad) + "'," +
                    "Referencia = '" + Escapar(Referencia) + "'," +
                    "Municipio = '" + Escapar(Municipio) + "'," +
                    "Estado = '" + Escapar(Estado) + "'," +
                    "Pais = '" + Escapar(Pais) + "'," +
                    "CodigoPostal = '" + Escapar(CodigoPostal) + "'," +
                    "Telefono = '" + Escapar(Telefono) + "'," +
                    "ConfiguracionesConsultar = " + ConfiguracionesConsultar + "," +
                    "ConfiguracionesModificar = " + ConfiguracionesModificar + "," +
                    "ClientesCrear = " + ClientesCrear + "," +
                    "ClientesConsultar = " + ClientesConsultar + "," +
                    "ClientesModificar = " + ClientesModificar + "," +
                    "ClientesEliminar = " + ClientesEliminar + "," +
                    "ProveedoresCrear = " + ProveedoresCrear + "," +
                    "ProveedoresConsultar =" + ProveedoresConsultar + "," +
                    "ProveedoresModificar = " + ProveedoresModificar + "," +
                    "ProveedoresEliminar = " + ProveedoresEliminar + "," +
                    "ArticulosCrear = " + ArticulosCrear + "," +
                    "ArticulosConsultar = " + ArticulosConsultar + "," +
                    "ArticulosModificar = " + ArticulosModificar + "," +
                    "ArticulosEliminar = " + ArticulosEliminar + "," +
                    "PedidosCrear = " + PedidosCrear + "," +
                    "PedidosConsultar = " + PedidosConsultar + "," +
                    "PedidosModificar = " + PedidosModificar + "," +
                    "PedidosCancelar = " + PedidosCancelar + "," +
                    "CotizacionesCrear = " + CotizacionesCrear + "," +
                    "CotizacionesConsultar = " + CotizacionesConsultar + "," +
                    "CotizacionesModificar = " + CotizacionesModificar + "," +
                    "CotizacionesCancelar = " + CotizacionesCancelar + "," +
                    "VentasCrear = " + VentasCrear + "," +
                    "VentasConsultar = " + VentasConsultar + "," +
                    "VentasModificar =" + VentasModificar + "," +
                    "VentasCancelar = " + VentasCancelar + "," +
                    "FacturasCrear = " + FacturasCrear + "," +
                    "FacturasConsultar = " + FacturasConsultar + "," +
                    "FacturasCancelar = " + FacturasCancelar + "," +
                    "CreditosCrear = " + CreditosCrear + "," +
                    "CreditosConsultar = " + CreditosConsultar + "," +
                    "CreditosCancelar = " + CreditosCancelar + "," +
                    "DevolucionesCrear = " + DevolucionesCrear + "," +
                    "DevolucionesConsultar = " + DevolucionesConsultar + "," +
                    "DevolucionesCancelar = " + DevolucionesCancelar + "," +
                    "CobrosCrear = " + CobrosCrear + "," +
                    "CobrosConsultar = " + CobrosConsultar + "," +
                    "CobrosCancelar = " + CobrosCancelar + "," +
                    "ComprasCrear = " + ComprasCrear + "," +
                    "ComprasConsultar = " + ComprasConsultar + "," +
                    "ComprasModificar =" + ComprasModificar + "," +
                    "ComprasCancelar = " + ComprasCancelar + "," +
                    "RechazosCrear = " + RechazosCrear + "," +
                    "RechazosConsultar = " + RechazosConsultar + "," +
                    "RechazosCancelar = " + RechazosCancelar + "," +
                    "ReportesConsultar = " + ReportesConsultar + "," +
                    "PagosCrear = " + PagosCrear + "," +
                    "PagosConsultar = " + PagosConsultar + "," +
                    "PagosCancelar = " + PagosCancelar + "," +
                    "Activo = " + Activo + "," +
                    "UsuariosCrear = " + UsuariosCrear + "," +
                    "UsuariosConsultar = " + UsuariosConsultar + "," +
                    "UsuariosModificar = " + UsuariosModificar + "," +
                    "UsuariosEliminar = " + UsuariosEliminar + "," +
                    "EmpresasModificar = " + EmpresasModificar + "," +
                    "EntradasCrear = " + EntradasCrear + "," +
                    "EntradasConsultar = " + EntradasConsultar + "," +
                    "SalidasCrear = " + SalidasCrear + "," +
                    "SalidasConsultar = " + SalidasConsultar + "," +
                    "DescuentoVentasModificar = " + DescuentoModificar + " " +
                    ", CrearCaja = " + CrearCaja + " " +
                    "WHERE Id = '" + Escapar(Id) + "'";
                try
                {
                    // The out Error is not examined here, so only an exception stops the method
                    // from reporting success.
                    AccesoDatosGeneral.RegistroModificado(out Error, Instruccion, "usuarios");
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
                finally { }
                // resultado is "" at this point, so a successful save is reported as an empty
                // string.
                return resultado;
            }
            else return resultado;
        }
        //Método para crear nuevo registros
        public string Agregar(
            string IdEmpresa,
            string Usuario,
            string Nombre,
            string Correo,
            string Contrasena,
            string ConfirmarContrasena,
            string Calle,
            string NoExterior,
            string NoInterior,
            string Colonia,
            string Localidad,
            string Referencia,
            string Municipio,
            string Estado,
            string Pais,
            string CodigoPostal,
            string Telefono,
            int ConfiguracionesConsultar,
            int ConfiguracionesModificar,
            int ClientesCrear,
            int ClientesConsultar,
            int ClientesModificar,
            int ClientesEliminar,
            int ProveedoresCrear,
            int ProveedoresConsultar,
            int ProveedoresModificar,
            int ProveedoresEliminar,
            int ArticulosCrear,
            int ArticulosConsultar,
            int ArticulosModificar,
            int ArticulosEliminar,
            int PedidosCrear,
            int PedidosConsultar,
            int PedidosModificar,
            int PedidosCancelar,
            int CotizacionesCrear,
            int CotizacionesConsultar,
            int CotizacionesModificar,
            int CotizacionesCancelar,
            int VentasCrear,
            int VentasConsultar,
            int VentasModificar,
            int VentasCancelar,
            int FacturasCrear,
            int FacturasConsultar,
            int FacturasCancelar,
            int CreditosCrear,
            int CreditosConsultar,
            int CreditosCancelar,
            int DevolucionesCrear,
            int DevolucionesConsultar,
            int DevolucionesCancelar,
            int CobrosCrear,
            int CobrosConsultar,
            int CobrosCancelar,
            int ComprasCrear,
            int ComprasConsultar,
            int ComprasModificar,
            int ComprasCancelar,
            int RechazosCrear,
            int RechazosConsultar,
            int RechazosCancelar,
            int PagosCrear,
            int PagosConsultar,
            int PagosCancelar,
            int ReportesConsultar,
            int Activo,
            int UsuariosCrear,
            int UsuariosConsultar,
            int UsuariosModificar,
            int UsuariosEliminar,
            int EmpresasModificar,
            int EntradasCrear,
            int EntradasConsultar,
            int SalidasCrear,
            int SalidasConsultar,
            int DescuentosModificar,
            int CrearCaja
            )
        {
            // Id "0" only feeds the Modificar branch of ComprobarDatos and plays no part in
            // Agregar's duplicate check.
            string Accion = "Agregar", Id = "0";
            // With both passwords blank this returns either "Usuario con permisos" or "Falta la
            // contraseña.". Neither is "", so no user is created without a password.
            string resultado = ComprobarDatos(Usuario, Contrasena, ConfirmarContrasena, Accion, IdEmpresa, Id);
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            string Error; 

            if (resultado == "")
            {
                // The column list and the VALUES list are positional and must stay aligned. Here
                // the three Pagos flags come before ReportesConsultar, matching this method's
                // parameters, while Modificar takes ReportesConsultar first, so callers must pass
                // arguments in each method's own order. IdEmpresa is the only value sent as a
                // parameter, and Id is left out so the database assigns it.
                Instruccion = "INSERT INTO Usuarios (IdEmpresa, Usuario, Nombre, Correo, Contrasena, Calle, NoExterior,NoInterior, Colonia, Localidad, Referencia, Municipio,  Estado, Pais, CodigoPostal, Telefono," +
                    "ConfiguracionesConsultar, ConfiguracionesModificar, ClientesCrear, ClientesConsultar, ClientesModificar, ClientesEliminar, ProveedoresCrear, ProveedoresConsultar, ProveedoresModificar," +
                    "ProveedoresEliminar, ArticulosCrear, ArticulosConsultar, ArticulosModificar, ArticulosEliminar, PedidosCrear, PedidosConsultar, PedidosModificar, PedidosCancelar, CotizacionesCrear, " +
                    "CotizacionesConsultar, CotizacionesModificar, CotizacionesCancelar, VentasCrear, VentasConsultar, VentasModificar, VentasCancelar, FacturasCrear, FacturasConsultar," +
                    "FacturasCancelar, CreditosCrear, CreditosConsultar, CreditosCancelar, DevolucionesCrear, DevolucionesConsultar,  DevolucionesCancelar, CobrosCrear,  CobrosConsultar,  CobrosCancelar, " +
                    "ComprasCrear, ComprasConsultar, ComprasModificar, ComprasCancelar, RechazosCrear, RechazosConsultar, RechazosCancelar, PagosCrear, PagosConsultar, PagosCancelar, ReportesConsultar," +
                    "Activo, UsuariosCrear, UsuariosConsultar, UsuariosModificar, UsuariosEliminar, EmpresasModificar, EntradasCrear, EntradasConsultar, SalidasCrear, SalidasConsultar," +
                    "DescuentoVentasModificar, CrearCaja) " +
                    "VALUES (@IdEmpresa,'" + Escapar(Usuario) + "','" + Escapar(Nombre) + "','" + Escapar(Correo) + "','" + Escapar(Contrasena) + "','" + Escapar(Calle) + "','" + Escapar(NoExterior) + "','" + Escapar(NoInterior) + "','" + Escapar(Colonia) + "','" + Escapar(Localidad) + "','" +
                    Escapar(Referencia) + "','" + Escapar(Municipio) + "','" + Escapar(Estado) + "','" + Escapar(Pais) + "','" + Escapar(CodigoPostal) + "','" + Escapar(Telefono) + "'," + ConfiguracionesConsultar + "," + ConfiguracionesModificar + "," + ClientesCrear + "," +
                    ClientesConsultar + "," + ClientesModificar + "," + ClientesEliminar + "," + ProveedoresCrear + "," + ProveedoresConsultar + "," + ProveedoresModificar + "," + ProveedoresEliminar + "," + ArticulosCrear + "," +
                    ArticulosConsultar + "," +ArticulosModificar + "," + ArticulosEliminar + "," + PedidosCrear + "," + PedidosConsultar + "," + PedidosModificar + "," + PedidosCancelar + "," + CotizacionesCrear + "," +CotizacionesConsultar + "," +
                    CotizacionesModificar + "," + CotizacionesCancelar + "," + VentasCrear + "," + VentasConsultar + "," + VentasModificar + "," + VentasCancelar + "," + FacturasCrear + "," + FacturasConsultar + "," +
                    FacturasCancelar + "," + CreditosCrear + "," + CreditosConsultar + "," + CreditosCancelar + "," + DevolucionesCrear + "," + DevolucionesConsultar + "," + DevolucionesCancelar + "," + CobrosCrear + "," +  CobrosConsultar + "," +  
                    CobrosCancelar + "," + ComprasCrear + "," + ComprasConsultar + "," + ComprasModificar + "," + ComprasCancelar + "," + RechazosCrear + "," + RechazosConsultar + "," + RechazosCancelar + "," + PagosCrear + "," + PagosConsultar + "," + PagosCancelar + "," + ReportesConsultar + "," +
                    Activo +  "," + UsuariosCrear + "," + UsuariosConsultar + "," + UsuariosModificar + "," + UsuariosEliminar + "," + EmpresasModificar + "," + EntradasCrear + "," + EntradasConsultar + "," + SalidasCrear + "," + SalidasConsultar + "," +
                    DescuentosModificar + "," + CrearCaja + ")";
                try
                {
                    // The @IdEmpresa parameter passed here fills the first VALUES slot.
                    AccesoDatosGeneral.RegistroModificado(out Error, Instruccion, "usuarios", new SqlParameter("@IdEmpresa", IdEmpresa));

                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
                finally { }
                // Reached only after a successful insert, so resultado is "" here.
                return resultado;
            }
            else return resultado;
        }
        //Método para eliminar registros
        public void Eliminar(string Id)
        {
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            // Removes the user row whose Id matches the @Id parameter.
            Instruccion = "DELETE FROM Usuarios WHERE Id = @Id";
            try
            {
                String Error;
                AccesoDatosGeneral.RegistroModificado(out Error, Instruccion, "usuarios", new SqlParameter("@Id", Id));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally { }
        }
        //Método para dar efecto a las busquedas
        public string ConsultaSQL()
        {
            // Returns the last built statement with every single quote removed. It throws
            // NullReferenceException if no statement has been built yet, for instance when a fresh
            // instance's Modificar or Agregar call was rejected by ComprobarDatos.
            return Instruccion.Replace("'", "");
        }
    }
}

using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;


/// <summary>
/// Clase para accesar a los datos y controlar todas las transaciones de las tablas del sistema
/// </summary>

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Deriving from Page gives this class Session and User from the current request. Every query
    /// method depends on the session values Rfc, Sucursal and NombreBD.
    /// </summary>
    public class clsAccesoDatos : System.Web.UI.Page
    {
        /// <summary>
        /// Ejecuta la instruccion SQL y retorna una tabla
        /// </summary>
        /// <param name="InstruccionSQL">Instruccion SQL a ejecutar en el motor de base de datos</param>
        /// <returns>Resultado de la instruccion es retornada como una tabla</returns>
        public DataTable RegistroConsultado(string InstruccionSQL, params SqlParameter[] Parametros)
        {
            // "[Tabla]" becomes Rfc followed by Sucursal, e.g. "ABC" and "01" give "ABC01". If
            // either value is missing, the session is refilled from the signed-in user and this
            // statement runs with "[Tabla]" left as written.
            try { InstruccionSQL = InstruccionSQL.Replace("[Tabla]", Session["Rfc"].ToString() + Session["Sucursal"].ToString()); }
            catch { LlenarSession(""); }

            SqlConnection ConexionBD = new SqlConnection(this.ConexionBD());
            SqlCommand MiComando = new SqlCommand(InstruccionSQL, ConexionBD);
            MiComando.CommandType = CommandType.Text;            
            // A SqlParameter already held by one command's collection is rejected by another. The
            // same parameter objects therefore cannot be passed to a second call.
            MiComando.Parameters.AddRange(Parametros);
            try
            {
                // Fill opens and closes the connection itself, which is why no Open call comes
                // first.
                SqlDataAdapter MiAdapatador = new SqlDataAdapter(MiComando);
                DataTable RegistroResultante = new DataTable();
                MiAdapatador.Fill(RegistroResultante);
                return RegistroResultante;
            }
            catch (Exception ex)
            {
                // Only the message survives. Callers get a plain Exception, so catching
                // SqlException or reading the original stack trace will not work.
                throw new Exception(ex.Message);
            }
            finally
            {
                ConexionBD.Close();
                ConexionBD.Dispose();
                MiComando.Dispose();
            }
        }

        /// <summary>
        /// Ejecuta la instruccion SQL que realice modificaciones a los registros de una tabla y opcionalmente retorna el ID del registro agregado o modificado
        /// </summary>
        /// <param name="InstruccionSQL">Instruccion SQL a ejecutar en el motor de base de datos</param>
        /// <param name="Tabla">Nombre de la tabla donde fue afectado el registro</param>
        /// <returns>Resultado de la instruccion. Si se indico el nombre de la tabla el valor de la llave primaria es devuelto, de lo contrario una cadena vacia</returns>
        public string RegistroModificado(string InstruccionSQL, string Tabla="", params SqlParameter[] Parametros)
        {
            try { InstruccionSQL = InstruccionSQL.Replace("[Tabla]", Session["Rfc"].ToString() + Session["Sucursal"].ToString()); }
            catch { LlenarSession(""); }

            SqlConnection ConexionBD = new SqlConnection(this.ConexionBD());
            SqlCommand MiComando = new SqlCommand(InstruccionSQL, ConexionBD);
            MiComando.CommandType = CommandType.Text;
            MiComando.Parameters.AddRange(Parametros);
            try
            {
                // The connection is opened explicitly because ExecuteNonQuery does not open it,
                // and the identity query must run on this same open connection.
                ConexionBD.Open();
                MiComando.ExecuteNonQuery();
                // Only whether Tabla is empty matters. Its text is replaced by @@IDENTITY, the
                // last identity generated on this connection in any table, including by triggers.
                // When none was generated, the result is DBNull and "" is returned.
                if (Tabla != "")
                    Tabla = new SqlCommand("SELECT @@IDENTITY", ConexionBD).ExecuteScalar().ToString();
                return Tabla;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                ConexionBD.Close();
                ConexionBD.Dispose();
                MiComando.Dispose();
            }
        }

        /// <summary>
        /// Ejecuta la instruccion SQL y retorna una tabla
        /// </summary>
        /// <param name="InstruccionSQL">Instruccion SQL a ejecutar en el motor de base de datos</param>
        /// <returns>Resultado de la instruccion es retornada como una tabla</returns>
        public DataTable RegistroConsultado2(string InstruccionSQL)
        {
            try { InstruccionSQL = InstruccionSQL.Replace("[Tabla]", Session["Rfc"].ToString() + Session["Sucursal"].ToString()); }
            catch { LlenarSession(""); }

            // This method uses a fixed connection string, so Session["NombreBD"] does not choose
            // the database here, and no parameters are accepted.
            SqlConnection ConexionBD = new SqlConnection("Data Source=db.example;Initial Catalog=AppDb;User ID=<usuario>;Password=<contrasena>");
            SqlCommand MiComando = new SqlCommand(InstruccionSQL, ConexionBD);
            MiComando.CommandType = CommandType.Text;            
            try
            {
                SqlDataAdapter MiAdapatador = new SqlDataAdapter(MiComando);
                DataTable RegistroResultante = new DataTable();
                MiAdapatador.Fill(RegistroResultante);
                return RegistroResultante;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                ConexionBD.Close();
                ConexionBD.Dispose();
                MiComando.Dispose();
            }
        }

        /// <summary>
        /// Ejecuta la instruccion SQL que realice modificaciones a los registros de una tabla y opcionalmente retorna el ID del registro agregado o modificado
        /// </summary>
        /// <param name="InstruccionSQL">Instruccion SQL a ejecutar en el motor de base de datos</param>
        /// <param name="Tabla">Nombre de la tabla donde fue afectado el registro</param>
        /// <returns>Resultado de la instruccion. Si se indico el nombre de la tabla el valor de la llave primaria es devuelto, de lo contrario una cadena vacia</returns>
        public string RegistroModificado2(string InstruccionSQL, string Tabla="")
        {
            try { InstruccionSQL = InstruccionSQL.Replace("[Tabla]", Session["Rfc"].ToString() + Session["Sucursal"].ToString()); }
            catch { LlenarSession(""); }

            SqlConnection ConexionBD = new SqlConnection("Data Source=db.example;Initial Catalog=AppDb;User ID=<usuario>;Password=<contrasena>");
            SqlCommand MiComando = new SqlCommand(InstruccionSQL, ConexionBD);
            MiComando.CommandType = CommandType.Text;
            try
            {
                ConexionBD.Open();
                MiComando.ExecuteNonQuery();
                if (Tabla != "")
                    Tabla = new SqlCommand("SELECT @@IDENTITY", ConexionBD).ExecuteScalar().ToString();
                return Tabla;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                ConexionBD.Close();
                ConexionBD.Dispose();
                MiComando.Dispose();
            }
        }

        /// <summary>
        /// Ejecuta una instruccion sql para actualizar informacion en la base de datos
        /// </summary>
        /// <param name="InstruccionSQL">Instruccion SQL a ejecutar en el motor de base de datos</param>
        /// <param name="Datos">Objeto que contiene la información a actualizar</param>
        /// <returns>true si la instruccion fue ejecutada</returns>
        public Boolean InsertarArchivo(string InstruccionSQL, byte[] Datos, params SqlParameter[] Parametros)
        {
            try { InstruccionSQL = InstruccionSQL.Replace("[Tabla]", Session["Rfc"].ToString() + Session["Sucursal"].ToString()); }
            catch { LlenarSession(""); }

            SqlConnection ConexionBD = new SqlConnection(this.ConexionBD());
            SqlCommand MiComando = new SqlCommand(InstruccionSQL, ConexionBD);
            MiComando.CommandType = CommandType.Text;            
            try
            {
                ConexionBD.Open();
                // The statement refers to the bytes as @Datos. A null array leaves the parameter
                // without a value, and the statement fails instead of storing NULL.
                MiComando.Parameters.AddWithValue("Datos", Datos);
                MiComando.Parameters.AddRange(Parametros);

                MiComando.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                ConexionBD.Close();
                ConexionBD.Dispose();
                MiComando.Dispose();
            }
        }

        /// <summary>
        /// Obtiene el valor de configuracion a partir de el nombre del campo
        /// </summary>
        /// <param name="Campo">Nombre del campo del que queremos el valor</param>
        /// <returns>Valor del campo indicado</returns>
        public string DatoConfiguracion(string Campo)
        {
            string InstruccionSQL = "";
            // Unlike the other methods, missing session values here concatenate as empty text
            // instead of throwing. The table name ends in "configuraciones".
            try { InstruccionSQL = "SELECT Valor FROM " + Session["Rfc"] + Session["Sucursal"] + "configuraciones WHERE Dato='" + EscaparComillas(Campo) + "'"; }
            catch{ LlenarSession(""); }

            SqlConnection ConexionBD = new SqlConnection(this.ConexionBD());
            SqlCommand MiComando = new SqlCommand(InstruccionSQL, ConexionBD);
            MiComando.CommandType = CommandType.Text;
            try
            {
                SqlDataAdapter MiAdapatador = new SqlDataAdapter(MiComando);
                DataTable RegistroResultante = new DataTable();

                MiAdapatador.Fill(RegistroResultante);

                // An empty string means the key is missing, its value is NULL or empty, or the
                // query failed. Callers cannot tell these cases apart.
                return RegistroResultante.Rows[0]["Valor"].ToString();
            }
            catch
            {
                return "";
            }
            finally
            {
                ConexionBD.Close();
                ConexionBD.Dispose();
                MiComando.Dispose();
            }
        }

        /// <summary>
        /// Retorna el primer dato del resultado de una instruccion SQL
        /// </summary>
        /// <param name="InstruccionSQL">Instruccion SQL a ejecutar en el motor de base de datos</param>
        /// <returns>Valor de la primera columna del primer registro, o "Error" si no hubo resultado</returns>
        public string DatoTablas(string InstruccionSQL, params SqlParameter[] Parametros)
        {
            try { InstruccionSQL = InstruccionSQL.Replace("[Tabla]", Session["Rfc"].ToString() + Session["Sucursal"].ToString()); }
            catch { LlenarSession(""); }

            SqlConnection ConexionBD = new SqlConnection(this.ConexionBD());
            SqlCommand MiComando = new SqlCommand(InstruccionSQL, ConexionBD);
            MiComando.CommandType = CommandType.Text;
            MiComando.Parameters.AddRange(Parametros);
            try
            {
                SqlDataAdapter MiAdapatador = new SqlDataAdapter(MiComando);
                DataTable RegistroResultante = new DataTable();
                MiAdapatador.Fill(RegistroResultante);
                // "Error" comes back for no rows or any failure, so a stored value of "Error"
                // looks like a failure. A NULL first cell gives "".
                return RegistroResultante.Rows[0][0].ToString();
            }
            catch
            {
                return "Error";
            }
            finally
            {
                ConexionBD.Close();
                ConexionBD.Dispose();
                MiComando.Dispose();
            }
        }

        /// <summary>
        /// Ajusta los decimales dependiendo del tipo de decimales a usar
        /// </summary>
        /// <param name="Numero">El numero a ser formateado a la configuracion</param>
        /// <returns>Cadena expresada el numero ya formateado </returns>
        public string Formato(double Numero, string Tipo)
        {
            string NumeroFormato = "";
            if (Tipo == "Moneda")
            {
                // Rounds to two decimals using the current culture's separator, e.g. 3.456 becomes
                // "3.46". An unknown Tipo is formatted the same way.
                NumeroFormato = string.Format("{0:0.00}", Numero);
            }else if(Tipo=="Cantidad")
            {
                NumeroFormato = string.Format("{0:0}", Numero);
            }
            else if (Tipo =="Porcentaje")
            {
                NumeroFormato = string.Format("{0:0.0}", Numero);
            }
            else
            {
                NumeroFormato = string.Format("{0:0.00}", Numero);
            }

            return NumeroFormato;
        }

        /// <summary>
        /// Determina si una cuenta de correo es valida
        /// </summary>
        /// <param name="Direccion">Cadena que expresa el correo a validar, se aceptan varios correos separados por ";" o separados por punto y coma y espacio</param>
        /// <returns>Regresa true si los correos indicados son validos, en caso de ser invalido lo regresa como false.</returns>
        public bool CorreoValido(string Direccion)
        {
            bool EmailValido = true;
            string Correo = "";            
            
            for (int i = 0; i <= Direccion.Length; i++)
            {
                if (i == Direccion.Length)
                {
                    // The local part is either quoted, or letters, digits and the listed symbols
                    // that start and end with a letter or digit and never have two dots together.
                    // The domain is either a bracketed dotted quad or labels of at least two
                    // characters ending in 2 to 6 letters.
                    EmailValido = Regex.IsMatch(Correo, @"^(?(" + "\")(\".+?\"@)|(([0-9a-zA-Z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-zA-Z])@))(?(" + @"\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");
                    if (!EmailValido) 
                        return EmailValido;
                    Correo = "";
                }
                else if (Direccion[i].ToString() == ";")
                {
                    EmailValido = Regex.IsMatch(Correo, @"^(?(" + "\")(\".+?\"@)|(([0-9a-zA-Z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-zA-Z])@))(?(" + @"\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");
                    if (!EmailValido ) 
                        return EmailValido;
                    Correo = "";
                }
                else
                {
                    if (Direccion[i].ToString() != " ")
                        Correo += Direccion[i].ToString();
                }
            }
            return EmailValido;
        }

        /// <summary>
        /// Determina si un correo es valido para enviarsele un mensaje
        /// </summary>
        /// <param name="Direccion">Cadena que expresa el correo a validar, se aceptan varios correos separados por ";" o separados por punto y coma y espacio</param>
        /// <returns>Regresa true si los correos indicados son validos, en caso de ser invalido lo regresa como false</returns>
        public bool CorreoValido1(string Direccion)
        {
            bool EmailValido = true;
            string Correo = "";            
            Regex re = new Regex(@"[A-Za-z0-9_-]+([-+.'][A-Za-z0-9_-]+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
            for (int i = 0; i <= Direccion.Length; i++)
            {
                if (i == Direccion.Length)
                {
                    if (re.IsMatch(Correo)) 
                    {
                        if (re.Replace(Correo, string.Empty).Length == 0)
                        {
                            EmailValido = true;
                            Correo = "";
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        EmailValido = false;
                        return false;
                    }
                }
                else if (Direccion[i].ToString() == ";")
                {
                    if (re.IsMatch(Correo))
                    {
                        if (re.Replace(Correo, string.Empty).Length == 0)
                        {
                            EmailValido = true;
                            Correo = "";
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        EmailValido = false;
                        return false;
                    }
                }
                else
                {
                    if (Direccion[i].ToString() != " ")
                        Correo += Direccion[i].ToString();
                }
            }
            return EmailValido;
        }

        /// <summary>
        /// Obtiene la fecha actual
        /// </summary>
        /// <returns>Retorna una fecha en formato DateTime</returns>
        public DateTime Fecha()
        {
            // HorarioLocal is a whole-hour offset from UTC, e.g. "-6" gives UTC minus six hours. A
            // missing value makes Convert.ToInt16 throw on the empty string.
            int TiempoSistema = Convert.ToInt16(DatoConfiguracion("HorarioLocal"));
            return DateTime.UtcNow.AddHours(TiempoSistema);
        }

        /// <summary>
        /// Obtiene la fecha actual en formato ingles
        /// </summary>
        /// <returns>Retorna una cadena con la fecha actual en formato ingles</returns>
        public string FechaIngles()
        {
            return Fecha().ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Obtiene la fecha actual en el formato de fecha configurado
        /// </summary>
        /// <returns>Retorna una cadena con la fecha actual</returns>
        public string FechaActual()
        {
            // An empty FormatoFecha falls back to the culture's general "G" format.
            return Fecha().ToString(DatoConfiguracion("FormatoFecha"));
        }

        /// <summary>
        /// Convierte un numero o cantidad a su respresentacion con letras en espaniol
        /// </summary>
        /// <param name="Cantidad">Cantidad a convertir a su representacion en letras.</param>
        /// <returns>Resultado de la conversion en letra.</returns>
        public string CantidadEnLetra(double Cantidad, string Divisa = "")
        {
            //Tomar la Divisa predeterminada si no se envia ninguna Divisa
            if (Divisa == "")
                Divisa = DatoConfiguracion("MonedaPredeterminada");

            //No procesar numeros negativos
            if (Cantidad < 0)
                Cantidad *= -1;

            double fraction;
            long integer = (long)Cantidad;
            fraction = Cantidad - integer;

            string part = NumeroAtexto(integer);

            // The cents come from the fraction formatted as "0.00". For example, 1234.5 gives "MIL
            // DOSCIENTOS TREINTA Y CUATRO PESOS 50/100 MXN". Any Divisa that does not contain USD
            // or EUR is written as pesos.
            if (Divisa.Contains("USD"))
                part += " DOLARES " + Formato(fraction, "Moneda").Substring(2, 2) + "/100 USD";
            else if (Divisa.Contains("EUR"))
                part += " EUROS " + Formato(fraction, "Moneda").Substring(2, 2) + "/100 EUR";
            else
                part += " PESOS " + Formato(fraction, "Moneda").Substring(2, 2) + "/100 MXN";

            return part;
        }

        /// <summary>
        /// Obtiene la cadena de conexion a la base de datos
        /// </summary>
        /// <returns>La cadena de conexion establecida en el web.config</returns>
        public string ConexionBD()
        {
            string Conexion = "";
            try
            {
                Conexion = System.Configuration.ConfigurationManager.ConnectionStrings["l15ConexionBD"].ConnectionString;
                // Every occurrence of the text "NombreBD" in the configured string is replaced by
                // the session's database name. A missing session value throws.
                Conexion = Conexion.Replace("NombreBD", Session["NombreBD"].ToString());
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return Conexion;
        }

        /// <summary>
        /// Obtiene la informacion de la empresa a la que pertenece un usuario.
        /// </summary>
        /// <param name="Usuario">El nombre del usuario a consultar</param>
        /// <returns>Una tabla con los datos de la empresa y del usuario</returns>
        public DataTable DatosEmpresa( string Usuario = "")
        {
            DataTable InformacionEmpresa = new DataTable();
            clsAccesoDatosGeneral LoginEmpresas = new clsAccesoDatosGeneral();
            if (Usuario == "")
                Usuario = User.Identity.Name;			
            try
            {
                string APP_MensajeInterno;
                // Matches either a user name or a company Rfc. An Rfc returns one row per user of
                // that company, and with no ORDER BY the first row is not fixed.
                InformacionEmpresa = LoginEmpresas.RegistroConsultado(out APP_MensajeInterno, "SELECT * FROM empresas E INNER JOIN usuarios U ON E.Id=U.IdEmpresa WHERE Usuario='" + EscaparComillas(Usuario) + "' OR E.Rfc='" + EscaparComillas(Usuario) + "'");
                return InformacionEmpresa;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Llena las variables de session con la informacion de la empresa a la que pertenece el usuario
        /// </summary>
        /// <param name="Credencial">Usuario a consultar</param>
        /// <returns>Clave de acceso de la empresa al sistema</returns>
        public string LlenarSession(string Credencial="")
        {
            if (Credencial == "")
                Credencial = User.Identity.Name;

            // DatosEmpresa does not go through this class's query methods, which themselves fall
            // back to LlenarSession.
            DataTable DatosDeEmpresa = DatosEmpresa(Credencial);

            try
            {
                Session["IdEmpresa"] = DatosDeEmpresa.Rows[0]["Id"].ToString();
                Session["Rfc"] = DatosDeEmpresa.Rows[0]["Rfc"].ToString();
                Session["RazonSocial"] = DatosDeEmpresa.Rows[0]["RazonSocial"].ToString();
                Session["Sucursal"] = DatosDeEmpresa.Rows[0]["Sucursal"].ToString();
                Session["Usuario"] = DatosDeEmpresa.Rows[0]["Usuario"].ToString();
                Session["ServicioContratado"] = DatosDeEmpresa.Rows[0]["ServicioContratado"].ToString();
                Session["NombreBD"] = DatosDeEmpresa.Rows[0]["NombreBD"].ToString();
                Session["CorreoContacto"] = DatosDeEmpresa.Rows[0]["CorreoContacto"].ToString();                
            }
            catch
            {
                // With no matching row this read throws again, so the caller gets the exception.
                // If a column is missing, the session keys set before it stay set.
                return DatosDeEmpresa.Rows[0]["Contrasena"].ToString();
            }
            return DatosDeEmpresa.Rows[0]["Contrasena"].ToString();
        }

        /// <summary>
        /// Convierte un numero en el extraño lenguaje humano
        /// </summary>
        /// <param name="Entero">Numero que se convertira</param>
        /// <returns>String que contiene el numero expresado en palabras</returns>
        protected string NumeroAtexto(long Entero)
        {
            // Input must be zero or more: a negative value keeps taking the under-20 branch and
            // recurses without end. Values of 1000000000000 and above return an empty string.
            string letras = "";

            if (Entero == 0)
            {
                letras = "CERO";
            }
            else if (Entero == 1)
            {
                // One is "UN", so 21 reads "VEINTIUN" and 31 reads "TREINTA Y UN".
                letras = "UN";
            }
            else if (Entero == 2)
            {
                letras = "DOS";
            }
            else if (Entero == 3)
            {
                letras = "TRES";
            }
            else if (Entero == 4)
            {
                letras = "CUATRO";
            }
            else if (Entero == 5)
            {
                letras = "CINCO";
            }
            else if (Entero == 6)
            {
                letras = "SEIS";
            }
            else if (Entero == 7)
            {
                letras = "SIETE";
            }
            else if (Entero == 8)
            {
                letras = "OCHO";
            }
            else if (Entero == 9)
            {
                letras = "NUEVE";
            }
            else if (Entero == 10)
            {
                letras = "DIEZ";
            }
            else if (Entero == 11)
            {
                letras = "ONCE";
            }
            else if (Entero == 12)
            {
                letras = "DOCE";
            }
            else if (Entero == 13)
            {
                letras = "TRECE";
            }
            else if (Entero == 14)
            {
                letras = "CATORCE";
            }
            else if (Entero == 15)
            {
                letras = "QUINCE";
            }
            else if (Entero < 20)
            {
                letras = "DIECI" + NumeroAtexto(Entero - 10);
            }
            else if (Entero == 20)
            {
                letras = "VEINTE";
            }
            else if (Entero < 30)
            {
                letras = "VEINTI" + NumeroAtexto(Entero - 20);
            }
            else if (Entero == 30)
            {
                letras = "TREINTA";
            }
            else if (Entero == 40)
            {
                letras = "CUARENTA";
            }
            else if (Entero == 50)
            {
                letras = "CINCUENTA";
            }
            else if (Entero == 60)
            {
                letras = "SESENTA";
            }
            else if (Entero == 70)
            {
                letras = "SETENTA";
            }
            else if (Entero == 80)
            {
                letras = "OCHENTA";
            }
            else if (Entero == 90)
            {
                letras = "NOVENTA";
            }
            else if (Entero < 100)
            {
                letras = NumeroAtexto((Entero / 10) * 10) + " Y " + NumeroAtexto(Entero % 10);
            }
            else if (Entero == 100)
            {
                // Exactly 100 is "CIEN"; 101 to 199 use "CIENTO".
                letras = "CIEN";
            }
            else if (Entero < 200)
            {
                letras = "CIENTO " + NumeroAtexto(Entero - 100);
            }
            else if ((Entero == 200) || (Entero == 300) || (Entero == 400) || (Entero == 600) || (Entero == 800))
            {
                // For example, 200 gives "DOS" + "CIENTOS" = "DOSCIENTOS". The irregular forms for
                // 500, 700 and 900 follow below.
                letras = NumeroAtexto(Entero / 100) + "CIENTOS";
            }
            else if (Entero == 500)
            {
                letras = "QUINIENTOS";
            }
            else if (Entero == 700)
            {
                letras = "SETECIENTOS";
            }
            else if (Entero == 900)
            {
                letras = "NOVECIENTOS";
            }
            else if (Entero < 1000)
            {
                letras = NumeroAtexto((Entero / 100) * 100) + " " + NumeroAtexto(Entero % 100);
            }
            else if (Entero == 1000)
            {
                letras = "MIL";
            }
            else if (Entero < 2000)
            {
                // 1001 to 1999 are written "MIL ..." rather than "UN MIL ...".
                letras = "MIL " + NumeroAtexto(Entero % 1000);
            }
            else if (Entero < 1000000)
            {
                letras = NumeroAtexto(Entero / 1000) + " MIL";
                if ((Entero % 1000) > 0)
                {
                    letras = letras + " " + NumeroAtexto(Entero % 1000);
                }
            }

            else if (Entero == 1000000)
            {
                // An exact million ends in "DE" so the currency reads "UN MILLON DE PESOS". Other
                // exact millions do the same, e.g. 3000000 gives "TRES MILLONES DE ".
                letras = "UN MILLON DE";
            }

            else if (Entero < 2000000)
            {
                letras = "UN MILLON " + NumeroAtexto(Entero % 1000000);
            }
            else if (Entero < 1000000000000)
            {
                letras = NumeroAtexto(Entero / 1000000) + " MILLONES ";
                if ((Entero - ((Entero / 1000000) * 1000000)) > 0)
                {
                    letras = letras + " " + NumeroAtexto(Entero - ((Entero / 1000000) * 1000000));
                }
                else
                    letras += "DE ";
            }
            return letras;
        }

        /// <summary>
        /// Almacena un valor en el registro de configuracion, digase al registro lo que hará la aplicación.        
        /// </summary>
        public void GuardarenConfiguraciones(string Dato, string Valor, string Descripcion)
        {
            clsConfiguraciones Configuraciones = new clsConfiguraciones();

            string InstruccionSQL = "";
            //Comprobar que dentro de configuraciones ya este la configuracion pre-establecida                        
            string Comprobar = DatoTablas("SELECT Dato FROM "+ Session["Rfc"] +Session["Sucursal"]+"Configuraciones WHERE Dato ='"+ EscaparComillas(Dato) + "'");
            // Any DatoTablas failure, not only a missing row, leads to the insert branch.
            // Descripcion is used only when inserting.
            if (Comprobar != "Error")
            {
                InstruccionSQL = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Configuraciones SET Valor='" + EscaparComillas(Valor) + "' WHERE Dato='" + EscaparComillas(Dato) + "'";
                // Passing a table name also fetches @@IDENTITY, and the returned value is not
                // used.
                RegistroModificado(InstruccionSQL, "Configuraciones");
            }
            else
                Configuraciones.Agregar(Valor, Dato, Descripcion);
        }

        /// <summary>
        /// Cambia el tamanio de una imagen para que la imagen no sea tan pesada
        /// </summary>
        public byte[] RedimensionarImagen(byte[] Imagen, int Ancho = 0, int Alto=0)
        {
            // A null array throws here, outside the try. An empty array is returned unchanged.
            if (Imagen.Length > 0)
            {
                try
                {
                    MemoryStream MiMemoria = new MemoryStream(Imagen);
                    Bitmap MiBitmap = new Bitmap(MiMemoria);

                    //CALCULO SI SOLO ME DA UN PARAMETRO CON CERO
                    if (Ancho == 0 && Alto == 0)
                    {
                        Ancho = MiBitmap.Width;
                        Alto = MiBitmap.Height;
                    }
                    else if (Ancho == 0)
                    {
                        // Scaling uses a whole-number percent. 800x600 with Alto 300 gives 50% and
                        // Ancho 400; 1000x700 with Ancho 333 gives 33% and Alto 231. A percent
                        // that truncates to 0 gives a zero size, so the Bitmap constructor throws
                        // and the original bytes come back.
                        int PorcientoReducido = Alto * 100 / MiBitmap.Height;
                        Ancho = MiBitmap.Width * PorcientoReducido / 100;

                    }
                    else if (Alto == 0)
                    {
                        int PorcientoReducido = Ancho * 100 / MiBitmap.Width;
                        Alto = MiBitmap.Height * PorcientoReducido / 100;
                    }

                    Bitmap TemBitmpap = new Bitmap(Ancho, Alto);
                    using (Graphics g = Graphics.FromImage(TemBitmpap))
                    {
                        g.CompositingQuality = CompositingQuality.HighSpeed;
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.CompositingMode = CompositingMode.SourceCopy;
                        g.DrawImage(MiBitmap, 0, 0, Ancho, Alto);
                        using (MemoryStream SaveToStream = new MemoryStream())
                        {
                            // Output is always PNG, even when no size change was requested.
                            TemBitmpap.Save(SaveToStream, System.Drawing.Imaging.ImageFormat.Png);
                            Imagen = SaveToStream.ToArray();
                            MiBitmap.Dispose();
                            TemBitmpap.Dispose();
                        }
                    }
                    return Imagen;
                }
                catch
                {
                    // Any decoding or drawing failure returns the input bytes unchanged.
                    return Imagen;
                }
            }
            else
                return Imagen;
        }

        /// <summary>
        /// Duplica las comillas simples de un valor que se coloca dentro de una cadena SQL
        /// </summary>
        private static string EscaparComillas(string Texto)
        {
            if (Texto == null)
                return "";
            return Texto.Replace("'", "''");
        }
    }
}

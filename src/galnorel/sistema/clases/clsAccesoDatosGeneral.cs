using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace BririRen.galnorel.sistema.clases
{
    public class clsAccesoDatosGeneral : System.Web.UI.Page
    {
/* -------------------------------------------------------------------------------------
 * Nombre: RegistroConsultado
 * Fecha: 15/06/2010
 * Descripción: Función para acceder a un registro específico
 * 
 * Datos de entrada: - Instruccion= cadena de texto con la instruccion en sql
 * Datos de salida: - Error= descripción del error ocurrido
 *                  - Registro= dataTable con la información consultada
* ------------------------------------------------------------------------------------- */
        /// <summary>
        /// Función para acceder a un registro específico,
        /// recibe como parámetros la instrucción SQL y
        /// devuelve una clase de tipo dataTable con 
        /// la información obtenida.
        /// </summary>
        public DataTable RegistroConsultado(out string Error, string InstruccionSQL, params SqlParameter[] Parametros)
        {
            // The connection and parameters are set up outside the try. A missing connection
            // string, or a parameter already attached to another command, throws to the caller
            // instead of filling Error.
            SqlConnection ConexionSql = new SqlConnection(
                                                    ConfigurationManager.ConnectionStrings["l15ConexionBDGeneral"].ConnectionString);
            SqlCommand ComandoSql = new SqlCommand(InstruccionSQL, ConexionSql);
            ComandoSql.CommandType = CommandType.Text;
            ComandoSql.Parameters.AddRange(Parametros);
            Error = "";
            try
            {
                SqlDataAdapter InformacionConsulta = new SqlDataAdapter(ComandoSql);
                DataTable Registro = new DataTable();
                // Fill opens and closes the connection itself, so no Open call is needed here.
                InformacionConsulta.Fill(Registro);
                return Registro;
            }
            catch (Exception ex)
            {
                Error = "Registro Consultado: " + ex.Message;
                // On failure the caller gets null, not an empty table, and must check Error or
                // null before use.
                return null;
            }
            finally 
            {
                ConexionSql.Close();
                ConexionSql.Dispose();
                ComandoSql.Dispose();
            }
        }

/* -------------------------------------------------------------------------------------
 * Nombre: RegistroModificado
 * Fecha: 15/06/2010
 * Descripción: Función para modificar un registro específico
 * 
 * Datos de entrada: - Instruccion= cadena de texto con la instruccion en sql
 * Datos de salida: - Error= descripción del error ocurrido
 *                  - Registro= Id del registro
* ------------------------------------------------------------------------------------- */
        /// <summary>
        /// Función para modificar un registro específico,
        /// recibe como parámetros la instrucción SQL y
        /// la tabla afectada, el cual retorna
        /// el Id del registro.
        /// </summary>
        public string RegistroModificado(out string Error, string InstruccionSQL, string Tabla = "", params SqlParameter[] Parametros)
        {
            SqlConnection ConexionSql = new SqlConnection(
                                                    ConfigurationManager.ConnectionStrings["l15ConexionBDGeneral"].ConnectionString);
            SqlCommand ComandoSql = new SqlCommand(InstruccionSQL, ConexionSql);
            ComandoSql.CommandType = CommandType.Text;
            ComandoSql.Parameters.AddRange(Parametros);
            Error = "";
            try
            {
                ConexionSql.Open();
                ComandoSql.ExecuteNonQuery();
                if (Tabla != "")
                    Tabla = new SqlCommand("SELECT @@IDENTITY", ConexionSql).ExecuteScalar().ToString();
                return Tabla;
            }
            catch (Exception ex)
            {
                Error = "Registro Modificado: " + ex.Message;
                return "";
            }
            finally
            {
                ConexionSql.Close();
                ConexionSql.Dispose();
                ComandoSql.Dispose();
            }
        }

/****************************************************************************************
 * Nombre: InsertarArchivo
 * Descripción: Función para insertar archivos tipo "Binary" en Sql Server
 * ********************************************************************************* */
        /// <summary>
        /// Función para insertar archivos tipo "Binary" en Sql Server,
        /// recibe como parámetros la instrucción SQL y
        /// los datos del archivo en binario. El resultado es verdadero o falso,
        /// según sea el caso.
        /// </summary>
        public bool InsertarArchivo(out string Error, string InstruccionSQL, byte[] Datos)
        {
            Error = "";
            // An empty array returns true without touching the database. A null array throws
            // before any check. InstruccionSQL must reference the parameter named Datos.
            if (Datos.Length > 0)
            {
                SqlConnection ConexionSql = new SqlConnection(
                                                        ConfigurationManager.ConnectionStrings["l15ConexionBDGeneral"].ConnectionString);
                SqlCommand ComandoSql = new SqlCommand(InstruccionSQL, ConexionSql);
                ComandoSql.CommandType = CommandType.Text;
                Error = "";
                try
                {
                    ConexionSql.Open();
                    ComandoSql.Parameters.AddWithValue("Datos", Datos);
                    ComandoSql.ExecuteNonQuery();
                    return true;
                }
                catch (Exception ex)
                {
                    Error = "Registro Consultado: " + ex.Message;
                    return false;
                }
                finally
                {
                    ConexionSql.Close();
                    ConexionSql.Dispose();
                    ComandoSql.Dispose();
                }
            }
            else return true;
        }

/****************************************************************************************
 * Nombre: DatoConfiguracion
 * Descripción: Función para Obtener el valor de la variable.
 * ********************************************************************************* */
        /// <summary>
        /// Función para Obtener el valor de la variable,
        /// recibe como parámetro el "Campo" a obtener.
        /// </summary>
        public string DatoConfiguracion(out string Error, string Campo)
        {
            string config = "SELECT Valor FROM configuraciones WHERE Dato=@Dato";
            SqlConnection ConexionSql = new SqlConnection(
                                                    ConfigurationManager.ConnectionStrings["l15ConexionBDGeneral"].ConnectionString);
            SqlCommand ComandoSql = new SqlCommand(config, ConexionSql);
            ComandoSql.CommandType = CommandType.Text;
            ComandoSql.Parameters.AddWithValue("@Dato", Campo);
            Error = "";
            try
            {
                SqlDataAdapter InformacionConsulta = new SqlDataAdapter(ComandoSql);
                DataTable Registro = new DataTable();
                InformacionConsulta.Fill(Registro);
                // When no row matches Dato, Rows[0] throws and the catch returns "" with Error
                // set. When several rows match, the first one wins.
                return Registro.Rows[0]["Valor"].ToString();
            }
            catch (Exception ex)
            {
                Error = "Registro Consultado: " + ex.Message;
                return "";
            }
            finally
            {
                ConexionSql.Close();
                ConexionSql.Dispose();
                ComandoSql.Dispose();
            }
        }

/* -------------------------------------------------------------------------------------
 * Nombre: DatoTablas
 * Fecha: 07/11/2011
 * Descripción: Función para acceder a un Dato de la base de datos.
 * 
 * Datos de entrada: - Instruccion= cadena de texto con la instruccion en sql
 * Datos de salida: - Error= descripción del error ocurrido
 *                  - Cadena= el dato obtenido en cadena de texto.
* ------------------------------------------------------------------------------------- */
        /// <summary>
        /// Función para obtener el "Dato" que devuelva la 
        /// instrucción SQL, que devuelve el resultado en
        /// forma de cadena de texto.
        /// </summary>
        public string DatoTablas(out string Error, string InstruccionSQL, params SqlParameter[] Parametros)
        {
            SqlConnection ConexionSql = new SqlConnection(
                                                    ConfigurationManager.ConnectionStrings["l15ConexionBDGeneral"].ConnectionString);
            SqlCommand ComandoSql = new SqlCommand(InstruccionSQL, ConexionSql);
            ComandoSql.CommandType = CommandType.Text;
            ComandoSql.Parameters.AddRange(Parametros);
            Error = "";
            try
            {
                SqlDataAdapter InformacionConsulta = new SqlDataAdapter(ComandoSql);
                DataTable Registro = new DataTable();
                InformacionConsulta.Fill(Registro);
                // Returns the first column of the first row. A database NULL comes back as "". On
                // failure the literal "Error" is returned, unlike the other methods, which return
                // "".
                return Registro.Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                Error = "Registro Consultado: " + ex.Message;
                return "Error";
            }
            finally
            {
                ConexionSql.Close();
                ConexionSql.Dispose();
                ComandoSql.Dispose();
            }
        }

/* -------------------------------------------------------------------------------------
 * Nombre: Formato
 * Fecha: 11/08/2011
 * Descripción: Función para Moneda, Cantidad y Porcentaje
 * 
 * Datos de entrada: - Numero: el numero que queremos formatear
 *                   - Tipo: el tipo de formato (Moneda, Cantidad, Porcentaje)
 * Datos de salida: - Regresa la cadena en el formato requerido.
* ------------------------------------------------------------------------------------- */
        /// <summary>
        /// Función para procesar Moneda, Cantidad y Porcentaje,
        /// recibe como parámetro el número y el tipo de dato 
        /// enviado. El cual retorna el dato en el formato
        /// establecido por el programador.
        /// </summary>
        public string Formato(double Numero, string Tipo)
        {
            string Resultado = "";
            // Any Tipo other than the three named falls back to two decimals. There is no group
            // separator, and the decimal mark follows the current culture. Example: 1234.5 as
            // "Moneda" gives "1234.50"; 7.2 as "Cantidad" gives "7".
            if (Tipo == "Moneda") { Resultado = string.Format("{0:0.00}", Numero); }
            else if (Tipo == "Cantidad") { Resultado = string.Format("{0:0}", Numero); }
            else if (Tipo == "Porcentaje") { Resultado = string.Format("{0:0.0}", Numero); }
            else { Resultado = string.Format("{0:0.00}", Numero); }

            return Resultado;
        }

/* -------------------------------------------------------------------------------------
 * Nombre: Fecha()
 * Fecha: 14/06/2010
 * Descripción: Función para obtener la fecha actual según el horario local configurado.
 * Datos de salida: - fecha= la fecha y hora actual ajustada al horario local.
* ------------------------------------------------------------------------------------- */
        /// <summary>
        /// Función para obtener la fecha actual ajustada
        /// al horario local configurado.
        /// </summary>
        public DateTime Fecha()
        {
            int Horario;
            string Error = "";
            // HorarioLocal is a whole-hour offset from UTC, e.g. -6 subtracts six hours. If the
            // setting is missing, DatoConfiguracion returns "" and Convert.ToInt16 throws a
            // FormatException. Every call queries the database.
            Horario = Convert.ToInt16(this.DatoConfiguracion(out Error, "HorarioLocal"));
            return DateTime.UtcNow.AddHours(Horario);
        }

        public string FechaIngles()
        {
            // Fixed 24-hour format, independent of the FormatoFecha setting.
            return this.Fecha().ToString("yyyy-MM-dd HH:mm:ss");
        }

        public string FechaActual()
        {
            string Error = "";
            // If FormatoFecha cannot be read, the empty format string makes ToString use the
            // general "G" pattern.
            return this.Fecha().ToString(this.DatoConfiguracion(out Error, "FormatoFecha"));
        }

        /// <summary>
        /// Función para generar cantidad en letra,
        /// el parámetro de entrada es la cantidad
        /// a aplicar el cálculo.
        /// </summary>
        public string CantidadEnLetra(double Cantidad, string Divisa = "")
        {
            if (Divisa == "")
                Divisa = "MXN";
            if (Cantidad < 0)
                Cantidad = Cantidad * -1;
            double Centavos;
            long Enteros = (long)Cantidad;
            Centavos = Cantidad - Enteros;
            string Letras = NumeroAtexto(Enteros);

            // Contains is used, so any Divisa text holding "USD" or "EUR" selects that currency.
            // Everything else is written as pesos.
            if (Divisa.Contains("USD"))
                Letras = Letras + " DOLARES " + this.Formato(Centavos, "Moneda").Substring(2, 2) + "/100 USD";
            else if (Divisa.Contains("EUR"))
                Letras = Letras + " EUROS " + this.Formato(Centavos, "Moneda").Substring(2, 2) + "/100 EUR";
            else
                Letras = Letras + " PESOS " + this.Formato(Centavos, "Moneda").Substring(2, 2) + "/100 MXN";

            return Letras;
        }

        protected string NumeroAtexto(long Entero)
        {
            string Numero = "";
            // Entero must be zero or positive. A negative value falls into the "< 20" branch and
            // recurses without end. CantidadEnLetra flips the sign before calling.
            if (Entero == 0) { Numero = "CERO"; }
            else if (Entero == 1) { Numero = "UN"; }
            else if (Entero == 2) { Numero = "DOS"; }
            else if (Entero == 3) { Numero = "TRES"; }
            else if (Entero == 4) { Numero = "CUATRO"; }
            else if (Entero == 5) { Numero = "CINCO"; }
            else if (Entero == 6) { Numero = "SEIS"; }
            else if (Entero == 7) { Numero = "SIETE"; }
            else if (Entero == 8) { Numero = "OCHO"; }
            else if (Entero == 9) { Numero = "NUEVE"; }
            else if (Entero == 10) { Numero = "DIEZ"; }
            else if (Entero == 11) { Numero = "ONCE"; }
            else if (Entero == 12) { Numero = "DOCE"; }
            else if (Entero == 13) { Numero = "TRECE"; }
            else if (Entero == 14) { Numero = "CATORCE"; }
            else if (Entero == 15) { Numero = "QUINCE"; }
            else if (Entero < 20) { Numero = "DIECI" + NumeroAtexto(Entero - 10); }
            else if (Entero == 20) { Numero = "VEINTE"; }
            else if (Entero < 30) { Numero = "VEINTI" + NumeroAtexto(Entero - 20); }
            else if (Entero == 30) { Numero = "TREINTA"; }
            else if (Entero == 40) { Numero = "CUARENTA"; }
            else if (Entero == 50) { Numero = "CINCUENTA"; }
            else if (Entero == 60) { Numero = "SESENTA"; }
            else if (Entero == 70) { Numero = "SETENTA"; }
            else if (Entero == 80) { Numero = "OCHENTA"; }
            else if (Entero == 90) { Numero = "NOVENTA"; }
            else if (Entero < 100) { Numero = NumeroAtexto((Entero / 10) * 10) + " Y " + NumeroAtexto(Entero % 10); }
            else if (Entero == 100) { Numero = "CIEN"; }
            else if (Entero < 200) { Numero = "CIENTO " + NumeroAtexto(Entero - 100); }
            else if (Entero == 200) { Numero = "DOSCIENTOS"; }
            else if (Entero == 300) { Numero = "TRESCIENTOS"; }
            else if (Entero == 400) { Numero = "CUATROCIENTOS"; }
            else if (Entero == 500) { Numero = "QUINIENTOS"; }
            else if (Entero == 600) { Numero = "SEISCIENTOS"; }
            else if (Entero == 700) { Numero = "SETECIENTOS"; }
            else if (Entero == 800) { Numero = "OCHOCIENTOS"; }
            else if (Entero == 900) { Numero = "NOVECIENTOS"; }
            else if (Entero < 1000) { Numero = NumeroAtexto((Entero / 100) * 100) + " " + NumeroAtexto(Entero % 100); }
            else if (Entero == 1000) { Numero = "MIL"; }
            else if (Entero < 2000) { Numero = "MIL " + NumeroAtexto(Entero % 1000); }
            else if (Entero < 1000000)
            {
                // Example: 2000 gives "DOS MIL"; 2500 gives "DOS MIL QUINIENTOS".
                Numero = NumeroAtexto(Entero / 1000) + " MIL";
                if ((Entero % 1000) > 0) { Numero = Numero + " " + NumeroAtexto(Entero % 1000); }
            }
            else if (Entero == 1000000) { Numero = "UN MILLON DE"; }
            else if (Entero < 2000000) { Numero = "UN MILLON " + NumeroAtexto(Entero % 1000000); }
            else if (Entero < 1000000000000)
            {
                // Above one million the count of millions is spelled recursively. "DE" is appended
                // only for exact millions, so 3000000 reads "TRES MILLONES DE " and the currency
                // word follows. Values of 10^12 or more match no branch and return an empty
                // string.
                Numero = NumeroAtexto(Entero / 1000000) + " MILLONES ";
                if ((Entero - Entero / 1000000 * 1000000) > 0) { Numero = Numero + " " + NumeroAtexto(Entero - Entero / 1000000 * 1000000); }
                else Numero += "DE ";
            }
            return Numero;
        }

        /// <summary>
        /// Función RedimensionarImagen,
        /// Llama varios parámetros que son la imagen a redimensionar,
        /// el ancho y el alto, la finalidad de esta función es que los parámetros
        /// de ancho y alto son opcionales, si solamente se proporciona la imagen se redimensionará
        /// en el tamaño original que tenía la imagen, si se proporciona un ancho y alto solamente,
        /// la función automáticamente estirará o deformara la imagen a el ancho y alto diferente,
        /// si se propociona solamente el ancho, entonces la función automáticamente calculará y
        /// redimensionará la imagen en proceción
        /// </summary>
        public byte[] RedimensionarImagen(byte[] Imagen, int Ancho = 0, int Alto = 0)
        {
            // An empty array is returned as is; a null array throws.
            if (Imagen.Length > 0)
            {
                try
                {
                    //Crear un flujo de memoria desde el arreglo de la imagen.
                    System.IO.MemoryStream flujoImagen = new System.IO.MemoryStream(Imagen);
                    System.Drawing.Bitmap img = new System.Drawing.Bitmap(flujoImagen);
                    int porcentaje;
                    //si no se envían parámetros de Ancho y Alto, se conservan
                    //las de el archivo original
                    if (Ancho == 0 && Alto == 0)
                    {
                        // With both sizes zero the image keeps its dimensions but is still
                        // re-encoded as PNG.
                        Ancho = img.Width;
                        Alto = img.Height;
                    }
                    //Si no hay un Ancho definido hace el redimensionado manteniendo 
                    //la proporción con el cálculo de 'porcentaje'
                    else if (Ancho == 0)
                    {
                        // The integer percentage truncates. Example: an 800x600 image with Alto
                        // 250 gives porcentaje 41 and Ancho 328, not 333.
                        porcentaje = (Alto * 100) / img.Height;
                        Ancho = (img.Width * porcentaje) / 100;
                    }
                    //El mismo principio anterior pero a la inversa esta vez.
                    else if (Alto == 0)
                    {
                        porcentaje = (Ancho * 100) / img.Width;
                        Alto = (img.Height * porcentaje) / 100;
                    }
                    //creamos un nuevo mapa de bits con las dimensiones deseadas
                    System.Drawing.Bitmap nuevoMapa = new System.Drawing.Bitmap(Ancho, Alto);
                    using (System.Drawing.Graphics graficoImagen = System.Drawing.Graphics.FromImage(nuevoMapa))
                    {
                        //Volvemos a dibujar la imagen pero con el nuevo tamaño y guardamos
                        graficoImagen.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                        graficoImagen.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        // SourceCopy writes source pixels, including alpha, straight over the new
                        // bitmap instead of blending.
                        graficoImagen.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graficoImagen.DrawImage(img, 0, 0, Ancho, Alto);
                        //Liberamos el espacio del flujo de memoria (Stream flow) y memoria para la imagen.
                        using (System.IO.MemoryStream flujoImagen2 = new System.IO.MemoryStream())
                        {
                            // Output is always PNG, whatever the input format was.
                            nuevoMapa.Save(flujoImagen2, System.Drawing.Imaging.ImageFormat.Png);
                            Imagen = flujoImagen2.ToArray();
                            img.Dispose();
                            nuevoMapa.Dispose();
                        }
                    }
                    return Imagen;
                }
                catch
                {
                    // Any failure, such as bytes that are not an image or a computed size of zero,
                    // returns the input bytes unchanged.
                    return Imagen;
                }
            }
            else return Imagen;
        }
    }
}

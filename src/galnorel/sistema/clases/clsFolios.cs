/*
 * Produces the next folio, code or series for documents and catalogs. Most methods read the latest
 * value of a column from a table named by the session's Rfc and Sucursal plus the given name,
 * advance it with CalcularNumeracion, and repeat while Repetido finds the candidate already
 * stored; an empty table yields "1". GrupoDocumento instead advances a counter kept in the
 * configuration table and writes it back. ObtenerSeries and UltimoFolioFactura fill web controls
 * directly from "[Tabla]documento" tables. The class inherits from Page to use Session.
 */
using System.Data;
using System;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Diferentes tipos de consultas para las claves. 
    /// </summary>
    public class clsFolios : Page
    {
        /// <summary>
        /// Devuelve la serie del documento desde su Id.
        /// </summary>
        public string SerieDocumento(string Documento)
        {
            string Serie;
            clsAccesoDatos Datos = new clsAccesoDatos();
            try
            {
                // Takes the Serie of the newest row by Id.
                Serie = Datos.DatoTablas("SELECT TOP 1 Serie FROM " + Session["Rfc"] + Session["Sucursal"] + Documento + " ORDER BY Id DESC");
                // When DatoTablas returns the text "Error", the series falls back to "A". Any
                // exception makes the method return an empty string.
                if (Serie == "Error")
                    Serie = "A";

                return Serie;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Devuelve el siguiente número disponible del tipo de documento indicado.
        /// </summary>
        public string FolioDocumento(string Documento, string Sucursal = "")
        {
            DataTable Tabla = new DataTable();
            string Instruccion;

            clsAccesoDatos Datos = new clsAccesoDatos();
           
            // An empty Sucursal means the session's branch is used in the table name.
            if(Sucursal=="")
                Sucursal = Session["Sucursal"].ToString();

            // Rows with an empty Folio are skipped, so the newest non-empty folio by Id is the
            // starting point.
            Instruccion = "SELECT TOP 1 Folio FROM " + Session["Rfc"] + Sucursal + Documento + " WHERE Folio<>'' ORDER BY Id DESC";


            Tabla = Datos.RegistroConsultado(Instruccion);
            if (Tabla.Rows.Count > 0)
            {
                string Numeracion = Tabla.Rows[0]["Folio"].ToString();

                // The do-while increments at least once, so the stored folio itself is never
                // returned. It keeps going while Repetido finds the candidate. For example, a last
                // folio of "A099" gives "A100", and if "A100" already exists the result is "A101".
                do
                {
                    Numeracion = CalcularNumeracion(Numeracion);
                }
                while (Repetido(Documento, "Folio", Numeracion));


                return Numeracion;
            }
            else
                return "1";
        }

        public void ObtenerSeries(out string Error, string Documento, DropDownList Series)
        {
            // Error is always set to "" and nothing here changes it.
            Error = "";
            DataTable Tabla = new DataTable();
            string Instruccion;

            clsAccesoDatos Datos = new clsAccesoDatos();

            // Distinct series of the document table are bound as both text and value of the given
            // DropDownList.
            Instruccion = "SELECT DISTINCT Serie FROM [Tabla]documento" + Documento;

            Tabla = Datos.RegistroConsultado(Instruccion);
            Series.DataSource = Tabla;
            Series.DataTextField = "Serie";
            Series.DataValueField = "Serie";
            Series.DataBind();
        }

        public void UltimoFolioFactura(out string Error, string Documento, string Serie, TextBox FolioInicial, TextBox FolioFinal)
        {
            Error = "";
            DataTable Tabla = new DataTable();
            string Instruccion;

            clsAccesoDatos Datos = new clsAccesoDatos();

            // The cast orders folios numerically, so "10" ranks above "9". A non-numeric folio in
            // that series makes the cast fail on the server.
            Instruccion = "SELECT TOP 1 Folio FROM [Tabla]documento" + Documento + " WHERE Serie='" + (Serie ?? "").Replace("'", "''") + "' ORDER BY CAST(Folio AS int) DESC";

            Tabla=Datos.RegistroConsultado(Instruccion);
            // Row 0 is read without a count check, so a series with no rows throws
            // IndexOutOfRangeException. Both text boxes receive the same highest folio.
            FolioInicial.Text = Tabla.Rows[0]["Folio"].ToString();
            FolioFinal.Text = Tabla.Rows[0]["Folio"].ToString();
        }

        /// <summary>
        /// Devuelve el siguiente folio del tipo del documento que se indique.
        /// </summary>
        public string Calcular(string CampoFolio, string Tabla)

        {
            DataTable Registro = new DataTable();
            string Instruccion;

            clsAccesoDatos Datos = new clsAccesoDatos();

            // CampoFolio and Tabla are inserted as identifiers. Unlike FolioDocumento, empty
            // values are not filtered out, so an empty newest value makes CalcularNumeracion
            // return "1".
            Instruccion = "SELECT TOP 1 " + CampoFolio + " FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " ORDER BY Id DESC";

            Registro = Datos.RegistroConsultado(Instruccion);
            if(Registro.Rows.Count>0)
            {
                string Numeracion = Registro.Rows[0][CampoFolio].ToString();

                do
                {
                    Numeracion = CalcularNumeracion(Numeracion);
                }
                while (Repetido(Tabla, CampoFolio, Numeracion));

                return Numeracion;
            }
            else
                return "1";

        }

        /// <summary>
        /// Devuelve la clave del siguiente producto/servicio o unidad.
        /// </summary>
        public string CodigoCatalogo(string Catalogo, string Campo)
        {
            DataTable Registro = new DataTable();
            string Instruccion;

            clsAccesoDatos Datos = new clsAccesoDatos();

            // The column is aliased as Codigo so the row can be read by a fixed name whatever
            // Campo is.
            Instruccion = "SELECT TOP 1 " + Campo + " AS Codigo FROM " + Session["Rfc"] + Session["Sucursal"] + Catalogo + " ORDER BY Id DESC";

            Registro = Datos.RegistroConsultado(Instruccion);

            if(Registro.Rows.Count>0)
            {
                string Numeracion = Registro.Rows[0]["Codigo"].ToString();

                do
                {
                    Numeracion = CalcularNumeracion(Numeracion);
                }
                while (Repetido(Catalogo, Campo, Numeracion));


                return Numeracion;
            }
            else
                return "1";

        }

        /// <summary>
        /// Devuelve el siguiente número de relación de documentos.
        /// </summary>
        public string GrupoDocumento()
        {
            string Numeracion, Instruccion;

            clsAccesoDatos Datos = new clsAccesoDatos();

            // The counter lives in the configuration row whose Dato is GrupoDocumento. It is
            // advanced once and written back without a Repetido check, so the stored value is
            // always the last number handed out.
            Numeracion = Datos.DatoConfiguracion("GrupoDocumento");

            Numeracion = CalcularNumeracion(Numeracion);

            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "configuraciones SET Valor='" + Numeracion + "' WHERE Dato='GrupoDocumento'";
            Datos.RegistroModificado(Instruccion,"");

            return Numeracion;
        }

        /// <summary>
        /// Comprueba si el folio ya fue usado
        /// </summary>
        public bool Repetido(string Tabla, string Campo, string Valor)
        {
            DataTable Registro = new DataTable();
            string Instruccion;

            clsAccesoDatos Datos = new clsAccesoDatos();

            // True if any row has Campo equal to Valor. Quotes are doubled and a null Valor is
            // compared as an empty string.
            Instruccion = "SELECT TOP 1 " + Campo + " FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE " + Campo + "='" + (Valor ?? "").Replace("'", "''") + "'";

            Registro = Datos.RegistroConsultado(Instruccion);
            if (Registro.Rows.Count > 0)
            {
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Tipo tracks a scan state: 0 while reading the leading text and zeros, 1 inside the first
        /// run of significant digits, and 2 after that run ends, where every remaining character is
        /// dropped. For example, "F-12B3" becomes "F-13", and text with no nonzero digit, such as
        /// "ABC" or "000", gives "1".
        /// </summary>
        private string CalcularNumeracion(string Numeracion)
        {
            byte Tipo = 0;
            string Numero="";
            string Texto = "";
            string Resultado = "";

            for (int i = 0; i <= Numeracion.Length - 1; i++)
            {
                if (char.IsDigit(Numeracion, i) && Tipo!=2)
                {
                    // Leading zeros go into Texto rather than Numero so that the zero padding
                    // survives the increment.
                    if(Numeracion.Substring(i,1)=="0" && Tipo==0)
                    {
                        Texto += Numeracion.Substring(i, 1);
                    }
                    else
                    {
                        Numero += Numeracion.Substring(i, 1);
                        Tipo = 1;
                    }
                }
                else
                {
                    if (Tipo == 1)
                    {
                        Tipo = 2;
                    }
                    else if (Tipo == 0)
                    {
                        Texto += Numeracion.Substring(i, 1);
                    }
                }
            }
            if (Numero != "")
            {
                // Numero is parsed as UInt32, so a digit run above 4294967295 throws
                // OverflowException.
                Resultado = Convert.ToString(Convert.ToUInt32(Numero) + 1);

                // When the number gains a digit, one padding zero is dropped to keep the width.
                // For example, "A099" splits into Texto "A0" and Numero "99", 99 + 1 = 100 is
                // longer, so Texto becomes "A" and the result is "A100".
                if (Resultado.Length > Numero.Length && Texto.EndsWith("0"))
                {
                    Texto = Texto.Substring(0, Texto.Length - 1);
                }
                return Texto + Resultado;
            }
            else
                return "1";
        }

        /// <summary>
        /// Devuelve el folio auto-numérico o consecutivo de un campo/tabla.
        /// </summary>
        public string Consecutivo(string NombreTabla, string NombreCampo, string Sucursal = "")
        {
            clsAccesoDatos Datos = new clsAccesoDatos();
            string Instruccion;
            string Folio;

            // An empty Sucursal uses the "[Tabla]" prefix. Otherwise the session's Rfc is combined
            // with the given branch.
            if (Sucursal == "")
                Sucursal = "[Tabla]";
            else
                Sucursal = Session["Rfc"] + Sucursal;
            

            Instruccion = "SELECT TOP 1 " + NombreCampo + " FROM " + Sucursal + NombreTabla + " ORDER BY Id DESC";
            Folio = Datos.DatoTablas(Instruccion);

            // An empty result from DatoTablas starts the sequence at "1". Any other text,
            // including a non-numeric one, goes through CalcularNumeracion.
            if (Folio == "")
                return "1";
            else
            {                
                do
                {
                    Folio = CalcularNumeracion(Folio);
                }
                while (Repetido(NombreTabla, NombreCampo, Folio));

                return Folio;
            }
        }

        /// <summary>
        /// Devuelve la clave del siguiente documento.
        /// </summary>
        public string FolioCampoDocumento(string Documento, string Campo, string Sucursal = "")
        {
            DataTable Tabla = new DataTable();
            string Instruccion;

            clsAccesoDatos Datos = new clsAccesoDatos();

            if (Sucursal == "")
                Sucursal = Session["Sucursal"].ToString();
            

            // Ordering is by Campo itself rather than Id. For a text column the order is
            // alphabetical, so "9" ranks above "10" and becomes the starting value.
            Instruccion = "SELECT TOP 1 " + Campo + " FROM " + Session["Rfc"] + Sucursal + Documento + "  ORDER BY " + Campo + " DESC";

            Tabla = Datos.RegistroConsultado(Instruccion);
            if (Tabla.Rows.Count > 0)
            {
                string Numeracion = Tabla.Rows[0][Campo].ToString();

                do
                {
                    Numeracion = CalcularNumeracion(Numeracion);
                }
                while (Repetido(Documento, Campo, Numeracion));


                return Numeracion;
            }
            else
                return "1";
        }
    }
}

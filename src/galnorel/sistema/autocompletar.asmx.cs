/*
 * Serves autocomplete suggestions for clients, suppliers and articles through script-callable web
 * methods. Each method escapes the typed prefix with EscaparTexto, builds a display expression and
 * a LIKE filter, asks the matching business class for up to 20 rows, and converts the display
 * column into a string array with TraspasoDatos. Three of the methods splice a configuration value
 * from clsAccesoDatos.DatoConfiguracion into the display expression.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Data;
using System.Data.SqlClient;

using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class autocompletar : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true)]
        public string[] ListaCliente(string prefixText) 
        {
            clsClientes nCliente = new clsClientes();
            clsAccesoDatos nAccesoDatos = new clsAccesoDatos();
            DataTable Registros = new DataTable();

            String Datos = nAccesoDatos.DatoConfiguracion("BusquedaListaCliente");
            String wTexto = this.EscaparTexto(prefixText);
            // Each suggestion starts with '0.', the row Id and '.- ', so Id 15 yields '0.15.- '
            // before the configured text.
            string wCampos = "('0' + '.' + CAST(Id AS VARCHAR(10)) + '.- ' " + Datos + ") AS RazonSocial";
            // The prefix may appear anywhere in any of the four columns, so 'ab' matches a street
            // or code containing 'ab'.
            string wCondicion = "NombreEmpresa LIKE '%" + wTexto + "%' OR RazonSocial LIKE '%" + wTexto + "%' OR Calle LIKE '%" + wTexto + "%' OR Codigo LIKE '%" + wTexto + "%'";

            Registros = nCliente.ListadoAutocompletar(wCampos, wCondicion, 20);
            String[] Clientes = this.TraspasoDatos(Registros, "RazonSocial");
            return Clientes;
        }

        [WebMethod(EnableSession = true)]
        public string[] ListaProveedor(string prefixText)
        {
            clsProveedores nProveedor = new clsProveedores();
            clsAccesoDatos nAccesoDatos = new clsAccesoDatos();
            DataTable Registros = new DataTable();
            // Reads the same key as ListaCliente, so suppliers share the client display expression
            // and filter columns.
            String Datos = nAccesoDatos.DatoConfiguracion("BusquedaListaCliente");
            String wTexto = this.EscaparTexto(prefixText);
            string wCampos = "('0' + '.' + CAST(Id AS VARCHAR(10)) + '.- ' " + Datos + ") AS RazonSocial";
            string wCondicion = "NombreEmpresa LIKE '%" + wTexto + "%' OR RazonSocial LIKE '%" + wTexto + "%' OR Calle LIKE '%" + wTexto + "%' OR Codigo LIKE '%" + wTexto + "%'";
            Registros = nProveedor.ListadoAutocompletar(wCampos, wCondicion, 20);
            String[] Proveedores = this.TraspasoDatos(Registros, "RazonSocial");
            return Proveedores;
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod]
        public string[] ListaNombreArticulo(string prefixText, int count, string contextKey)
        {
            clsArticulos articulos = new clsArticulos();
            clsAccesoDatos nAccesoDatos = new clsAccesoDatos();
            DataTable Registros = new DataTable();
            String Datos = nAccesoDatos.DatoConfiguracion("BusquedaListaNombreArticulo");
            String wTexto = this.EscaparTexto(prefixText);
            // contextKey is placed in double quotes with inner quotes doubled, cast to text and
            // shown as ' [$...]'; REPLACE then turns every comma in the result into a space.
            String wCampos = "REPLACE((CAST(Id AS VARCHAR(10)) + '.' " + Datos + " + ' [$' + CAST(\"" + contextKey.Replace("\"", "\"\"") + "\" AS VARCHAR(10)) + ']'),',',' ') AS Descripcion";
            string wCondicion = "CodigoBarras LIKE '%" + wTexto + "%' " + " OR Descripcion LIKE '%" + wTexto + "%'";
            Registros = articulos.ListadoAutocompletar(wCampos, wCondicion, 20, "");
            String[] Articulos = this.TraspasoDatos(Registros, "Descripcion");
            return Articulos;
        }

        [WebMethod(EnableSession = true)]
        public string[] ListaArticulo(string prefixText)
        {
            clsArticulos articulos = new clsArticulos();
            DataTable Registros = new DataTable();

            String wTexto = this.EscaparTexto(prefixText);
            // There is no configuration lookup here, so Id 7 with description 'Tornillo' gives '7
            // - Tornillo'.
            string wCampos = "(CAST(Id AS VARCHAR(10)) + ' - ' + Descripcion) AS Descripcion";
            string wCondicion = "CodigoBarras LIKE '%" + wTexto + "%' OR Descripcion LIKE '%" + wTexto + "%'";
            Registros = articulos.ListadoAutocompletar(wCampos, wCondicion, 20, "");

            String[] Articulos = this.TraspasoDatos(Registros, "Descripcion");

            return Articulos;
        }


        /// <summary>
        /// Copies one column of each row into an array sized to the row count. An empty table
        /// yields one element, 'No hay Resultados'. If reading a row throws, the array is returned
        /// as filled so far, with the remaining slots null.
        /// </summary>
        public string[] TraspasoDatos(DataTable Tabla, String Campo)
        {
            int j = Tabla.Rows.Count;

            if (j == 0)
                j = 1;

            String[] Registros = new String[j];

            j = 0;

            try
            {
                foreach (DataRow Registro in Tabla.Rows)
                {
                    Registros.SetValue(Registro[Campo].ToString(), j);
                    j++;
                }

                if (j == 0)
                    Registros.SetValue("No hay Resultados", j);
            }
            catch
            {
            }

            return Registros;
        }

        /// <summary>
        /// Doubles single quotes, so O'Brien becomes O''Brien inside the quoted LIKE literals; null
        /// becomes empty, which turns each pattern into '%%'.
        /// </summary>
        private String EscaparTexto(String Texto)
        {
            if (Texto == null)
                return "";

            return Texto.Replace("'", "''");
        }
    }
}

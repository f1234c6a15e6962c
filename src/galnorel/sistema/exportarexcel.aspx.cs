/*
 * Reads Id and Listado from the query string and passes them to clsExportarExcel.Exportar, which
 * does the export; the Error it returns is not used on this page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BririRen.galnorel.sistema.clases;
using System.Data;
using System.Data.SqlClient;

namespace BririRen.galnorel.sistema
{
    public class exportarexcel : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string Error;

            string Id = Request.QueryString.Get("Id");
            string Listado = Request.QueryString.Get("Listado");


            DataTable Datos = new DataTable();
            clsExportarExcel Excel = new clsExportarExcel();
            Excel.Exportar(out Error, Id, Listado);
        }
    }
}

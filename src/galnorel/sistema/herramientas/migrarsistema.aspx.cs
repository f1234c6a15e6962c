/*
 * Handles the import button: once the Rfc, origin database and destination database boxes are all
 * filled, it passes them to clsImportarExcel.Migrar and shows the message returned through its out
 * parameter in LblError.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    public partial class migrarsistema : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void BtnImportarDatos_Click(object sender, EventArgs e)
        {
            string APP_MensajeInterno = "";
            LblError.Text = "";

            clsImportarExcel ImportarExcel = new clsImportarExcel();
            // The check only compares against the empty string, so a box holding only spaces still
            // reaches Migrar.
            if (TxtRfc.Text == "" || TxtBDorigen.Text == "" || TxtBDdestino.Text == "")
                LblError.Text = "No indicaste la informacion necesaria";
            else
            {
                ImportarExcel.Migrar(out APP_MensajeInterno, TxtRfc.Text, TxtBDorigen.Text, TxtBDdestino.Text);
                LblError.Text = APP_MensajeInterno;
            }
        }
    }
}

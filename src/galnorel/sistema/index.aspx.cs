using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    public partial class index : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack) {
                string Error = "";

                //Sin datos de sesion no hay empresa que verificar: la pagina maestra la llena o envia al inicio de sesion.
                if (Session["Usuario"] != null && Session["Usuario"].ToString() == "")
                    new clsAccesoDatos().LlenarSession("");
                if (Session["Usuario"] == null || Session["Usuario"].ToString() == "")
                    return;

                //Crea o actualiza las tablas de la empresa.
                try
                {
                    clsActualizaciones ObjActualizaciones = new clsActualizaciones();
                    ObjActualizaciones.Verificar(out Error);
                }
                catch (Exception Err)
                {
                    Error = Err.Message;
                }

                PnlCaja.Visible = new clsAutorizacion().ValidaPermiso(Session["Usuario"].ToString(), Session["IdEmpresa"].ToString(), "CrearCaja") == "1";
                if (Error != "") LblError.Text = Error;
            } //IsPostBack
        } //Page_Load

        //Abre una caja con su saldo inicial y caja chica (clsCorteCaja.Agregar la deja en Session["IdCaja"]) y abre el cajon si asi se configuro.
        protected void BtnAbrirCaja_Click(object sender, EventArgs e)
        {
            try
            {
                new clsCorteCaja().Agregar(Convert.ToDouble(TxtSaldoInicial.Text), Convert.ToDouble(TxtCajaChica.Text));
                LblCaja.Text = "Caja " + Session["IdCaja"] + " abierta.";
                if (new clsAccesoDatos().DatoConfiguracion("AbrirCajonCaja") == "1")
                    new clsImpresionDirecta().AbrirCajon();
            }
            catch (Exception Err)
            {
                LblError.Text = Err.Message;
            }
        }
    } //index
}

namespace BririRen.galnorel.sistema
{
    public partial class index
    {
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.Panel PnlCaja;
        protected global::System.Web.UI.WebControls.TextBox TxtSaldoInicial;
        protected global::System.Web.UI.WebControls.TextBox TxtCajaChica;
        protected global::System.Web.UI.WebControls.Button BtnAbrirCaja;
        protected global::System.Web.UI.WebControls.Label LblCaja;
    }
}

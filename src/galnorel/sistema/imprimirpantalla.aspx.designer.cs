namespace BririRen.galnorel.sistema
{
    public partial class imprimirpantalla
    {
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.Label LblInfo;
        protected global::System.Web.UI.WebControls.Label LblExito;
        protected global::System.Web.UI.WebControls.Label LblAlerta;
        protected global::System.Web.UI.ScriptManager sm1;
        protected global::Microsoft.Reporting.WebForms.ReportViewer ReportViewer1;
    }
}

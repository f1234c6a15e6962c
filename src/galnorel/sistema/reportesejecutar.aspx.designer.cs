namespace BririRen.galnorel.sistema
{
    public partial class reportesejecutar
    {
        protected global::System.Web.UI.WebControls.Label LblError;

        protected global::System.Web.UI.WebControls.Label LblInfo;

        protected global::System.Web.UI.WebControls.Label LblExito;

        protected global::System.Web.UI.WebControls.Label LblAlerta;

        protected global::System.Web.UI.WebControls.Literal InstruccionJavaScript;

        protected global::System.Web.UI.WebControls.HiddenField VarNombreReporte;

        protected global::Microsoft.Reporting.WebForms.ReportViewer ReportViewer1;
    }
}

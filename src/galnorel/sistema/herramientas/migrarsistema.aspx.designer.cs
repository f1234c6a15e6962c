namespace BririRen.galnorel.sistema
{
    public partial class migrarsistema
    {
        protected global::System.Web.UI.WebControls.Label LblError;

        protected global::System.Web.UI.WebControls.Label LblInfo;

        protected global::System.Web.UI.WebControls.Label LblExito;

        protected global::System.Web.UI.WebControls.Label LblAlerta;

        protected global::System.Web.UI.WebControls.LinkButton LnkCancelar;

        protected global::System.Web.UI.WebControls.Label EtiInstruccion;

        protected global::System.Web.UI.WebControls.TextBox TxtRfc;

        protected global::System.Web.UI.WebControls.TextBox TxtBDorigen;

        protected global::System.Web.UI.WebControls.TextBox TxtBDdestino;

        protected global::System.Web.UI.WebControls.Button BtnImportar;

        protected global::System.Web.UI.WebControls.HiddenField VarIdAgregado;

        protected global::System.Web.UI.WebControls.HiddenField VarExtension;
    }
}

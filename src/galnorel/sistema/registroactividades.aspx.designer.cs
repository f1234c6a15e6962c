namespace BririRen.galnorel.sistema
{
    public partial class registroactividades
    {
        protected global::System.Web.UI.WebControls.Label LblError;
        protected global::System.Web.UI.WebControls.Label LblInfo;
        protected global::System.Web.UI.WebControls.Label LblExito;
        protected global::System.Web.UI.WebControls.Label LblAlerta;
        protected global::System.Web.UI.WebControls.LinkButton LnkCatalogos;
        protected global::System.Web.UI.WebControls.HiddenField VarId;
        protected global::System.Web.UI.WebControls.Table Table1;
        protected global::System.Web.UI.WebControls.TableRow TableRow1;
        protected global::System.Web.UI.WebControls.TableCell TableCell1;
        protected global::System.Web.UI.WebControls.TableCell TableCell2;
        protected global::System.Web.UI.WebControls.TextBox TxtIdObjeto;
        protected global::System.Web.UI.WebControls.TableRow TableRow2;
        protected global::System.Web.UI.WebControls.TableCell TableCell3;
        protected global::System.Web.UI.WebControls.TableCell TableCell4;
        protected global::System.Web.UI.WebControls.TextBox TxtObjeto;
        protected global::System.Web.UI.WebControls.TableRow TableRow3;
        protected global::System.Web.UI.WebControls.TableCell TableCell5;
        protected global::System.Web.UI.WebControls.TableCell TableCell6;
        protected global::System.Web.UI.WebControls.TextBox TxtActividad;
        protected global::System.Web.UI.WebControls.TableRow TableRow4;
        protected global::System.Web.UI.WebControls.TableCell TableCell7;
        protected global::System.Web.UI.WebControls.TableCell TableCell8;
        protected global::System.Web.UI.WebControls.TextBox TxtFecha;
        protected global::System.Web.UI.WebControls.TableRow TableRow5;
        protected global::System.Web.UI.WebControls.TableCell TableCell9;
        protected global::System.Web.UI.WebControls.TableCell TableCell10;
        protected global::System.Web.UI.WebControls.TextBox TxtUsuario;
        protected global::System.Web.UI.WebControls.TableRow TableRow6;
        protected global::System.Web.UI.WebControls.TableCell TableCell11;
        protected global::System.Web.UI.WebControls.TableCell TableCell12;
        protected global::System.Web.UI.WebControls.TextBox TxtReferencia;
    }
}

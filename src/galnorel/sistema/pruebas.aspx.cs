namespace BririRen.galnorel.sistema
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using AjaxControlToolkit;
    using System.Drawing;

    public class pruebas : System.Web.UI.Page
    {
        private TabContainer tbcDynamic;

        protected ImageButton BtnPrueba;
        protected ImageButton BtnRegresar;
        protected Label LblError;
        protected Label LblInfo;
        protected Panel Panel;

        protected void Page_Load(object sender, EventArgs e)
        {
            for (int i = 0; i < 10; i++)
            {
                Table dynamicTable = new Table();

                TableRow dynamicTableRow = new TableRow();
                TableCell dynamicTableCell = new TableCell();
                TextBox txtBox = new TextBox();
                // The suffix equals the tab index, which btnShowText_Click uses to find the box in
                // the active tab.
                txtBox.ID = "txtB" + i;
                dynamicTableCell.Controls.Add(txtBox);
                Button dynamicButton = new Button();
                dynamicButton.Text = "ShowText" + i;
                dynamicButton.ID = "btn" + i;

                // The handler is attached on every request, because a dynamic button raises Click
                // only if it is recreated with the same ID.
                dynamicButton.Click += new EventHandler(this.btnShowText_Click);
                dynamicTableCell.Controls.Add(dynamicButton);

                dynamicTableRow.Cells.Add(dynamicTableCell);
                dynamicTable.Rows.Add(dynamicTableRow);

                // Assumes createTab produced exactly ten tabs; this loop bound must match that
                // one.
                tbcDynamic.Tabs[i].Controls.Add(dynamicTable);
            }
            Panel.Controls.Add(tbcDynamic);
        }

        /// <summary>
        /// Tabs are built during Init, before view state and posted values are applied, so the same
        /// tab IDs exist on every request and their state can be restored.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            try
            {
                createTab();
            }
            catch (Exception E)
            {
                LblError.Text = E.Message;
            }

        }

        public void createTab()
        {
            tbcDynamic = new TabContainer();
            //This loop will generate 10 Tabs..
            for (int i = 0; i < 10; i++)
            {
                TabPanel tab = new TabPanel();
                tab.HeaderText = "Pestaña " + i;
                tab.ID = "tab" + i.ToString();
                tab.Height = Unit.Pixel(2000);
                tab.Width = Unit.Pixel(2000);
                tab.BackColor = Color.Aqua;
                tbcDynamic.Tabs.Add(tab); //Add the tabpanel to the Tabcontainer
            }


        }

        protected void btnShowText_Click(object sender, EventArgs e)
        {
            TextBox txtBox = (TextBox)tbcDynamic.ActiveTab.FindControl("txtB" + tbcDynamic.ActiveTabIndex);
            LblInfo.Text = txtBox.Text;
        }

        protected void BtnPrueba_Click(object sender, EventArgs e)
        {
            createTab();

        }

        protected void BtnRegresar_Click(object sender, EventArgs e)
        {
            Response.Redirect("index.aspx");

        }


    }
}

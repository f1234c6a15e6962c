/*
 * Runs the cash register close screen. On first load it shows a popup grid of registers whose
 * state is blank. Picking one loads the register's opening money, petty cash and recorded totals
 * per payment type. The cashier then types counts of each bill and coin: Calcular turns the counts
 * into a counted total and Diferencia compares that against the recorded figures. Guardar writes
 * the close through clsCorteCaja, locks the inputs and switches the page to an observations-only
 * mode. ImprimirReporte sends the saved close to screen, PDF, a ticket printer or a named printer.
 * The selected register and the save state are carried between postbacks in hidden fields.
 */
namespace BririRen.galnorel.sistema
{
    using AjaxControlToolkit;
    using BririRen.galnorel.sistema.clases;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Code-behind for the close page. Its handlers talk to one another only through control
    /// values: VarId holds the chosen register, VarEstado the save state and VarEfectivoRegistrado
    /// the raw recorded cash, so every postback rebuilds its work from these fields.
    /// </summary>
    public class cortecaja : Page
    {
        /// <summary>
        /// Shared helper used here for currency formatting ("Moneda"), for reading and writing
        /// per-user configuration keys, and for one scalar query against the payments table.
        /// </summary>
        private clsAccesoDatos Acceso = new clsAccesoDatos();
        /// <summary>
        /// Register data access. It lists open registers, reads a register's header and its
        /// recorded totals, writes the close, and updates observations.
        /// </summary>
        private clsCorteCaja Caja = new clsCorteCaja();
        protected TableCell TableCell1;
        protected TableCell TableCell10;
        protected TableCell TableCell11;
        protected TableCell TableCell12;
        protected TableCell TableCell13;
        protected TableCell TableCell14;
        protected TableCell TableCell15;
        protected TableCell TableCell16;
        protected TableCell TableCell17;
        protected TableCell TableCell18;
        protected TableCell TableCell19;
        protected TableCell TableCell2;
        protected TableCell TableCell20;
        protected TableCell TableCell21;
        protected TableCell TableCell22;
        protected TableCell TableCell23;
        protected TableCell TableCell24;
        protected TableCell TableCell25;
        protected TableCell TableCell26;
        protected TableCell TableCell27;
        protected TableCell TableCell28;
        protected TableCell TableCell29;
        protected TableCell TableCell3;
        protected TableCell TableCell30;
        protected TableCell TableCell31;
        protected TableCell TableCell32;
        protected TableCell TableCell33;
        protected TableCell TableCell34;
        protected TableCell TableCell35;
        protected TableCell TableCell36;
        protected TableCell TableCell37;
        protected TableCell TableCell39;
        protected TableCell TableCell4;
        protected TableCell TableCell40;
        protected TableCell TableCell41;
        protected TableCell TableCell42;
        protected TableCell TableCell43;
        protected TableCell TableCell44;
        protected TableCell TableCell45;
        protected TableCell TableCell46;
        protected TableCell TableCell47;
        protected TableCell TableCell48;
        protected TableCell TableCell49;
        protected TableCell TableCell5;
        protected TableCell TableCell50;
        protected TableCell TableCell51;
        protected TableCell TableCell6;
        protected TableCell TableCell7;
        protected TableCell TableCell8;
        protected TableCell TableCell9;
        protected Table Table1;
        protected Table Table2;
        protected TableRow TableRow1;
        protected TableRow TableRow2;
        protected TableRow TableRow3;
        protected TableRow TableRow4;
        protected TableRow TableRow5;
        protected NumericUpDownExtender NumericUpDown;
        /// <summary>
        /// Turns the client-supplied printer list into strings and builds the serialized document
        /// that client-side printing consumes.
        /// </summary>
        private clsImprimirReporte Imprimir = new clsImprimirReporte();
        protected Panel Panel2;
        protected ModalPopupExtender PopupConfiguraciones;
        protected Panel PnlCaja;
        protected Panel PnlConfiguraciones;
        protected Panel PnlContarDinero;
        protected Panel PnlContarDineroTitulo;
        protected Panel PnlDejarCaja;
        protected DropDownList CmbImpresora;
        protected DropDownList CmbTipoImpresion;
        protected FilteredTextBoxExtender filCheque;
        protected FilteredTextBoxExtender filDeposito;
        protected FilteredTextBoxExtender filDolar;
        protected FilteredTextBoxExtender filEfectivo;
        protected FilteredTextBoxExtender filMoneda;
        protected FilteredTextBoxExtender filMoneda01;
        protected FilteredTextBoxExtender filMoneda02;
        protected FilteredTextBoxExtender filMoneda1;
        protected FilteredTextBoxExtender filMoneda10;
        protected FilteredTextBoxExtender filMoneda100;
        protected FilteredTextBoxExtender filMoneda1000;
        protected FilteredTextBoxExtender filMoneda2;
        protected FilteredTextBoxExtender filMoneda20;
        protected FilteredTextBoxExtender filMoneda200;
        protected FilteredTextBoxExtender filMoneda5;
        protected FilteredTextBoxExtender filMoneda50;
        protected FilteredTextBoxExtender filMoneda500;
        protected FilteredTextBoxExtender filTarjeta;
        protected FilteredTextBoxExtender filVales;
        protected Label Label;
        protected Label TxtMoneda;
        protected Label TxtMoneda01;
        protected Label TxtMoneda02;
        protected Label TxtMoneda1;
        protected Label TxtMoneda10;
        protected Label TxtMoneda100;
        protected Label TxtMoneda1000;
        protected Label TxtMoneda2;
        protected Label TxtMoneda20;
        protected Label TxtMoneda200;
        protected Label TxtMoneda5;
        protected Label TxtMoneda50;
        protected Label TxtMoneda500;
        protected HiddenField VarPopup;
        /// <summary>
        /// Popup for choosing a register; CargarLista points it at PnlCaja before showing it.
        /// </summary>
        protected ModalPopupExtender VarPopupCaja;

        /// <summary>
        /// Opens the cash drawer on demand. Any failure is caught and its message shown in
        /// LblError, so the page still renders normally.
        /// </summary>
        protected void AbrirCajon_Click(object sender, EventArgs e)
        {
            clsImpresionDirecta impresionDirecta = new clsImpresionDirecta();
            try
            {
                impresionDirecta.AbrirCajon();
            }
            catch (Exception exception)
            {
                LblError.Text = exception.Message;
            }
        }

        /// <summary>
        /// Recomputes counted totals and differences without saving anything.
        /// </summary>
        protected void BtnCalcular_Click(object sender, EventArgs e)
        {
            Calcular();
        }

        protected void BtnGuardar_Click(object sender, EventArgs e)
        {
            Calcular();
            Guardar();
            // Guardar's first-save path sets VarEstado to "Creado", so this check sees the state
            // left by the save just done. "Creado" opens the report in a new tab; any other value
            // replaces the current page.
            if (VarEstado.Value == "Creado")
            {
                Response.Write("<script type='text/javascript'>window.open('mostrar.aspx?Listado=Corte&Id=" + VarId.Value + "','_blank');</script>");
            }
            else
            {
                Response.Write("<script type='text/javascript'>window.open('mostrar.aspx?Listado=Corte&Id=" + VarId.Value + "','_self');</script>");
            }
        }

        protected void BtnGuardarConfiguraciones_Click(object sender, EventArgs e)
        {
            // The three keys are "<setting>.<user>.CorteCaja" and are read back by Page_Load,
            // Impresoras and the grid selection handler. Session["Usuario"] must be set, because
            // calling ToString on a missing session value throws.
            Acceso.GuardarenConfiguraciones("Copias." + Session["Usuario"].ToString() + ".CorteCaja", TxtCopias.Text, "No de copias de impresion");
            Acceso.GuardarenConfiguraciones("Impresora." + Session["Usuario"].ToString() + ".CorteCaja", CmbImpresora.SelectedValue, "Indica el nombre de la impresora que usara el sistema para imprimir");
            Acceso.GuardarenConfiguraciones("Impresion." + Session["Usuario"].ToString() + ".CorteCaja", CmbTipoImpresion.SelectedValue, "Indica el tipo de impresion que realizara el sistema");
        }

        /// <summary>
        /// Printing needs an earlier save. ImprimirReporte calls Guardar again, but in the "Creado"
        /// state that call only re-saves observations and resends the PDF.
        /// </summary>
        protected void BtnImprimir_Click(object sender, EventArgs e)
        {
            if (VarEstado.Value == "Creado")
            {
                ImprimirReporte();
                Response.Write("<script type='text/javascript'>window.open('mostrar.aspx?Listado=Corte&Id=" + VarId.Value + "','_self');</script>");
            }
            else
            {
                LblError.Text = "Primero debes guardar el documento";
            }
        }

        /// <summary>
        /// Blank inputs are set to "0" so the conversions below do not throw on empty text. Text
        /// that is not a number still makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        protected void Calcular()
        {
            if (TxtNumMoneda1000.Text == "")
            {
                TxtNumMoneda1000.Text = "0";
            }
            if (TxtNumMoneda500.Text == "")
            {
                TxtNumMoneda500.Text = "0";
            }
            if (TxtNumMoneda200.Text == "")
            {
                TxtNumMoneda200.Text = "0";
            }
            if (TxtNumMoneda100.Text == "")
            {
                TxtNumMoneda100.Text = "0";
            }
            if (TxtNumMoneda50.Text == "")
            {
                TxtNumMoneda50.Text = "0";
            }
            if (TxtNumMoneda20.Text == "")
            {
                TxtNumMoneda20.Text = "0";
            }
            if (TxtNumMoneda10.Text == "")
            {
                TxtNumMoneda10.Text = "0";
            }
            if (TxtNumMoneda5.Text == "")
            {
                TxtNumMoneda5.Text = "0";
            }
            if (TxtNumMoneda2.Text == "")
            {
                TxtNumMoneda2.Text = "0";
            }
            if (TxtNumMoneda1.Text == "")
            {
                TxtNumMoneda1.Text = "0";
            }
            if (TxtNumMoneda.Text == "")
            {
                TxtNumMoneda.Text = "0";
            }
            if (TxtNumMoneda02.Text == "")
            {
                TxtNumMoneda02.Text = "0";
            }
            if (TxtNumMoneda01.Text == "")
            {
                TxtNumMoneda01.Text = "0";
            }
            if (TxtEfectivoContado.Text == "")
            {
                TxtEfectivoContado.Text = "0";
            }
            if (TxtValeContado.Text == "")
            {
                TxtValeContado.Text = "0";
            }
            if (TxtTarjetaContado.Text == "")
            {
                TxtTarjetaContado.Text = "0";
            }
            if (TxtChequeContado.Text == "")
            {
                TxtChequeContado.Text = "0";
            }
            if (TxtDepositoContado.Text == "")
            {
                TxtDepositoContado.Text = "0";
            }
            if (TxtDolarContado.Text == "")
            {
                TxtDolarContado.Text = "0";
            }
            if (TxtTipoCambio.Text == "")
            {
                TxtTipoCambio.Text = "0";
            }
            // Each amount is the count times the face value; for example, 3 bills of 500 give
            // "1500".
            TxtMoneda1000.Text = (Convert.ToInt32(TxtNumMoneda1000.Text) * 1000).ToString();
            TxtMoneda500.Text = (Convert.ToInt32(TxtNumMoneda500.Text) * 500).ToString();
            TxtMoneda200.Text = (Convert.ToInt32(TxtNumMoneda200.Text) * 200).ToString();
            TxtMoneda100.Text = (Convert.ToInt32(TxtNumMoneda100.Text) * 100).ToString();
            TxtMoneda50.Text = (Convert.ToInt32(TxtNumMoneda50.Text) * 50).ToString();
            TxtMoneda20.Text = (Convert.ToInt32(TxtNumMoneda20.Text) * 20).ToString();
            TxtMoneda10.Text = (Convert.ToInt32(TxtNumMoneda10.Text) * 10).ToString();
            TxtMoneda5.Text = (Convert.ToInt32(TxtNumMoneda5.Text) * 5).ToString();
            TxtMoneda2.Text = (Convert.ToInt32(TxtNumMoneda2.Text) * 2).ToString();
            TxtMoneda1.Text = Convert.ToInt32(TxtNumMoneda1.Text).ToString();
            // The three smallest coins are multiplied as doubles. For example, 3 coins × 0.5 give
            // "1.5", which the sum below parses back with Convert.ToDecimal.
            TxtMoneda.Text = (Convert.ToInt32(TxtNumMoneda.Text) * 0.5).ToString();
            TxtMoneda02.Text = (Convert.ToInt32(TxtNumMoneda02.Text) * 0.2).ToString();
            TxtMoneda01.Text = (Convert.ToInt32(TxtNumMoneda01.Text) * 0.1).ToString();
            // Counted cash is the sum of every denomination amount. It overwrites whatever was
            // typed in TxtEfectivoContado. Example: 2×500 + 3×20 + 4×0.5 = 1000 + 60 + 2 = 1062.
            TxtEfectivoContado.Text = ((((((((((((Convert.ToInt32(TxtMoneda1000.Text) + Convert.ToInt32(TxtMoneda500.Text)) + Convert.ToInt32(TxtMoneda200.Text)) + Convert.ToInt32(TxtMoneda100.Text)) + Convert.ToInt32(TxtMoneda50.Text)) + Convert.ToInt32(TxtMoneda20.Text)) + Convert.ToInt32(TxtMoneda10.Text)) + Convert.ToInt32(TxtMoneda5.Text)) + Convert.ToInt32(TxtMoneda2.Text)) + Convert.ToInt32(TxtMoneda1.Text)) + Convert.ToDecimal(TxtMoneda.Text)) + Convert.ToDecimal(TxtMoneda02.Text)) + Convert.ToDecimal(TxtMoneda01.Text)).ToString();
            // Multiplication binds first, so only the dollar count is converted by the exchange
            // rate. Example: cash 1062 + card 500 + 100 dollars × 17 = 1062 + 500 + 1700 = 3262.
            TxtTotalContado.Text = Convert.ToString(Convert.ToDouble(TxtEfectivoContado.Text) + Convert.ToDouble(TxtValeContado.Text) + Convert.ToDouble(TxtTarjetaContado.Text) + Convert.ToDouble(TxtChequeContado.Text) + Convert.ToDouble(TxtDepositoContado.Text) + Convert.ToDouble(TxtDolarContado.Text) * Convert.ToDouble(TxtTipoCambio.Text));
            // Differences are refreshed on every calculation so they always reflect the latest
            // counts.
            Diferencia();
        }

        /// <summary>
        /// Loads the recorded totals for register Id into the "Registrado" column. The query result
        /// must have at least one row, because every access below reads Rows[0].
        /// </summary>
        protected void CargarCaja(string Id)
        {
            DataTable valores = Caja.SeleccionarValores(Id);
            foreach (DataColumn Columna in valores.Columns)
                if (valores.Rows[0][Columna].ToString() == "")
                    valores.Rows[0][Columna] = 0;
            if (valores.Rows[0]["Vale"].ToString() != "")
            {
                TxtValeRegistrado.Text = Acceso.Formato(Convert.ToDouble(valores.Rows[0]["Vale"]), "Moneda");
                TxtTarjetaRegistrado.Text = Acceso.Formato(Convert.ToDouble(valores.Rows[0]["Tarjeta"]), "Moneda");
                TxtChequeRegistrado.Text = Acceso.Formato(Convert.ToDouble(valores.Rows[0]["Cheque"]), "Moneda");
                TxtDepositoRegistrado.Text = Acceso.Formato(Convert.ToDouble(valores.Rows[0]["Deposito"]), "Moneda");
                TxtDolarRegistrado.Text = Acceso.Formato(Convert.ToDouble(valores.Rows[0]["CantidadDolar"]), "Moneda");
                // The exchange rate comes from the register row and is shown formatted as
                // currency; Calcular and Diferencia parse it back.
                TxtTipoCambio.Text = Acceso.Formato(Convert.ToDouble(valores.Rows[0]["TipoCambio"]), "Moneda");
                // The unadjusted recorded cash is kept aside here. Guardar sends this value as the
                // registered cash, while TxtEfectivoRegistrado shows the adjusted figure computed
                // below.
                VarEfectivoRegistrado.Value = valores.Rows[0]["Efectivo"].ToString();
                long idCaja;
                // If Id does not parse, TryParse leaves idCaja at 0, and the query then filters on
                // IdCaja=0.
                long.TryParse(Id, out idCaja);
                // Expenses are the sum of AbonoTotal over payments linked to this register. The
                // table name is built from the session's Rfc and Sucursal values plus "pagos".
                TxtGastos.Text = Acceso.DatoTablas("SELECT SUM(AbonoTotal) FROM " + Session["Rfc"] + Session["Sucursal"] + "pagos WHERE IdCaja=" + idCaja);
                // An empty result (no payments) or "Error" from the query both count as zero
                // expenses.
                if ((TxtGastos.Text == "") || (TxtGastos.Text == "Error"))
                {
                    TxtGastos.Text = "0";
                }
                if (TxtEfectivoRegistrado.Text == "")
                {
                    TxtEfectivoRegistrado.Text = "0";
                }
                if (TxtValeRegistrado.Text == "")
                {
                    TxtValeRegistrado.Text = "0";
                }
                if (TxtTarjetaRegistrado.Text == "")
                {
                    TxtTarjetaRegistrado.Text = "0";
                }
                if (TxtChequeRegistrado.Text == "")
                {
                    TxtChequeRegistrado.Text = "0";
                }
                if (TxtDepositoRegistrado.Text == "")
                {
                    TxtDepositoRegistrado.Text = "0";
                }
                if (TxtDolarRegistrado.Text == "")
                {
                    TxtDolarRegistrado.Text = "0";
                }
                TxtGastos.Text = Acceso.Formato(Convert.ToDouble(TxtGastos.Text), "Moneda");
                // Expected cash is recorded cash + petty cash + opening money − expenses. Example:
                // 2000 + 500 + 1000 − 300 = 3200. TxtCajaChica and TxtDineroCaja must already be
                // filled; the grid handler sets them before calling here.
                TxtEfectivoRegistrado.Text = Acceso.Formato(((Convert.ToDouble(valores.Rows[0]["Efectivo"]) + Convert.ToDouble(TxtCajaChica.Text)) + Convert.ToDouble(TxtDineroCaja.Text)) - Convert.ToDouble(TxtGastos.Text), "Moneda");
                // The registered total adds the row's Vale, Tarjeta, Cheque, Deposito and Dolares
                // columns to the expected cash. The result is stored without currency formatting.
                TxtTotalRegistrado.Text = Convert.ToString(((((((Convert.ToDouble(TxtEfectivoRegistrado.Text) + Convert.ToDouble(valores.Rows[0]["Vale"])) + Convert.ToDouble(valores.Rows[0]["Tarjeta"])) + Convert.ToDouble(valores.Rows[0]["Cheque"])) + Convert.ToDouble(valores.Rows[0]["Deposito"])) + Convert.ToDouble(valores.Rows[0]["Dolares"]))));
            }
        }

        protected void CargarLista()
        {
            // The picker appears only while no register has been chosen, that is while LblCaja is
            // still empty. Registers whose EstadoCaja is an empty string are listed.
            if (LblCaja.Text == "")
            {
                GrillaCajas.DataSource = Caja.Listar("EstadoCaja = ''", 0);
                GrillaCajas.DataBind();
                VarPopupCaja.PopupControlID = "PnlCaja";
                VarPopupCaja.Show();
            }
        }

        /// <summary>
        /// Each difference is counted minus registered, so a negative value is a shortage. Example:
        /// counted cash 3150 against registered 3200 gives −50. Every Contado and Registrado field
        /// must hold parseable text, which Calcular and CargarCaja provide.
        /// </summary>
        protected void Diferencia()
        {
            TxtEfectivoDiferencia.Text = Acceso.Formato(Convert.ToDouble(TxtEfectivoContado.Text) - Convert.ToDouble(TxtEfectivoRegistrado.Text), "Moneda");
            TxtValeDiferencia.Text = Acceso.Formato(Convert.ToDouble(TxtValeContado.Text) - Convert.ToDouble(TxtValeRegistrado.Text), "Moneda");
            TxtTarjetaDiferencia.Text = Acceso.Formato(Convert.ToDouble(TxtTarjetaContado.Text) - Convert.ToDouble(TxtTarjetaRegistrado.Text), "Moneda");
            TxtChequeDiferencia.Text = Acceso.Formato(Convert.ToDouble(TxtChequeContado.Text) - Convert.ToDouble(TxtChequeRegistrado.Text), "Moneda");
            TxtDepositoDiferencia.Text = Acceso.Formato(Convert.ToDouble(TxtDepositoContado.Text) - Convert.ToDouble(TxtDepositoRegistrado.Text), "Moneda");
            TxtDolarDiferencia.Text = Acceso.Formato(Convert.ToDouble(TxtDolarContado.Text) - Convert.ToDouble(TxtDolarRegistrado.Text), "Moneda");
            // As with the counted total, only the dollar difference is multiplied by the exchange
            // rate before being added to the other differences.
            TxtTotalDiferencia.Text = Acceso.Formato(Convert.ToDouble(TxtEfectivoDiferencia.Text) + Convert.ToDouble(TxtValeDiferencia.Text) + Convert.ToDouble(TxtTarjetaDiferencia.Text) + Convert.ToDouble(TxtChequeDiferencia.Text) + Convert.ToDouble(TxtDepositoDiferencia.Text) + Convert.ToDouble(TxtDolarDiferencia.Text) * Convert.ToDouble(TxtTipoCambio.Text), "Moneda");
        }

        /// <summary>
        /// Used once the close is already saved: it updates only the observations and resends the
        /// close PDF. The page navigates to the listing only when no message comes back. The
        /// message, empty or not, replaces LblError, which clears any earlier error.
        /// </summary>
        public void GuardarObservaciones()
        {
            clsImprimir imprimir = new clsImprimir();
            string mensaje = "";
            Caja.GuardarObservaciones(VarId.Value, TxtObservaciones.Text);
            imprimir.EnviarPDF(out mensaje, VarId.Value, "Corte", CmbTipoImpresion.SelectedValue, "", "");
            if (mensaje == "")
            {
                Response.Write("<script type='text/javascript'>window.open('mostrar.aspx?Listado=Corte&Id=" + VarId.Value + "','_self');</script>");
            }
            LblError.Text = mensaje;
        }

        /// <summary>
        /// Runs on a postback whose event target is "ListarImpresoras". It rebuilds the printer
        /// dropdown from the serialized list in VarListaImpresoras.
        /// </summary>
        public void Impresoras()
        {
            string mensaje = "";
            List<string> listaImpresoras = Imprimir.DeserializarLista(out mensaje, VarListaImpresoras.Value);
            CmbImpresora.Items.Clear();
            // Every item is inserted at index 0, so the final order is reversed. For installed
            // printers [A, B] the list ends as B, A, ImpresoraTicket, Guardar en PDF, Mostrar en
            // pantalla.
            CmbImpresora.Items.Insert(0, new ListItem("Mostrar en pantalla", "Mostrar en pantalla"));
            CmbImpresora.Items.Insert(0, new ListItem("Guardar en PDF", "Guardar en PDF"));
            CmbImpresora.Items.Insert(0, new ListItem("ImpresoraTicket", "ImpresoraTicket"));
            if (mensaje == "")
            {
                for (int j = 0; j < listaImpresoras.Count; j++)
                {
                    CmbImpresora.Items.Insert(0, new ListItem(listaImpresoras[j], listaImpresoras[j]));
                }
            }
            else
            {
                LblError.Text = mensaje;
            }
            // The saved printer is matched against item Text. Because each item's text equals its
            // value, assigning SelectedValue then picks that same item.
            string impresora = Acceso.DatoConfiguracion("Impresora." + Session["Usuario"].ToString() + ".CorteCaja");
            for (int i = 0; i < CmbImpresora.Items.Count; i++)
            {
                if (impresora == CmbImpresora.Items[i].Text)
                {
                    CmbImpresora.SelectedValue = impresora;
                }
            }
        }

        private void InicializarLista()
        {
            // Starts the client-side ListaImpresoras function when the page renders.
            string script = "<script type='text/javascript'> ListaImpresoras();</script>";
            ScriptManager.RegisterStartupScript(this, typeof(Page), "invocarfuncion", script, false);
        }

        /// <summary>
        /// Fires when a register is picked in the grid. Cell 1 of the chosen row holds the register
        /// Id, which goes into VarId for every later postback.
        /// </summary>
        protected void GrillaListadoCajas_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            VarId.Value = GrillaCajas.Rows[e.NewSelectedIndex].Cells[1].Text;
            DataTable datosCaja = Caja.Seleccionar(VarId.Value);
            string fechaApertura = datosCaja.Rows[0]["FechaApertura"].ToString();
            string usuarioApertura = datosCaja.Rows[0]["UsuarioApertura"].ToString();
            // The opening balance and petty cash are filled before CargarCaja runs, because
            // CargarCaja parses them to compute expected cash.
            TxtDineroCaja.Text = Acceso.Formato(Convert.ToDouble(datosCaja.Rows[0]["SaldoInicial"]), "Moneda");
            TxtCajaChica.Text = Acceso.Formato(Convert.ToDouble(datosCaja.Rows[0]["CajaChica"]), "Moneda");
            LblCaja.Text = "Caja" + VarId.Value + " " + usuarioApertura + " " + fechaApertura;
            // The amount to leave in the register defaults to the opening balance.
            TxtDejarCaja.Text = Acceso.Formato(Convert.ToDouble(datosCaja.Rows[0]["SaldoInicial"]), "Moneda");
            string tipoImpresion = Acceso.DatoConfiguracion("Impresion." + Session["Usuario"].ToString() + ".CorteCaja");
            // Restores the user's saved print type, but only when it matches one of the dropdown's
            // values.
            for (int i = 0; i < CmbTipoImpresion.Items.Count; i++)
            {
                if (CmbTipoImpresion.Items[i].Value == tipoImpresion)
                {
                    CmbTipoImpresion.SelectedValue = tipoImpresion;
                }
            }
            InicializarLista();
            CargarCaja(VarId.Value);
            // When the configuration value is exactly "1", selecting a register also opens the
            // cash drawer. A drawer error is shown in LblError and does not stop the load.
            string abrirCajon = Acceso.DatoConfiguracion("AbrirCajonCaja");
            if (abrirCajon == "1")
            {
                try
                {
                    clsImpresionDirecta impresionDirecta = new clsImpresionDirecta();
                    impresionDirecta.AbrirCajon();
                }
                catch (Exception exception)
                {
                    LblError.Text = exception.Message;
                }
            }
        }

        /// <summary>
        /// Has two paths keyed on VarEstado. Before the first save, it writes the full close and
        /// locks the form. After that, it only saves observations.
        /// </summary>
        protected void Guardar()
        {
            if (VarEstado.Value == "Creado")
            {
                GuardarObservaciones();
            }
            else
            {
                clsImprimir imprimir = new clsImprimir();
                if (VarEfectivoRegistrado.Value == "")
                {
                    VarEfectivoRegistrado.Value = "0";
                }
                // Writes the close with state "Cerrada", every registered and counted amount, the
                // thirteen denomination counts as doubles, the amount to leave (passed as text)
                // and the observations. An empty return means success.
                string mensaje = Caja.Modificar(VarId.Value, Convert.ToDouble(TxtGastos.Text), "Cerrada", Convert.ToDouble(TxtTipoCambio.Text), Convert.ToDouble(VarEfectivoRegistrado.Value), Convert.ToDouble(TxtEfectivoContado.Text), Convert.ToDouble(TxtValeRegistrado.Text), Convert.ToDouble(TxtValeContado.Text), Convert.ToDouble(TxtTarjetaRegistrado.Text), Convert.ToDouble(TxtTarjetaContado.Text), Convert.ToDouble(TxtChequeRegistrado.Text), Convert.ToDouble(TxtChequeContado.Text), Convert.ToDouble(TxtDepositoRegistrado.Text), Convert.ToDouble(TxtDepositoContado.Text), Convert.ToDouble(TxtDolarRegistrado.Text), Convert.ToDouble(TxtDolarContado.Text), Convert.ToDouble(TxtNumMoneda1000.Text), Convert.ToDouble(TxtNumMoneda500.Text), Convert.ToDouble(TxtNumMoneda200.Text), Convert.ToDouble(TxtNumMoneda100.Text), Convert.ToDouble(TxtNumMoneda50.Text), Convert.ToDouble(TxtNumMoneda20.Text), Convert.ToDouble(TxtNumMoneda10.Text), Convert.ToDouble(TxtNumMoneda5.Text), Convert.ToDouble(TxtNumMoneda2.Text), Convert.ToDouble(TxtNumMoneda1.Text), Convert.ToDouble(TxtNumMoneda.Text), Convert.ToDouble(TxtNumMoneda02.Text), Convert.ToDouble(TxtNumMoneda01.Text), TxtDejarCaja.Text, this.TxtObservaciones.Text);
                if (mensaje == "")
                {
                    imprimir.EnviarPDF(out mensaje, VarId.Value, "Corte", CmbTipoImpresion.SelectedValue, "", "");
                    // If the session's current register is the one just closed, the session
                    // reference is cleared. Convert.ToString turns a missing session value into
                    // "", which simply does not match.
                    if (VarId.Value == Convert.ToString(Session["IdCaja"]))
                    {
                        Session["IdCaja"] = null;
                    }
                }
                else
                {
                    LblError.Text = mensaje;
                }
                // Disables the count inputs and greys them out so the saved count cannot be edited
                // on this page.
                TxtNumMoneda1000.Enabled = false;
                TxtNumMoneda500.Enabled = false;
                TxtNumMoneda200.Enabled = false;
                TxtNumMoneda100.Enabled = false;
                TxtNumMoneda50.Enabled = false;
                TxtNumMoneda20.Enabled = false;
                TxtNumMoneda10.Enabled = false;
                TxtNumMoneda5.Enabled = false;
                TxtNumMoneda2.Enabled = false;
                TxtNumMoneda1.Enabled = false;
                TxtNumMoneda.Enabled = false;
                TxtNumMoneda02.Enabled = false;
                TxtNumMoneda01.Enabled = false;
                TxtDejarCaja.Enabled = false;
                TxtEfectivoContado.Enabled = false;
                TxtValeContado.Enabled = false;
                TxtTarjetaContado.Enabled = false;
                TxtChequeContado.Enabled = false;
                TxtDepositoContado.Enabled = false;
                TxtDolarContado.Enabled = false;
                TxtNumMoneda1000.BackColor = Color.LightGray;
                TxtNumMoneda500.BackColor = Color.LightGray;
                TxtNumMoneda200.BackColor = Color.LightGray;
                TxtNumMoneda100.BackColor = Color.LightGray;
                TxtNumMoneda50.BackColor = Color.LightGray;
                TxtNumMoneda20.BackColor = Color.LightGray;
                TxtNumMoneda10.BackColor = Color.LightGray;
                TxtNumMoneda5.BackColor = Color.LightGray;
                TxtNumMoneda2.BackColor = Color.LightGray;
                TxtNumMoneda1.BackColor = Color.LightGray;
                TxtNumMoneda.BackColor = Color.LightGray;
                TxtNumMoneda02.BackColor = Color.LightGray;
                TxtNumMoneda01.BackColor = Color.LightGray;
                TxtDejarCaja.BackColor = Color.LightGray;
                TxtEfectivoContado.BackColor = Color.LightGray;
                TxtValeContado.BackColor = Color.LightGray;
                TxtTarjetaContado.BackColor = Color.LightGray;
                TxtChequeContado.BackColor = Color.LightGray;
                TxtDepositoContado.BackColor = Color.LightGray;
                TxtDolarContado.BackColor = Color.LightGray;
                TxtTipoCambio.BackColor = Color.LightGray;
                TxtTotalContado.BackColor = Color.LightGray;
                TxtNumMoneda1000.Enabled = false;
                TxtNumMoneda500.Enabled = false;
                TxtNumMoneda200.Enabled = false;
                TxtNumMoneda100.Enabled = false;
                TxtNumMoneda50.Enabled = false;
                TxtNumMoneda20.Enabled = false;
                TxtNumMoneda10.Enabled = false;
                TxtNumMoneda5.Enabled = false;
                TxtNumMoneda2.Enabled = false;
                TxtNumMoneda1.Enabled = false;
                TxtNumMoneda.Enabled = false;
                TxtNumMoneda02.Enabled = false;
                TxtNumMoneda01.Enabled = false;
                TxtDejarCaja.Enabled = false;
                TxtEfectivoContado.Enabled = false;
                TxtValeContado.Enabled = false;
                TxtTarjetaContado.Enabled = false;
                TxtChequeContado.Enabled = false;
                TxtDepositoContado.Enabled = false;
                TxtDolarContado.Enabled = false;
                // From this point Guardar takes the observations-only path, and the print button
                // is allowed through.
                VarEstado.Value = "Creado";
            }
        }

        /// <summary>
        /// Saves first, then routes output by the printer selection. The two built-in viewer
        /// options open imprimirpantalla.aspx with Mostrar=false or Mostrar=true and then send the
        /// current window to the listing. "ImpresoraTicket" prints directly to the configured port.
        /// Any other value is treated as a named printer and printed on the client.
        /// </summary>
        protected void ImprimirReporte()
        {
            string mensaje = "";
            Guardar();
            string port = Acceso.DatoConfiguracion("PuertoImpresora");
            if (CmbImpresora.SelectedValue == "Guardar en PDF")
            {
                Response.Write(string.Concat(new object[] { "<script type='text/javascript'>window.open('imprimirpantalla.aspx?Documento=CorteCaja&Id=", VarId.Value, "&TipoDts=Corte&Formato=", CmbTipoImpresion.SelectedValue, "&Mostrar=false');</script>" }));
                Response.Write("<script type='text/javascript'>window.open('mostrar.aspx?Listado=Corte&Id=" + VarId.Value + "','_self');</script>");
            }
            else if (CmbImpresora.SelectedValue == "Mostrar en pantalla")
            {
                Response.Write(string.Concat(new object[] { "<script type='text/javascript'>window.open('imprimirpantalla.aspx?Documento=CorteCaja&Id=", VarId.Value, "&TipoDts=Corte&Formato=", CmbTipoImpresion.SelectedValue, "&Mostrar=true');</script>" }));
                Response.Write("<script type='text/javascript'>window.open('mostrar.aspx?Listado=Corte&Id=" + VarId.Value + "','_self');</script>");
            }
            else if (CmbImpresora.SelectedValue == "ImpresoraTicket")
            {
                clsImpresionDirecta impresionDirecta = new clsImpresionDirecta();
                // A blank copy count is sent as "0".
                if (TxtCopias.Text == "")
                {
                    TxtCopias.Text = "0";
                }
                mensaje = impresionDirecta.ImpresionDirecta(port, "corte", VarId.Value, CmbTipoImpresion.SelectedValue, TxtCopias.Text);
            }
            else
            {
                // Each backslash in the printer name is doubled before the client script reads it
                // from VarImpresora.
                VarImpresora.Value = CmbImpresora.SelectedValue.Replace(@"\", @"\\");
                VarCopias.Value = TxtCopias.Text;
                // The serialized document, printer name and copy count are left in hidden fields
                // for ImprimirJS. VarEnlace tells the client where to go once printing is done.
                VarDatosSerializado.Value = Imprimir.DocumentoImprimir(out mensaje, "CorteCaja", VarId.Value, "Corte", "", CmbTipoImpresion.SelectedValue);
                if (mensaje == "")
                {
                    string script = "<script type='text/javascript'> ImprimirJS();</script>";
                    ScriptManager.RegisterStartupScript(this, typeof(Page), "invocarfuncion", script, false);
                    VarEnlace.Value = "mostrar.aspx?Listado=Corte&Id=" + VarId.Value;
                }
            }
            // Any message from the chosen route replaces LblError; an empty message clears it.
            LblError.Text = mensaje;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // On the first request it shows the register picker and loads the user's copies and
            // printer settings.
            if (!base.IsPostBack)
            {
                CargarLista();
                TxtCopias.Text = Acceso.DatoConfiguracion("Copias." + Session["Usuario"].ToString() + ".CorteCaja");
                string impresora = Acceso.DatoConfiguracion("Impresora." + Session["Usuario"].ToString() + ".CorteCaja");
                // Only the three built-in options are preselected here; a named printer is
                // selected later by Impresoras once the list exists.
                if (((impresora == "Guardar en PDF") || (impresora == "Mostrar en pantalla")) || (impresora == "ImpresoraTicket"))
                {
                    CmbImpresora.SelectedValue = impresora;
                }
            }
            else
            {
                // postEventSourceID is the standard "__EVENTTARGET" form key. Client scripts post
                // back with "ListarImpresoras" to fill the printer list, or with "Imprimir" to
                // print.
                if (base.Request.Form[postEventSourceID] == "ListarImpresoras")
                {
                    Impresoras();
                }
                else if (base.Request.Form[postEventSourceID] == "Imprimir")
                {
                    ImprimirReporte();
                }
            }
            // Registered on every request, so the client helpers FuncionJS and FuncionTextBox run
            // after each render.
            string script = "<script type='text/javascript'> FuncionJS(); FuncionTextBox();</script>";
            ScriptManager.RegisterStartupScript(this, typeof(Page), "invocarfuncion", script, false);
        }

        protected Label LblAlerta;
        protected Label LblCaja;
        protected Label LblError;
        protected Label LblExito;
        protected Label LblInfo;
        protected TextBox TxtCajaChica;
        protected TextBox TxtDineroCaja;
        /// <summary>
        /// The amount to leave in the register for the next shift. It is prefilled with the opening
        /// balance and passed to Modificar as text.
        /// </summary>
        protected TextBox TxtDejarCaja;
        protected TextBox TxtCopias;
        protected TextBox TxtTipoCambio;
        protected ImageButton BtnConfig;
        protected Button BtnConfiguracionesGuardar;
        protected Button BtnConfiguracionesSalir;
        protected LinkButton BtnImprimir;
        protected TextBox TxtChequeContado;
        protected TextBox TxtChequeDiferencia;
        protected TextBox TxtChequeRegistrado;
        protected TextBox TxtDepositoContado;
        protected TextBox TxtDepositoDiferencia;
        protected TextBox TxtDepositoRegistrado;
        protected TextBox TxtDolarContado;
        protected TextBox TxtDolarDiferencia;
        protected TextBox TxtDolarRegistrado;
        protected TextBox TxtEfectivoContado;
        protected TextBox TxtEfectivoDiferencia;
        protected TextBox TxtEfectivoRegistrado;
        protected TextBox TxtGastos;
        protected TextBox TxtNumMoneda;
        protected TextBox TxtNumMoneda02;
        protected TextBox TxtNumMoneda01;
        protected TextBox TxtNumMoneda1;
        protected TextBox TxtNumMoneda10;
        protected TextBox TxtNumMoneda100;
        protected TextBox TxtNumMoneda1000;
        protected TextBox TxtNumMoneda2;
        protected TextBox TxtNumMoneda20;
        protected TextBox TxtNumMoneda200;
        protected TextBox TxtNumMoneda5;
        protected TextBox TxtNumMoneda50;
        protected TextBox TxtNumMoneda500;
        protected TextBox TxtObservaciones;
        protected TextBox TxtTarjetaContado;
        protected TextBox TxtTarjetaDiferencia;
        protected TextBox TxtTarjetaRegistrado;
        protected TextBox TxtTotalContado;
        protected TextBox TxtTotalDiferencia;
        protected TextBox TxtTotalRegistrado;
        protected TextBox TxtValeContado;
        protected TextBox TxtValeDiferencia;
        protected TextBox TxtValeRegistrado;
        protected HiddenField VarCopias;
        /// <summary>
        /// Serialized close document produced by ImprimirReporte for client-side printing.
        /// </summary>
        protected HiddenField VarDatosSerializado;
        /// <summary>
        /// Raw recorded cash from CargarCaja, sent by Guardar as the registered cash.
        /// </summary>
        protected HiddenField VarEfectivoRegistrado;
        /// <summary>
        /// Page the client navigates to after client-side printing.
        /// </summary>
        protected HiddenField VarEnlace;
        /// <summary>
        /// Empty until the first successful pass through Guardar, then "Creado". It decides whether
        /// saving and printing take the full or the observations-only path.
        /// </summary>
        protected HiddenField VarEstado;
        /// <summary>
        /// Id of the selected register, taken from the grid. Every save, print and navigation
        /// script uses it.
        /// </summary>
        protected HiddenField VarId;
        protected HiddenField VarImpresora;
        /// <summary>
        /// Serialized list of installed printers, deserialized by Impresoras.
        /// </summary>
        protected HiddenField VarListaImpresoras;
        protected LinkButton BtnCancelar;
        protected LinkButton LinkButton1;
        protected LinkButton LnkCalcular;
        protected LinkButton LnkGuardar;
        protected LinkButton LnkRegresar;
        protected GridView GrillaCajas;
    }
}

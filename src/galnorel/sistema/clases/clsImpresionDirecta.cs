using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Imprime los tickets directamente en el puerto de la impresora y abre el cajon de dinero
    /// </summary>
    public class clsImpresionDirecta : System.Web.UI.Page
    {
        /// <summary>
        /// Arma el ticket del documento (venta, cobro, pago o corte) con su formato de formatoticket y lo escribe en el puerto
        /// </summary>
        /// <param name="Puerto">Ruta del puerto (o archivo) de la impresora</param>
        /// <param name="Copias">Numero de copias; menos de una imprime una</param>
        /// <returns>Cadena vacia si se imprimio, de lo contrario el error</returns>
        public string ImpresionDirecta(string Puerto, string Documento, string Id, string Formato, string Copias)
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
            DataTable Formatos, Encabezado, Desglose, Empresa;
            string Error = "";
            string Instruccion = "";
            string InstruccionDesglose = "";
            int NumeroCopias;

            // Lowercasing lets "Venta" match here and in the Formulario filter.
            Documento = (Documento ?? "").ToLower();
            if (Puerto == null || Puerto.Trim() == "")
                return "No se ha configurado el puerto de la impresora (PuertoImpresora).";
            if (!int.TryParse(Copias, out NumeroCopias) || NumeroCopias < 1)
                NumeroCopias = 1;

            if (Documento == "venta")
            {
                Instruccion = "SELECT * FROM [Tabla]documentoventa WHERE Id=@Id";
                InstruccionDesglose = "SELECT * FROM [Tabla]desgloseventa WHERE IdDocumento=@Id ORDER BY Id";
            }
            else if (Documento == "cobro")
                Instruccion = "SELECT c.*, d.Folio AS FolioDocumento, d.RazonSocialReceptor, d.Total, d.Saldo FROM [Tabla]cobros c LEFT JOIN [Tabla]documentoventa d ON d.Id=c.IdCuenta WHERE c.Id=@Id";
            else if (Documento == "pago")
                Instruccion = "SELECT c.*, d.Folio AS FolioDocumento, d.RazonSocialReceptor, d.Total, d.Saldo FROM [Tabla]pagos c LEFT JOIN [Tabla]documentocompra d ON d.Id=c.IdCuenta WHERE c.Id=@Id";
            else if (Documento == "corte")
                InstruccionDesglose = "SELECT * FROM [Tabla]cobros WHERE IdCaja=@Id ORDER BY Id";
            else
                return "El documento " + Documento + " no se puede imprimir en ticket.";

            try
            {
                // The order by Sector, Fila and Columna is required. ArmarTicket groups only
                // consecutive rows of the same sector, and ArmarSector takes the first row's Fila
                // as row zero, so a lower Fila after it would give a negative row index and throw.
                Formatos = Acceso.RegistroConsultado("SELECT * FROM [Tabla]formatoticket WHERE Formulario='" + Escapar(Documento) + "' AND Forma='" + Escapar(Formato) + "' AND Activado=1 ORDER BY Sector, Fila, Columna");
                if (Formatos.Rows.Count == 0)
                    return "No existe un formato de ticket activo para el documento " + Documento + " (" + Formato + ").";

                //El corte se toma con las sumas de sus cobros y pagos
                if (Documento == "corte")
                {
                    clsImprimirReporte Reporte = new clsImprimirReporte();
                    // For a corte, the header is the CorteCaja row with the Cobros and Pagos sums
                    // added as columns.
                    DataSet Datos = Reporte.Mostrarvistaprevia(out Error, Id, "CorteCaja", "Corte", "", Formato);
                    if (Error != "")
                        return Error;
                    Encabezado = Datos.Tables["CorteCaja"];
                }
                else
                    Encabezado = Acceso.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
                if (Encabezado.Rows.Count == 0)
                    return "No existe el documento " + Documento + " " + Id + ".";
                // Only venta and corte have a detail query. Cobro and pago get an empty table.
                Desglose = InstruccionDesglose == "" ? new DataTable() : Acceso.RegistroConsultado(InstruccionDesglose, new SqlParameter("@Id", Id));
                Empresa = Acceso.DatosEmpresa(Session["Usuario"].ToString());

                string Ticket = ArmarTicket(out Error, Formatos, Encabezado.Rows[0], Desglose, Empresa.Rows.Count > 0 ? Empresa.Rows[0] : null);
                if (Error != "")
                    return Error;

                // No byte-order mark is written, so each copy starts with the ticket's own first
                // character.
                byte[] Bytes = new UTF8Encoding(false).GetBytes(Ticket);
                // Append mode only writes at the end and never truncates. If Puerto is a plain
                // file, tickets accumulate in it.
                using (FileStream Impresora = new FileStream(Puerto, FileMode.Append, FileAccess.Write))
                {
                    // The copies are written back to back with nothing between them.
                    for (int i = 0; i < NumeroCopias; i++)
                        Impresora.Write(Bytes, 0, Bytes.Length);
                }
            }
            catch (Exception ex)
            {
                return "Impresion directa: " + ex.Message;
            }
            return "";
        }

        /// <summary>
        /// Abre el cajon de dinero enviando el pulso ESC p 0 25 250 al puerto de la impresora
        /// </summary>
        public void AbrirCajon()
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
            byte[] Pulso = { 27, 112, 0, 25, 250 };
            string Puerto = Acceso.DatoConfiguracion("PuertoImpresora");

            // Unlike ImpresionDirecta, this method reports problems by throwing.
            if (Puerto.Trim() == "")
                throw new Exception("No se ha configurado el puerto de la impresora (PuertoImpresora).");
            try
            {
                using (FileStream Impresora = new FileStream(Puerto, FileMode.Append, FileAccess.Write))
                    Impresora.Write(Pulso, 0, Pulso.Length);
            }
            catch (Exception ex)
            {
                // Only the message of the original exception is kept.
                throw new Exception("No se pudo abrir el cajon de dinero: " + ex.Message);
            }
        }

        //Arma el ticket sector por sector; el sector de detalle (su nombre contiene Detalle o Desglose) se repite por cada linea
        private string ArmarTicket(out string Error, DataTable Formatos, DataRow Encabezado, DataTable Desglose, DataRow Empresa)
        {
            StringBuilder Ticket = new StringBuilder();
            int Inicio = 0;
            Error = "";

            while (Inicio < Formatos.Rows.Count)
            {
                string Sector = Formatos.Rows[Inicio]["Sector"].ToString().Trim();
                int Fin = Inicio;
                while (Fin < Formatos.Rows.Count && string.Equals(Formatos.Rows[Fin]["Sector"].ToString().Trim(), Sector, StringComparison.OrdinalIgnoreCase))
                    Fin++;

                bool Detalle = Sector.ToLower().Contains("detalle") || Sector.ToLower().Contains("desglose");
                // A detail sector repeats once per Desglose row and prints nothing when Desglose
                // is empty. Any other sector runs once with a null line.
                DataRow[] Lineas = Detalle ? Desglose.Select() : new DataRow[] { null };
                foreach (DataRow Linea in Lineas)
                {
                    Ticket.Append(ArmarSector(out Error, Formatos, Inicio, Fin, Linea, Encabezado, Empresa));
                    // Any missing field discards the whole ticket.
                    if (Error != "")
                        return "";
                }
                Inicio = Fin;
            }
            return Ticket.ToString();
        }

        //Arma los renglones de un sector colocando cada campo en su Fila y Columna, con su Ancho y Alineacion
        private string ArmarSector(out string Error, DataTable Formatos, int Inicio, int Fin, DataRow Linea, DataRow Encabezado, DataRow Empresa)
        {
            List<StringBuilder> Renglones = new List<StringBuilder>();
            StringBuilder Resultado = new StringBuilder();
            int FilaInicial = Entero(Formatos.Rows[Inicio]["Fila"]);
            Error = "";

            for (int i = Inicio; i < Fin; i++)
            {
                DataRow Formato = Formatos.Rows[i];
                string Texto = Formato["Campo"].ToString();

                //Tipo Campo: el valor de esa columna del documento; cualquier otro tipo: el texto tal cual
                if (Formato["Tipo"].ToString().Trim().Equals("Campo", StringComparison.OrdinalIgnoreCase))
                {
                    DataRow Origen = null;
                    // The first record that has the column wins: the detail line, then the header,
                    // then the company. A detail column therefore hides a header column of the
                    // same name.
                    foreach (DataRow Registro in new DataRow[] { Linea, Encabezado, Empresa })
                    {
                        if (Registro != null && Registro.Table.Columns.Contains(Texto.Trim()))
                        {
                            Origen = Registro;
                            break;
                        }
                    }
                    if (Origen == null)
                    {
                        Error = "El campo " + Texto + " del formato de ticket no existe en el documento.";
                        return "";
                    }
                    Texto = TextoValor(Origen[Texto.Trim()]);
                }

                int Ancho = Entero(Formato["Ancho"]);
                // An Ancho of zero, negative or non-numeric uses the text's own length, so the
                // value is never cut.
                if (Ancho <= 0)
                    Ancho = Texto.Length;
                if (Texto.Length > Ancho)
                    Texto = Texto.Substring(0, Ancho);

                string Alineacion = Formato["Alineacion"].ToString().Trim().ToLower();
                if (Alineacion == "2" || Alineacion.StartsWith("d") || Alineacion.StartsWith("r"))
                    Texto = Texto.PadLeft(Ancho);
                else if (Alineacion == "1" || Alineacion.StartsWith("c"))
                    Texto = Texto.PadLeft((Ancho + Texto.Length) / 2).PadRight(Ancho);
                else
                    Texto = Texto.PadRight(Ancho);

                // Rows count from the sector's first Fila. With FilaInicial 2, a field in Fila 4
                // goes on the third line, and the empty line for Fila 3 is still printed.
                int Renglon = Entero(Formato["Fila"]) - FilaInicial;
                int Columna = Math.Max(0, Entero(Formato["Columna"]));
                while (Renglones.Count <= Renglon)
                    Renglones.Add(new StringBuilder());
                StringBuilder Actual = Renglones[Renglon];
                // The line is padded with spaces up to Columna plus Ancho, and then exactly Ancho
                // characters are overwritten. For example, with length 4, Columna 10 and Ancho 5,
                // eleven spaces are appended. A later field overlapping an earlier one overwrites
                // it.
                if (Actual.Length < Columna + Ancho)
                    Actual.Append(' ', Columna + Ancho - Actual.Length);
                Actual.Remove(Columna, Ancho).Insert(Columna, Texto);
            }

            foreach (StringBuilder Renglon in Renglones)
                Resultado.Append(Renglon.ToString().TrimEnd()).Append("\n");
            return Resultado.ToString();
        }

        //Texto de un valor del documento: importes con dos decimales y fechas dd-MM-yyyy HH:mm
        private static string TextoValor(object Valor)
        {
            if (Valor is DateTime)
                return ((DateTime)Valor).ToString("dd-MM-yyyy HH:mm");
            if (Valor is decimal || Valor is double || Valor is float)
                return Convert.ToDouble(Valor).ToString("0.00");
            // A DBNull value prints as an empty string.
            return Valor.ToString();
        }

        private static int Entero(object Valor)
        {
            int Numero;
            // Empty, null or non-numeric values count as 0.
            int.TryParse(Valor.ToString(), out Numero);
            return Numero;
        }

        private static string Escapar(string Valor)
        {
            if (Valor == null)
                return "";
            // Single quotes are doubled so the value stays inside a SQL text literal. Null becomes
            // an empty string.
            return Valor.Replace("'", "''");
        }
    }
}

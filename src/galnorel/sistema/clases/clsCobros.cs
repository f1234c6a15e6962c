/*
 * Records, lists, edits and deletes payments on sales documents (Cobros) and purchase documents
 * (Pagos). It inherits Page only to read Session, whose Rfc and Sucursal values prefix every table
 * name; Eliminar and Agregar also read Session["Usuario"]. Agregar first calls Comprobacion, which
 * checks the target document's balance and that the folio is unused. Eliminar first calls
 * RegresarSaldo to give the payment back to the document's Abonos and Saldo, then deletes the row.
 * Each statement is kept in the shared Instruccion field, which ConsultaSQL returns.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace BririRen.galnorel.sistema.clases
{

    public class clsCobros : System.Web.UI.Page
    {
        #region Variables
        /// <summary>
        /// Holds the last SQL text built by any method of this instance; ConsultaSQL reads it.
        /// </summary>
        private string Instruccion;
        #endregion

        #region  Métodos

        /// <summary>
        /// Returns an empty string when the payment may be saved, otherwise a message for the user.
        /// Tabla must be "Cobros" or "Pagos", and it names both the payment table and the document
        /// table that is checked.
        /// </summary>
        public string Comprobacion(double AbonoTotal, string IdCuenta, double Vale, double Tarjeta, double Cheque, double Deposito, string Tabla, string Folio)
        {
            //Conexion para accesar a datos
            clsAccesoDatos Acceso = new clsAccesoDatos();
            // Comprobar que la cantidad sea correcta
            if (AbonoTotal < 0)
                return
                    "Comprueba que las cantidades sean correctas.";
            
            // If Tabla is neither "Cobros" nor "Pagos", Tab stays empty and the balance query
            // targets the bare prefix.
            string Tab = "";
            //Establecer tabla de documentos
            if (Tabla == "Cobros")
                Tab = "documentoventa";
            else if (Tabla == "Pagos")
                Tab = "documentocompra";
            double Saldo = 0;
            //Encontrar Saldo
            string aux = Acceso.DatoTablas("SELECT Saldo FROM " + Session["Rfc"] + Session["Sucursal"] + Tab + " WHERE Id=@IdCuenta", new SqlParameter("@IdCuenta", IdCuenta));
            // The code treats the text "Error" as "no value found". In that case Saldo stays 0, so
            // any positive non-cash amount is rejected below.
            if (aux != "Error") Saldo = Convert.ToDouble(aux);
            //Lo que no es efectivo no da cambio: no puede pasar del saldo
            if (Vale + Tarjeta + Cheque + Deposito > Saldo)
                return "El saldo de la cuenta a la que quiere abonar es menor.";
            
            //Comprobar el Folio
            string FolioExistente = Acceso.DatoTablas("SELECT Folio FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Folio=@Folio", new SqlParameter("@Folio", Folio));
            // Any existing row with the same folio blocks the save. Only the "Error" result means
            // the folio is free.
            if (FolioExistente != "Error") return "El Folio " + FolioExistente + " ya fue utilizado, cierre esta ventana de cobro y vuelva a intentarlo ";
            return "";
        }
        
        /// <summary>
        /// Unlike the other methods, this one expects the singular form ("Cobro" or "Pago"),
        /// because an "s" is appended before the comparison. The result joins each payment to its
        /// document (alias d) and to the client whose RazonSocial equals the document's receiver
        /// name (alias c).
        /// </summary>
        public DataTable Listar(string Condicion, int Limite, string Tabla)
        {
            //Conexion para accesar a datos
            clsAccesoDatos Acceso = new clsAccesoDatos();
            //Instrucción para devolver datos
            string TablaDocumentos = "";
            Tabla = Tabla + "s";

            // For any other value, Tabla keeps its plural text and TablaDocumentos stays empty.
            if (Tabla == "Cobros")
            {
                Tabla = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "cobros t";
                TablaDocumentos = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentoventa d";
            }
            else if (Tabla == "Pagos")
            {
                Tabla = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "pagos t";    
                TablaDocumentos = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentocompra d";
            }

            string TablaClientes = Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "Clientes c";

            Instruccion = "SELECT t.Id, t.Folio AS FolioAbono, d.Folio AS FolioVenta, c.Codigo AS CodCliente, d.RazonSocialReceptor AS Cliente,  t.Efectivo, t.Vale, t.Tarjeta, t.Cheque, t.Deposito, t.Dolar, t.AbonoTotal, t.Cambio, t.Usuario, t.TipoCambio, t.Fecha " +
                " FROM "+Tabla+" LEFT JOIN "+TablaDocumentos+" ON d.Id = t.IdCuenta LEFT JOIN "+TablaClientes+" ON d.RazonSocialReceptor = c.RazonSocial";
            //Validar si la condición es diferente a vacía
            if (Condicion != "")
            {
                // Condicion is raw SQL placed after WHERE, so it can use the aliases t, d and c.
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            // Agregar el orden de los datos
            Instruccion+=" ORDER BY Id DESC ";
            //Condición de limite
            if (Limite>0)
            {
                // Limite of 0 or less means no row limit.
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try
            {
                //Devolver Registro
                return Acceso.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                //Lanzamos la exepción a la capa de la interfaz
                throw new System.Exception(ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Id is written into the statement as text, so it must already be a valid literal.
        /// </summary>
        public DataTable Seleccionar(string Id, string Tabla)
        {
            //Conexion para accesar a datos
            clsAccesoDatos Acceso = new clsAccesoDatos();
            //Instruccion para devolver datos
            Instruccion = "SELECT * FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Id = " + Id;
            try
            {
                //Devolver Registro
                return Acceso.RegistroConsultado(Instruccion);
            }
            catch (Exception ex)
            {
                //Lanzamos la exepción a la capa de la interfaz
                throw new System.Exception(ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Tabla is the plural payment table, "Cobros" or "Pagos". Fecha is always replaced by
        /// Acceso.FechaActual(), not by a caller value. Unlike Agregar, this method runs no
        /// Comprobacion and no activity log.
        /// </summary>
        public string Modificar(string Id, string IdCuenta, string Folio, string Usuario, double Cambio, double AbonoTotal, double Efectivo, double Vale, double Tarjeta, double Cheque, double Deposito, double Dolar, string Tabla)
        {
            string Mensaje = "";
            //Conexion para accesar a datos
            clsAccesoDatos Acceso = new clsAccesoDatos();
            if (Mensaje == "")
            {
                // The text fields and Id go as parameters. The amounts are written into the
                // statement through default double-to-text conversion.
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Tabla + " SET IdCuenta = @IdCuenta" +
                             ",Folio = @Folio" +
                             ",Usuario = @Usuario" +
                             ",Cambio = " + Cambio +
                             ", AbonoTotal = " + AbonoTotal +
                             ",Efectivo = " + Efectivo +
                             ",Vale = " + Vale +
                             ",Tarjeta = " + Tarjeta +
                             ",Cheque = " + Cheque +
                             ",Deposito = " + Deposito +
                             ",Dolar = " + Dolar +
                             ",Fecha = @Fecha" +
                             " WHERE Id = @Id";
                try
                {
                    Acceso.RegistroModificado(Instruccion,Tabla, new SqlParameter("@IdCuenta", IdCuenta), new SqlParameter("@Folio", Folio), new SqlParameter("@Usuario", Usuario),
                        new SqlParameter("@Fecha", Acceso.FechaActual()), new SqlParameter("@Id", Id));
                }
                catch (Exception ex)
                {
                    throw new System.Exception(ex.Message);
                }
                finally
                {
                }
                return Mensaje;
            }
            return Mensaje;
        }

        /// <summary>
        /// IdDocumento receives the id returned by RegistroModificado, or stays empty when
        /// validation fails. Tabla is "Cobros" or "Pagos" and serves both Comprobacion and the
        /// INSERT target. Saldo is not read here.
        /// </summary>
        public string Agregar(out string IdDocumento,string IdCuenta, string Folio, string Fecha, string Usuario, double Cambio, double AbonoTotal, double EfectivoRecibido, double Vale, double Tarjeta, double Cheque, double Deposito, double Dolar, double TipoCambio, string Tabla, double Saldo, string IdCredito, string IdCaja, string Observaciones)//Agregar
        {
            //Conexion para accesar a datos
            clsAccesoDatos Acceso = new clsAccesoDatos();
            //Registro de actividades
            clsRegistroActividades RActividades = new clsRegistroActividades();
            //Permite saber si hay algún error
            string Mensaje = "";
            //Variable para guardar en el cambio
            double AbonadoEfectivo = 0;
            IdDocumento = "";
            //Cmprobar la cantidad
            Mensaje = Comprobacion(AbonoTotal, IdCuenta, Vale, Tarjeta, Cheque, Deposito, Tabla, Folio);
            //Cambiar el formato de la fecha para ingresarlo en la base de datos
            Fecha = Convert.ToDateTime(Fecha).ToString(Acceso.DatoConfiguracion("FormatoFecha"));

            // EfectivoRecibido stores all cash counted, pesos plus dollars times the rate, while
            // Efectivo stores only the peso cash kept after change. Example: 500 pesos, change
            // 120, 10 dollars at 17 gives Convertido 670 and AbonadoEfectivo 380. With 50 pesos
            // and change 100, the 170 in dollars exceed the change, so Convertido becomes 170 and
            // AbonadoEfectivo stays 0.
            double Convertido = EfectivoRecibido + (Dolar * TipoCambio);
            if (EfectivoRecibido > Cambio)
                AbonadoEfectivo = EfectivoRecibido - Cambio;
            else if (Dolar * TipoCambio > Cambio)
                Convertido = Dolar * TipoCambio;

            //Si todo fue satisfactorio, se procede a guardar
            if (Mensaje == "")
            {
                // IdCredito and IdCaja are written unquoted, so they must be numeric text.
                // Observaciones has its quotes doubled. The amount in words comes from
                // Acceso.CantidadEnLetra.
                Instruccion = "INSERT INTO " + Session["Rfc"] + Session["Sucursal"] + Tabla + " (IdCuenta, Folio, Usuario, EfectivoRecibido, Cambio, AbonoTotal, Efectivo, Vale, Tarjeta, Cheque, Deposito, Dolar, TipoCambio, Fecha, AbonoTotalLetra, IdCredito, IdCaja, Observaciones) VALUES (@IdCuenta" +
                    ",@Folio" +
                    ",@Usuario" +
                    "," + Convertido +
                    "," + Cambio +
                    "," + AbonoTotal +
                    "," + AbonadoEfectivo +
                    "," + Vale +
                    "," + Tarjeta +
                    "," + Cheque +
                    "," + Deposito +
                    "," + Dolar +
                    "," + TipoCambio +
                    ",'" + Fecha +
                    "','" + Acceso.CantidadEnLetra(AbonoTotal, "") +
                    "'," + IdCredito + 
                    "," + IdCaja + 
                    ",'" + (Observaciones ?? "").Replace("'", "''") + 
                    "')";
                try
                {
                    //Agregar el registro a la base de datos
                    IdDocumento = Acceso.RegistroModificado(Instruccion,Tabla, new SqlParameter("@IdCuenta", IdCuenta), new SqlParameter("@Folio", Folio), new SqlParameter("@Usuario", Usuario));
                    // The log stores the statement with its single quotes removed.
                    RActividades.Agregar(IdDocumento, Tabla, "Agregar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));
                }
                catch (Exception ex)
                {
                    throw new System.Exception(ex.Message);
                }
                finally
                {
                }
                return Mensaje;
            }
                return Mensaje;
        }

        /// <summary>
        /// Tabla is "Cobros" or "Pagos". It selects the document table whose state is checked and
        /// the credit-note table (documentodevolucion or documentorechazo) whose voucher amounts
        /// are reversed.
        /// </summary>
        public void Eliminar(string Id, string Tabla)
        {
            //Conexion para accesar a datos
            clsAccesoDatos Acceso = new clsAccesoDatos();
            //Controlador de documentos
            clsDocumentos Documentos = new clsDocumentos();
            //Registro de actividades
            clsRegistroActividades RActividades = new clsRegistroActividades();
            string Documento="";
            string Estado = "";
            //Encontrar IdCuenta
            string IdCuenta = Acceso.DatoTablas("SELECT IdCuenta FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Id=" + Id);
            //Encontrar estado según el Id y la tabla
            if (Tabla == "Cobros")
            {
                Estado = Documentos.EstadoDocumento(IdCuenta, Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentoVenta");
                Documento = "documentodevolucion";
            }
            else if (Tabla == "Pagos")
            {
                Estado = Documentos.EstadoDocumento(IdCuenta, Session["Rfc"].ToString() + Session["Sucursal"].ToString() + "documentoCompra");
                Documento = "documentorechazo";
            }
            // Nos aseguramos que no esté cancelado el documento para poder eliminar el pago
            if (Estado != "Cancelado") RegresarSaldo(Id, Tabla);

            //Actualizar los cobros que hayan existido
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + Documento + " SET EstadoDocumento='', Abonos = CASE WHEN Abonos < Vale THEN 0 ELSE Abonos-Vale END, Saldo = CASE WHEN Abonos < Vale THEN Saldo+Abonos ELSE Saldo+Vale END FROM "+Session["Rfc"]+Session["Sucursal"]+Documento+" d JOIN "+ Session["Rfc"] + Session["Sucursal"] + Tabla+ " c ON d.Id = c.IdCredito WHERE IdCuenta=" + IdCuenta;
            Acceso.RegistroModificado(Instruccion, "");

            Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + Tabla + " WHERE Id = " + Id;
            try
            {
                //Agregar el registro a la base de datos
                Acceso.RegistroModificado(Instruccion,Tabla);
                RActividades.Agregar(Id,Tabla,"Eliminar",Session["Usuario"].ToString() , Instruccion.Replace("'", ""));
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Adds a payment's net amount back to its document and removes it from the document's
        /// Abonos. Table names here use the literal prefix [Tabla] instead of the Session values
        /// used elsewhere in this class.
        /// </summary>
        public void RegresarSaldo(string Id, string Tabla)
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
                // Encontrar datos originales
            string IdCuenta = Acceso.DatoTablas("SELECT IdCuenta FROM [Tabla]" + Tabla + " WHERE Id=" + Id);
            // The net amount is AbonoTotal minus Cambio, except when dollars were received, in
            // which case the whole AbonoTotal counts. Example: 500 with change 20 and no dollars
            // gives 480; the same payment with Dolar 5 gives 500.
            string Abonos = Acceso.DatoTablas("SELECT AbonoTotal - CASE WHEN Dolar > 0 THEN 0 ELSE Cambio END FROM [Tabla]" + Tabla + " WHERE Id=" + Id);
            // Actualizar Saldo del documento 
            if (Tabla == "Cobros")
            {
                // Abonos is plain text from DatoTablas and is placed into the statement as a
                // number.
                Instruccion = "UPDATE [Tabla]documentoVenta SET Abonos = Abonos - " + Abonos + ", Saldo = Saldo + " + Abonos + " WHERE Id=" + IdCuenta;
            }
            else if (Tabla == "Pagos")
            {
                Instruccion = "UPDATE [Tabla]documentoCompra SET Abonos = Abonos - " + Abonos + ", Saldo = Saldo + " + Abonos + " WHERE  Id=" + IdCuenta;
            }
            try
            {
                //Agregar el registro a la base de datos
                Acceso.RegistroModificado(Instruccion,Tabla);
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            finally
            {
            }

        }

        /// <summary>
        /// Returns the last statement without single quotes. If no method has set Instruccion yet,
        /// it is null and this call throws.
        /// </summary>
        public string ConsultaSQL()
        {
            return Instruccion.Replace("'", "");
        }

    
        /// <summary>
        /// Any failure from clsFolios yields folio "1".
        /// </summary>
        public string FolioDocumento(string Tabla)
        {
            string FolioDoc="";
            clsFolios Folios=new clsFolios();
            try
            {
                FolioDoc = Folios.FolioDocumento(Tabla, "");
                return FolioDoc;
            }
            catch 
            {
                return "1";
            }
        }

        /// <summary>
        /// Any failure from clsFolios yields series "1".
        /// </summary>
        public string SerieDocumento(string Tabla)
        {
            string SerieDoc="";
            clsFolios Folios=new clsFolios();
            try
            {
                SerieDoc = Folios.SerieDocumento(Tabla);
                return SerieDoc;
            }
            catch 
            {
                return "1";
            }
        }
        #endregion
    }
}

/*
 * Manages discount definitions in the [Tabla]Descuentos table and applies them to documents and
 * their detail (desglose) lines. The CRUD methods log each change through clsRegistroActividades
 * using Session["Usuario"]. AplicarDescuento applies a chosen discount either to a whole sales
 * document or to one line. DescuentosAutomaticos picks the discount from the client or the article
 * and then applies it. After changing stored discount values, each path calls
 * clsDesgloseDocumentos to recalculate line amounts and document totals. The shared Instruccion
 * field keeps the last statement for ConsultaSQL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BririRen;

namespace BririRen.galnorel.sistema.clases
{
    
    public class clsDescuentos : System.Web.UI.Page
    {
        #region Variables
        /// <summary>
        /// Shared by Agregar, Modificar, Eliminar and LimpiarDescuentos; other methods create their
        /// own local instance.
        /// </summary>
        private clsAccesoDatos Acceso=new clsAccesoDatos();
        private clsRegistroActividades RActividades = new clsRegistroActividades();
        private string Instruccion;
        #endregion

        #region  Métodos

        /// <summary>
        /// Each discount is shown as text. A value of 10 shows as "10 %" when TipoDescuento is
        /// Porcentaje and as "10 $" otherwise. AplicaDesde is joined with its TipoAplica, for
        /// example "3 Unidades".
        /// </summary>
        public DataTable Listar(string Condicion, int Limite)
        {
            //Conexion para accesar a datos
            clsAccesoDatos Acceso = new clsAccesoDatos();
            //Instrucción para devolver datos
            Instruccion = "SELECT Id,Descripcion, (CAST(Descuento AS VARCHAR(10)) + ' ' + case when TipoDescuento = 'Porcentaje' then '%' else '$' end) AS Descuento, (CAST(AplicaDesde AS VARCHAR(10)) + ' ' + TipoAplica) AS AplicaDesde FROM [Tabla]Descuentos";
            //Validar si la condición es diferente a vacía
            if (Condicion != "")
            {
                // Condicion is raw SQL appended after WHERE.
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            // Agregar el orden de los datos
            Instruccion += " ORDER BY Descripcion ASC ";
            //Condición de limite
            if (Limite>0)
            {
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
        /// Only Id affects the query; the row comes from [Tabla]Descuentos.
        /// </summary>
        public DataTable Seleccionar(string Id, string Sucursal = "" )
        {
            //Conexion para accesar a datos
            clsAccesoDatos Acceso = new clsAccesoDatos();
            // Parametros por default
            if (Sucursal == "") Sucursal = Session["Sucursal"].ToString();
            //Instruccion para devolver datos
            Instruccion = "SELECT * FROM [Tabla]Descuentos WHERE Id = @Id";
            try
            {
                //Devolver Registro
                return Acceso.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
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
        /// Failures are reported through Error with the prefix "Error al guardar: " instead of
        /// being thrown, so the caller must check Error. The activity log uses the id returned by
        /// the insert.
        /// </summary>
        public void Agregar(out string Error, string Descripcion, string Descuento, string TipoDescuento,
            string AplicaDesde, string TipoAplica)
        {
            Error = "";
            string IdDescuento = "";
            try
            {
                // Descripcion is inlined with its quotes doubled; the other values go as
                // parameters.
                Instruccion = "INSERT INTO [Tabla]Descuentos (Descripcion,Descuento,TipoDescuento,AplicaDesde,TipoAplica) VALUES ('" + (Descripcion ?? "").Replace("'", "''") + "',@Descuento,@TipoDescuento,@AplicaDesde,@TipoAplica)";
                IdDescuento = Acceso.RegistroModificado(Instruccion, "descuentos", new SqlParameter("@Descuento", Descuento), new SqlParameter("@TipoDescuento", TipoDescuento), new SqlParameter("@AplicaDesde", AplicaDesde), new SqlParameter("@TipoAplica", TipoAplica));
                RActividades.Agregar(IdDescuento, "Descuento", "Agregar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));
            }
            catch (Exception ex)
            {
                Error = "Error al guardar: " + ex.Message;
            }
        }
        
        /// <summary>
        /// Like Agregar, this reports failures through Error rather than throwing.
        /// </summary>
        public void Modificar(out string Error, string Id, string Descripcion, string Descuento, string TipoDescuento,
            string AplicaDesde, string TipoAplica)
        {
            Error = "";
            try
            {
                Instruccion = "UPDATE [Tabla]Descuentos SET Descripcion='" + (Descripcion ?? "").Replace("'", "''") + "', Descuento =@Descuento,TipoDescuento=@TipoDescuento,AplicaDesde=@AplicaDesde,TipoAplica=@TipoAplica WHERE Id = @Id";
                Acceso.RegistroModificado(Instruccion, "descuentos", new SqlParameter("@Descuento", Descuento), new SqlParameter("@TipoDescuento", TipoDescuento), new SqlParameter("@AplicaDesde", AplicaDesde), new SqlParameter("@TipoAplica", TipoAplica), new SqlParameter("@Id", Id));
                RActividades.Agregar(Id, "Descuento", "Modificar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));
            }
            catch (Exception ex)
            {
                Error = "Error al guardar: " + ex.Message;
            }
        }

        /// <summary>
        /// The definition is deleted first. Then every article and client that referenced it gets
        /// IdDescuento 0, the value DescuentosAutomaticos treats as "no discount" for clients. Each
        /// statement is a separate call, so a failure after the delete leaves the earlier changes
        /// in place.
        /// </summary>
        public void Eliminar(string Id)
        {
            try
            {
                Instruccion = "DELETE FROM [Tabla]Descuentos WHERE Id = @Id";
                Acceso.RegistroModificado(Instruccion, "descuentos", new SqlParameter("@Id", Id));
                RActividades.Agregar(Id, "Descuento", "Eliminar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));

                // Actualizar las tablas para que ya no tengan el descuento 
                Acceso.RegistroModificado("UPDATE [Tabla]articulos SET IdDescuento=0 WHERE IdDescuento=@Id", "articulos", new SqlParameter("@Id", Id));
                Acceso.RegistroModificado("UPDATE [Tabla]clientes SET IdDescuento=0 WHERE IdDescuento=@Id", "clientes", new SqlParameter("@Id", Id));
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message);
            }
            finally
            {
            }
        }

        public string ConsultaSQL()
        {
            return Instruccion.Replace("'", "");
        }
        #endregion
        
        #region DESCUENTOS
        /// <summary>
        /// Tipo "venta" applies the discount to the whole document; Tipo "articulo" applies it to
        /// the single desglose line IdDesgloseArticulo. Any other Tipo, or an IdDescuento with no
        /// row, changes nothing and leaves Error empty. Documento is the table suffix appended to
        /// documento and desglose, with any ] doubled.
        /// </summary>
        public void AplicarDescuento(out string Error, string IdDocumento, string Documento, string IdDesgloseArticulo, string IdDescuento, string Tipo, string TipoDesglose)
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
            clsDocumentos Documentos = new clsDocumentos();
            clsDesgloseDocumentos Desglose = new clsDesgloseDocumentos();
            DataTable Descuento = new DataTable();
            DataTable DesgloseArticulo = new DataTable();
            Error = "";
            try
            {
                //Encontrar los datos
                Instruccion = "SELECT * FROM [Tabla]descuentos WHERE Id=@IdDescuento";
                Descuento = Acceso.RegistroConsultado(Instruccion, new SqlParameter("@IdDescuento", IdDescuento));
                if (Descuento.Rows.Count > 0)
                {
                    // Descuento Documento venta
                    if (Tipo == "venta")
                    {
                        //Limpiamos descuentos existentes
                        LimpiarDescuentos(IdDocumento, Documento, Descuento.Rows[0]["TipoDescuento"].ToString(), TipoDesglose);
                        // Lines and totals are reset first, so the discount below is computed on
                        // the undiscounted total.
                        Desglose.CalcularTotalesVenta("desglose" + Documento, IdDocumento);
                        //Actualizar el valor del descuento en el documento
                        Instruccion = "UPDATE [[Tabla]documento" + Documento.Replace("]", "]]") + "] SET Descuentos = '" + Descuento.Rows[0]["Descuento"].ToString() + "', TipoDescuento=@TipoDescuento WHERE Id =@IdDocumento";
                        // For now Descuentos holds the raw discount value, a percentage or an
                        // amount. The next statement turns it into the applied amount.
                        Acceso.RegistroModificado(Instruccion, "documento" + Documento, new SqlParameter("@TipoDescuento", Descuento.Rows[0]["TipoDescuento"].ToString()), new SqlParameter("@IdDocumento", IdDocumento));
                        //Calcular el descuento
                        //Si el descuento es por dinero Total=Total-Descuentos, Saldo=Saldo-Descuentos; si es por porcentaje Descuentos=(Total*Descuentos)/100, Total=Total-Descuentos
                        if (Descuento.Rows[0]["TipoDescuento"].ToString() == "Dinero")
                        {
                            // A money discount lowers both Total and Saldo. Example: Total 1000
                            // and Descuentos 50 give Total 950 and Saldo reduced by 50.
                            Instruccion = "UPDATE [[Tabla]documento" + Documento.Replace("]", "]]") + "] SET Total=Total-Descuentos, Saldo=Saldo-Descuentos WHERE Id=@IdDocumento";
                            Acceso.RegistroModificado(Instruccion, "documento" + Documento, new SqlParameter("@IdDocumento", IdDocumento));
                        }
                        else if (Descuento.Rows[0]["TipoDescuento"].ToString() == "Porcentaje")
                        {
                            // Both SET expressions read the row's old values, so Total uses the
                            // percentage rather than the new amount. Example: Total 1000 and
                            // Descuentos 10 give Descuentos 100 and Total 900. Saldo is not
                            // changed in this branch.
                            Instruccion = "UPDATE [[Tabla]documento" + Documento.Replace("]", "]]") + "] SET Descuentos=((Total*Descuentos)/100), Total=Total-((Total*Descuentos)/100) WHERE Id=@IdDocumento";
                            Acceso.RegistroModificado(Instruccion, "documento" + Documento, new SqlParameter("@IdDocumento", IdDocumento));
                        }
                    }
                    // Descuento a artículo
                    else if (Tipo == "articulo")
                    {
                        // The line is read before the update because its IdArticulo is needed for
                        // the recalculation. If no line matches, Rows[0] below throws after the
                        // update has already run, and the message goes to Error.
                        DesgloseArticulo = Acceso.RegistroConsultado("SELECT * FROM [[Tabla]desglose" + Documento.Replace("]", "]]") + "] WHERE Id=@IdDesgloseArticulo", new SqlParameter("@IdDesgloseArticulo", IdDesgloseArticulo));
                        //Actualizar el valor del descuento en el deglose
                        Instruccion = "UPDATE [[Tabla]Desglose" + Documento.Replace("]", "]]") + "] SET Descuento=" + Descuento.Rows[0]["Descuento"] + " WHERE Id=@IdDesgloseArticulo";
                        Acceso.RegistroModificado(Instruccion, "desglose" + Documento, new SqlParameter("@IdDesgloseArticulo", IdDesgloseArticulo));
                        //Volver a calcular los totales
                        Desglose.CalcularImportesIndividual("desglose" + Documento, Descuento.Rows[0]["TipoDescuento"].ToString(), TipoDesglose, IdDocumento, DesgloseArticulo.Rows[0]["IdArticulo"].ToString());
                        Desglose.CalcularTotalesV("desglose" + Documento, IdDocumento);
                    }
                }
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
        }

        /// <summary>
        /// Tipo "venta" looks up the client's discount and delegates to AplicarDescuento. Tipo
        /// "articulo" looks up the article's discount and applies it to that article's line when
        /// the line meets the discount's threshold. Errors are returned through Error.
        /// </summary>
        public void DescuentosAutomaticos(out string Error, string IdDocumento, string Documento, string IdArticulo,string IdCliente, string Tipo, string TipoDesglose)
        {
            clsAccesoDatos Acceso = new clsAccesoDatos();
            clsDocumentos Documentos = new clsDocumentos();
            clsDesgloseDocumentos Desglose = new clsDesgloseDocumentos();
            DataTable Descuento = new DataTable();
            DataTable DesgloseArticulo = new DataTable();
            Error = "";
            string IdDescuento="0";
            try
            {
                // Descuentos documento venta
                if (Tipo == "venta")
                {
                    //Encontrar Id del descuento
                    IdDescuento = Acceso.DatoTablas("SELECT IdDescuento FROM [Tabla]clientes WHERE Id=@IdCliente", new SqlParameter("@IdCliente", IdCliente));
                    // The code treats "0" as "client has no discount" and "Error" as "no value
                    // found"; both skip the discount.
                    if (IdDescuento != "0" && IdDescuento != "Error") AplicarDescuento(out Error, IdDocumento, Documento, "0", IdDescuento, "venta", TipoDesglose);
                }
                // Descuentos por artículo
                else if (Tipo == "articulo")
                {
                    // Encontrar detalle del artículo y la descripción del descuento
                    DesgloseArticulo = Acceso.RegistroConsultado("SELECT * FROM [[Tabla]desglose" + Documento.Replace("]", "]]") + "] WHERE IdDocumento=@IdDocumento AND IdArticulo=@IdArticulo", new SqlParameter("@IdDocumento", IdDocumento), new SqlParameter("@IdArticulo", IdArticulo));
                    IdDescuento = Acceso.DatoTablas("SELECT IdDescuento FROM [Tabla]articulos WHERE Id=" + DesgloseArticulo.Rows[0]["IdArticulo"]);
                    // If the article's IdDescuento matches no row, Descuento is empty. Rows[0]
                    // then throws after the clearing update below, so the line stays cleared and
                    // the recalculation is skipped.
                    Descuento = Seleccionar(IdDescuento, "");

                    // LimpiarDescuento
                    Acceso.RegistroModificado("UPDATE [[Tabla]desglose" + Documento.Replace("]", "]]") + "] SET Descuento = 0, Descuentos=0 WHERE IdDocumento=@IdDocumento AND IdArticulo=@IdArticulo", "", new SqlParameter("@IdDocumento", IdDocumento), new SqlParameter("@IdArticulo", IdArticulo));

                    //Validar si aplica descuento
                    if ( Descuento.Rows[0]["TipoAplica"].ToString() == "Unidades" )
                    {
                        // The threshold is inclusive. With AplicaDesde 3, a quantity of 3 or 5
                        // gets the discount and a quantity of 2 keeps 0.
                        if (Convert.ToDouble(DesgloseArticulo.Rows[0]["Cantidad"]) >= Convert.ToDouble(Descuento.Rows[0]["AplicaDesde"]) )
                        {
                            Instruccion = "UPDATE [[Tabla]desglose" + Documento.Replace("]", "]]") + "] SET Descuento=" + Descuento.Rows[0]["Descuento"] + " WHERE IdDocumento=@IdDocumento AND IdArticulo=@IdArticulo";
                            Acceso.RegistroModificado(Instruccion, "desglose" + Documento, new SqlParameter("@IdDocumento", IdDocumento), new SqlParameter("@IdArticulo", IdArticulo));
                        }
                    }
                    else if (Descuento.Rows[0]["TipoAplica"].ToString() == "Dinero" )
                    {
                        // Here the threshold is compared with the line's SubImporte instead of its
                        // quantity.
                        if (Convert.ToDouble(DesgloseArticulo.Rows[0]["SubImporte"]) >= Convert.ToDouble(Descuento.Rows[0]["AplicaDesde"]) )
                        {
                            Instruccion = "UPDATE [[Tabla]desglose" + Documento.Replace("]", "]]") + "] SET Descuento=" + Descuento.Rows[0]["Descuento"] + " WHERE IdDocumento=@IdDocumento AND IdArticulo=@IdArticulo";
                            Acceso.RegistroModificado(Instruccion, "desglose" + Documento, new SqlParameter("@IdDocumento", IdDocumento), new SqlParameter("@IdArticulo", IdArticulo));
                        }
                    }
                    //Calcular los importes
                    Desglose.CalcularImportesIndividual("desglose" + Documento, Descuento.Rows[0]["TipoDescuento"].ToString(), TipoDesglose, IdDocumento, IdArticulo);
                    Desglose.CalcularTotalesV("desglose" + Documento, IdDocumento);
                }
            }
            catch (Exception ex)
            {
                Error =  ex.Message;
            }
        }

        /// <summary>
        /// Sets Descuento and Descuentos to 0 on every line of the document and then on the
        /// document itself. Lines are recalculated before the document, so the totals come from
        /// undiscounted line amounts. TipoDescuento and TipoDesglose are passed through to
        /// CalcularImportes.
        /// </summary>
        public void LimpiarDescuentos(string IdDocumento, string Documento, string TipoDescuento, string TipoDesglose)
        {
            clsDesgloseDocumentos Desglose = new clsDesgloseDocumentos();
            //Limpiar Desglose
            Instruccion = "UPDATE [[Tabla]desglose" + Documento.Replace("]", "]]") + "] SET Descuento=0,Descuentos=0 WHERE IdDocumento=@IdDocumento";
            Acceso.RegistroModificado(Instruccion, "desglose" + Documento, new SqlParameter("@IdDocumento", IdDocumento));
            Desglose.CalcularImportes("desglose" + Documento, TipoDescuento, TipoDesglose, IdDocumento, "");
            //Limpiar documento
            Instruccion = "UPDATE [[Tabla]documento" + Documento.Replace("]", "]]") + "] SET Descuentos=0 WHERE Id=@IdDocumento";
            Acceso.RegistroModificado(Instruccion, "documento" + Documento, new SqlParameter("@IdDocumento", IdDocumento));
            Desglose.CalcularTotalesVenta("desglose" + Documento , IdDocumento);
        }
        #endregion
    }
}

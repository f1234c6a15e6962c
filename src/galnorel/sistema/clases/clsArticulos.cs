/*
 * Stores and reads article records, each with a companion complement row that holds a group, a
 * barcode copy and a 60x60 image, and recomputes optimal stock and reorder points from weekly
 * sales. Table names are built in one of two ways: by joining Session["Rfc"], a branch value and
 * the table suffix, or by passing a "[Tabla]" token to clsAccesoDatos. Agregar and Modificar call
 * ComprobarDatos first and write only when it returns an empty string, then create or update the
 * complement row. Most builders leave their SQL in the shared Instruccion field, which ConsultaSQL
 * returns afterwards. Session must hold "Rfc" and "Sucursal" before these methods are called.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.SqlClient;

namespace BririRen.galnorel.sistema.clases
{
    /// <summary>
    /// Inherits Page so that the Session indexer used throughout is available.
    /// </summary>
    public class clsArticulos : System.Web.UI.Page
    {
        /// <summary>
        /// Used only by ComprobarDatos; the other methods create their own clsAccesoDatos.
        /// </summary>
        clsAccesoDatos Acceso = new clsAccesoDatos();
        /// <summary>
        /// Holds the SQL most recently built on this instance, so ConsultaSQL reflects the last
        /// builder that ran.
        /// </summary>
        private string Instruccion;


        /// <summary>
        /// Returns an empty string when the data is acceptable and otherwise a user message.
        /// NoIdentificacion is the barcode. Any Accion other than "Agregar" or "Modificar" skips
        /// the duplicate check.
        /// </summary>
        public string ComprobarDatos(string Descripcion, string NoIdentificacion, string Id, string Accion, string Sucursal)
        {
            string Dato="";

            if (Descripcion == "")
                return "Los campos marcados con * son obligatorios.";

            //Verificar si el codigo de barras ya fue capturado anteriormente
            if (Accion=="Agregar")
            {
                // A DatoTablas result of "Error" is handled like an empty result, so neither
                // counts as a duplicate.
                Dato = Acceso.DatoTablas("SELECT CodigoBarras FROM " + Session["Rfc"] + Sucursal + "articulos WHERE  CodigoBarras='" + Texto(NoIdentificacion) + "'");
                if (Dato != "Error" && Dato != "")
                    return "Ya existe un articulo registrado con ese Código de barras.";
            }
            if (Accion == "Modificar")
            {
                // Excludes the row being edited. For example, article 12 keeping its own barcode
                // is not reported, but reusing article 15's barcode is.
                Dato = Acceso.DatoTablas("SELECT CodigoBarras FROM " + Session["Rfc"] + Sucursal + "articulos WHERE CodigoBarras='" + Texto(NoIdentificacion) + "' AND Id <> '" + Texto(Id) + "'");
                if (Dato != "Error" && Dato != "")
                    return "Ya existe un articulo registrado con ese Código de barras.";
            }

            return "";
        }

        /// <summary>
        /// Queries the articles table through the "[Tabla]" token, not through the Session prefix.
        /// </summary>
        public DataTable Listar(string Condicion, int Limite)
		{
			clsAccesoDatos Consulta = new clsAccesoDatos();

            // The configured text goes straight after a.Descripcion, so it must be empty or begin
            // with a comma.
            Instruccion = Consulta.DatoConfiguracion("CamposListadoArticulos");

            // The LEFT JOIN keeps articles that have no complement row; their c columns come back
            // null.
            Instruccion = "SELECT a.Id, a.CodigoBarras AS Codigo, a.Descripcion " + Instruccion + " FROM [Tabla]articulos a LEFT JOIN [Tabla]complementoarticulo c ON a.Id=c.IdArticulo";
            
			if (Condicion != "") {
				// Condicion is a raw SQL fragment, so callers must write a valid predicate against
				// aliases a and c.
				Instruccion = Instruccion + " WHERE " + Condicion;
			}
			Instruccion += " ORDER BY Id DESC ";
			// A Limite of 0 or below adds no limit.
			if (Limite > 0) {
				Instruccion = Instruccion + " LIMIT " + Limite;
			}
			try {
				return Consulta.RegistroConsultado(Instruccion);
			}
			catch (Exception Ex) {
				// Rethrows as a plain Exception that carries only the message.
				throw new Exception(Ex.Message);
			}
			finally {
			}
		}

        /// <summary>
        /// The INNER JOIN returns no rows for an article that lacks a complement row.
        /// </summary>
        public DataTable Seleccionar(string Id, string Sucursal = "")
        {
			clsAccesoDatos Consulta = new clsAccesoDatos();
			if (Sucursal == "")
				Sucursal = Session["Sucursal"].ToString();

			Instruccion = "SELECT a.*, ca.* FROM [Tabla]Articulos a INNER JOIN [Tabla]complementoarticulo ca ON a.Id = ca.IdArticulo WHERE a.Id = @Id";
			try {
				return Consulta.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
			}
			catch (Exception Ex) {
				throw new Exception(Ex.Message);
			}
			finally {
			}
		}

		/// <summary>
		/// Reads only the articles table, so it finds articles even when they have no complement
		/// row.
		/// </summary>
		public DataTable SeleccionarArticulo(string Id)
		{
			clsAccesoDatos Consulta = new clsAccesoDatos();
			Instruccion = "SELECT * FROM [Tabla]articulos WHERE Id=@Id";
			try {
				return Consulta.RegistroConsultado(Instruccion, new SqlParameter("@Id", Id));
			}
			catch (Exception Ex) {
				throw new Exception(Ex.Message);
			}
			finally {
			}
		}

		public string Modificar(string Id, string CodigoBarras, string Descripcion, string UnidadMedida, double UltimoCosto, double CostoPromedio, double Precio1, double Precio2, double Precio3, double Precio4, double Precio5, double Descuento,
                                decimal TasaIva, decimal TasaIeps, decimal TasaRetenido, decimal TasaIsr, string Categoria, decimal Existencias, decimal ExistenciasOptimas, string Estado, string Adicional1, string Adicional2, string Adicional3,
                                string Adicional4, string Adicional5, string Grupo, Byte[] Imagen,string IdDescuento,string Ordenamiento)
		{
            // Validation runs against the branch stored in Session, which is also the table being
            // updated.
            string Accion = "Modificar";
            string Error = ComprobarDatos(Descripcion, CodigoBarras ,Id, Accion, Session["Sucursal"].ToString());
            
            clsAccesoDatos Consulta = new clsAccesoDatos();

            // When validation fails, nothing is written and the validation message is returned.
            if (Error == "")
            {
            // Text fields pass through Texto. IdDescuento, Ordenamiento and Id are bound as
            // parameters, and numbers are concatenated as they are.
            Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "Articulos SET CodigoBarras = '" + Texto(CodigoBarras) + "', Descripcion = '" + Texto(Descripcion) + "', UnidadMedida = '" + Texto(UnidadMedida) + "', UltimoCosto = " + UltimoCosto + ", CostoPromedio = " + CostoPromedio + ", Precio1 = " + Precio1 + ", Precio2 = " + Precio2 + ", Precio3 = " + Precio3 + ", Precio4 = " + Precio4 + ", Precio5 = " + Precio5 + ", Descuento = " + Descuento + ", TasaIva = " + TasaIva + ", TasaIeps = " + TasaIeps + ", TasaRetenido = '" + TasaRetenido + "', TasaIsr = " + TasaIsr + ", Categoria = '" + Texto(Categoria) + "', Existencias = " + Existencias + ", ExistenciasOptimas = " + ExistenciasOptimas + ", Estado = '" + Texto(Estado) + "', Adicional1 = '" + Texto(Adicional1) + "', Adicional2 = '" + Texto(Adicional2) + "', Adicional3 = '" + Texto(Adicional3) + "', Adicional4 = '" + Texto(Adicional4) + "', adicional5 = '" + Texto(Adicional5) + "', FechaModificacion = '" + Consulta.FechaActual() + "', IdDescuento=@IdDescuento,Ordenamiento=@Ordenamiento WHERE Id = @Id";
				try {
                    Consulta.RegistroModificado(Instruccion, "articulos", new SqlParameter("@IdDescuento", IdDescuento), new SqlParameter("@Ordenamiento", Ordenamiento), new SqlParameter("@Id", Id));

                    // A lookup that yields "Error" is taken to mean no complement row exists, so
                    // one is inserted. Otherwise the existing row is updated. The complement
                    // call's message becomes the return value.
                    if (Consulta.DatoTablas("SELECT Id FROM [Tabla]complementoarticulo WHERE IdArticulo=@Id", new SqlParameter("@Id", Id)) == "Error")
                        Error = GuardarComplemento(Id, CodigoBarras, Grupo, Imagen);
                    else
                        Error = ModificarComplemento(Id, CodigoBarras, Grupo,Imagen);
                }
				catch (Exception Ex) {
					// Database failures are returned as a message, not thrown.
					Error = Ex.Message;
				}
				finally {
				}
                return Error;
            }
			return Error;
		}

        /// <summary>
        /// The signature mirrors Modificar without an Id. Sucursal defaults to the Session branch.
        /// </summary>
        public string Agregar(string CodigoBarras, string Descripcion, string UnidadMedida, double UltimoCosto, double CostoPromedio, double Precio1, double Precio2, double Precio3, double Precio4, double Precio5, double Descuento,
                                decimal TasaIva, decimal TasaIeps, decimal TasaRetenido, decimal TasaIsr, string Categoria, decimal Existencias, decimal ExistenciasOptimas, string Estado, string Adicional1, string Adicional2, string Adicional3,
                                string Adicional4, string Adicional5,string Grupo,Byte[] Imagen,string IdDescuento,string Ordenamiento, string Sucursal="")
        {
			if (Sucursal == "")
				Sucursal = Session["Sucursal"].ToString();           

			string Accion = "Agregar";
			// Passes an empty Id, since the duplicate check for "Agregar" looks at every row.
			string Error = ComprobarDatos(Descripcion, CodigoBarras,"", Accion, Sucursal);

            clsAccesoDatos Consulta = new clsAccesoDatos();

			if (Error == "")
            {

            Instruccion = "INSERT INTO " + Session["Rfc"] + Sucursal + "Articulos (CodigoBarras, Descripcion, UnidadMedida, UltimoCosto, CostoPromedio,Precio1, Precio2, Precio3, Precio4, Precio5, Descuento, TasaIva, TasaIeps, TasaRetenido, TasaIsr, Categoria, Existencias, ExistenciasOptimas, Estado, Adicional1, Adicional2, Adicional3, Adicional4,  Adicional5, FechaModificacion, IdDescuento,Ordenamiento) VALUES ('" + Texto(CodigoBarras) + "','" + Texto(Descripcion) + "','" + Texto(UnidadMedida) + "'," + UltimoCosto + "," + CostoPromedio + "," + Precio1 + "," +
                Precio2 + "," + Precio3 + "," + Precio4 + "," + Precio5 + "," + Descuento + "," + TasaIva + "," + TasaIeps + "," + TasaRetenido + "," + TasaIsr + ",'" + Texto(Categoria) + "'," +
                Existencias + "," + ExistenciasOptimas + ",'" + Texto(Estado) + "','" + Texto(Adicional1) + "','" +
                Texto(Adicional2) + "','" + Texto(Adicional3) + "','" + Texto(Adicional4) + "','" + Texto(Adicional5) + "','" + Consulta.FechaActual() + "',@IdDescuento,@Ordenamiento)";

				try {
                    // The value returned by RegistroModificado is used as the new article's Id for
                    // the complement row.
                    string IdArticulo = Consulta.RegistroModificado(Instruccion, "articulos", new SqlParameter("@IdDescuento", IdDescuento), new SqlParameter("@Ordenamiento", Ordenamiento));
                    GuardarComplemento(IdArticulo, CodigoBarras, Grupo, Imagen);
                }
				catch (Exception Ex) {
					// Unlike Modificar, failures here are rethrown to the caller.
					throw new Exception(Ex.Message);
				}
				finally {
				}
				return Error;
            }
			return Error;
		}

        /// <summary>
        /// Deletes the article row first and then its complement rows, matched by IdArticulo.
        /// </summary>
        public void Eliminar(string Id)
        {
			clsAccesoDatos Consulta = new clsAccesoDatos();
			Instruccion = "DELETE FROM " + Session["Rfc"] + Session["Sucursal"] + "Articulos WHERE Id = '" + Texto(Id) + "'";
			try {
                Consulta.RegistroModificado(Instruccion, "articulos");
                EliminarComplemento(Id);
			}
			catch (Exception Ex) {
				throw new Exception(Ex.Message);
			}
			finally {
			}
		}

        /// <summary>
        /// Returns the last SQL with every single quote removed; for example, "WHERE Id = '5'"
        /// becomes "WHERE Id = 5". If no builder has run on this instance, Instruccion is null and
        /// the call throws.
        /// </summary>
        public string ConsultaSQL()
        {
            return Instruccion.Replace("'", "");
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal; "it's" becomes
        /// "it''s". Null is returned unchanged.
        /// </summary>
        private static string Texto(string Valor)
        {
            if (Valor == null)
                return Valor;
            return Valor.Replace("'", "''");
        }

        /* OBTIENE ARTICULOS DEPENDIENDO DE LO INDICADO */
        public DataTable ListadoAutocompletar(string Campos, string Condicion, int Limite, string Sucursal="")
        {
            // Campos and Condicion are inserted as raw SQL text. Campos must name valid columns.
            clsAccesoDatos Consulta = new clsAccesoDatos();

            if (Sucursal == "")
                Sucursal = Session["Sucursal"].ToString();
            
            // Uses T-SQL TOP syntax; for example, Limite 5 gives "SELECT TOP 5 Id, Descripcion
            // FROM ...".
            if (Limite > 0)
                Instruccion = "SELECT TOP " + Limite + " " + Campos + " FROM " + Session["Rfc"] + Sucursal + "Articulos";
            else
                Instruccion = "SELECT " + Campos + " FROM " + Session["Rfc"] + Sucursal + "Articulos";
            
            if (Condicion != "")
                Instruccion = Instruccion + " WHERE " + Condicion;
            try
            {
                 return Consulta.RegistroConsultado(Instruccion);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Same shape as Listar, but it returns only Id and Descripcion from the Session branch
        /// table.
        /// </summary>
        public DataTable ListarId(string Condicion, int Limite)
        {
            clsAccesoDatos Consulta = new clsAccesoDatos();

            Instruccion = "SELECT Id, Descripcion FROM " + Session["Rfc"] + Session["Sucursal"] + "Articulos";

            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion += " ORDER BY Id DESC ";
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try
            {
                return Consulta.RegistroConsultado(Instruccion);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Wraps each Id in commas: Ids 7 and 3 give ",7,,3,", so a caller can look for ",7," as a
        /// substring. No rows give "".
        /// </summary>
        public string ListaId(string Condicion)
        {
            string Lista = "";
            DataTable Tabla = ListarId(Condicion, 0);

            for (int i = 0; i < Tabla.Rows.Count; i++)
            {
                Lista = Lista + "," + Tabla.Rows[i]["Id"].ToString() + ",";
            }
            return Lista;
        }

        /***********************************************************************
		Metodo: CalcularOptimosReorden (clsArticulos)
		Fecha Creación: 13/12/2013

		Comentarios: @SemanaInicialRango1,@SemanaFinalRango1 - Son los valores escritos por los usuarios para realizar los calculos
					 @Porcentaje1 - Son los valores escritos por los usuarios para realizar los calculos (Existencias optimas y punto de reorden)
					@SemanasOptimo - Valores escritos por los usuarios para realizar la fórmula de Existencias óptimas 
					@SemanasReorden - Valores escritos por los usuarios para realizar la fórmula de Existencias de Reorden
					@SemanaInicial - La semana actual - las semanaInicial
					@SemanaFinal - La semana actual - la semanaFinal
					Porcentaje = (Vendidos esta semana- vendidos semana pasada) * 100 / (vendidos semana pasada + vendidos esta semana)
		**************************************************************************/
        public void CalcularOptimosReorden(string SemanaInicialRango1, string SemanaFinalRango1, string PorcentajeRango1,
                                            string SemanaInicialRango2, string SemanaFinalRango2, string PorcentajeRango2,
                                            string SemanaInicialRango3, string SemanaFinalRango3, string PorcentajeRango3,
                                            string CalcularOptimosReorden, string SemanasOptimo, string SemanasReorden, out int SemanaInicial, out int SemanaFinal)
        {
            // Both out values stay 0 when the first range is skipped.
            int SemanaActual = 0;
            SemanaInicial = 0;
            SemanaFinal = 0;
            // This local shadows the field, so ConsultaSQL does not see the statements built here.
            string Instruccion = "";

            // All work depends on the first range. A "0" in any of its three values skips the
            // whole calculation.
            if (SemanaInicialRango1 != "0" && SemanaFinalRango1 != "0" && PorcentajeRango1 != "0")
            {

                // The week number uses CalendarWeekRule.FirstDay with today's weekday as the
                // week's first day. For example, week 20 with inputs "1" and "4" gives
                // SemanaInicial 19 and SemanaFinal 16. Results are not wrapped into the previous
                // year, so early weeks can yield zero or negative bounds.
                SemanaActual = System.Globalization.CultureInfo.CurrentUICulture.Calendar.GetWeekOfYear(DateTime.Now, System.Globalization.CalendarWeekRule.FirstDay, DateTime.Now.DayOfWeek); ;
                SemanaInicial = SemanaActual - Convert.ToInt16(SemanaInicialRango1);
                SemanaFinal = SemanaActual - Convert.ToInt16(SemanaFinalRango1);

                clsAccesoDatos Acceso = new clsAccesoDatos();

                // Each week in range is compared with the nearest earlier week that has sales, and
                // the results are averaged. For example, 30 sold against 20 gives
                // (30-20)/(20+30)*100 = 20. Articles with no sales in range get NULL.
                Instruccion = "UPDATE [Tabla]articulos SET PorcentajeAumento = " +
                                "(SELECT AVG(Porcentaje) FROM " +
                                "(SELECT d.IdArticulo Ids, (SELECT TOP 1 (SUM(d.Cantidad) - SUM(dd.Cantidad)) / (SUM(dd.Cantidad) + SUM(d.Cantidad)) * 100 " + 
                                "FROM [Tabla]documentoventa vv INNER JOIN [Tabla]desgloseventa dd ON vv.Id=dd.IdDocumento AND vv.EstadoDocumento NOT LIKE 'Cancelado'  AND DATEPART(WK,vv.FechaDocumento) < DATEPART(WK,v.FechaDocumento) " +
                                "WHERE dd.IdArticulo = d.IdArticulo GROUP BY DATEPART(WK,vv.FechaDocumento) ORDER BY DATEPART(WK,vv.FechaDocumento) DESC) AS Porcentaje " +
                                "FROM [Tabla]documentoventa v INNER JOIN [Tabla]desgloseventa d ON v.Id=d.IdDocumento AND v.EstadoDocumento NOT LIKE 'Cancelado' " +
                                "AND DATEPART(WK,v.FechaDocumento) BETWEEN " + SemanaFinal + " AND " + SemanaInicial + " GROUP BY DATEPART(WK,v.FechaDocumento), d.IdArticulo) consulta2 " +
                                "WHERE a.Id = Ids GROUP BY Ids) FROM [Tabla]articulos a";

                Acceso.RegistroModificado(Instruccion, "");

                // Stores the quantity for the latest week in range that has sales; articles
                // without sales get NULL.
                Instruccion = "UPDATE [Tabla]articulos SET VentasUltimaSemana = " +
                                "(SELECT TOP 1 SUM(Cantidad) FROM [Tabla]documentoventa vv INNER JOIN [Tabla]desgloseventa dd ON vv.Id=dd.IdDocumento AND vv.EstadoDocumento NOT LIKE 'Cancelado' " +
                                "AND DATEPART(WK,vv.FechaDocumento) BETWEEN " + SemanaFinal + " AND " + SemanaInicial + " WHERE a.Id = dd.IdArticulo " +
                                "GROUP BY DATEPART(WK,vv.FechaDocumento) ORDER BY DATEPART(WK,vv.FechaDocumento) DESC) FROM [Tabla]articulos a";

                Acceso.RegistroModificado(Instruccion, "");


                // Optimal stock = (sales plus the percentage increase) times the weeks. For
                // example, sales 20, increase 10 and SemanasOptimo 2 give (2+20)*2 = 44;
                // SemanasReorden 1 gives a reorder point of 22. This applies only to 'Producto'
                // rows with both inputs present.
                Instruccion = "UPDATE [Tabla]articulos SET ExistenciasOptimas = (((VentasUltimaSemana*PorcentajeAumento)/100)+VentasUltimaSemana) * @SemanasOptimo" +
                ", PuntoReorden = (((VentasUltimaSemana*PorcentajeAumento)/100)+VentasUltimaSemana) * @SemanasReorden" +
                " WHERE Categoria='Producto' AND PorcentajeAumento IS NOT NULL AND VentasUltimaSemana IS NOT NULL";
                
                Acceso.RegistroModificado(Instruccion, "", new SqlParameter("@SemanasOptimo", SemanasOptimo), new SqlParameter("@SemanasReorden", SemanasReorden));

                // These clamps run after the formula and cover every article, turning negative or
                // NULL results into 0.
                Instruccion = "UPDATE [Tabla]articulos SET ExistenciasOptimas = 0 WHERE ExistenciasOptimas<0 OR ExistenciasOptimas IS NULL";
                Acceso.RegistroModificado(Instruccion, "");
                Instruccion = "UPDATE [Tabla]articulos SET PuntoReorden = 0 WHERE PuntoReorden<0 OR PuntoReorden IS NULL";
                Acceso.RegistroModificado(Instruccion, "");
            }
        }

        /// <summary>
        /// Inserts the complement row first, then stores the image through a separate update keyed
        /// by IdArticulo. Returns "" on success or the exception message.
        /// </summary>
        public string GuardarComplemento(string IdArticulo, string CodigoBarras, string Grupo, Byte[] Imagen)
        {
            clsAccesoDatos Consulta = new clsAccesoDatos();
            string Error = "";

            try
            {
                Instruccion = "INSERT INTO [Tabla]complementoarticulo (IdArticulo, CodigoBarras, Grupo) VALUES ('"
                   + Texto(IdArticulo) + "','" + Texto(CodigoBarras) + "','" + Texto(Grupo) + "')";

                Consulta.RegistroModificado(Instruccion, "complementoarticulo");

                // The image is always resized to 60x60 before it is stored.
                Imagen = Consulta.RedimensionarImagen(Imagen, 60, 60);
                Consulta.InsertarArchivo("UPDATE [Tabla]complementoarticulo SET Imagen=@Datos WHERE IdArticulo=@IdArticulo", Imagen, new SqlParameter("@IdArticulo", IdArticulo));
            }
            catch (Exception Ex)
            {
                Error = Ex.Message; 
            }
            return Error;
        }

        public string ModificarComplemento(string IdArticulo,string CodigoBarras, string Grupo,Byte[] Imagen)
        {
            clsAccesoDatos Consulta = new clsAccesoDatos();
            string Error = "";

            try
            {

                // Targets the complement table named by the Session prefix and branch, unlike
                // GuardarComplemento, which uses "[Tabla]".
                Instruccion = "UPDATE " + Session["Rfc"] + Session["Sucursal"] + "complementoarticulo SET CodigoBarras = '" + Texto(CodigoBarras)
                              + "', Grupo='" + Texto(Grupo) + "'WHERE IdArticulo = @IdArticulo";

                Consulta.RegistroModificado(Instruccion, "complementoarticulo", new SqlParameter("@IdArticulo", IdArticulo));

                // An empty array keeps the stored image. A null Imagen throws here, and the
                // message is returned.
                if (Imagen.Length > 0)
                {
                    Imagen = Consulta.RedimensionarImagen(Imagen, 60, 60);
                    Consulta.InsertarArchivo("UPDATE [Tabla]complementoarticulo SET Imagen=@Datos WHERE IdArticulo=@IdArticulo", Imagen, new SqlParameter("@IdArticulo", IdArticulo));
                }
            }
            catch (Exception Ex)
            {
               Error = Ex.Message; 
            }

            return Error;
        }

        /// <summary>
        /// Returns "" on success or the exception message. Eliminar does not read the result.
        /// </summary>
        public string EliminarComplemento(string IdArticulo)
        {
            clsAccesoDatos Consulta = new clsAccesoDatos();
            string Error = "";
            
            try
            {
                Instruccion = "DELETE FROM [Tabla]complementoarticulo WHERE IdArticulo = @IdArticulo";
                Consulta.RegistroModificado(Instruccion, "complementoarticulo", new SqlParameter("@IdArticulo", IdArticulo));
            }
            catch (Exception Ex)
            {
                Error = Ex.Message;
            }
            return Error;
        }

        /// <summary>
        /// For Buscar "125.Martillo" it looks up Id 125. When no article matches, Rows[0] throws.
        /// </summary>
        public void SeleccionarArticulo(string Buscar, out DataRow Datos)
        {
            clsAccesoDatos Consulta = new clsAccesoDatos();
            DataTable Tabla = new DataTable();

            string Error, IdArticulo;

            ObtenerId(out Error, out IdArticulo, Buscar);
            Instruccion = "SELECT * FROM [Tabla]articulos WHERE Id=@IdArticulo";
            Tabla = Consulta.RegistroConsultado(Instruccion, new SqlParameter("@IdArticulo", IdArticulo));
            Datos = Tabla.Rows[0];

        }

        /// <summary>
        /// Keeps the text before the first '.': "125.Martillo" gives "125", and text without a dot
        /// is kept whole. Empty or null input ends as "0"; null also sets Error.
        /// </summary>
        public void ObtenerId(out string Error, out string IdArticulo, string CadenaTexto)
        {
            IdArticulo = "";
            Error = "";
            try
            {
                String[] Tex;

                Char Delimitador = '.';

                Tex = CadenaTexto.Split(Delimitador);

                IdArticulo = Tex[0];
            }
            catch (Exception Ex)
            {
                Error = Ex.Message;
            }

            if(IdArticulo=="")
                IdArticulo="0";

        }


        /// <summary>
        /// The INNER JOIN lists only articles that have a complement row, together with their
        /// stored image.
        /// </summary>
        public DataTable ListarArticulosComplemento(string Condicion, int Limite)
        {

            clsAccesoDatos Consulta = new clsAccesoDatos();


            Instruccion = "SELECT a.Id, a.CodigoBarras, a.Descripcion, a.Precio1, c.Imagen " +
                          "FROM [Tabla]articulos a INNER JOIN [Tabla]complementoarticulo c ON a.Id=c.IdArticulo  ";
            if (Condicion != "")
            {
                Instruccion = Instruccion + " WHERE " + Condicion;
            }
            Instruccion += " ORDER BY Id DESC ";
            if (Limite > 0)
            {
                Instruccion = Instruccion + " LIMIT " + Limite;
            }
            try
            {
                return Consulta.RegistroConsultado(Instruccion);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message);
            }
            finally
            {
            }
        }
    }
}

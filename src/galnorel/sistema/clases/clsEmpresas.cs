/*
 * Manages company records in the empresas table: validating and saving edits, listing, loading one
 * row, and the monthly billing cut of issued folios. Modificar validates through ComprobarDatos,
 * writes the text columns in one UPDATE and then writes each binary file in its own UPDATE.
 * ListarPendientesDeCobro picks active CFDI or CBB companies whose cut date has passed. Its rows
 * carry every column ListarFoliosEmitidos reads to count documents issued since the last cut, and
 * CorteDeFolios then moves a company's cut forward. Most methods build their SQL in the shared
 * Instruccion field, which ConsultaSQL returns afterwards.
 */
using System;
  using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Net.Mail;

namespace BririRen.galnorel.sistema.clases
{
    public class clsEmpresas
    {
       /// <summary>
       /// Holds the last SQL text built by Listar, CorteDeFolios, ListarFoliosEmitidos,
       /// ListarPendientesDeCobro, Seleccionar or Modificar, so ConsultaSQL reflects whichever of
       /// them ran last on this instance; ComprobarDatos and PendientesDeCobro leave it unchanged.
       /// </summary>
       private string Instruccion; 

        /// <summary>
        /// Returns an empty string when the data passes, or the message of the first failing rule.
        /// The rules run in this order: required fields, RFC length, matching e-mail pair, then,
        /// only when Accion is "Modificar", uniqueness of the RFC and branch pair. Sucursal is not
        /// among the required fields.
        /// </summary>
        public string ComprobarDatos(string Rfc, string Sucursal, string Calle, string Municipio, string Estado, string CodigoPostal, string NombreContacto, string CorreoContacto, string ConfirmarCorreoContacto, byte[] CertificadoDigital, string ContrasenaCertificado, byte[] ClavePrivada, string FechaAprobacion, string NumeroAprobacion, string CadenaAprobacion, bool SContratado, string Accion,int Id, string RazonSocial, string Pais, string RegimenFiscal)
       {
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            string RfcExistente;
            if (RazonSocial == "" || Calle == "" || Municipio == "" || Estado == "" || CodigoPostal == "" || Pais == "" || NombreContacto == "" || CorreoContacto == "" || ConfirmarCorreoContacto == "")
                return "Los campos marcados con * son obligatorios.";
            else if (Rfc.Length<12 || Rfc.Length>13)
                return "El campo RFC es incorrecto.";
            else if (CorreoContacto != ConfirmarCorreoContacto)
                return "Los correos electronicos indicados no coinciden.";

            if (Accion == "Modificar")
            {
                string ErrorConsulta;
                // Looks for another company with the same RFC and branch, excluding the one being
                // edited by Id; the text values are quoted through Escapar, while Id is an int and
                // goes in unquoted.
                RfcExistente = AccesoDatosGeneral.DatoTablas(out ErrorConsulta, "SELECT Rfc FROM empresas WHERE Rfc='" + Escapar(Rfc) + "' AND Sucursal='" + Escapar(Sucursal) + "'" +" AND Id <> " + Id);
                // Any answer from DatoTablas other than the literal "Error" is taken as a matching
                // row, so the edit is refused.
                if (RfcExistente != "Error")
                    return "Esta empresa fue creada previamente, verifica el RFC" ;
            }

            return "";

        }

        /// <summary>
        /// Condicion is appended as raw SQL after WHERE, so callers pass ready-made SQL text; a
        /// Limite of 0 or less returns all rows.
        /// </summary>
        public DataTable Listar(string Condicion, int Limite)
        {
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();

            // The configured column list is pasted right after "SELECT Id ", so it has to begin
            // with a comma: ", Rfc, RazonSocial" gives "SELECT Id , Rfc, RazonSocial FROM
            // Empresas", and an empty setting lists only Id.
            Instruccion = AccesoDatos.DatoConfiguracion("CamposListadoEmpresas");
            Instruccion = "SELECT Id " + Instruccion + " FROM Empresas";
            if (Condicion != "")
                Instruccion += " WHERE " + Condicion;

            // Newest companies come first, and the limit is appended after ORDER BY.
            Instruccion += " ORDER BY Id DESC ";
            if (Limite > 0)
                Instruccion += " LIMIT " + Limite;
            try
            {
                string Error;
                return AccesoDatosGeneral.RegistroConsultado(out Error, Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Advances one company's billing cut: moves FechaCorte forward one month and stores the
        /// given last-billed invoice and credit folios.
        /// </summary>
        public void CorteDeFolios(string Id, string FolioCorteFacturas, string FolioCorteCreditos)
        {
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();

            // A blank value, including the "&nbsp;" that an empty GridView cell yields, is
            // replaced by the column's own name. The UPDATE then reads FolioCorte=FolioCorte and
            // keeps the stored folio.
            if (FolioCorteFacturas == "&nbsp;" || FolioCorteFacturas=="" || FolioCorteFacturas==null)
                FolioCorteFacturas = "FolioCorte";

            if (FolioCorteCreditos == "&nbsp;" || FolioCorteCreditos == "" || FolioCorteCreditos == null)
                FolioCorteCreditos = "FolioCorteCreditos";

            string Error;
            // Id is concatenated unquoted, so it must be numeric text; the stored FechaCorte comes
            // back as text and is parsed with the current culture.
            DateTime FechaCorte = Convert.ToDateTime
                (AccesoDatosGeneral.DatoTablas(out Error, "SELECT FechaCorte FROM empresas WHERE Id=" + Id));
            // AddMonths clamps to the last day of a shorter month, so a cut on the 31st lands on
            // the 30th or on February's last day.
            FechaCorte = FechaCorte.AddMonths(1);
            string Fecha = FechaCorte.ToString("yyyy-MM-dd HH:mm:ss");

            // Folio values go in unquoted, either as numbers or as the column names chosen above.
            Instruccion = "UPDATE empresas SET " +
                "FechaCorte='" + Fecha + "'," +
                "FolioCorte=" + FolioCorteFacturas + "," +
                "FolioCorteCreditos=" + FolioCorteCreditos +
                " WHERE Id=" + Id;

            try
            {
                AccesoDatosGeneral.RegistroModificado(out Error, Instruccion, "");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            
        }

        /// <summary>
        /// Builds one SELECT per company row and joins them with UNION into a single query, giving
        /// one result row per company. Each row of Empresas must carry Id, Rfc, Sucursal, NombreBD,
        /// FolioCorte and FolioCorteCreditos, as ListarPendientesDeCobro returns them.
        /// </summary>
        public DataTable ListarFoliosEmitidos(DataTable Empresas)
        {
            clsAccesoDatos AccesoDatos = new clsAccesoDatos();
            Instruccion = "";
            foreach (DataRow Empresa in Empresas.Rows)
            {
                // UNION goes before every SELECT except the first; with no rows the query stays
                // empty.
                if (Instruccion != "")
                    Instruccion += "UNION ";
                // Document tables live in the company's own database and are named RFC plus branch
                // plus a suffix. They are reached with SQL Server's database..table form, which
                // uses the default schema.
                string BasePac = Empresa["NombreBD"].ToString() + ".." + Empresa["Rfc"].ToString() + Empresa["Sucursal"].ToString() + "documentofactura";
                string BaseCreditos = Empresa["NombreBD"].ToString() + ".." + Empresa["Rfc"].ToString() + Empresa["Sucursal"].ToString() + "documentocredito";
                // Facturas counts, and Id_Fac takes the highest Id of, the invoices above
                // FolioCorte that are not 'Prueba'. Id_Cred is the highest credit Id with no
                // filter, and Creditos counts every credit above FolioCorteCreditos. Total adds
                // Facturas to the credits above that folio that are not 'Prueba'. With FolioCorte
                // 100 and invoice Ids 101 to 130, two of them 'Prueba', Facturas is 28.
                Instruccion = Instruccion +"SELECT '" + Empresa["Id"] + "' AS Id,'" + Empresa["Rfc"] + "' AS Rfc,'" + Empresa["Sucursal"] +
                    "' AS Sucursal," +
                "MAX(Id) AS Id_Fac," +
                    "(SELECT MAX(Id) FROM " + BaseCreditos + ") AS Id_Cred," +
                    "COUNT(Id) AS Facturas," +
                    "(SELECT COUNT(Id) FROM " + BaseCreditos + " WHERE Id > " + Empresa["FolioCorteCreditos"] + ") AS Creditos," +
                    "COUNT(Id)+(SELECT COUNT(Id) FROM " + BaseCreditos + " WHERE Id > " + Empresa["FolioCorteCreditos"] + 
                    " AND EstadoDocumento NOT LIKE 'Prueba') AS Total " +
                "FROM " + BasePac + " WHERE Id > " + Empresa["FolioCorte"] + " AND EstadoDocumento NOT LIKE 'Prueba' ";
            }
            // Runs through clsAccesoDatos rather than the clsAccesoDatosGeneral used elsewhere in
            // this class.
            return AccesoDatos.RegistroConsultado(Instruccion);
        }

        /// <summary>
        /// Lists active companies whose cut date has passed and whose contracted service mentions
        /// CFDI or CBB; the columns match what ListarFoliosEmitidos and CorteDeFolios need.
        /// </summary>
        public DataTable ListarPendientesDeCobro()
        {
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            Instruccion = "SELECT Id,Rfc,RazonSocial,Sucursal,NombreBD,ServicioContratado,FolioCorte,FolioCorteCreditos,FechaCorte FROM empresas WHERE FechaCorte < GETDATE() AND Activo=1  AND (ServicioContratado LIKE '%CFDI%' OR ServicioContratado LIKE '%CBB%') ";
            try
            {
                string Error;
                return AccesoDatosGeneral.RegistroConsultado(out Error, Instruccion);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Uses the same filter as ListarPendientesDeCobro, reduced to whether at least one company
        /// is due; it does not touch Instruccion.
        /// </summary>
        public bool PendientesDeCobro()
        {
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            string sql = "SELECT Id FROM empresas WHERE FechaCorte < GETDATE() AND Activo=1 AND (ServicioContratado LIKE '%CFDI%' OR ServicioContratado LIKE '%CBB%') ";
            string Error;
            DataTable Pendientes = AccesoDatosGeneral.RegistroConsultado(out Error, sql);
            if (Pendientes.Rows.Count > 0)
                return true;
            else
                return false;
        }

        public DataTable Seleccionar(string Id)
        {
            
            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            // Id travels as a parameter instead of being spliced into the text.
            Instruccion = "SELECT * FROM empresas WHERE Id = @Id";
                        
            try
            {
                string Error;
                return AccesoDatosGeneral.RegistroConsultado(out Error, Instruccion, new SqlParameter("@Id", Id));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Saves an edited company and reports through Error: empty on success, otherwise the
        /// validation message or a database message prefixed with the step that failed.
        /// </summary>
        public void Modificar(out string Error, string Id, string Rfc, string Curp, string RazonSocial, string Sucursal, string Calle, string NoExterior, string NoInterior, string Colonia, string Localidad, string Referencia, string Municipio, string Estado, string Pais, string CodigoPostal, string Telefono, string NombreContacto, string TelefonoContacto, string CelularContacto, string CorreoContacto, string ConfirmarCorreoContacto, byte[] CertificadoDigital, string ContrasenaCertificado, byte[] ClavePrivada, byte[] CedulaFiscal, byte[] CodigoBidimensional, string CadenaAprobacion, string FechaAprobacion, string NumeroAprobacion, int Activo, bool SContratado, string ServicioContratado, string NombreBD, string FechaCorte, string FolioCorte, string FolioCorteCreditos, string RegimenFiscal, byte[] Logotipo)
        {

            clsAccesoDatosGeneral AccesoDatosGeneral = new clsAccesoDatosGeneral();
            string Accion = "Modificar";
            //Comprobacion de Datos nulos
            Error = ComprobarDatos(Rfc, Sucursal, Calle, Municipio, Estado, CodigoPostal, NombreContacto, CorreoContacto, ConfirmarCorreoContacto, CertificadoDigital, ContrasenaCertificado, ClavePrivada,FechaAprobacion,NumeroAprobacion,CadenaAprobacion,SContratado,Accion,Convert.ToInt32(Id), RazonSocial,Pais,RegimenFiscal);
            if (Error == "")
            {
                try
                {
                    // Turns the user's date into a fixed SQL literal; a date that cannot be parsed
                    // throws and ends up in Error through the catch.
                    FechaCorte = Convert.ToDateTime(FechaCorte).ToString("yyyy-MM-dd HH:mm:ss");
                    // Text columns are quoted through Escapar, Activo and Id go in unquoted, and
                    // the two folio columns are the only values sent as parameters.
                    Instruccion = "UPDATE Empresas SET Rfc = '" + Escapar(Rfc)
                          + "', Curp = '" + Escapar(Curp) 
                          + "', Sucursal='" + Escapar(Sucursal)
                          + "', RazonSocial = '" + Escapar(RazonSocial)
                          + "', Calle = '" + Escapar(Calle)
                          + "', NoExterior = '" + Escapar(NoExterior) 
                          + "', NoInterior = '" + Escapar(NoInterior) 
                          + "', Colonia = '" + Escapar(Colonia) 
                          + "', Localidad = '" + Escapar(Localidad)
                          + "', Referencia = '" + Escapar(Referencia)
                          + "', Municipio = '" + Escapar(Municipio)
                          + "', Estado = '" + Escapar(Estado)
                          + "', Pais = '" + Escapar(Pais)
                          + "', CodigoPostal = '" + Escapar(CodigoPostal)
                          + "', Telefono = '" + Escapar(Telefono) 
                          + "', NombreContacto = '" + Escapar(NombreContacto)
                          + "', TelefonoContacto = '" + Escapar(TelefonoContacto) 
                          + "', CelularContacto = '" + Escapar(CelularContacto)
                          + "', CorreoContacto = '" + Escapar(CorreoContacto)
                          + "', ContrasenaCertificado = '" + Escapar(ContrasenaCertificado) 
                          + "', CadenaAprobacion = '" + Escapar(CadenaAprobacion) 
                          + "', FechaAprobacion = '" + Escapar(FechaAprobacion)
                          + "', NumeroAprobacion = '" + Escapar(NumeroAprobacion)
                          + "', Activo = " + Activo 
                          + ", ServicioContratado = '" + Escapar(ServicioContratado)
                          + "', NombreBD = '" + Escapar(NombreBD)
                          + "', FechaCorte = '" + FechaCorte
                          + "', FolioCorte = @FolioCorte"
                          + ", FolioCorteCreditos = @FolioCorteCreditos"
                          + ", RegimenFiscal = '" + Escapar(RegimenFiscal)
                          + "' WHERE Id = " + Id;

                    // The binary columns below are written only after this UPDATE succeeds.
                    string Etiqueta = AccesoDatosGeneral.RegistroModificado(out Error, Instruccion, "empresas", new SqlParameter("@FolioCorte", FolioCorte), new SqlParameter("@FolioCorteCreditos", FolioCorteCreditos));
                    if (Error != "")
                    {
                        Error = "Error al guardar los datos: "+ Error;
                        return;
                    }

                    // The logo is resized before it is stored. Each file then gets its own UPDATE,
                    // and the first failure returns at once, leaving earlier writes in place since
                    // nothing rolls them back.
                    Logotipo = AccesoDatosGeneral.RedimensionarImagen(Logotipo, 0, 100);

                    AccesoDatosGeneral.InsertarArchivo(out Error, "UPDATE empresas SET Logotipo = @Datos WHERE Id = " + Id, Logotipo);
                    if (Error != "")
                    {
                        Error = "Error al guardar Logotipo: " + Error; ;
                        return;
                    }

                    AccesoDatosGeneral.InsertarArchivo(out Error, "UPDATE empresas SET CertificadoDigital = @Datos WHERE Id = " + Id, CertificadoDigital);
                    if (Error != "")
                    {
                        Error = "Error al guardar Certificado Digital: " + Error; ;
                        return;
                    }


                    AccesoDatosGeneral.InsertarArchivo(out Error, "UPDATE empresas SET ClavePrivada = @Datos WHERE Id = " + Id, ClavePrivada);
                    if (Error != "")
                    {
                        Error = "Error al guardar Clave Privada: " + Error; ;
                        return;
                    }

                    AccesoDatosGeneral.InsertarArchivo(out Error, "UPDATE empresas SET CedulaFiscal = @Datos WHERE Id = " + Id, CedulaFiscal);
                    if (Error != "")
                    {
                        Error = "Error al guardar Cedula Fiscal: " + Error; ;
                        return;
                    }

                    AccesoDatosGeneral.InsertarArchivo(out Error, "UPDATE empresas SET CodigoBidimensional = @Datos WHERE Id = " + Id, CodigoBidimensional);
                    if (Error != "")
                    {
                        Error = "Error al guardar Codigo Bidimencional: " + Error; ;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Error = ex.Message;
                }
            }
        }
    

        /// <summary>
        /// Returns the last statement built with every single quote removed, so its string literals
        /// lose their delimiters.
        /// </summary>
        public string ConsultaSQL()
        {
            return Instruccion.Replace("'", "");
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' literal: Rock'n becomes Rock''n,
        /// and null becomes an empty string.
        /// </summary>
        private string Escapar(string Valor)
        {
            if (Valor == null)
                return "";
            return Valor.Replace("'", "''");
        }

    }
}

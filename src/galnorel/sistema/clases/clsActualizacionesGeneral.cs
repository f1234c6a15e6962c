/*
 * Brings the database schema up to date by running numbered steps in order, driven by the
 * "Actualizacion" value stored in the configuraciones table. Verificar loops over those steps. On
 * each pass it reads that value through DatoConfiguracion, runs the SQL for the matching step
 * through RegistroModificado, and ends the step by writing the next step number, so the following
 * pass resumes where the last one stopped. An empty value is treated as a new database, which
 * creates the configuraciones table and starts at step 1. The loop stops once the stored value
 * matches no step, which is "10" after the last one.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Security.Cryptography;

namespace BririRen.galnorel.sistema.clases {
    /// <summary>
    /// Holds no state of its own, since all progress is stored in the database. Calling Verificar
    /// on a database already at "10" does one read and returns.
    /// </summary>
    public class clsActualizacionesGeneral
    {
        /// <summary>
        /// Aplica en la base de datos las actualizaciones pendientes segun la version registrada en configuraciones.
        /// </summary>
        /// <param name="Error">Error en caso de no realizarse la verificacion.</param>
        /// <returns>Error en caso de no realizarse la verificacion.</returns>
        public string Verificar(out string Error)
        {
            // One data-access object is reused for every read and statement in the loop.
            clsAccesoDatosGeneral OAccesoDatos = new clsAccesoDatosGeneral();
            // Loop flag. Only the default branch clears it, so the loop continues as long as each
            // pass finds a known step.
            bool Existe = true;
            // Starts empty. Every later call assigns it through out, so after the loop it holds
            // whatever the last call wrote.
            Error = "";

            try
            {
                // Example: with the stored value at "8", the first pass runs step 8 and stores
                // "9", the second runs step 9 and stores "10", and the third reads "10", hits
                // default and exits. A new database goes from "" through 1 to 9 and ends at "10".
                do
                {
                    // Read again on every pass, because the previous pass changed it in the
                    // database.
                    string Actual = OAccesoDatos.DatoConfiguracion(out Error, "Actualizacion");
                    // An empty value means the configuraciones table or its Actualizacion row does
                    // not exist yet, so the table is created and seeded here.
                    if (Actual == "")
                    {
                        // Creates the key/value table that every later step uses to record
                        // progress.
                        OAccesoDatos.RegistroModificado(out Error, "CREATE TABLE configuraciones (Id int IDENTITY(1,1) NOT NULL," +
                            "Dato nvarchar(50) DEFAULT ''," +
                            "Valor nvarchar(500) DEFAULT ''," +
                            "Descripcion nvarchar (500) DEFAULT ''," +
                            "CONSTRAINT CON1 PRIMARY KEY (Id))", "");
                        OAccesoDatos.RegistroModificado(out Error, "INSERT INTO configuraciones (Dato,Valor) VALUES ('NombreBD','selvenix_l15')", "");
                        OAccesoDatos.RegistroModificado(out Error, "INSERT INTO configuraciones (Dato,Valor) VALUES ('HorarioLocal','-6')", "");
                        OAccesoDatos.RegistroModificado(out Error, "INSERT INTO configuraciones (Dato,Valor) VALUES ('FormatoFecha','dd-MM-yyyy HH:mm:ss')", "");
                        // Seeds the step counter at 1, so the next pass falls into case "1" and
                        // builds the remaining tables.
                        OAccesoDatos.RegistroModificado(out Error, "INSERT INTO configuraciones (Dato,Valor) VALUES ('Actualizacion','1')", "");
                    }
                    else
                    {
                        // Each case is one step, and its last statement must set Actualizacion to
                        // the next number. Otherwise the next pass reads the same value and runs
                        // the step again.
                        switch (Actual)
                        {
                            case "1":
                                // Creates the empresas table. The image columns are nullable
                                // binary columns, while the other columns default to empty strings
                                // or 0.
                                OAccesoDatos.RegistroModificado(out Error, "CREATE TABLE empresas (Id int IDENTITY(1,1) NOT NULL," +
                                    "Rfc nvarchar(15) DEFAULT '',Curp nvarchar(100) DEFAULT '',RazonSocial nvarchar(100) DEFAULT '',RegimenFiscal nvarchar(100) DEFAULT ''" +
                                    ",Sucursal nvarchar(100) DEFAULT '',Calle nvarchar(100) DEFAULT '',NoExterior nvarchar(15) DEFAULT ''" +
                                    ",NoInterior nvarchar(15) DEFAULT '',Colonia nvarchar(100) DEFAULT '',Localidad nvarchar(100) DEFAULT '',Referencia nvarchar(100) DEFAULT ''" +
                                    ",Municipio nvarchar(100) DEFAULT '',Estado nvarchar(100) DEFAULT '',Pais nvarchar(100) DEFAULT ''" +
                                    ",CodigoPostal nvarchar(15) DEFAULT '',Telefono nvarchar(100) DEFAULT ''" +
                                    ",NombreContacto nvarchar(100) DEFAULT '',TelefonoContacto nvarchar(100) DEFAULT '',CelularContacto nvarchar(100) DEFAULT '',CorreoContacto nvarchar(100) DEFAULT ''" +
                                    ",CertificadoDigital image NULL,ContrasenaCertificado nvarchar(100) DEFAULT '',ClavePrivada image NULL,CedulaFiscal image NULL,CodigoBidimensional image NULL,Logotipo image NULL" +
                                    ",CadenaAprobacion nvarchar(500) DEFAULT '',FechaAprobacion nvarchar(15) DEFAULT '',NumeroAprobacion nvarchar(15) DEFAULT ''" +
                                    ",Activo int DEFAULT 0,NombreBD nvarchar(100) DEFAULT ''" +
                                    ",ServicioContratado nvarchar(15) DEFAULT '',FechaCorte datetime DEFAULT 0,FolioCorte int DEFAULT 0" +
                                     ",CONSTRAINT EMP1 PRIMARY KEY (Id))", "");
                                // Each permission column is an int flag defaulting to 0, so a new
                                // row has none of them set unless the insert supplies values.
                                OAccesoDatos.RegistroModificado(out Error, "CREATE TABLE usuarios (Id int IDENTITY(1,1) NOT NULL," +
                                        "IdEmpresa int DEFAULT 0,Usuario nvarchar(15) DEFAULT '',Nombre nvarchar(100) DEFAULT '',Correo nvarchar(100) DEFAULT '',Contrasena nvarchar(100) DEFAULT ''" +
                                        ",Calle nvarchar(100) DEFAULT '',NoExterior nvarchar(15) DEFAULT '',NoInterior nvarchar(15) DEFAULT ''" +
                                        ",Colonia nvarchar(100) DEFAULT '',Localidad nvarchar(100) DEFAULT '',Referencia nvarchar(100) DEFAULT ''" +
                                        ",Municipio nvarchar(100) DEFAULT '',Estado nvarchar(100) DEFAULT '',Pais nvarchar(100) DEFAULT '',CodigoPostal nvarchar(15) DEFAULT '',Telefono nvarchar(100) DEFAULT ''" +
                                        ",ConfiguracionesConsultar int DEFAULT 0,ConfiguracionesModificar int DEFAULT 0" +
                                        ",ClientesCrear int DEFAULT 0,ClientesConsultar int DEFAULT 0,ClientesModificar int DEFAULT 0,ClientesEliminar int DEFAULT 0" +
                                        ",ProveedoresCrear int DEFAULT 0,ProveedoresConsultar int DEFAULT 0,ProveedoresModificar int DEFAULT 0,ProveedoresEliminar int DEFAULT 0" +
                                        ",ArticulosCrear int DEFAULT 0,ArticulosConsultar int DEFAULT 0,ArticulosModificar int DEFAULT 0,ArticulosEliminar int DEFAULT 0" +
                                        ",PedidosCrear int DEFAULT 0,PedidosConsultar int DEFAULT 0,PedidosModificar int DEFAULT 0,PedidosCancelar int DEFAULT 0" +
                                        ",CotizacionesCrear int DEFAULT 0,CotizacionesConsultar int DEFAULT 0,CotizacionesModificar int DEFAULT 0,CotizacionesCancelar int DEFAULT 0" +
                                        ",VentasCrear int DEFAULT 0,VentasConsultar int DEFAULT 0,VentasModificar int DEFAULT 0,VentasCancelar int DEFAULT 0" +
                                        ",FacturasCrear int DEFAULT 0,FacturasConsultar int DEFAULT 0,FacturasCancelar int DEFAULT 0" +
                                        ",CreditosCrear int DEFAULT 0,CreditosConsultar int DEFAULT 0,CreditosCancelar int DEFAULT 0" +
                                        ",DevolucionesCrear int DEFAULT 0,DevolucionesConsultar int DEFAULT 0,DevolucionesCancelar int DEFAULT 0" +
                                        ",CobrosCrear int DEFAULT 0,CobrosConsultar int DEFAULT 0,CobrosCancelar int DEFAULT 0" +
                                        ",ComprasCrear int DEFAULT 0,ComprasConsultar int DEFAULT 0,ComprasModificar int DEFAULT 0,ComprasCancelar int DEFAULT 0" +
                                        ",RechazosCrear int DEFAULT 0,RechazosConsultar int DEFAULT 0,RechazosCancelar int DEFAULT 0" +
                                        ",PagosCrear int DEFAULT 0,PagosConsultar int DEFAULT 0,PagosCancelar int DEFAULT 0" +
                                        ",ReportesConsultar int DEFAULT 0,UsuariosCrear int DEFAULT 0,UsuariosConsultar int DEFAULT 0,UsuariosModificar int DEFAULT 0,UsuariosEliminar int DEFAULT 0" +
                                        ",EmpresasModificar int DEFAULT 0,Activo int DEFAULT 0" +
                                         ",CONSTRAINT USU1 PRIMARY KEY (Id))", "");
                                // Advances to step 2 only after both tables have been created in
                                // this pass.
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE configuraciones SET Valor='2' WHERE Dato='Actualizacion'", "");
                                break;
                            case "2":
                                // In SQL Server, adding a nullable column with a default leaves
                                // existing rows NULL. Step 3 fills them in.
                                OAccesoDatos.RegistroModificado(out Error, "ALTER TABLE usuarios ADD EntradasCrear int DEFAULT 0", "");
                                OAccesoDatos.RegistroModificado(out Error, "ALTER TABLE usuarios ADD EntradasConsultar int DEFAULT 0", "");
                                OAccesoDatos.RegistroModificado(out Error, "ALTER TABLE usuarios ADD SalidasCrear int DEFAULT 0", "");
                                OAccesoDatos.RegistroModificado(out Error, "ALTER TABLE usuarios ADD SalidasConsultar int DEFAULT 0", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE configuraciones SET Valor='3' WHERE Dato='Actualizacion'", "");
                                break;
                            case "3":
                                // Sets the four columns added in step 2 to 0 on every existing
                                // row, replacing the NULLs those rows received when the columns
                                // were added.
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE usuarios SET EntradasCrear=0", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE usuarios SET EntradasConsultar=0", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE usuarios SET SalidasCrear=0", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE usuarios SET SalidasConsultar=0", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE configuraciones SET Valor='4' WHERE Dato='Actualizacion'", "");
                                break;
                            case "4":
                                // Does what steps 2 and 3 did, but within one step: add the
                                // column, then set it to 0 on the rows already present.
                                OAccesoDatos.RegistroModificado(out Error, "ALTER TABLE empresas ADD FolioCorteCreditos int DEFAULT 0", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE empresas SET FolioCorteCreditos=0", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE configuraciones SET Valor='5' WHERE Dato='Actualizacion'", "");
                                break;
                            case "5":
                                // Adds a second configuraciones entry alongside the NombreBD row
                                // seeded during bootstrap.
                                OAccesoDatos.RegistroModificado(out Error, "INSERT INTO configuraciones (Dato,Valor) VALUES ('NombreBDE12', 'selvenix_e12')", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE configuraciones SET Valor='6' WHERE Dato='Actualizacion'", "");
                                break;
                            case "6":
                                // Renames one exact stored RegimenFiscal value. Rows holding any
                                // other text are left as they are.
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE empresas SET RegimenFiscal='Regimen General de Ley Personas Morales' WHERE RegimenFiscal='General de Ley Persona Moral'", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE configuraciones SET Valor='7' WHERE Dato='Actualizacion'", "");
                                break;
                            case "7":
                                // The eight UPDATE statements are concatenated and sent as one
                                // batch. T-SQL accepts consecutive statements without semicolons,
                                // so each runs in turn, and each rewrites only rows holding its
                                // exact old text.
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE empresas SET RegimenFiscal='Regimen de las Personas Fisicas con Actividades Empresariales y Profesionales' WHERE RegimenFiscal='Persona Fisica con Actividad Empresarial y Profesional'" +
                                "UPDATE empresas SET RegimenFiscal='Regimen Intermedio de las Personas Fisicas con Actividades Empresariales' WHERE RegimenFiscal='Persona Fisica de Regimen Intermedio'" +
                                "UPDATE empresas SET RegimenFiscal='Regimen de Arrendamiento' WHERE RegimenFiscal='Persona Fisica Arrendamiento de Inmuebles'" +
                                "UPDATE empresas SET RegimenFiscal='Regimen de las Presonas Fisicas con Intereses' WHERE RegimenFiscal='Persona Fisica con Intereses'" +
                                "UPDATE empresas SET RegimenFiscal='Regimen de los Demas Ingresos de las Personas Fisicas' WHERE RegimenFiscal='Demas Ingresos Persona Fisica'" +
                                "UPDATE empresas SET RegimenFiscal='Regimen de Consolidacion Fiscal de las Personas Morales' WHERE RegimenFiscal='Persona Moral de Consolidacion Fiscal'" +
                                "UPDATE empresas SET RegimenFiscal='Regimen Simplificado de Ley Personas Morales' WHERE RegimenFiscal='Persona Moral de Regimen Simplificado'" +
                                "UPDATE empresas SET RegimenFiscal='Personas Morales con Fines no Lucrativos' WHERE RegimenFiscal='Persona Moral con Fines No Lucrativos'", "");
                                // Written only after the batch above has been sent, so step 7 is
                                // recorded as done after its renames.
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE configuraciones SET Valor='8' WHERE Dato='Actualizacion'", "");
                                break;
                            case "8":
                                // COLUMNPROPERTY returns NULL when the column does not exist. The
                                // ALTER therefore runs only if the column is missing, and the step
                                // can run again without failing on a duplicate column.
                                OAccesoDatos.RegistroModificado(out Error, "IF COLUMNPROPERTY(OBJECT_ID('Usuarios'),'PrecioVentasModificar','AllowsNull') IS NULL " +
                                    "ALTER TABLE Usuarios ADD PrecioVentasModificar int DEFAULT 0 ", "");
                                OAccesoDatos.RegistroModificado(out Error, "IF COLUMNPROPERTY(OBJECT_ID('Usuarios'),'DescuentoVentasModificar','AllowsNull') IS NULL " +
                                    "ALTER TABLE Usuarios ADD DescuentoVentasModificar int DEFAULT 0 ", "");
                                // Unlike steps 3 and 4, existing users get 1 here, which turns the
                                // new permissions on for all of them.
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE Usuarios SET PrecioVentasModificar=1", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE Usuarios SET DescuentoVentasModificar=1", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE configuraciones SET Valor='9' WHERE Dato='Actualizacion'", "");
                                break;
                            
                            case "9":
                                // Uses the same guarded add as step 8, then turns the flag on for
                                // every existing user.
                                OAccesoDatos.RegistroModificado(out Error, "IF COLUMNPROPERTY(OBJECT_ID('Usuarios'),'CrearCaja','AllowsNull') IS NULL " +
                                    "ALTER TABLE Usuarios ADD CrearCaja int DEFAULT 0 ", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE Usuarios SET CrearCaja=1", "");
                                OAccesoDatos.RegistroModificado(out Error, "UPDATE configuraciones SET Valor='10' WHERE Dato='Actualizacion'", "");
                                break;
                            // Any value without a case, including "10" after step 9, ends the
                            // loop. A new step needs a case for its number and must store the next
                            // number at its end.
                            default:
                                Existe = false;
                                break;
                        }
                    }
                } while (Existe == true);

            }
            catch (Exception E)
            {
                // Prefixes the message and places whatever Error held when the exception was
                // thrown ahead of the exception text.
                Error = "Actualizaciones General: " + Error + E.Message;
            }

            // The return value and the out parameter carry the same text. It is empty only if the
            // last call left it empty and nothing threw.
            return Error;
        }
    }
}

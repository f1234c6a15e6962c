/*
 * Registers a new company and its first administrator user, and emails a user's stored access data
 * on request. ComprobarDatos checks the input in a fixed order and returns the first message that
 * applies. It then checks for an existing company or user, chooses the contracted service from the
 * CFDI flag and hands everything to AgregarEmpresa. AgregarEmpresa inserts the company row, stores
 * the uploaded files against the new Id, and inserts a user with every permission flag set to 1.
 * Throughout, an empty string means success and any other text is the message to show. Escapar
 * doubles the quotes of every text value concatenated into SQL.
 */
using System.Data;
using System.Net.Mail;
using System;
using System.Linq;
using System.Web;
namespace BririRen.galnorel.sistema.clases
{
    public class clsRegistroEmpresa
    {
        public string ComprobarDatos( string RFC, string RazonSocial, string Curp, string Sucursal, string Calle, string NoExterior,string NoInterior, string Colonia, string Municipio, string Localidad, string Referencia, string Estado, string Pais, string CodigoPostal, string Telefono, 
            bool CFDI, string NombreContacto, string TelefonoContacto, string CelularContacto, string CorreoElectronico, string ConfirmarCorreoElectronico, byte[] CertificadoDigital, string Contrasena, byte[] ClavePrivada, byte[] CedulaFiscal, byte[] CBB, byte[] Logotipo, string FechaAprobacion, string NumeroAprobacion, string CadenaAprobacion, bool Acepto, string RegimenFiscal, string Usuario, string ContrasenaUsuario, string ConfirmarContrasena)
        {
            string Error;
            string Nombre = "";
            
            clsAccesoDatos Datos = new clsAccesoDatos();
            clsAccesoDatosGeneral DatosGeneral = new clsAccesoDatosGeneral();

            // These three lookups run before any validation, so they happen even when the input is
            // later rejected. The Error values they set are overwritten later.
            string NombreBD = DatosGeneral.DatoConfiguracion(out Error, "NombreBD");
            string EmpresaRepetida = DatosGeneral.DatoTablas(out Error, "SELECT NombreBD FROM empresas WHERE Rfc='" + Escapar(RFC) + "' AND Sucursal='" + Escapar(Sucursal) + "'");
            // The user name is checked across all companies, so a user name must be unique in the
            // whole system and not just within one company.
            string UsuarioRepetido = DatosGeneral.DatoTablas(out Error, "SELECT NombreBD FROM empresas E INNER JOIN usuarios U ON E.Id=U.IdEmpresa WHERE Usuario='" + Escapar(Usuario) + "'");

            // An RFC must have 12 or 13 characters. A null RFC throws NullReferenceException here.
            if (RFC.Length < 12 || RFC.Length > 13)
                return "El RFC esta capturado de forma incorrecta.";

            else if (RazonSocial == "" || Sucursal == "" || Calle == "" || Municipio == "" || Estado == "" || Pais == "" || CodigoPostal == "" || NombreContacto == "" || CorreoElectronico == "")
                return "Los campos indicados con * son obligatorios.";

            else if (Usuario == "" || ContrasenaUsuario == "")
                return "Los datos de Usuario y Contraseña deben ser indicados.";

            else if (ContrasenaUsuario != ConfirmarContrasena)
                return "Las contraseñas de usuario no coinciden.";

            else if (Datos.CorreoValido(CorreoElectronico) == false)
                return "El correo electrónico no esta bien escrito.";

            else if (CorreoElectronico != ConfirmarCorreoElectronico)
                return "Los correos electrónicos indicados no coinciden.";

            else if (Acepto == false)
                return "Debes aceptar los términos de uso.";

            else
            {
                // A CFDI registration needs the certificate, private key, password and fiscal
                // regime. Otherwise the approval date, number and string are required. The chosen
                // service name is later matched in AgregarEmpresa by whether it contains "CFDI" or
                // "CBB".
                if (CFDI)
                {
                    if (CertificadoDigital.Length == 0 || Contrasena == "" || ClavePrivada.Length == 0 || RegimenFiscal == "")
                        return "Indica cual Certificado Digital y Clave Privada usarás, así como su contraseña y Regimen Fiscal en que tributa.";
                    Nombre = "G12B_CFDI";
                }
                else
                {
                    if (NumeroAprobacion == "" || FechaAprobacion == "" || CadenaAprobacion == "")
                        return "Indica todos los datos necesarios para la factura con código de barras bidimensional.(Fecha, Número y Cadena de Aprobación).";
                    Nombre = "G12B_CBB";
                }

                // Any result other than the text "Error" is taken as an existing record.
                if (EmpresaRepetida != "Error")
                    return "Esta empresa ya fue registrada previamente, revise el RFC y Nombre de Sucursal ingresados.";

                else if (UsuarioRepetido != "Error")
                    return "Este usuario ya fue registrado previamente, revise el Nombre de Usuario ingresado.";
                else
                {
                    // Error now holds the outcome of AgregarEmpresa, and that is what the method
                    // returns at the end.
                    Error = AgregarEmpresa(RFC, RazonSocial, Curp, Sucursal, Calle, NoExterior, NoInterior, Colonia, Municipio, Localidad, Referencia, Estado, Pais,
                                                     CodigoPostal, Telefono, NombreContacto, TelefonoContacto, CelularContacto,
                                                     CorreoElectronico, CertificadoDigital, Contrasena, ClavePrivada, CedulaFiscal, CBB,
                                                     Logotipo, FechaAprobacion, NumeroAprobacion, NombreBD, CadenaAprobacion, Acepto, Nombre, RegimenFiscal, Usuario, ContrasenaUsuario);
                }
            }
            return Error;
        }

        protected string AgregarEmpresa(string RFC, string RazonSocial, string Curp, string Sucursal, string Calle, string NoExterior, string NoInterior, string Colonia, string Municipio, string Localidad, string Referencia, string Estado, string Pais, string CodigoPostal, string Telefono,
         string NombreContacto, string TelefonoContacto, string CelularContacto, string CorreoElectronico, 
         byte[] CertificadoDigital, string Contrasena, byte[] ClavePrivada, byte[] CedulaFiscal, byte[] CBB, byte[] Logotipo, string FechaAprobacion, string NumeroAprobacion, string NombreBD, string CadenaAprobacion, bool Acepto, string ServicioContratado, string RegimenFiscal, string Usuario, string ContrasenaUsuario)
        {
            //Se ejecuta la instrucción en la clase de acceso a datos.
            clsAccesoDatosGeneral Datos = new clsAccesoDatosGeneral();
            string Instruccion;
            string Error;

            // Values line up with the column list by position, so the order of Localidad,
            // Referencia and Municipio must match in both lists. Activo is written as 1, and
            // FechaCorte takes the current date from FechaActual.
            string Campos = "(Rfc,RazonSocial,Curp,Sucursal,Calle,NoExterior,NoInterior,Colonia," +
                     "Localidad,Referencia,Municipio,Estado,Pais,CodigoPostal,Telefono" +
                    ",NombreContacto,TelefonoContacto,CelularContacto,CorreoContacto" +
                    ",ContrasenaCertificado,CadenaAprobacion,FechaAprobacion,NumeroAprobacion,Activo,NombreBD,ServicioContratado,FechaCorte,RegimenFiscal)" +
                    " VALUES ('" + Escapar(RFC) + "','" + Escapar(RazonSocial) + "','" + Escapar(Curp) + "','" + Escapar(Sucursal) + "','" + Escapar(Calle) + "','" + Escapar(NoExterior) + "','" + Escapar(NoInterior) + "','" + Escapar(Colonia) + "','" + Escapar(Localidad) + "','" + Escapar(Referencia) + "','" +
                    Escapar(Municipio) + "','" + Escapar(Estado) + "','" + Escapar(Pais) + "','" + Escapar(CodigoPostal) + "','" + Escapar(Telefono) +
                    "','" + Escapar(NombreContacto) + "','" + Escapar(TelefonoContacto) + "','" + Escapar(CelularContacto) + "','" + Escapar(CorreoElectronico) + "','" + Escapar(Contrasena) + "','" + Escapar(CadenaAprobacion) + "','" +
                    Escapar(FechaAprobacion) + "','" + Escapar(NumeroAprobacion) + "',1,'" + Escapar(NombreBD) + "','" + Escapar(ServicioContratado) + "','" + Datos.FechaActual() + "','" + Escapar(RegimenFiscal) + "')";

            Instruccion = "INSERT INTO empresas " + Campos;

            // The returned Id is used unquoted in every later statement, which ties the files and
            // the user to this company row.
            string Id = Datos.RegistroModificado(out Error, Instruccion, "empresas");

            if (Error != "") return Error;

            else
            {
                //Actualiza el archivo de CertificadoDigital y ClavePrivada
                if (ServicioContratado.Contains("CFDI"))
                {
                    // File contents are bound as the @Datos parameter rather than concatenated.
                    // Each InsertarArchivo call overwrites Error, and the user insert below
                    // overwrites it again.
                    Instruccion = "UPDATE empresas SET CertificadoDigital=@Datos WHERE Id=" + Id;
                    Datos.InsertarArchivo(out Error, Instruccion, CertificadoDigital);
                    Instruccion = "UPDATE empresas SET ClavePrivada=@Datos WHERE Id=" + Id;
                    Datos.InsertarArchivo(out Error, Instruccion, ClavePrivada);
                }
                else if (ServicioContratado.Contains("CBB"))
                { 
                    Instruccion = "UPDATE empresas SET CedulaFiscal=@Datos WHERE Id=" + Id;
                    Datos.InsertarArchivo(out Error, Instruccion, CedulaFiscal);
                    Instruccion = "UPDATE empresas SET CodigoBidimensional=@Datos WHERE Id=" + Id;
                    Datos.InsertarArchivo(out Error, Instruccion, CBB);
                }

                // The logo is stored for every service type.
                Instruccion = "UPDATE empresas SET Logotipo=@Datos WHERE Id=" + Id;
                Datos.InsertarArchivo(out Error, Instruccion, Logotipo);


                // The user's Nombre and Correo come from the contact name and email, and its
                // Telefono column takes TelefonoContacto rather than the company phone. Every
                // permission column and Activo receive 1, matched by position, so adding a column
                // needs a value at the same place in the list.
                Campos = "(IdEmpresa,Usuario,Nombre,Correo,Contrasena,Calle,NoExterior,NoInterior,Colonia,Localidad,Referencia,Municipio,Estado,Pais,CodigoPostal,Telefono" +
                ",ConfiguracionesConsultar,ConfiguracionesModificar" +
                ",ClientesCrear,ClientesConsultar,ClientesModificar,ClientesEliminar,ArticulosCrear,ArticulosConsultar,ArticulosModificar,ArticulosEliminar,FacturasCrear,FacturasConsultar,FacturasCancelar" +
                ",VentasCrear,VentasConsultar,VentasModificar,VentasCancelar,DevolucionesCrear,DevolucionesConsultar,DevolucionesCancelar,CobrosCrear,CobrosConsultar,CobrosCancelar,ReportesConsultar" +
                ",PedidosCrear,PedidosConsultar,PedidosModificar,PedidosCancelar" +
                ",UsuariosConsultar,UsuariosModificar,EmpresasModificar,Activo,PrecioVentasModificar,DescuentoVentasModificar)" +
                " VALUES (" + Id + ",'" + Escapar(Usuario) + "','" + Escapar(NombreContacto) + "','" + Escapar(CorreoElectronico) + "','" + Escapar(ContrasenaUsuario) + "',"
                + "'" + Escapar(Calle) + "','" + Escapar(NoExterior) + "','" + Escapar(NoInterior) + "','" + Escapar(Colonia) + "','" + Escapar(Localidad) + "','" + Escapar(Referencia) + "','" + Escapar(Municipio) + "','" + Escapar(Estado) + "','" + Escapar(Pais) + "','" + Escapar(CodigoPostal) + "'," +
                "'" + Escapar(TelefonoContacto) + "'" +
                ",1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1)";

                /*Al usuario administrador se le indica que pueda ver los usuarios, configuraciones, clientes, artículos, empresas, cobros,
                devoluciones, ventas y facturas.En las ventas y facturas que pueda cancelar.*/

                Instruccion = "INSERT INTO usuarios " + Campos;
                // Only the error from this insert decides whether the method reports success.
                Datos.RegistroModificado(out Error, Instruccion, "");

                if (Error != "") return Error;
                else return "";
            }
        }

        public string RecuperarContrasena(string RFC, string Usuario, string Correo = "")
        {
            string Error;
            clsAccesoDatosGeneral DatosGeneral = new clsAccesoDatosGeneral();

            // The company and its users are joined so that one RFC and user name pair selects the
            // row. No match returns a message instead of sending mail.
            DataTable Tabla = DatosGeneral.RegistroConsultado(out Error, "SELECT * FROM empresas e INNER JOIN usuarios u ON e.Id=u.IdEmpresa WHERE Rfc='" + Escapar(RFC) + "' AND Usuario='" + Escapar(Usuario) + "'");

            if (Tabla.Rows.Count == 0)
                return "Este RFC o Usuario no estan registrados.";

            else
            {
                // Without an explicit address, the email goes to the user's stored Correo.
                if (Correo == "")
                    Correo = Tabla.Rows[0]["Correo"] + " ";
                
		        string de = "facturacion@correo.example";             //Dirección de correo electrónico que envía
		        string para = Correo;                                //Dirección de correo electrónico de destino
                string asunto = "Datos de Acceso Facturacion Electrónica ";
                // The body includes the RFC, user name and the stored Contrasena column as read
                // from the database.
                string mensaje = "Estimado(a): " + Tabla.Rows[0]["Nombre"] + "\r\n\r\n" +
                                "Sus datos de acceso son:\r\n\r\n" + "RFC: " + Tabla.Rows[0]["Rfc"] + "\r\n" + 
                                 "Usuario: " + Tabla.Rows[0]["Usuario"] + "\r\nContraseña: " + Tabla.Rows[0]["Contrasena"] + "\r\n\r\n" +
                                 "\r\nGracias por usar nuestro servicio.";

                string servidor = "mail.correo.example";                        
                string usuario = "facturacion@correo.example";
                // The SMTP password is read from the application settings under a key built from
                // "ContrasenaCorreo:" and the sending account. A missing key gives null.
                string contrasena = System.Configuration.ConfigurationManager.AppSettings["ContrasenaCorreo:" + usuario];

                Error = "";

                MailMessage email = new MailMessage();
                email.To.Add(para);
                email.From = new MailAddress(de, "Servicio de Factura Electronica", System.Text.Encoding.UTF8);
                email.Subject = asunto;
                email.SubjectEncoding = System.Text.Encoding.UTF8;
                email.Body = mensaje;
                email.BodyEncoding = System.Text.Encoding.UTF8;
                email.IsBodyHtml = false;
                SmtpClient smtp = new SmtpClient();
                smtp.Credentials = new System.Net.NetworkCredential(usuario, contrasena);
                // Port 587 with EnableSsl makes SmtpClient upgrade the connection with STARTTLS.
                smtp.Port = 587;
                smtp.Host = servidor;
                smtp.EnableSsl = true;
                try
                {
                    smtp.Send(email);
                    
                }
                catch (Exception ex)
                {
                    // A send failure is returned as text with the prefix "Enviar por Correo: "
                    // instead of being thrown.
                    Error = "Enviar por Correo: " + ex.Message;
                }

                // A resend happens only when the failure message contains "remitente". Error
                // starts as "Reenviando. ", so a second failure returns that prefix followed by
                // the SmtpException message. Other exception types are not caught here.
                if (Error.Contains("remitente"))
                {
                    try
                    {
                        Error = "Reenviando. ";
                        email.From = new MailAddress("facturacion@correo.example", "Servicio de Factura Electronica", System.Text.Encoding.UTF8);
                        smtp.Send(email);
                        Error = "";
                    }
                    catch (System.Net.Mail.SmtpException eP)
                    {
                        Error += eP.Message;
                    }
                }
                // An empty string means the message was handed to the SMTP server.
                return Error;
            }
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a SQL literal, so "D'Leon" becomes
        /// "D''Leon". Null stays null, which is written as empty text when concatenated.
        /// </summary>
        private static string Escapar(string Valor)
        {
            return Valor == null ? null : Valor.Replace("'", "''");
        }
    }
}

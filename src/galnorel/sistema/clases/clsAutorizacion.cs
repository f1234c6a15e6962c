/*
 * Reads one permission column from the Usuarios row matching a user and company. Confirmar also
 * requires the password to match under a case-sensitive collation; ValidaPermiso checks only user
 * and company. Both return the single value that clsAccesoDatosGeneral.DatoTablas yields.
 */
using System;
using System.Data.SqlClient;

namespace BririRen.galnorel.sistema.clases
{
    public class clsAutorizacion
    {
        #region  Métodos

        public string Confirmar(string Usuario, string Contrasena, string IdEmpresa, string Permiso)
        {
            //Conexion para accesar a datos
            clsAccesoDatosGeneral Acceso = new clsAccesoDatosGeneral();
            string Error;
            // Permiso becomes the column name inside brackets with each ] doubled, so a name like
            // A]B stays one identifier. A null user or password is sent as an empty string.
            return Acceso.DatoTablas(out Error, "SELECT [" + Permiso.Replace("]", "]]") + "] FROM Usuarios WHERE Usuario = @Usuario " +
                                    "AND Contrasena = @Contrasena COLLATE Latin1_General_CS_AS AND IdEmpresa = @IdEmpresa", new SqlParameter("@Usuario", Usuario ?? ""), new SqlParameter("@Contrasena", Contrasena ?? ""), new SqlParameter("@IdEmpresa", IdEmpresa));
        }
        public string ValidaPermiso(string Usuario, string IdEmpresa, string Permiso)
        {
            //Conexion para accesar a datos
            clsAccesoDatosGeneral Acceso = new clsAccesoDatosGeneral();
            string Error;
            return Acceso.DatoTablas(out Error, "SELECT [" + Permiso.Replace("]", "]]") + "] FROM Usuarios WHERE Usuario = @Usuario AND IdEmpresa = @IdEmpresa", new SqlParameter("@Usuario", Usuario ?? ""), new SqlParameter("@IdEmpresa", IdEmpresa));
        }

        #endregion
    }
}

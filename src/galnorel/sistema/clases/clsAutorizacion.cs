using System;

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
            return Acceso.DatoTablas(out Error, "SELECT " + Permiso + " FROM Usuarios WHERE Usuario = '" + (Usuario ?? "").Replace("'", "''") + " '" +
                                    "AND Contrasena = '" + (Contrasena ?? "").Replace("'", "''") + "' AND IdEmpresa = " + IdEmpresa);
        }
        public string ValidaPermiso(string Usuario, string IdEmpresa, string Permiso)
        {
            //Conexion para accesar a datos
            clsAccesoDatosGeneral Acceso = new clsAccesoDatosGeneral();
            string Error;
            return Acceso.DatoTablas(out Error, "SELECT " + Permiso + " FROM Usuarios WHERE Usuario = '" + (Usuario ?? "").Replace("'", "''") + "' AND IdEmpresa = " + IdEmpresa);
        }

        #endregion
    }
}

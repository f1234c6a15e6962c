/*
 * Reads and writes rows of the group table and logs every write. Each operation builds its SQL in
 * the shared Instruccion field and runs it through clsAccesoDatos. Writes are then recorded with
 * clsRegistroActividades under the session user. Because Instruccion is overwritten on every call,
 * ConsultaSQL describes only the most recent call, so read it right after the call of interest.
 */
using System;
using System.Web;
using System.Data;
using System.Data.OleDb;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema.clases
{
    public class clsGrupos: System.Web.UI.Page
    {
        private clsAccesoDatos Acceso = new clsAccesoDatos();
        private clsRegistroActividades RActividades = new clsRegistroActividades();
        /// <summary>
        /// Every method overwrites this; the activity log and ConsultaSQL both read it with single
        /// quotes removed.
        /// </summary>
        private String Instruccion;


        public void Guardar(out String Error, String Descripcion, byte[] Imagen, String Ordenamiento)
        {

            Error = "";
            String IdRegistro = "";

            try
            {
                Instruccion = "INSERT INTO [Tabla]grupos (Descripcion,Ordenamiento) VALUES ('" + Texto(Descripcion) + "','" + Texto(Ordenamiento) + "')";
                // Whatever this returns is used as the new row's Id, both for the log entry and
                // for the image update below.
                IdRegistro = Acceso.RegistroModificado(Instruccion, "grupos");

                RActividades.Agregar(IdRegistro, "Grupo", "Agregar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));

                // A null Imagen throws here and is reported through Error, but the row and its log
                // entry already exist by then; an empty array just skips the image.
                if (Imagen.Length > 0)
                {
                    Imagen = Acceso.RedimensionarImagen(Imagen, 35, 35);
                    Acceso.InsertarArchivo("UPDATE [Tabla]grupos SET Imagen=@Datos WHERE Id=" + Entero(IdRegistro), Imagen);
                }
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
        }
        public void Modificar(out String Error, String IdGrupo, String Descripcion, String Ordenamiento)
        {
            Error = "";

            try
            {
                Instruccion = "UPDATE [Tabla]Grupos SET Descripcion='" + Texto(Descripcion) + "', Ordenamiento='" + Texto(Ordenamiento) + "' WHERE Id=" + Entero(IdGrupo);
                Acceso.RegistroModificado(Instruccion, "grupos");

                RActividades.Agregar(IdGrupo, "Grupo", "Modificar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));

            }
            catch (Exception e)
            {
                Error = e.Message;
            }
        }
        public void Eliminar(String Id)
        {
            try
            {
                Instruccion = "DELETE FROM [Tabla]grupos WHERE Id=" + Entero(Id);
                Acceso.RegistroModificado(Instruccion, "grupos");

                RActividades.Agregar(Id, "Grupo", "Eliminar", Session["Usuario"].ToString(), Instruccion.Replace("'", ""));
            }
            catch (Exception e)
            {
                // Only the message is kept, so callers receive a plain Exception rather than the
                // original type.
                throw new Exception(e.Message);
            }
        }
        public DataTable Listar(String Condicion, int Limite)
        {
            Instruccion = "SELECT *  FROM [Tabla]grupos";
            if (Condicion != "")
                Instruccion = Instruccion + " WHERE " + Condicion;

            Instruccion += " ORDER BY Ordenamiento ASC, Descripcion ASC ";

            // Zero or a negative value means no limit. For example, Condicion "Id>3" with Limite
            // 10 gives "... WHERE Id>3 ORDER BY Ordenamiento ASC, Descripcion ASC  LIMIT 10".
            if (Limite > 0)
                Instruccion = Instruccion + " LIMIT " + Limite;

            try
            {
                return Acceso.RegistroConsultado(Instruccion);
            }
            catch ( Exception e)
            {
                throw new Exception(e.Message);
            }
            
        }
        public DataTable Seleccionar(out String Error, String Id)
        {
            Error = "";

            Instruccion = "SELECT * FROM [Tabla]grupos WHERE Id=" + Entero(Id);

            try
            {
                return Acceso.RegistroConsultado(Instruccion);
            }
            catch (Exception e)
            {
                Error = e.Message;
                // On failure the table is null, so callers must check Error before using it.
                return null;
            }
        }

        public String ConsultaSQL() { return Instruccion.Replace("'", ""); }

        private static String Texto(String Valor)
        {
            // Doubles each single quote so the value stays inside its quoted SQL literal; for
            // example, it's becomes it''s.
            return Valor == null ? null : Valor.Replace("'", "''");
        }

        private static String Entero(String Valor)
        {
            long Numero;
            // Text that is not a whole number, such as null or "12a", becomes "0", so the
            // statement still parses and targets Id 0.
            return long.TryParse(Valor, out Numero) ? Numero.ToString() : "0";
        }
    }
}

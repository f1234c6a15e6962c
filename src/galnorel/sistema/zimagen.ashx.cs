/*
 * Serves a stored database image as a square PNG, sized by the query string. It reads the id from
 * "img", the side length in pixels from "sz", and the table from "tabla", which is either
 * "articulo" or "grupo". It then loads the Imagen column of the first matching row. Any failure to
 * find bytes ends the request with nothing written. Otherwise the bytes are decoded, redrawn at sz
 * by sz, and streamed back.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using BririRen.galnorel.sistema.clases;

namespace BririRen.galnorel.sistema
{
    /// <summary>
    /// Descripción breve de zimagen
    /// </summary>
    public class zimagen : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            

            string img = context.Request.QueryString["img"];
            // int.Parse throws when sz is missing or not an integer, before any lookup happens.
            int sz = int.Parse(context.Request.QueryString["sz"]);
            string tabla = context.Request.QueryString["tabla"];


            clsAccesoDatos acceso = new clsAccesoDatos();

            DataRow dr;

            long idImagen;
            // Only numeric ids reach the query, because the parsed long is what gets concatenated,
            // not the raw text.
            bool idValido = long.TryParse(img, out idImagen);

            if (!idValido)
            {

                dr = null;

            }
            else if (tabla == "articulo")
            {

                // Rows[0] throws when no row matches, and the catch turns that and any query error
                // into a null row.
                try { dr = acceso.RegistroConsultado("SELECT Imagen FROM [Tabla]complementoarticulo WHERE IdArticulo=" + idImagen).Rows[0]; }
                catch { dr = null; }

            }
            else if (tabla == "grupo")
            {

                try { dr = acceso.RegistroConsultado("SELECT Imagen FROM [Tabla]grupos WHERE Id=" + idImagen).Rows[0]; }
                catch { dr = null; }

            }
            else
            {

                dr = null;

            }

            // Null rows and NULL columns both return with no image written to the response.
            if (dr == null || dr["Imagen"] == DBNull.Value)
            {
                return;
            }

            MemoryStream stream = new MemoryStream((byte[])dr["Imagen"]);


            // An empty byte array skips drawing, so nothing is written.
            if (stream.Length > 0)
            {
                Bitmap original_bmp = new Bitmap(stream);

                Bitmap resized_bmp = new Bitmap(sz, sz);

                using (Graphics graphics = Graphics.FromImage(resized_bmp))
                {
                    graphics.CompositingQuality = CompositingQuality.HighSpeed;
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.CompositingMode = CompositingMode.SourceCopy;
                    // The image is stretched, not cropped, so a 400x200 source at sz=100 becomes a
                    // distorted 100x100.
                    graphics.DrawImage(original_bmp, 0, 0, sz, sz);

                    using (var ms = new MemoryStream())
                    {

                        context.Response.Clear();
                        context.Response.ContentType = "image/png";

                        // The PNG is encoded into a seekable MemoryStream first, then copied to
                        // the output stream.
                        resized_bmp.Save(ms, ImageFormat.Png);
                        ms.WriteTo(context.Response.OutputStream);

                        original_bmp.Dispose();
                        resized_bmp.Dispose();
                    }
                }

            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}

// Stand-in for ThoughtWorks.QRCode (the QR encoder clsMostrarCFDI calls), written from this project's callers only.
// The QR matrix comes from the QRCoder package (QRCodeGenerator.CreateQrCode(...).ModuleMatrix, quiet zone
// included); this file only draws it into a System.Drawing.Bitmap, QRCodeScale pixels per module.
using System;
using System.Drawing;
using System.Text;
using QRCoder;

namespace ThoughtWorks.QRCode
{
    // Keeps the namespace ThoughtWorks.QRCode in existence for `using ThoughtWorks.QRCode;` (clsCrearCBB).
    internal static class NamespaceMarker { }
}

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }
        public enum ERROR_CORRECTION { L, M, Q, H }

        public QRCodeEncoder()
        {
            QRCodeEncodeMode = ENCODE_MODE.BYTE;
            QRCodeErrorCorrect = ERROR_CORRECTION.M;
            QRCodeScale = 4;
            QRCodeVersion = 7;
        }

        /// <summary>Recorded only: QRCoder picks the segment mode (numeric/alphanumeric/byte) from the text.</summary>
        public ENCODE_MODE QRCodeEncodeMode { get; set; }
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; }
        /// <summary>1-40; 0 or less picks the smallest version that holds the text. A text too long for the
        /// version asked for is encoded in the smallest version that holds it.</summary>
        public int QRCodeVersion { get; set; }
        /// <summary>Pixels per module.</summary>
        public int QRCodeScale { get; set; }

        public Bitmap Encode(string content, Encoding encoding)
        {
            var ecc = (QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCodeGenerator.ECCLevel), QRCodeErrorCorrect.ToString());
            bool utf8 = encoding == null || encoding.CodePage == 65001;
            QRCodeData data;
            using (var generator = new QRCodeGenerator())
            {
                try { data = generator.CreateQrCode(content ?? "", ecc, utf8, false, QRCodeGenerator.EciMode.Default, QRCodeVersion > 0 ? QRCodeVersion : -1); }
                catch (QRCoder.Exceptions.DataTooLongException) { data = generator.CreateQrCode(content ?? "", ecc, utf8, false, QRCodeGenerator.EciMode.Default, -1); }
            }
            var matrix = data.ModuleMatrix;
            int scale = Math.Max(1, QRCodeScale), size = matrix.Count;
            var bitmap = new Bitmap(size * scale, size * scale);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                for (int y = 0; y < size; y++)
                    for (int x = 0; x < size; x++)
                        if (matrix[y][x]) g.FillRectangle(Brushes.Black, x * scale, y * scale, scale, scale);
            }
            data.Dispose();
            return bitmap;
        }
    }
}

// Stand-in for Xamarin.Controls.SignaturePad.Forms (package not served here): a headless signature pad.
// A host adds strokes (lists of points) to Strokes; GetImageStreamAsync draws them, cropped to their bounds,
// into a PNG (written here with DeflateStream), or gives null when nothing was drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// Draws the strokes itself, with no platform renderer, into an RGB PNG cropped to the points'
    /// bounds plus padding, and gives null when no point was drawn.
    /// </summary>
    public enum SignatureImageFormat { Png }

    public class SignaturePadView : View
    {
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; } = 2;

        /// <summary>The drawn strokes, each a list of points in view coordinates.</summary>
        public List<Point[]> Strokes { get; } = new List<Point[]>();

        /// <summary>
        /// The format argument is ignored and the result is always PNG, while the library's
        /// SignatureImageFormat also offers Jpeg.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, Color fillColor)
        {
            var points = Strokes.SelectMany(s => s).ToList();
            if (points.Count == 0)
                return Task.FromResult<Stream>(null);
            double r = Math.Max(StrokeWidth, 1) / 2, pad = Math.Ceiling(r) + 1;
            double left = points.Min(p => p.X) - pad, top = points.Min(p => p.Y) - pad;
            int w = (int)Math.Ceiling(points.Max(p => p.X) - left + pad), h = (int)Math.Ceiling(points.Max(p => p.Y) - top + pad);
            var rgb = new byte[w * h * 3];
            for (int i = 0; i < rgb.Length; i += 3)
                SetColor(rgb, i, fillColor);
            foreach (var stroke in Strokes.Where(s => s.Length > 0))
                for (int i = 0; i < stroke.Length; i++)
                {
                    Point a = stroke[Math.Max(i - 1, 0)], b = stroke[i];
                    int steps = (int)Math.Ceiling(a.Distance(b)) + 1;
                    for (int k = 0; k <= steps; k++)
                    {
                        double cx = a.X + (b.X - a.X) * k / steps - left, cy = a.Y + (b.Y - a.Y) * k / steps - top;
                        for (int y = (int)(cy - r); y <= (int)(cy + r); y++)
                            for (int x = (int)(cx - r); x <= (int)(cx + r); x++)
                                if (x >= 0 && y >= 0 && x < w && y < h && (x - cx) * (x - cx) + (y - cy) * (y - cy) <= r * r + 0.5)
                                    SetColor(rgb, (y * w + x) * 3, strokeColor);
                    }
                }
            return Task.FromResult<Stream>(new MemoryStream(Png(w, h, rgb)));
        }

        static void SetColor(byte[] rgb, int i, Color c)
        {
            rgb[i] = (byte)(c.R * 255);
            rgb[i + 1] = (byte)(c.G * 255);
            rgb[i + 2] = (byte)(c.B * 255);
        }

        // PNG: 8-bit RGB, one zlib-wrapped IDAT, filter 0 on each row.
        static byte[] Png(int w, int h, byte[] rgb)
        {
            var rows = new byte[h * (w * 3 + 1)];
            for (int y = 0; y < h; y++)
                Buffer.BlockCopy(rgb, y * w * 3, rows, y * (w * 3 + 1) + 1, w * 3);
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var d = new DeflateStream(z, CompressionMode.Compress, true))
                d.Write(rows, 0, rows.Length);
            uint a = 1, b = 0;
            foreach (byte x in rows) { a = (a + x) % 65521; b = (b + a) % 65521; }
            WriteBE(z, (b << 16) | a);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)w); WriteBE(ihdr, (uint)h);
            ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteBE(s, (uint)data.Length);
            var td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(td, 0, td.Length);
            uint c = 0xFFFFFFFF;
            foreach (byte x in td)
            {
                c ^= x;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            WriteBE(s, ~c);
        }

        static void WriteBE(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }
    }
}

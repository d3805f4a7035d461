// Part of the Android stand-in: Android.Graphics (colours, bitmaps with PNG in and out, a canvas that records what is drawn) and Android.Graphics.Drawables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Host;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb) => this.argb = argb;

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a) => argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public int ToArgb() => argb;

        public static Color Argb(int a, int r, int g, int b) => new Color(r, g, b, a);
        public static Color Rgb(int r, int g, int b) => new Color(r, g, b);

        public static Color Black => new Color(0, 0, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color Gray => new Color(128, 128, 128);
        public static Color Green => new Color(0, 128, 0);
        public static Color Orange => new Color(255, 165, 0);
        public static Color OrangeRed => new Color(255, 69, 0);
        public static Color Red => new Color(255, 0, 0);
        public static Color Transparent => new Color(0);
        public static Color White => new Color(255, 255, 255);

        static readonly Dictionary<string, int> Names = new Dictionary<string, int>
        {
            ["black"] = unchecked((int)0xff000000), ["darkgray"] = unchecked((int)0xff444444), ["gray"] = unchecked((int)0xff888888),
            ["lightgray"] = unchecked((int)0xffcccccc), ["white"] = -1, ["red"] = unchecked((int)0xffff0000), ["green"] = unchecked((int)0xff00ff00),
            ["blue"] = unchecked((int)0xff0000ff), ["yellow"] = unchecked((int)0xffffff00), ["cyan"] = unchecked((int)0xff00ffff),
            ["magenta"] = unchecked((int)0xffff00ff), ["transparent"] = 0
        };

        /// <summary>#RRGGBB, #AARRGGBB or one of Android's colour names.</summary>
        public static Color ParseColor(string colorString)
        {
            if (!string.IsNullOrEmpty(colorString) && colorString[0] == '#')
            {
                string hex = colorString.Substring(1);
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
                {
                    return new Color(unchecked((int)(hex.Length == 6 ? v | 0xff000000 : v)));
                }
            }
            else if (colorString != null && Names.TryGetValue(colorString.ToLowerInvariant(), out int named)) return new Color(named);
            // Null or empty input also ends here with IllegalArgumentException, where Android
            // fails earlier on reading the first character; colour names Android takes but the
            // table above lacks, such as grey, lime, navy, purple or teal, throw here too.
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        public static implicit operator int(Color color) => color.argb;

        public override string ToString() => "#" + argb.ToString("X8", CultureInfo.InvariantCulture);
    }

    public enum Format
    {
        Unknown = 0,
        Rgba8888 = 1,
        Opaque = -1,
        Transparent = -2,
        Translucent = -3
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1
    }

    public class ColorFilter : Java.Lang.Object { }

    public class PathEffect : Java.Lang.Object { }

    public class CornerPathEffect : PathEffect
    {
        public CornerPathEffect(float radius) => Radius = radius;

        public float Radius { get; }
    }

    public sealed class ImageDecoder : Java.Lang.Object { }

    /// <summary>A font: made from a font file among the assets, which must exist.</summary>
    public class Typeface : Java.Lang.Object
    {
        Typeface(string name) => Name = name;

        public string Name { get; }

        public static Typeface Default { get; } = new Typeface("default");

        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            if (mgr.PathOf(path) == null) throw new Java.Lang.IllegalArgumentException("Font asset not found " + path);
            return new Typeface(path);
        }

        public override string ToString() => Name;
    }

    public class RectF : Java.Lang.Object
    {
        public float Left, Top, Right, Bottom;

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public override string ToString() => FormattableString.Invariant($"RectF({Left}, {Top}, {Right}, {Bottom})");
    }

    public class Matrix : Java.Lang.Object
    {
        public float Rotation { get; private set; }

        public bool PreRotate(float degrees)
        {
            // Only the angle is kept, reduced modulo 360. Android's Matrix composes a full 3x3
            // transform instead.
            Rotation = (Rotation + degrees) % 360;
            return true;
        }
    }

    public class Path : Java.Lang.Object
    {
        internal readonly List<string> Ops = new List<string>();

        public void MoveTo(float x, float y) => Ops.Add(FormattableString.Invariant($"M{x},{y}"));
        public void LineTo(float x, float y) => Ops.Add(FormattableString.Invariant($"L{x},{y}"));
        /// <summary>
        /// The direction is ignored and only a text op is stored, while Android's Path builds real
        /// geometry.
        /// </summary>
        public void AddCircle(float x, float y, float radius, Direction dir) => Ops.Add(FormattableString.Invariant($"C{x},{y},{radius}"));
        public void Close() => Ops.Add("Z");

        public override string ToString() => string.Join(" ", Ops);

        public enum Direction
        {
            Cw = 0,
            Ccw = 1
        }
    }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }

        public Paint(PaintFlags flags) => AntiAlias = (flags & PaintFlags.AntiAlias) != 0;

        public Paint(Paint src)
        {
            Color = src.Color;
            AntiAlias = src.AntiAlias;
            StrokeWidth = src.StrokeWidth;
            TextSize = src.TextSize;
            StrokeCap = src.StrokeCap;
            PaintStyle = src.PaintStyle;
            Typeface = src.Typeface;
            PathEffect = src.PathEffect;
        }

        public Color Color { get; set; } = Color.Black;
        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; } = 12f;
        public Cap StrokeCap { get; set; } = Cap.Butt;
        internal Style PaintStyle = Style.Fill;
        internal Typeface Typeface;
        internal PathEffect PathEffect;

        public void SetStyle(Style style) => PaintStyle = style;
        public PathEffect SetPathEffect(PathEffect effect) => PathEffect = effect;
        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        /// <summary>
        /// Empty in this stub. Android sets a shadow that is drawn under the paint's output.
        /// </summary>
        public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor) { }

        /// <summary>There are no font metrics here: every character is 0.55 of the text size wide.</summary>
        public int GetTextWidths(string text, int start, int end, float[] widths)
        {
            for (int i = start; i < end; i++) widths[i - start] = TextSize * 0.55f;
            return end - start;
        }

        public sealed class Cap : Java.Lang.Object
        {
            readonly string name;

            Cap(string name) => this.name = name;

            public static Cap Butt { get; } = new Cap("Butt");
            public static Cap Round { get; } = new Cap("Round");
            public static Cap Square { get; } = new Cap("Square");
            public override string ToString() => name;
        }

        public sealed class Style : Java.Lang.Object
        {
            readonly string name;

            Style(string name) => this.name = name;

            public static Style Fill { get; } = new Style("Fill");
            public static Style Stroke { get; } = new Style("Stroke");
            public static Style FillAndStroke { get; } = new Style("FillAndStroke");
            public override string ToString() => name;
        }
    }

    /// <summary>Records each drawing call as a line of text (nothing is rasterised).</summary>
    public class Canvas : Java.Lang.Object
    {
        internal readonly List<string> Ops = new List<string>();
        int saves;

        public Canvas() { }

        public Canvas(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; }
        public int Height { get; }

        void Record(FormattableString op) => Ops.Add(FormattableString.Invariant(op));

        public int Save() => ++saves;
        /// <summary>
        /// No matrix or clip state is saved or restored, and extra restores just drive the counter
        /// below zero. Android throws IllegalStateException when restores outnumber saves.
        /// </summary>
        public void Restore() => saves--;
        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) => Record($"arc {oval} {startAngle} {sweepAngle} {paint.Color}");
        public void DrawArc(float left, float top, float right, float bottom, float startAngle, float sweepAngle, bool useCenter, Paint paint) => DrawArc(new RectF(left, top, right, bottom), startAngle, sweepAngle, useCenter, paint);
        /// <summary>
        /// The paint is ignored and no pixels reach the canvas. Android draws the bitmap with the
        /// paint's alpha and filter.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => Record($"bitmap {bitmap.Width}x{bitmap.Height} at {left},{top}");
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Record($"line {startX},{startY} {stopX},{stopY} {paint.Color}");
        public void DrawPath(Path path, Paint paint) => Record($"path {path} {paint.Color}");
        public void DrawText(char[] text, int index, int count, float x, float y, Paint paint) => DrawText(new string(text, index, count), 0, count, x, y, paint);
        public void DrawText(string text, int start, int end, float x, float y, Paint paint) => Record($"text \"{text.Substring(start, end - start)}\" at {x},{y}");
    }

    /// <summary>
    /// A bitmap: its size, and either its pixels (made, scaled, set) or the bytes of the image file it was decoded from.
    /// Compress writes PNG from the pixels, or the original file when it was never changed.
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        internal int[] Pixels;
        internal byte[] Encoded;

        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height) { Pixels = new int[width * height] };

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // Only quarter turns change the layout, and every one is laid out as a clockwise turn:
            // the pixel at row r, column c goes to column height-1-r, row c. Any other angle
            // copies the pixels unturned, and the filter flag is ignored. Android applies any
            // angle and filters.
            bool turn = m != null && Math.Abs(m.Rotation % 180) == 90;
            var result = new Bitmap(turn ? height : width, turn ? width : height);
            if (source.Pixels != null)
            {
                result.Pixels = new int[width * height];
                for (int row = 0; row < height; row++)
                {
                    for (int col = 0; col < width; col++)
                    {
                        int p = source.Pixels[(y + row) * source.Width + x + col];
                        int tx = turn ? height - 1 - row : col, ty = turn ? col : row;
                        result.Pixels[ty * result.Width + tx] = p;
                    }
                }
            }
            else if (x == 0 && y == 0 && width == source.Width && height == source.Height && !turn) result.Encoded = source.Encoded;
            return result;
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var result = new Bitmap(dstWidth, dstHeight);
            var pixels = src.Pixels ?? (src.Encoded != null ? Png.Read(src.Encoded) : null);
            if (pixels != null)
            {
                result.Pixels = new int[dstWidth * dstHeight];
                for (int i = 0; i < result.Pixels.Length; i++)
                {
                    // This is a nearest-neighbour pick with the filter flag ignored. Scaling a
                    // width of 4 down to 2 takes column 1*4/2=2 for output column 1.
                    result.Pixels[i] = pixels[(i / dstWidth) * src.Height / dstHeight * src.Width + (i % dstWidth) * src.Width / dstWidth];
                }
            }
            else if (dstWidth == src.Width && dstHeight == src.Height) result.Encoded = src.Encoded;
            return result;
        }

        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            Pixels = Pixels ?? new int[Width * Height];
            Encoded = null;
            for (int row = 0; row < height; row++) Array.Copy(pixels, offset + row * stride, Pixels, (y + row) * Width + x, width);
        }

        /// <summary>The pixels as ARGB; a bitmap decoded from a PNG file (8-bit, not interlaced) is read from it, others are blank.</summary>
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            var source = Pixels ?? (Encoded != null ? Png.Read(Encoded) : null) ?? new int[Width * Height];
            for (int row = 0; row < height; row++) Array.Copy(source, (y + row) * Width + x, pixels, offset + row * stride, width);
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Format and quality are ignored. An unchanged decoded bitmap writes back its original
            // file bytes, even a JPEG, and every other bitmap is written as PNG. Android
            // re-encodes in the requested format.
            if (Pixels == null && Encoded != null)
            {
                stream.Write(Encoded, 0, Encoded.Length);
                return true;
            }
            Png.Write(stream, Width, Height, Pixels ?? new int[Width * Height]);
            return true;
        }

        internal static Bitmap FromEncoded(byte[] data)
        {
            var size = ImageSize(data);
            // Only the header is read here. A truncated or corrupt file with a readable header
            // still gives a bitmap, whereas Android returns null for it.
            return size == null ? null : new Bitmap(size.Value.Width, size.Value.Height) { Encoded = data };
        }

        /// <summary>The size from a PNG, GIF, BMP or JPEG header; null for anything else.</summary>
        static (int Width, int Height)? ImageSize(byte[] d)
        {
            int Be16(int i) => (d[i] << 8) | d[i + 1];
            int Be32(int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
            if (d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') return (Be32(16), Be32(20));
            if (d.Length > 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F') return (d[6] | (d[7] << 8), d[8] | (d[9] << 8));
            if (d.Length > 26 && d[0] == 'B' && d[1] == 'M') return (BitConverter.ToInt32(d, 18), Math.Abs(BitConverter.ToInt32(d, 22)));
            if (d.Length > 4 && d[0] == 0xff && d[1] == 0xd8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xff)
                {
                    int marker = d[i + 1];
                    if (marker >= 0xc0 && marker <= 0xcf && marker != 0xc4 && marker != 0xc8 && marker != 0xcc) return (Be16(i + 7), Be16(i + 5));
                    i += 2 + Be16(i + 2);
                }
            }
            // WebP, HEIF and other formats that Android decodes give null here.
            return null;
        }

        public sealed class Config : Java.Lang.Object
        {
            Config() { }

            public static Config Argb8888 { get; } = new Config();
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            readonly string name;

            CompressFormat(string name) => this.name = name;

            public static CompressFormat Png { get; } = new CompressFormat("PNG");
            public override string ToString() => name;
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the bytes are not an image, as on Android.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null || length <= 0) return null;
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            return Bitmap.FromEncoded(bytes);
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                byte[] bytes = buffer.ToArray();
                return DecodeByteArray(bytes, 0, bytes.Length);
            }
        }

        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? DecodeByteArray(File.ReadAllBytes(pathName), 0, (int)new FileInfo(pathName).Length) : null;
    }

    /// <summary>A minimal PNG writer (8-bit RGBA, no filtering) and reader (8-bit grey, grey-alpha, RGB, RGBA; not interlaced).</summary>
    static class Png
    {
        /// <summary>ARGB pixels, or null for a PNG this reader does not take.</summary>
        public static int[] Read(byte[] d)
        {
            int Be32(int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
            if (d.Length < 33 || d[0] != 0x89 || d[1] != 'P') return null;
            int width = Be32(16), height = Be32(20), depth = d[24], type = d[25], interlace = d[28];
            int channels = type == 0 ? 1 : type == 4 ? 2 : type == 2 ? 3 : type == 6 ? 4 : 0;
            if (depth != 8 || channels == 0 || interlace != 0) return null;
            var idat = new MemoryStream();
            for (int i = 8; i + 8 <= d.Length;)
            {
                int length = Be32(i);
                if (Encoding.ASCII.GetString(d, i + 4, 4) == "IDAT") idat.Write(d, i + 8, length);
                i += 12 + length;
            }
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] data = raw.ToArray();
            int line = width * channels;
            var previous = new byte[line];
            var current = new byte[line];
            var result = new int[width * height];
            for (int y = 0; y < height; y++)
            {
                int filter = data[y * (line + 1)];
                Array.Copy(data, y * (line + 1) + 1, current, 0, line);
                for (int i = 0; i < line; i++)
                {
                    int a = i >= channels ? current[i - channels] : 0, b = previous[i], c = i >= channels ? previous[i - channels] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    current[i] = (byte)(current[i] + add);
                }
                for (int x = 0; x < width; x++)
                {
                    int o = x * channels;
                    int r = current[o], g = channels >= 3 ? current[o + 1] : r, bl = channels >= 3 ? current[o + 2] : r;
                    int alpha = channels == 4 ? current[o + 3] : channels == 2 ? current[o + 1] : 255;
                    result[y * width + x] = (alpha << 24) | (r << 16) | (g << 8) | bl;
                }
                var swap = previous;
                previous = current;
                current = swap;
            }
            return result;
        }

        static readonly uint[] Table = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public static void Write(Stream output, int width, int height, int[] argb)
        {
            output.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            PutBe(header, 0, width);
            PutBe(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(output, "IHDR", header);
            using (var raw = new MemoryStream())
            {
                using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                {
                    for (int y = 0; y < height; y++)
                    {
                        z.WriteByte(0);
                        for (int x = 0; x < width; x++)
                        {
                            int p = argb[y * width + x];
                            z.Write(new[] { (byte)(p >> 16), (byte)(p >> 8), (byte)p, (byte)(p >> 24) }, 0, 4);
                        }
                    }
                }
                Chunk(output, "IDAT", raw.ToArray());
            }
            Chunk(output, "IEND", new byte[0]);
        }

        static void PutBe(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24);
            b[i + 1] = (byte)(v >> 16);
            b[i + 2] = (byte)(v >> 8);
            b[i + 3] = (byte)v;
        }

        static void Chunk(Stream output, string type, byte[] data)
        {
            var buffer = new byte[data.Length + 12];
            PutBe(buffer, 0, data.Length);
            for (int i = 0; i < 4; i++) buffer[4 + i] = (byte)type[i];
            Array.Copy(data, 0, buffer, 8, data.Length);
            uint crc = 0xffffffffu;
            for (int i = 4; i < 8 + data.Length; i++) crc = Table[(crc ^ buffer[i]) & 0xff] ^ (crc >> 8);
            PutBe(buffer, 8 + data.Length, (int)~crc);
            output.Write(buffer, 0, buffer.Length);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
        Line = 2,
        Ring = 3
    }

    public abstract class Drawable : Java.Lang.Object
    {
        internal string Name;

        protected Drawable() { }

        public abstract int Opacity { get; }
        public abstract void Draw(Canvas canvas);
        public abstract void SetAlpha(int alpha);
        public abstract void SetColorFilter(ColorFilter colorFilter);

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public Rect Bounds => new Rect(Left, Top, Right, Bottom);
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Empty in this stub. Android asks the drawable's callback to redraw it.
        /// </summary>
        public void InvalidateSelf() { }

        public override string ToString() => Name ?? GetType().Name;

        /// <summary>
        /// The drawable of a resource file: by the root element of an XML file (animated-vector, animation-list, shape),
        /// a bitmap for an image file; a drawable with just the name when the file is missing.
        /// </summary>
        internal static Drawable FromResource(ResourceTable table, string folder, string name)
        {
            string file = table.FindFile(folder, name);
            Drawable result;
            if (file == null) result = new NamedDrawable();
            else if (file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                switch (XDocument.Load(file).Root.Name.LocalName)
                {
                    case "animated-vector": result = new AnimatedVectorDrawable(); break;
                    case "animation-list": result = new AnimationDrawable(); break;
                    case "shape": result = new GradientDrawable(); break;
                    default: result = new NamedDrawable(); break;
                }
            }
            else result = new BitmapDrawable(BitmapFactory.DecodeFile(file));
            result.Name = folder + "/" + name;
            return result;
        }
    }

    sealed class NamedDrawable : Drawable
    {
        public override int Opacity => (int)Format.Unknown;
        public override void Draw(Canvas canvas) { }
        public override void SetAlpha(int alpha) { }
        public override void SetColorFilter(ColorFilter colorFilter) { }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) => Bitmap = bitmap;

        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
        public override int Opacity => (int)Format.Translucent;
        /// <summary>
        /// Draws at the top-left corner at the bitmap's own size, ignoring the width and height of
        /// the bounds. Android scales the bitmap into the bounds.
        /// </summary>
        public override void Draw(Canvas canvas) => canvas.DrawBitmap(Bitmap, Left, Top, null);
        public override void SetAlpha(int alpha) { }
        public override void SetColorFilter(ColorFilter colorFilter) { }
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }
        public float[] CornerRadii { get; private set; }
        public ShapeType Shape { get; private set; }

        public void SetColor(int argb) => Color = new Color(argb);
        public void SetCornerRadii(float[] radii) => CornerRadii = radii;
        public void SetShape(ShapeType shape) => Shape = shape;
        public override int Opacity => (int)Format.Translucent;
        /// <summary>
        /// Nothing is drawn. Android paints the shape with its colour and corner radii.
        /// </summary>
        public override void Draw(Canvas canvas) { }
        public override void SetAlpha(int alpha) { }
        public override void SetColorFilter(ColorFilter colorFilter) { }
    }

    /// <summary>Start runs the animation to its end at once (there is no frame clock).</summary>
    public class AnimatedVectorDrawable : Drawable
    {
        /// <summary>
        /// This is a fixed value, so a started animation never reports running. On Android it
        /// reports true until the animation ends.
        /// </summary>
        public bool IsRunning => false;
        public int StartCount { get; private set; }

        public void Start() => StartCount++;
        public void Stop() { }
        public override int Opacity => (int)Format.Translucent;
        public override void Draw(Canvas canvas) { }
        public override void SetAlpha(int alpha) { }
        public override void SetColorFilter(ColorFilter colorFilter) { }
    }

    public class AnimationDrawable : Drawable
    {
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Only the flag changes and no frames advance.
        /// </summary>
        public void Start() => IsRunning = true;
        public void Stop() => IsRunning = false;
        public override int Opacity => (int)Format.Translucent;
        public override void Draw(Canvas canvas) { }
        public override void SetAlpha(int alpha) { }
        public override void SetColorFilter(ColorFilter colorFilter) { }
    }
}

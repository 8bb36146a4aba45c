// Stand-in for the Belvedex renderer (Belvedex.Draw, OpenGL on the original): draws with
// System.Drawing into an 800x600 back buffer and shows it in the window whose handle it is given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using Belvedex.System;
using Belvedex.Timer;

namespace Belvedex.Draw {
    public class Win32Window {
        protected readonly IntPtr handle;

        public Win32Window(IntPtr handle) {
            this.handle = handle;
        }
    }

    public class Win32Window2DGl : Win32Window {
        public Win32Window2DGl(IntPtr handle) : base(handle) {
            Screen = new Screen2DGl(handle);
        }

        public Screen2DGl Screen { get; private set; }
    }

    public class Screen2DGl {
        readonly IntPtr handle;
        readonly Bitmap back = new Bitmap(800, 600, PixelFormat.Format32bppArgb);
        readonly Graphics g;
        Color clear = Color.Black;
        int cr = 255, cg = 255, cb = 255, ca = 255;

        public Screen2DGl(IntPtr handle) {
            this.handle = handle;
            g = Graphics.FromImage(back);
        }

        public void SetClearColor(int r, int gr, int b) {
            clear = Color.FromArgb(r, gr, b);
        }

        public void Clear() {
            g.Clear(clear);
        }

        public void SetColor(int r, int gr, int b, int a) {
            cr = r; cg = gr; cb = b; ca = a;
        }

        public void GetColor(out int r, out int gr, out int b, out int a) {
            r = cr; gr = cg; b = cb; a = ca;
        }

        public void BlendSrcAlpha() {
        }

        public void Select() {
        }

        public void Unselect() {
        }

        public void Blt(Textures texture) {
            Blt(texture, 0, 0);
        }

        public void Blt(Textures texture, int x, int y) {
            if (texture == null || texture.Bitmap == null) {
                return;
            }
            Blt(texture, x, y, new Rect(0, 0, texture.Bitmap.Width, texture.Bitmap.Height));
        }

        /// <summary>
        /// Draws the source part of the texture, tinted by the current colour.
        /// </summary>
        public void Blt(Textures texture, int x, int y, Rect source) {
            if (texture == null || texture.Bitmap == null) {
                return;
            }
            int w = (int)(source.Right - source.Left);
            int h = (int)(source.Bottom - source.Top);
            if (w <= 0 || h <= 0) {
                return;
            }
            ColorMatrix tint = new ColorMatrix();
            tint.Matrix00 = cr / 255f;
            tint.Matrix11 = cg / 255f;
            tint.Matrix22 = cb / 255f;
            tint.Matrix33 = ca / 255f;
            using (ImageAttributes attr = new ImageAttributes()) {
                attr.SetColorMatrix(tint);
                g.DrawImage(texture.Bitmap, new Rectangle(x, y, w, h),
                    source.Left, source.Top, w, h, GraphicsUnit.Pixel, attr);
            }
        }

        /// <summary>
        /// Fills the four-cornered polygon with the current colour.
        /// </summary>
        public void DrawPolygon(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4) {
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(ca, cr, cg, cb))) {
                g.FillPolygon(brush, new Point[] { new Point(x1, y1), new Point(x2, y2), new Point(x3, y3), new Point(x4, y4) });
            }
        }

        /// <summary>
        /// Shows the frame in the window.
        /// </summary>
        public void Update() {
            Control control = Control.FromHandle(handle);
            if (control == null) {
                return;
            }
            using (Graphics wg = control.CreateGraphics()) {
                wg.DrawImageUnscaled(back, 0, 0);
            }
        }
    }

    /// <summary>
    /// A drawable image; what a font repository returns.
    /// </summary>
    public class Textures {
        public Bitmap Bitmap { get; protected set; }

        public void Release() {
            if (Bitmap != null) {
                Bitmap.Dispose();
                Bitmap = null;
            }
        }
    }

    public class GlTexture : Textures {
        public void Load(string path) {
            using (Bitmap loaded = new Bitmap(new MemoryStream(FileSys.Read(path)))) {
                SetBitmap(loaded);
            }
        }

        /// <summary>
        /// Copies the bitmap; the caller may dispose it.
        /// </summary>
        public void SetBitmap(Bitmap bmp) {
            Release();
            Bitmap copy = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
            using (Graphics cg = Graphics.FromImage(copy)) {
                cg.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
            }
            Bitmap = copy;
        }

        public void SetSurface(Surface surface) {
            SetBitmap(surface.Bitmap);
        }

        public bool Loaded {
            get { return Bitmap != null; }
        }

        public int Width {
            get { return Bitmap == null ? 0 : Bitmap.Width; }
        }

        public int Height {
            get { return Bitmap == null ? 0 : Bitmap.Height; }
        }

        public void Dispose() {
            Release();
        }
    }

    public class Surface {
        public Surface(Bitmap bitmap) {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; private set; }
    }

    /// <summary>
    /// A font file at a pixel size; a system font stands in when the file is absent.
    /// </summary>
    public class Font {
        global::System.Drawing.Font font;
        Color color = Color.White;

        public void Load(string file, int size, int index) {
            FontFamily family = FontFamily.GenericSansSerif;
            if (File.Exists(file)) {
                PrivateFontCollection fonts = new PrivateFontCollection();
                fonts.AddFontFile(file);
                family = fonts.Families[global::System.Math.Min(index, fonts.Families.Length - 1)];
            }
            font = new global::System.Drawing.Font(family, size, GraphicsUnit.Pixel);
        }

        public void SetColor(int r, int g, int b) {
            color = Color.FromArgb(r, g, b);
        }

        public Surface DrawBlendedUnicode(string text) {
            Size size;
            using (Bitmap probe = new Bitmap(1, 1))
            using (Graphics pg = Graphics.FromImage(probe)) {
                size = Size.Ceiling(pg.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic));
            }
            Bitmap bmp = new Bitmap(global::System.Math.Max(1, size.Width), global::System.Math.Max(1, size.Height), PixelFormat.Format32bppArgb);
            using (Graphics bg = Graphics.FromImage(bmp))
            using (SolidBrush brush = new SolidBrush(color)) {
                bg.TextRenderingHint = TextRenderingHint.AntiAlias;
                bg.DrawString(text, font, brush, 0, 0, StringFormat.GenericTypographic);
            }
            return new Surface(bmp);
        }
    }

    public class FontLoader {
        public FontLoader(Font font) {
            Font = font;
        }

        public Font Font { get; private set; }
    }

    public class SmartFontLoader {
        /// <summary>
        /// Reads a definition such as "mem:msgothic.ttc, 24, 0, 0": file, size, index.
        /// </summary>
        public FontLoader LoadDefFile(string def) {
            string[] parts = def.Split(',');
            string file = parts[0].Trim();
            if (file.StartsWith("mem:")) {
                file = file.Substring(4);
            }
            Font font = new Font();
            font.Load(file, int.Parse(parts[1].Trim()), parts.Length > 2 ? int.Parse(parts[2].Trim()) : 0);
            return new FontLoader(font);
        }
    }

    public class FontRepository {
        readonly Func<GlTexture> factory;
        readonly Dictionary<int, FontLoader> loaders = new Dictionary<int, FontLoader>();

        public FontRepository(Func<GlTexture> factory) {
            this.factory = factory;
        }

        public void SetLoader(FontLoader loader, int n) {
            loaders[n] = loader;
        }

        public Textures GetTexture(string text, int n) {
            GlTexture texture = factory();
            Surface surface = loaders[n].Font.DrawBlendedUnicode(text);
            texture.SetSurface(surface);
            surface.Bitmap.Dispose();
            return texture;
        }
    }

    public class Rect {
        public float Left, Top, Right, Bottom;

        public Rect() {
        }

        public Rect(float l, float t, float r, float b) {
            SetRect(l, t, r, b);
        }

        public void SetRect(float l, float t, float r, float b) {
            Left = l; Top = t; Right = r; Bottom = b;
        }
    }

    /// <summary>
    /// Drawing settings of the original renderer; only stored here.
    /// </summary>
    public class DrawContext {
        public void SetScreenSize(float w, float h) {
        }

        public void SetClipRect(Rect rect) {
        }

        public void SetOffset(float x, float y) {
        }
    }

    public class FpsLayer {
        public FpsLayer(FpsTimer timer) {
            FpsTimer = timer;
        }

        public FpsTimer FpsTimer { get; private set; }
    }
}

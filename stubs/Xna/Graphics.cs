// Stand-in for the XNA Framework 3.1 (see README.md): the 2D half of the graphics device, drawn
// for real with System.Drawing. The back buffer and each render target are 32bpp ARGB bitmaps;
// Clear fills the current one; SpriteBatch paints textures (stretched nearest-neighbour, tinted by
// a colour matrix) and text (in the SpriteFont's System.Drawing font, line by line).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using GdiColor = System.Drawing.Color;
using GdiGraphics = System.Drawing.Graphics;
using GdiMatrix = System.Drawing.Drawing2D.Matrix;
using GdiRectangle = System.Drawing.Rectangle;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public enum SurfaceFormat
    {
        Color = 1
    }

    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 256
    }

    public struct Viewport
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public float AspectRatio
        {
            get { return (float)Width / Height; }
        }
    }

    /// <summary>The back buffer's size (setting these changes nothing on the device).</summary>
    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
    }

    public partial class GraphicsDevice
    {
        Bitmap backBuffer;
        RenderTarget2D renderTarget;
        PresentationParameters presentationParameters = new PresentationParameters();
        Viewport viewport;

        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            ResizeBackBuffer(backBufferWidth, backBufferHeight);
        }

        public PresentationParameters PresentationParameters
        {
            get { return presentationParameters; }
        }

        /// <summary>The whole current target: the back buffer or the render target.</summary>
        public Viewport Viewport
        {
            get { return viewport; }
        }

        internal Bitmap BackBuffer
        {
            get { return backBuffer; }
        }

        /// <summary>The bitmap that Clear and SpriteBatch paint: the render target's, if set.</summary>
        internal Bitmap Surface
        {
            get { return renderTarget != null ? renderTarget.Surface : backBuffer; }
        }

        public void Clear(Color color)
        {
            using (GdiGraphics g = GdiGraphics.FromImage(Surface))
                g.Clear(GdiColor.FromArgb(color.A, color.R, color.G, color.B));
        }

        /// <summary>Null goes back to the back buffer.</summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            this.renderTarget = renderTarget;
            Bitmap surface = Surface;
            viewport = new Viewport { Width = surface.Width, Height = surface.Height };
        }

        internal void ResizeBackBuffer(int width, int height)
        {
            if (backBuffer != null && backBuffer.Width == width && backBuffer.Height == height)
                return;
            Bitmap old = backBuffer;
            backBuffer = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (GdiGraphics g = GdiGraphics.FromImage(backBuffer))
                g.Clear(GdiColor.Black);
            if (old != null)
                old.Dispose();
            presentationParameters.BackBufferWidth = width;
            presentationParameters.BackBufferHeight = height;
            if (renderTarget == null)
                viewport = new Viewport { Width = width, Height = height };
        }
    }

    public abstract class Texture
    {
        internal Texture()
        {
        }
    }

    public class TextureCube : Texture
    {
        internal TextureCube()
        {
        }
    }

    /// <summary>
    /// A picture held as a 32bpp ARGB bitmap, so its pixels are XNA Colors (packed ARGB).
    /// </summary>
    public class Texture2D : Texture
    {
        Bitmap bitmap;
        bool cacheScaled;
        Bitmap scaled;
        GdiRectangle scaledDestination, scaledVisible;

        /// <summary>cacheScaled: the pixels never change, so a stretched copy may be kept.</summary>
        internal Texture2D(Bitmap bitmap, bool cacheScaled)
        {
            this.bitmap = bitmap;
            this.cacheScaled = cacheScaled;
        }

        public int Width
        {
            get { return bitmap.Width; }
        }

        public int Height
        {
            get { return bitmap.Height; }
        }

        internal Bitmap Bitmap
        {
            get { return bitmap; }
        }

        /// <summary>Every pixel, row by row.</summary>
        public void GetData<T>(T[] data) where T : struct
        {
            CopyPixels(new GdiRectangle(0, 0, Width, Height), data, 0);
        }

        /// <summary>The pixels of rect (all if null), row by row, into data from startIndex.</summary>
        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount)
            where T : struct
        {
            Rectangle area = rect ?? new Rectangle(0, 0, Width, Height);
            int size = Marshal.SizeOf(typeof(T));
            CopyPixels(new GdiRectangle(area.X, area.Y, area.Width, area.Height), data, startIndex * size);
        }

        void CopyPixels<T>(GdiRectangle area, T[] data, int byteOffset)
        {
            // The whole bitmap is locked: libgdiplus mishandles a locked sub-rectangle.
            BitmapData bits = bitmap.LockBits(new GdiRectangle(0, 0, bitmap.Width, bitmap.Height),
                                              ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                int[] row = new int[area.Width];
                IntPtr target = handle.AddrOfPinnedObject() + byteOffset;
                for (int y = 0; y < area.Height; y++)
                {
                    Marshal.Copy(bits.Scan0 + (area.Y + y) * bits.Stride + area.X * 4, row, 0, area.Width);
                    Marshal.Copy(row, 0, target + y * area.Width * 4, area.Width);
                }
            }
            finally
            {
                handle.Free();
                bitmap.UnlockBits(bits);
            }
        }

        /// <summary>
        /// The texture stretched to destination (nearest neighbour), cut to its visible part.
        /// libgdiplus honours nearest neighbour only in the plain DrawImage(image, rect).
        /// </summary>
        internal Bitmap Stretch(GdiRectangle destination, GdiRectangle visible, out bool keep)
        {
            keep = cacheScaled;
            if (cacheScaled && scaled != null && scaledDestination == destination && scaledVisible == visible)
                return scaled;
            Bitmap result = new Bitmap(visible.Width, visible.Height, PixelFormat.Format32bppArgb);
            using (GdiGraphics g = GdiGraphics.FromImage(result))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.DrawImage(bitmap, new GdiRectangle(destination.X - visible.X, destination.Y - visible.Y,
                                                     destination.Width, destination.Height));
            }
            if (cacheScaled)
            {
                if (scaled != null)
                    scaled.Dispose();
                scaled = result;
                scaledDestination = destination;
                scaledVisible = visible;
            }
            return result;
        }
    }

    public class RenderTarget2D
    {
        Bitmap surface;
        Texture2D texture;

        /// <summary>
        /// The stub ignores graphicsDevice, numberLevels and format and always makes one 32bpp ARGB
        /// bitmap. XNA creates the target on the given device with the requested levels and format.
        /// </summary>
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels,
                              SurfaceFormat format)
        {
            surface = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            texture = new Texture2D(surface, false);
        }

        public int Width
        {
            get { return surface.Width; }
        }

        public int Height
        {
            get { return surface.Height; }
        }

        internal Bitmap Surface
        {
            get { return surface; }
        }

        /// <summary>The target's pixels as a texture (the same object every time).</summary>
        public Texture2D GetTexture()
        {
            return texture;
        }
    }

    /// <summary>
    /// A System.Drawing font at the .spritefont's size (points at 96 dpi).
    /// </summary>
    public class SpriteFont
    {
        Font font;
        Bitmap measureSurface = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
        GdiGraphics measurer;
        Dictionary<string, Vector2> measured = new Dictionary<string, Vector2>();
        static StringFormat format;

        internal SpriteFont(string fontName, float sizeInPoints, FontStyle style)
        {
            font = new Font(fontName, sizeInPoints * 96f / 72f, style, GraphicsUnit.Pixel);
            measurer = GdiGraphics.FromImage(measureSurface);
            measurer.TextRenderingHint = TextRenderingHint.AntiAlias;
            LineSpacing = (int)Math.Ceiling(font.GetHeight(96f));
        }

        /// <summary>Pixels from one line's top to the next's.</summary>
        public int LineSpacing { get; set; }

        internal Font Font
        {
            get { return font; }
        }

        /// <summary>Typographic layout (no padding), trailing spaces counted.</summary>
        internal static StringFormat Format
        {
            get
            {
                if (format == null)
                {
                    StringFormat typographic = new StringFormat(StringFormat.GenericTypographic);
                    typographic.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces |
                                               StringFormatFlags.NoWrap;
                    format = typographic;
                }
                return format;
            }
        }

        /// <summary>Width of the widest line; height LineSpacing per line.</summary>
        public Vector2 MeasureString(string text)
        {
            if (text.Length == 0)
                return Vector2.Zero;
            Vector2 size;
            if (measured.TryGetValue(text, out size))
                return size;
            string[] lines = SplitLines(text);
            float width = 0;
            foreach (string line in lines)
            {
                if (line.Length > 0)
                    width = Math.Max(width, measurer.MeasureString(line, font, PointF.Empty, Format).Width);
            }
            size = new Vector2(width, lines.Length * LineSpacing);
            if (measured.Count > 2000)
                measured.Clear();
            measured[text] = size;
            return size;
        }

        internal static string[] SplitLines(string text)
        {
            return text.Replace("\r", "").Split('\n');
        }
    }

    /// <summary>
    /// Collects sprites between Begin and End and paints them on the device's current target at
    /// End. AlphaBlend blends by alpha, None overwrites, Additive adds.
    /// </summary>
    public class SpriteBatch
    {
        class Sprite
        {
            public Texture2D Texture;
            public Rectangle Destination;
            public SpriteFont Font;
            public string Text;
            public Vector2 Position, Origin;
            public float Rotation, Scale;
            public SpriteEffects Effects;
            public Color Color;
        }

        GraphicsDevice device;
        SpriteBlendMode blendMode;
        List<Sprite> sprites = new List<Sprite>();

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice;
        }

        public void Begin()
        {
            Begin(SpriteBlendMode.AlphaBlend);
        }

        public void Begin(SpriteBlendMode blendMode)
        {
            this.blendMode = blendMode;
        }

        /// <summary>
        /// XNA throws when End is called without a matching Begin, and when Draw or DrawString is
        /// called outside Begin and End. This stub has neither check: Begin only records the blend
        /// mode, and End paints and empties whatever has been queued.
        /// </summary>
        public void End()
        {
            Flush();
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Add(new Sprite { Texture = texture, Destination = destinationRectangle, Color = color });
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            DrawString(spriteFont, text, position, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color,
                               float rotation, Vector2 origin, float scale, SpriteEffects effects,
                               float layerDepth)
        {
            Add(new Sprite
            {
                Font = spriteFont, Text = text, Position = position, Color = color, Rotation = rotation,
                Origin = origin, Scale = scale, Effects = effects
            });
        }

        void Add(Sprite sprite)
        {
            sprites.Add(sprite);
        }

        void Flush()
        {
            if (sprites.Count == 0)
                return;
            Bitmap surface = device.Surface;
            GdiRectangle bounds = new GdiRectangle(0, 0, surface.Width, surface.Height);
            GdiGraphics g = null;
            try
            {
                foreach (Sprite sprite in sprites)
                {
                    if (blendMode == SpriteBlendMode.Additive)
                    {
                        if (g != null)
                            g.Dispose();
                        g = null;
                        PaintAdditive(surface, sprite);
                        continue;
                    }
                    if (g == null)
                        g = OpenGraphics(surface);
                    Paint(g, sprite, bounds, blendMode == SpriteBlendMode.None);
                }
            }
            finally
            {
                if (g != null)
                    g.Dispose();
                sprites.Clear();
            }
        }

        static GdiGraphics OpenGraphics(Bitmap surface)
        {
            GdiGraphics g = GdiGraphics.FromImage(surface);
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            return g;
        }

        /// <summary>Paints one sprite; bounds is the visible area in g's coordinates.</summary>
        static void Paint(GdiGraphics g, Sprite sprite, GdiRectangle bounds, bool overwrite)
        {
            if (sprite.Texture != null)
                PaintTexture(g, sprite, bounds, overwrite);
            else
                PaintText(g, sprite);
        }

        static void PaintTexture(GdiGraphics g, Sprite sprite, GdiRectangle bounds, bool overwrite)
        {
            Rectangle d = sprite.Destination;
            if (d.Width <= 0 || d.Height <= 0)
                return;
            Texture2D texture = sprite.Texture;
            Color tint = sprite.Color;
            GdiRectangle destination = new GdiRectangle(d.X, d.Y, d.Width, d.Height);
            GdiRectangle visible = GdiRectangle.Intersect(destination, bounds);
            if (visible.Width <= 0 || visible.Height <= 0)
                return;
            g.CompositingMode = overwrite ? CompositingMode.SourceCopy : CompositingMode.SourceOver;

            // A 1x1 texture stretched is a flat rectangle of its one pixel, tinted.
            if (texture.Width == 1 && texture.Height == 1)
            {
                GdiColor texel = texture.Bitmap.GetPixel(0, 0);
                GdiColor flat = GdiColor.FromArgb(Modulate(texel.A, tint.A), Modulate(texel.R, tint.R),
                                                  Modulate(texel.G, tint.G), Modulate(texel.B, tint.B));
                using (SolidBrush brush = new SolidBrush(flat))
                    g.FillRectangle(brush, visible);
                return;
            }

            Bitmap image = texture.Bitmap;
            bool keep = true;
            GdiRectangle target = destination;
            if (d.Width != texture.Width || d.Height != texture.Height)
            {
                image = texture.Stretch(destination, visible, out keep);
                target = visible;
            }
            try
            {
                if (tint.PackedValue == 0xFFFFFFFFu)
                {
                    g.DrawImage(image, target);
                    return;
                }
                ColorMatrix matrix = new ColorMatrix();
                matrix.Matrix00 = tint.R / 255f;
                matrix.Matrix11 = tint.G / 255f;
                matrix.Matrix22 = tint.B / 255f;
                matrix.Matrix33 = tint.A / 255f;
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(matrix);
                    g.DrawImage(image, target, 0, 0, target.Width, target.Height, GraphicsUnit.Pixel, attributes);
                }
            }
            finally
            {
                if (!keep)
                    image.Dispose();
            }
        }

        static void PaintText(GdiGraphics g, Sprite sprite)
        {
            Color c = sprite.Color;
            if (c.A == 0 || sprite.Scale == 0 || sprite.Text.Length == 0)
                return;
            g.CompositingMode = CompositingMode.SourceOver;
            GraphicsState saved = g.Save();
            try
            {
                using (GdiMatrix transform = TextTransform(sprite))
                using (SolidBrush brush = new SolidBrush(GdiColor.FromArgb(c.A, c.R, c.G, c.B)))
                {
                    g.MultiplyTransform(transform);
                    string[] lines = SpriteFont.SplitLines(sprite.Text);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (lines[i].Length > 0)
                            g.DrawString(lines[i], sprite.Font.Font, brush, 0f,
                                         (float)i * sprite.Font.LineSpacing, SpriteFont.Format);
                    }
                }
            }
            finally
            {
                g.Restore(saved);
            }
        }

        /// <summary>Text space to target: minus origin, flip, scale, rotate, move to position.</summary>
        static GdiMatrix TextTransform(Sprite sprite)
        {
            GdiMatrix m = new GdiMatrix();
            m.Translate(sprite.Position.X, sprite.Position.Y);
            if (sprite.Rotation != 0)
                m.Rotate(MathHelper.ToDegrees(sprite.Rotation));
            m.Scale(sprite.Scale, sprite.Scale);
            m.Translate(-sprite.Origin.X, -sprite.Origin.Y);
            if ((sprite.Effects & (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically)) != 0)
            {
                Vector2 size = sprite.Font.MeasureString(sprite.Text);
                bool h = (sprite.Effects & SpriteEffects.FlipHorizontally) != 0;
                bool v = (sprite.Effects & SpriteEffects.FlipVertically) != 0;
                m.Translate(h ? size.X : 0, v ? size.Y : 0);
                m.Scale(h ? -1 : 1, v ? -1 : 1);
            }
            return m;
        }

        /// <summary>Paints the sprite on a clear layer, then adds it: target += colour * alpha.</summary>
        static void PaintAdditive(Bitmap surface, Sprite sprite)
        {
            GdiRectangle area;
            if (sprite.Texture != null)
            {
                Rectangle d = sprite.Destination;
                area = new GdiRectangle(d.X, d.Y, d.Width, d.Height);
            }
            else
            {
                Vector2 size = sprite.Font.MeasureString(sprite.Text);
                int pad = sprite.Font.LineSpacing / 2 + 2;
                PointF[] corners =
                {
                    new PointF(-pad, -pad), new PointF(size.X + pad, -pad),
                    new PointF(-pad, size.Y + pad), new PointF(size.X + pad, size.Y + pad)
                };
                using (GdiMatrix transform = TextTransform(sprite))
                    transform.TransformPoints(corners);
                int left = (int)Math.Floor(corners.Min(p => p.X));
                int top = (int)Math.Floor(corners.Min(p => p.Y));
                area = GdiRectangle.FromLTRB(left, top, (int)Math.Ceiling(corners.Max(p => p.X)),
                                             (int)Math.Ceiling(corners.Max(p => p.Y)));
            }
            area = GdiRectangle.Intersect(area, new GdiRectangle(0, 0, surface.Width, surface.Height));
            if (area.Width <= 0 || area.Height <= 0)
                return;
            using (Bitmap layer = new Bitmap(area.Width, area.Height, PixelFormat.Format32bppArgb))
            {
                using (GdiGraphics g = OpenGraphics(layer))
                {
                    g.Clear(GdiColor.Transparent);
                    g.TranslateTransform(-area.X, -area.Y);
                    Paint(g, sprite, area, false);
                }
                AddPixels(surface, layer, area);
            }
        }

        static void AddPixels(Bitmap surface, Bitmap layer, GdiRectangle area)
        {
            // The whole surface is locked: libgdiplus writes a locked sub-rectangle back to (0, 0) too.
            BitmapData source = layer.LockBits(new GdiRectangle(0, 0, area.Width, area.Height),
                                               ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            BitmapData target = surface.LockBits(new GdiRectangle(0, 0, surface.Width, surface.Height),
                                                 ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                int[] add = new int[area.Width];
                int[] row = new int[area.Width];
                for (int y = 0; y < area.Height; y++)
                {
                    IntPtr line = target.Scan0 + (area.Y + y) * target.Stride + area.X * 4;
                    Marshal.Copy(source.Scan0 + y * source.Stride, add, 0, area.Width);
                    Marshal.Copy(line, row, 0, area.Width);
                    for (int x = 0; x < area.Width; x++)
                    {
                        uint s = (uint)add[x];
                        uint alpha = s >> 24;
                        if (alpha == 0)
                            continue;
                        uint t = (uint)row[x];
                        uint a = Math.Min(255u, (t >> 24) + alpha * alpha / 255);
                        uint r = Math.Min(255u, ((t >> 16) & 255) + ((s >> 16) & 255) * alpha / 255);
                        uint gr = Math.Min(255u, ((t >> 8) & 255) + ((s >> 8) & 255) * alpha / 255);
                        uint b = Math.Min(255u, (t & 255) + (s & 255) * alpha / 255);
                        row[x] = (int)((a << 24) | (r << 16) | (gr << 8) | b);
                    }
                    Marshal.Copy(row, 0, line, area.Width);
                }
            }
            finally
            {
                layer.UnlockBits(source);
                surface.UnlockBits(target);
            }
        }

        static int Modulate(byte a, byte b)
        {
            return (a * b + 127) / 255;
        }
    }
}

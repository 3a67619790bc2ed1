// Stand-in for the XNA Framework 3.1 (see README.md): the content manager. An asset name maps to
// the file of that name, with any extension, under the root directory (resolved from the program's
// folder); Texture2D comes from an image file, SpriteFont from an XNA .spritefont XML file, and
// Model, Effect and TextureCube from placeholder files whose contents are ignored.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Xna.Framework.Graphics;
using GdiRectangle = System.Drawing.Rectangle;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }
    }

    public class ContentManager
    {
        static readonly string[] imageExtensions = { ".png", ".bmp", ".jpg", ".jpeg", ".gif", ".tga", ".dds" };

        string rootDirectory;
        Dictionary<string, object> assets = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, string.Empty)
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            this.rootDirectory = rootDirectory;
        }

        /// <summary>Relative to the program's folder, unless absolute.</summary>
        public string RootDirectory
        {
            get { return rootDirectory; }
            set { rootDirectory = value; }
        }

        /// <summary>Loads the asset once; later calls give the same object.</summary>
        public T Load<T>(string assetName)
        {
            string key = assetName.Replace('\\', '/');
            object asset;
            if (assets.TryGetValue(key, out asset))
                return (T)asset;
            string file = FindFile(key, typeof(T));
            asset = Read(typeof(T), file);
            assets.Add(key, asset);
            return (T)asset;
        }

        /// <summary>Forgets every asset loaded by this manager.</summary>
        public void Unload()
        {
            assets.Clear();
        }

        /// <summary>
        /// The file for the asset: each folder and the file name matched ignoring case (as on
        /// Windows), any extension; for a texture an image file, for a font a .spritefont first.
        /// </summary>
        string FindFile(string key, Type type)
        {
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rootDirectory);
            string[] parts = key.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string directory = root;
            for (int i = 0; i < parts.Length - 1 && directory != null; i++)
                directory = Match(Directory.Exists(directory) ? Directory.GetDirectories(directory) : new string[0],
                                  parts[i]);
            string[] candidates = directory == null || !Directory.Exists(directory)
                ? new string[0]
                : Directory.GetFiles(directory).Where(f => string.Equals(
                      Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase) ||
                      string.Equals(Path.GetFileName(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase))
                  .OrderBy(f => f, StringComparer.Ordinal).ToArray();
            if (candidates.Length == 0)
                throw new ContentLoadException("Asset \"" + key + "\" not found under " + root + ".");
            string preferred = null;
            if (type == typeof(Texture2D))
                preferred = candidates.FirstOrDefault(f => imageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
            else if (type == typeof(SpriteFont))
                preferred = candidates.FirstOrDefault(f => Path.GetExtension(f).ToLowerInvariant() == ".spritefont");
            return preferred ?? candidates[0];
        }

        static string Match(string[] entries, string name)
        {
            return entries.FirstOrDefault(e => Path.GetFileName(e) == name) ??
                   entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase));
        }

        object Read(Type type, string file)
        {
            if (type == typeof(Texture2D))
                return ReadTexture(file);
            if (type == typeof(SpriteFont))
                return ReadSpriteFont(file);
            if (type == typeof(Model))
                return new Model();
            if (type == typeof(Effect))
                return new Effect("Default");
            return new TextureCube();
        }

        /// <summary>The image's exact pixels, copied into a 32bpp ARGB bitmap of its own.</summary>
        static Texture2D ReadTexture(string file)
        {
            using (Bitmap image = new Bitmap(file))
            {
                int width = image.Width, height = image.Height;
                Bitmap copy = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                GdiRectangle all = new GdiRectangle(0, 0, width, height);
                BitmapData source = image.LockBits(all, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                BitmapData target = copy.LockBits(all, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                try
                {
                    int[] row = new int[width];
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(source.Scan0 + y * source.Stride, row, 0, width);
                        Marshal.Copy(row, 0, target.Scan0 + y * target.Stride, width);
                    }
                }
                finally
                {
                    image.UnlockBits(source);
                    copy.UnlockBits(target);
                }
                return new Texture2D(copy, true);
            }
        }

        /// <summary>FontName, Size (points) and Style (Regular, Bold, Italic) of the XML file.</summary>
        static SpriteFont ReadSpriteFont(string file)
        {
            XmlDocument document = new XmlDocument();
            document.Load(file);
            string name = Element(document, "FontName");
            string size = Element(document, "Size");
            string style = Element(document, "Style");
            FontStyle fontStyle = FontStyle.Regular;
            if (style != null)
            {
                foreach (string part in style.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (part.Equals("Bold", StringComparison.OrdinalIgnoreCase))
                        fontStyle |= FontStyle.Bold;
                    else if (part.Equals("Italic", StringComparison.OrdinalIgnoreCase))
                        fontStyle |= FontStyle.Italic;
                }
            }
            return new SpriteFont(name, float.Parse(size, CultureInfo.InvariantCulture), fontStyle);
        }

        static string Element(XmlDocument document, string name)
        {
            XmlNodeList nodes = document.GetElementsByTagName(name);
            return nodes.Count > 0 ? nodes[0].InnerText.Trim() : null;
        }
    }
}

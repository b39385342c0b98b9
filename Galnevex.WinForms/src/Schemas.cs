using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Sizes and images of the interface. Pixel sizes follow the Theme/Scale setting (percent) and
    /// the screen DPI; images are found by file name and are never missing.
    /// </summary>
    public static class Schemas
    {
        private static int scale;
        private static int dpi;
        private static readonly Dictionary<string, Image> images = new Dictionary<string, Image>();
        private static List<ResourceSet> resourceSets;

        /// <summary>
        /// A size in pixels at 96 DPI and 100% scaled to the screen and the Theme/Scale setting.
        /// </summary>
        public static int Scale(int value)
        {
            return (int)Math.Round(value * ScalePercent / 100.0 * DPI / 96.0);
        }

        /// <summary>
        /// The image of the given file name, w×h scaled: from the entry assembly's resources, else
        /// from the images folder beside the program, else a blank bitmap of that size.
        /// </summary>
        public static Image Image(string fileName, int width, int height)
        {
            width = Math.Max(1, Scale(width));
            height = Math.Max(1, Scale(height));
            string key = (fileName ?? "") + "|" + width + "x" + height;
            lock (images)
            {
                if (images.TryGetValue(key, out Image image))
                    return image;
                Image source = string.IsNullOrEmpty(fileName) ? null : FromResources(fileName) ?? FromFile(fileName);
                image = source != null ? new Bitmap(source, width, height) : new Bitmap(width, height);
                if (source != null)
                    source.Dispose();
                images.Add(key, image);
                return image;
            }
        }

        /// <summary>
        /// Horizontal DPI of the screen, 96 when it cannot be read.
        /// </summary>
        public static int DPI
        {
            get
            {
                if (dpi == 0)
                {
                    try
                    {
                        using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                            dpi = (int)Math.Round(graphics.DpiX);
                    }
                    catch (Exception)
                    {
                        dpi = 96;
                    }
                    if (dpi <= 0)
                        dpi = 96;
                }
                return dpi;
            }
        }

        /// <summary>
        /// A font size in points scaled by the Theme/Scale setting; the DPI is applied by the font
        /// itself.
        /// </summary>
        public static float TextScale(float points)
        {
            return points * ScalePercent / 100f;
        }

        /// <summary>
        /// The Theme/Scale setting, read once the database is open (a change takes effect after a
        /// restart); 100 before that.
        /// </summary>
        private static int ScalePercent
        {
            get
            {
                if (scale == 0)
                {
                    try
                    {
                        if (DataBase.DataBaseDriver == null || !DataBase.Active)
                            return 100;
                        scale = Settings.ReadInt("Theme", "Scale", 100);
                    }
                    catch (Exception)
                    {
                        return 100;
                    }
                    if (scale <= 0)
                        scale = 100;
                }
                return scale;
            }
        }

        /// <summary>
        /// An image of the entry assembly: an entry of one of its .resources sets, keyed by the file
        /// name without extension, or a resource whose name ends with the file name.
        /// </summary>
        private static Image FromResources(string fileName)
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            if (assembly == null)
                return null;
            if (resourceSets == null)
            {
                resourceSets = new List<ResourceSet>();
                foreach (string name in assembly.GetManifestResourceNames())
                {
                    if (name.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            resourceSets.Add(new ResourceSet(assembly.GetManifestResourceStream(name)));
                        }
                        catch (Exception)
                        {
                            // A damaged resource set is passed over.
                        }
                    }
                }
            }
            string key = Path.GetFileNameWithoutExtension(fileName);
            foreach (ResourceSet set in resourceSets)
            {
                try
                {
                    if (set.GetObject(key, true) is Image image)
                        return new Bitmap(image);
                }
                catch (Exception)
                {
                    // An entry that cannot be read is passed over.
                }
            }
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase) || name.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        using (Stream stream = assembly.GetManifestResourceStream(name))
                            return FromStream(stream);
                    }
                    catch (Exception)
                    {
                        // A resource that is not an image is passed over.
                    }
                }
            }
            return null;
        }

        private static Image FromFile(string fileName)
        {
            string path = Path.Combine(Path.Combine(Utils.CurrentPath, "images"), fileName);
            if (!File.Exists(path))
                return null;
            try
            {
                using (Stream stream = File.OpenRead(path))
                    return FromStream(stream);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A bitmap independent of the stream, which may be closed afterwards.
        /// </summary>
        private static Image FromStream(Stream stream)
        {
            using (Image image = System.Drawing.Image.FromStream(stream))
                return new Bitmap(image);
        }
    }
}

/*
 * Wraps an image in a printable object whose height follows the image's aspect ratio. The abstract
 * PrintImageDriver's static Instance must be assigned before any PrintImage is built. Both
 * constructors, including their catch blocks, use it to create and measure images, and Prepare
 * hands the stored image object to Printer.DrawImage.
 */
using System;
using System.IO;

namespace Galnevex.Library
{
    public abstract class PrintImageDriver
    {
        private static PrintImageDriver instance;

        public abstract object Create(int width, int height);
        public abstract object Create(Stream stream);
        public abstract object Create(object image);
        public abstract int GetWidth(object image);
        public abstract int GetHeight(object image);
        public abstract (int width, int height, int stride, int pixelSize, byte[] bts) GetRawBytes(object image);

        public static PrintImageDriver Instance
        {
            get => instance;
            set => instance = value;
        }
    }

    public class PrintImage : PrintObject
    {
        private object image;

        public PrintImage(Printer printer, Stream imageStream, float width)
            : base(printer, width, 0)
        {
            try
            {
                // Rewinds the stream so a stream that was already read loads from its start. Any
                // load error swaps in a 1x1 image.
                imageStream.Position = 0;
                image = PrintImageDriver.Instance.Create(imageStream);
            }
            catch (Exception)
            {
                image = PrintImageDriver.Instance.Create(1, 1);
            }
            // Height keeps the image's ratio, scaled by the printer's Width/Height ratio. For
            // example, a 200x100 image at width 50, with printer Width 800 and Height 1000, gives
            // 100*50/200*800/1000 = 20.
            Height = PrintImageDriver.Instance.GetHeight(image) * width
                     / PrintImageDriver.Instance.GetWidth(image)
                     * printer.Width / printer.Height;
        }

        public PrintImage(Printer printer, object img, float width)
            : base(printer, width, 0)
        {
            try
            {
                image = PrintImageDriver.Instance.Create(img);
            }
            catch (Exception)
            {
                // A failed conversion here zeroes both the property and the parameter, so the
                // height below also comes out 0.
                image = PrintImageDriver.Instance.Create(1, 1);
                Width = 0;
                width = 0;
            }

            Height = PrintImageDriver.Instance.GetHeight(image) * width
                     / PrintImageDriver.Instance.GetWidth(image)
                     * printer.Width / printer.Height;
        }

        public override void Prepare(float left, float top)
        {
            Printer.DrawImage(left, top, image, Width, Height);
        }
    }
}

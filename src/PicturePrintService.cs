/*
 * Prints one image on a named printer: the bytes are decoded inside the PrintPage handler, turned
 * upright if needed and drawn at the page origin. Exceptions from Print reach the caller, which
 * reports the failure to the server.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Garravia.CloudPrintAgent.websocket.entities;

namespace Garravia.CloudPrintAgent
{
    public class PicturePrintService
    {
        public void PrintPicture(byte[] printData, Printer printer)
        {
            
            using (var pd = new PrintDocument())
            {
                // Discovery puts the queue's full name in id, so this matches the names it
                // reports.
                pd.PrinterSettings.PrinterName = printer.id;
                pd.PrintPage += (s, e) =>
                {
                    using (var ms = new MemoryStream(printData))
                    {
                        using (var image = Image.FromStream(ms))
                        {
                            var point = new Point(0, 0);
                            // Landscape images are turned a quarter turn, so an 800 by 600 picture
                            // is drawn 600 wide and 800 tall.
                            if (image.Width > image.Height)
                            {
                                image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            }

                            e.Graphics.DrawImageUnscaled(image, point);
                        }
                    }
                };
                pd.Print();
            }
        }
    }
}

/*
 * Renders receipt content as bitmaps with System.Drawing and either saves them as a PNG or sends
 * them to a printer. TextToImage and VerifUrlToImage turn text and a verification URL into
 * black-on-white bitmaps; the QR image is stretched through ResizeBitmap. SaveReceiptAsImg stacks
 * three receipt bitmaps and adds a notice when IsFiskalniRacun is false. PrintText and PrintImage
 * share the instance's printController and the configured printer name, and log printing
 * exceptions instead of rethrowing them.
 */
using PRITAVEL.Singletons;
using QRCoder;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using Color = System.Drawing.Color;
using QrCode = QRCoder.QRCode;

namespace PRITAVEL
{
    internal partial class PrinterS
    {
        /// <summary>
        /// Draws receipt1 at the top, receipt2 shrunk to 40% and roughly centred below it, then
        /// receipt3 at full size. The three input bitmaps are not disposed here, so the caller
        /// still owns them.
        /// </summary>
        private void SaveReceiptAsImg(string path, Bitmap receipt1, Bitmap receipt2, Bitmap receipt3, dynamic req, int printRequestId, string requestId)
        {
            #region NOT_FISCAL_NOTICE

            Bitmap notFiscalNotice = null;
            int noticePadding = 0;
            if (!IsFiskalniRacun(req))
            {
                Font noticeFont = new Font(fontFamily, 15);
                notFiscalNotice = TextToImage("   OVO NIJE\r\nFISKALNI RACUN", noticeFont);
                noticeFont.Dispose();
                // Content below receipt1 shifts down by the notice height minus 25, so a 60 px
                // notice adds 35 px.
                noticePadding = notFiscalNotice.Height - 25;
            }

            #endregion NOT_FISCAL_NOTICE

            // The canvas height reserves 45% of receipt2's height, although receipt2 is drawn at
            // 40%. With heights 400, 500 and 300 and no notice, the canvas is 400 + 225 + 300 - 15
            // = 910 px. The drawn content ends at 388 + 200 + 300 = 888 px, leaving white space at
            // the bottom.
            Bitmap finalImage = new Bitmap(receipt1.Width, receipt1.Height + (int)(receipt2.Height * 0.45f) + receipt3.Height + noticePadding - 15);

            using (Graphics g = Graphics.FromImage(finalImage))
            {
                // Nearest-neighbour sampling keeps hard black and white edges when receipt2 is
                // scaled down.
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
                g.Clear(Color.White);

                g.DrawImage(receipt1, 0, 0, receipt1.Width, receipt1.Height);

                if (!IsFiskalniRacun(req))
                {
                    g.DrawImage(notFiscalNotice, (receipt1.Width - notFiscalNotice.Width) / 2, receipt1.Height - 15);
                }

                // The x value centres the 40%-wide image, then moves it 3 px left. The top starts
                // 12 px above receipt1's bottom edge, so the two overlap.
                g.DrawImage(receipt2, (receipt1.Width - (receipt2.Width * 0.4f)) / 2 - 3, receipt1.Height - 12 + noticePadding, receipt2.Width * 0.4f, receipt2.Height * 0.4f);
                // receipt3 starts exactly where the scaled receipt2 ends.
                g.DrawImage(receipt3, 0, receipt1.Height + receipt2.Height * 0.4f - 12 + noticePadding, receipt3.Width, receipt3.Height);
            }

            finalImage.Save(path, ImageFormat.Png);
            finalImage.Dispose();
            notFiscalNotice?.Dispose();
        }

        /// <summary>
        /// Sets the resolution so the pixel size matches the given millimetres. For example, 576 px
        /// across 72 mm gives 576 / (72 / 25.4) ≈ 203.2 dpi.
        /// </summary>
        private void setDPI(Bitmap bpm, float mmX, float mmY)
        {
            float inchX = mmX / 25.4f;
            float inchY = mmY / 25.4f;

            float dpiX = bpm.Width / inchX;
            float dpiY = bpm.Height / inchY;

            bpm.SetResolution(dpiX, dpiY);
        }

        public void PrintText(string text, string printerName = "")
        {
            try
            {
                PrintDocument p = new PrintDocument();
                float fSize = SettingsS.Ins.printerFontSize;

                Font font = new Font(fontFamily, fSize);
                Bitmap textImg = TextToImage(text, font);
                font.Dispose();
                // HasMorePages is never set, so this prints a single page, and anything beyond the
                // page is clipped.
                p.PrintPage += delegate (object sender, PrintPageEventArgs e)
                {
                    e.Graphics.DrawImage(textImg, 0, 0, textImg.Width, textImg.Height);
                };

                p.PrintController = this.printController;
                p.PrinterSettings.PrinterName = SettingsS.Ins.printerName;
                // A non-empty printerName overrides the configured printer, while the default ""
                // keeps it.
                if (!printerName.Equals(""))
                {
                    p.PrinterSettings.PrinterName = printerName;
                }

                p.Print();
                // textImg is disposed only after Print returns, because the handler draws it
                // during printing.
                textImg.Dispose();
                p.Dispose();
            }
            catch (Exception e)
            {
                ConsoleS.WriteLine("Printer exception: " + e.Message);
            }
        }

        /// <summary>
        /// The caller keeps ownership of img.
        /// </summary>
        public void PrintImage(Image img)
        {
            try
            {
                PrintDocument p = new PrintDocument();
                p.PrintPage += delegate (object sender, PrintPageEventArgs e)
                {
                    e.Graphics.DrawImage(img, 0, 0, img.Width, img.Height);
                };
                p.PrintController = this.printController;
                p.PrinterSettings.PrinterName = SettingsS.Ins.printerName;
                p.Print();
                p.Dispose();
            }
            catch (Exception e)
            {
                ConsoleS.WriteLine("Printer exception: " + e.Message);
            }
        }

        public Bitmap VerifUrlToImage(string verificationUrl)
        {
            // ECC level L uses the least error correction, which keeps the module grid small for a
            // given URL.
            QrCode qrCode = new QrCode(qrGenerator.CreateQrCode(verificationUrl, QRCodeGenerator.ECCLevel.L));
            // Draws 4 px per module with no quiet-zone border.
            Bitmap qrImage = qrCode.GetGraphic(4, Color.Black, Color.White, false);
            // The image is always stretched to 500×500, whatever the module count.
            Bitmap resized = ResizeBitmap(qrImage, 500, 500);
            qrImage.Dispose();
            qrCode.Dispose();
            return resized;
        }

        private Bitmap TextToImage(string text, Font font)
        {
            // This throwaway 1×1 bitmap exists only to get a Graphics object for measuring.
            Bitmap bmp = new Bitmap(1, 1);
            Graphics graphics = Graphics.FromImage(bmp);
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            SizeF size = graphics.MeasureString(text, font);
            // Adds one extra line of height as a bottom margin.
            size.Height += graphics.MeasureString("one line extra height", font).Height;

            bmp.Dispose();
            graphics.Dispose();
            // Casting to int drops the fractional part of the measured size.
            bmp = new Bitmap((int)size.Width, (int)size.Height);
            graphics = Graphics.FromImage(bmp);
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
            // Draws text without anti-aliasing, so every pixel is pure black or white.
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            graphics.TextContrast = 12;

            // White background
            graphics.Clear(Color.White);

            //DRAW THE TEXT
            Brush black = new SolidBrush(Color.Black);

            // GenericTypographic omits the padding that the default MeasureString format adds, so
            // the text fits inside the measured bitmap.
            graphics.DrawString(text, font, black, 0, 0, System.Drawing.StringFormat.GenericTypographic);

            graphics.Save();

            black.Dispose();
            graphics.Dispose();

            return bmp;
        }

        private Bitmap ResizeBitmap(Bitmap sourceBMP, int width, int height)
        {
            Bitmap result = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                graphics.DrawImage(sourceBMP, 0, 0, width, height);
            }
            return result;
        }
    }
}

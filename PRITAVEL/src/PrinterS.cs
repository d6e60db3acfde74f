/*
 * Prints a receipt as one page made of three stacked images: the journal text except its last
 * line, a QR code of the verification URL, and that last line, optionally after a buyer signature
 * line. A lazily created single instance writes the bundled font file to the program folder and
 * loads it once. PrintReceipt renders these images, sizes the QR code from settings, and draws
 * them in the PrintPage handler during Print. Any exception is logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.IO;
using System.Text;
using PRITAVEL.Data;

namespace PRITAVEL
{
    partial class PrinterS
    {
        private static readonly object slock = new object();
        private static PrinterS instance;
        public static PrinterS Ins
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from each creating one.
                if (instance == null)
                    lock (slock)
                        if (instance == null)
                            instance = new PrinterS();
                return instance;
            }
        }

        PrintController printController = new StandardPrintController();

        PrivateFontCollection pfc;
        // The receipt font. Mono's libgdiplus cannot measure a font of a private collection, so
        // there the installed font of the same name is used.
        internal FontFamily fontFamily;
        QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();

        const int CHARS_PER_LINE = 32;

        private PrinterS()
        {
            // Save the font file to the program's folder
            string fontPath = PRITAVEL.Singletons.FileS.GetAppBaseDir() + "def_font.ttf";
            // AddFontFile takes only a path, so the embedded font is written to disk first,
            // overwriting any earlier copy.
            File.WriteAllBytes(fontPath, PRITAVEL.Properties.Resources.lucida_console);

            // Load font
            pfc = new PrivateFontCollection();
            pfc.AddFontFile(fontPath);
            // Type.GetType("Mono.Runtime") returns non-null only when running on Mono.
            fontFamily = Type.GetType("Mono.Runtime") == null ? pfc.Families[0] : new FontFamily(pfc.Families[0].Name);
        }

        public bool PrintReceipt(dynamic respJO, dynamic req, String advanceDT, int language, float advancePaid, float advanceTax, int printRequestId, List<Artikl> artikli = null)
        {
            try
            {
                PrintDocument p = new PrintDocument();

                p.PrintController = printController;
                string requestID = respJO.signedBy.ToString() + "-" + respJO.totalCounter;

                bool potpisKupca = PotpisKupca(req);

                // Splitting on both '\r' and '\n' with RemoveEmptyEntries turns "\r\n" into one
                // break but also drops blank journal lines.
                string[] receipt = GenerateJurnal(respJO, req, advanceDT, language, advancePaid, advanceTax, artikli).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                StringBuilder receipt1 = new StringBuilder();
                // With printRequestId 1, the "signedBy-totalCounter" id is printed as the first
                // line.
                if (printRequestId == 1)
                    receipt1.AppendLine(requestID);
                // Every line but the last goes above the QR code. An empty journal makes the later
                // receipt[-1] throw, so the method returns false.
                for (int i = 0; i < receipt.Length - 1; i++)
                    receipt1.AppendLine(receipt[i]);

                string receipt3 = "";
                if (potpisKupca)
                    receipt3 = (FillToEnd("Потпис купца:______________", ' ') + "\r\n" + receipt[receipt.Length - 1]); // preostali deo
                else
                    receipt3 = receipt[receipt.Length - 1];

                float fontSize = SettingsS.Ins.printerFontSize;
                Font font = new Font(fontFamily, fontSize);
                Image receiptIMG1 = TextToImage(receipt1.ToString(), font);
                var receipt2 = VerifUrlToImage(respJO.verificationUrl.ToString());
                Image receiptIMG3 = TextToImage(receipt3, font);
                font.Dispose();
                float qrCodeSize = SettingsS.Ins.printerQRCodeSize;
                setDPI(receipt2, qrCodeSize, qrCodeSize);
                // Converts the QR size at 96 DPI, 3.7795 pixels per millimetre: a size of 40 gives
                // (int)151.18 = 151 px.
                int qrWidthPX = (int)(qrCodeSize * 3.7795f);

                p.PrintPage += delegate (object sender1, PrintPageEventArgs e1)
                {
                    // The page's Graphics belongs to the print controller, which ends the page with
                    // it: disposing it here crashes Mono's printing.
                    Graphics gfx = e1.Graphics;
                    {
                        gfx.DrawImage(receiptIMG1, new Point(1, 0));

                        // The QR code starts right below the first image, and the third image
                        // starts qrWidthPX lower, so the three never overlap.
                        gfx.DrawImage((Image)receipt2, new Rectangle(0, receiptIMG1.Height, qrWidthPX, qrWidthPX));

                        gfx.DrawImage(receiptIMG3, new Point(0, receiptIMG1.Height + qrWidthPX));
                    }
                };

                p.PrinterSettings.PrinterName = SettingsS.Ins.printerName;
                p.Print();
                // The page handler draws these images while Print runs, so they are released only
                // after it returns.
                receiptIMG1.Dispose();
                receipt2.Dispose();
                receiptIMG3.Dispose();
                p.Dispose();

                return true;
            }
            catch (Exception ex) { 
                // Failures in journal generation, rendering or printing all end here, and only the
                // message is logged.
                PRITAVEL.Singletons.ConsoleS.WriteLine($"Printer exception: {ex.Message}"); 
                return false; 
            }
        }
    }
}

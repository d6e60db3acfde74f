/*
 * Prints invoice lines through one static PrintDocument and builds the equivalent plain text.
 * InitPrinterSettings must run first: it rejects virtual-looking printer names, attaches the
 * single PrintPage handler and saves the printer name. Print stores the lines, copy type, drawer
 * mode and DPI in static fields and then calls printDoc.Print. The print call raises PrintPage,
 * whose handler reads those fields. prepareTheText builds the text version from the same settings,
 * without a PrintDocument.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace PRITAVEL
{
    /// <summary>
    /// Any value other than NORMAL makes both print paths use the cut_space_copy and
    /// dots_after_cut_copy settings.
    /// </summary>
    public enum PrintType
    {
        NORMAL,
        NEGATIV,
        DEFAULT
    };

    /// <summary>
    /// Chooses whether the drawer command comes before the cut lines or after them.
    /// </summary>
    public enum OpenDrawerHow
    {
        BEFORE,
        AFTER
    }
    public enum PrinterType
    {
        ESCPOS,
        FISCAL
    };

    /// <summary>
    /// Its names match the substrings InitPrinterSettings rejects in printer names.
    /// </summary>
    public enum PrinterNotSelect
    {
        PDF,
        XPS,
        VIRTUAL,
        ONENOTE
    };

    public class Printer
    {
        public static string printerPath = "";
        public static PrintDocument printDoc = new PrintDocument();
        /// <summary>
        /// The name check lowercases first, so "Microsoft Print to PDF" and "XPS" are both rejected
        /// with ArgumentException before any setting changes. The 300 by 300 paper size is in
        /// hundredths of an inch, and Pdoc_PrintPage replaces it with printingWidth by
        /// printingHeight on each page.
        /// </summary>
        public static void InitPrinterSettings(string printerName)
        {
            if (printerName.ToLower().Contains("pdf") || printerName.ToLower().Contains("xps") || printerName.ToLower().Contains("virtual") || printerName.ToLower().Contains("onenote"))
            {
                throw new ArgumentException("Wrong printer type");
            }

            printDoc.PrinterSettings.PrinterName = printerName;
            // The handler is detached first, so calling this again leaves one PrintPage handler on
            // the shared document and each page renders once.
            printDoc.PrintPage -= new PrintPageEventHandler(Pdoc_PrintPage);
            printDoc.PrintPage += new PrintPageEventHandler(Pdoc_PrintPage);

            Margins margins = new Margins();
            margins.Left = 0;
            margins.Right = 0;

            printDoc.DefaultPageSettings.Margins = margins;

            PaperSize pkCustomSize1;

            pkCustomSize1 = new PaperSize("Custom", 300, 300);
            printDoc.DefaultPageSettings.PaperSize = pkCustomSize1;

            SettingsS.Ins.printerName = printerName;
            SettingsS.Ins.SaveSettings();
        }


        /// <summary>
        /// Set around each StringPrinter.Print call in Pdoc_PrintPage and reset to default
        /// afterwards.
        /// </summary>
        private static PrinterType printerType;
        /// <summary>
        /// Draws the invoice lines, then appends the drawer command and cut lines. With zoom 150
        /// and 203 DPI, the integer arithmetic sets the resolution to 304. With BEFORE and
        /// cut_space 3, the output is three blank lines, the drawer command, three pairs of "-0-"
        /// and a blank line, and then dots_after_cut more pairs. With AFTER, the drawer command
        /// comes between the cut pairs and the trailing pairs.
        /// </summary>
        private static void Pdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            int zoom = SettingsS.Ins.zoom;

            // X and Y both follow the receipt's DPI scaled by zoom. With zoom 100 and dpi_to_use
            // 203, both become 203.
            printDoc.DefaultPageSettings.PrinterResolution.X = needed_Printer_DPI * zoom / 100;
            printDoc.DefaultPageSettings.PrinterResolution.Y = needed_Printer_DPI * zoom / 100;

            printDoc.DefaultPageSettings.Margins.Top = 0;

            PaperSize pkCustomSize1;
            pkCustomSize1 = new PaperSize("Custom", SettingsS.Ins.printingWidth, SettingsS.Ins.printingHeight);

            e.PageSettings.PaperSize.RawKind = (int)PaperKind.Custom;
            printDoc.DefaultPageSettings.PaperSize = pkCustomSize1;

            e.PageSettings.Margins.Top = 0;

            StringPrinter.Print(e.Graphics, currentInvoiceLines);

            int cut_spaces = SettingsS.Ins.cut_space;
            int space_after_cut_start = SettingsS.Ins.cut_space;
            int space_after_cut_finish = SettingsS.Ins.dots_after_cut;

            if(currentPrintType != PrintType.NORMAL)
            {
                cut_spaces = SettingsS.Ins.cut_space_copy;
                space_after_cut_start = SettingsS.Ins.cut_space_copy;
                space_after_cut_finish = SettingsS.Ins.dots_after_cut_copy;
            }

            if(currentOpenDrawerHow == OpenDrawerHow.BEFORE)
            {
                while (space_after_cut_start > 0)
                {
                    space_after_cut_start--;
                    printerType = PrinterType.ESCPOS;
                    StringPrinter.Print(e.Graphics, " ");
                    printerType = default;
                }

                printerType = PrinterType.ESCPOS;
                StringPrinter.Print(e.Graphics, "(OPEN_DRAWER)");
                printerType = default;
            }

            while (cut_spaces > 0)
            {
                cut_spaces--;
                printerType = PrinterType.FISCAL;
                StringPrinter.Print(e.Graphics, "-0-");
                printerType = PrinterType.ESCPOS;
                StringPrinter.Print(e.Graphics, " ");
                printerType = default;
            }

            if (currentOpenDrawerHow == OpenDrawerHow.AFTER)
            {
                printerType = PrinterType.ESCPOS;
                StringPrinter.Print(e.Graphics, "(OPEN_DRAWER)");
                printerType = default;
            }

            while (space_after_cut_finish > 0)
            {
                space_after_cut_finish--;
                printerType = PrinterType.FISCAL;
                StringPrinter.Print(e.Graphics, "-0-");
                printerType = PrinterType.ESCPOS;
                StringPrinter.Print(e.Graphics, " ");
                printerType = default;
            }
        }

        private static int needed_Printer_DPI;
        private static List<InvoiceLine> currentInvoiceLines;
        private static PrintType currentPrintType;
        private static OpenDrawerHow currentOpenDrawerHow;
        /// <summary>
        /// The DPI comes from the first line only, so an empty list throws
        /// ArgumentOutOfRangeException before anything prints. All four static fields are set
        /// before printDoc.Print raises PrintPage.
        /// </summary>
        public static void Print(List<InvoiceLine> invoiceLines, PrintType printType, OpenDrawerHow openDrawerHow)
        {
            needed_Printer_DPI = invoiceLines[0].dpi_to_use;
            currentInvoiceLines = invoiceLines;
            currentPrintType = printType;
            currentOpenDrawerHow = openDrawerHow;

            printDoc.DefaultPageSettings.Landscape = false;

            currentPrintPage = 1;

            printDoc.Print();
        }

        private static int currentPrintPage = 1;
        private static int maxPrintPage;
        /// <returns>Returns fiscal bill text</returns>
        public static string prepareTheText(List<InvoiceLine> invoiceLines, PrintType printType, OpenDrawerHow openDrawerHow)
        {
            List<string> printerOutputOfLines = StringPrinter.Print(invoiceLines);

            int cut_spaces = SettingsS.Ins.cut_space;
            int space_after_cut_start = SettingsS.Ins.cut_space;
            int space_after_cut_finish = SettingsS.Ins.dots_after_cut;

            if (printType != PrintType.NORMAL)
            {
                cut_spaces = SettingsS.Ins.cut_space_copy;
                space_after_cut_start = SettingsS.Ins.cut_space_copy;
                space_after_cut_finish = SettingsS.Ins.dots_after_cut_copy;
            }

            string text = "";
            foreach (string line in printerOutputOfLines)
            {
                if(line.Contains("ESCPOS:"))
                {
                    continue;
                }

                text += line + "\r\n";
            }

            if (openDrawerHow == OpenDrawerHow.BEFORE)
            {
                while (space_after_cut_start > 0)
                {
                    space_after_cut_start--;
                }
                text += "(OPEN_DRAWER)\r\n";
            }

            while (cut_spaces > 0)
            {
                cut_spaces--;
                text += "BEGIN:CUT\r\n";
            }

            if (openDrawerHow == OpenDrawerHow.AFTER)
            {
                text += "(OPEN_DRAWER)\r\n";
            }

            while (space_after_cut_finish > 0)
            {
                space_after_cut_finish--;
            }

            return text;
        }
    }
}

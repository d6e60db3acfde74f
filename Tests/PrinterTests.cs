/*
 * Checks Printer against CUPS. It covers how prepareTheText arranges text, drawer and cut markers,
 * whether a print job reaches a cups-pdf queue, and whether repeated initialisation keeps a single
 * page handler. AssertNewPdf is shared with ReceiptTests to confirm that a job produced output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing.Printing;
using System.Reflection;
using PRITAVEL;
using Xunit;

namespace ESIR.Tests
{
    // Needs CUPS with two cups-pdf queues: "PDF" and "Receipts" (Printer refuses names with "pdf").
    [Collection("CUPS")]
    public class PrinterTests
    {
        /// <summary>
        /// Waits up to a minute for cups-pdf to write a PDF into ~/PDF after since.
        /// </summary>
        internal static void AssertNewPdf(DateTime since)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // Compares UTC write times with a UTC since taken before printing, so PDFs from
            // earlier jobs do not count.
            Assert.True(Hosts.WaitFor(() => Directory.GetFiles(dir, "*.pdf").Any(f => File.GetLastWriteTimeUtc(f) >= since), 60), "no new PDF in " + dir);
        }

        [Fact]
        public void PrepareTheText_CutsFromSettings_DrawerBeforeOrAfter_NoEscpos()
        {
            SettingsS.Ins.cut_space = 2;
            SettingsS.Ins.cut_space_copy = 1;
            List<InvoiceLine> lines = new List<InvoiceLine> { new InvoiceLine("Ред 1"), new InvoiceLine("ESCPOS:\u001b@"), new InvoiceLine("Ред 2") };

            // With cut_space 2, NORMAL ends in two cuts with the drawer marker before them.
            // DEFAULT ends in one cut, matching cut_space_copy 1, with the drawer after it. The
            // ESCPOS line never appears, and each line ends in CRLF.
            Assert.Equal("Ред 1\r\nРед 2\r\n(OPEN_DRAWER)\r\nBEGIN:CUT\r\nBEGIN:CUT\r\n", Printer.prepareTheText(lines, PrintType.NORMAL, OpenDrawerHow.BEFORE));
            Assert.Equal("Ред 1\r\nРед 2\r\nBEGIN:CUT\r\n(OPEN_DRAWER)\r\n", Printer.prepareTheText(lines, PrintType.DEFAULT, OpenDrawerHow.AFTER));
        }

        [Fact]
        public void Print_TwoLines_ReachesCupsQueue()
        {
            Printer.InitPrinterSettings("Receipts");
            DateTime since = DateTime.UtcNow;

            Printer.Print(new List<InvoiceLine> { new InvoiceLine("КРАЈ ФИСКАЛНОГ РАЧУНА"), new InvoiceLine("Hvala") }, PrintType.NORMAL, OpenDrawerHow.AFTER);
            AssertNewPdf(since);
        }

        [Fact]
        public void InitPrinterSettings_Twice_KeepsOnePageHandler()
        {
            Printer.InitPrinterSettings("Receipts");
            Printer.InitPrinterSettings("Receipts");

            // The PrintPageEventHandler field of PrintDocument backs its PrintPage event. A second
            // subscription from the repeated init would add a second invocation, drawing each page
            // twice.
            FieldInfo handler = typeof(PrintDocument).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).First(f => f.FieldType == typeof(PrintPageEventHandler));
            Assert.Single(((Delegate)handler.GetValue(Printer.printDoc)).GetInvocationList());
        }
    }
}

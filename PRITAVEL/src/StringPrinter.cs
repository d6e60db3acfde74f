using System.Collections.Generic;
using System.Drawing;

namespace PRITAVEL
{
    /// <summary>
    /// Draws receipt lines for Printer in the receipt font, one under the other. The running y
    /// starts again at the top with the first line of each page.
    /// </summary>
    static class StringPrinter
    {
        private static float y;

        public static void Print(Graphics g, List<InvoiceLine> lines)
        {
            SystemS.first_string_printed = false;
            foreach (InvoiceLine line in lines)
                Print(g, line.text);
        }

        public static void Print(Graphics g, string line)
        {
            if (!SystemS.first_string_printed)
            {
                y = 0;
                SystemS.first_string_printed = true;
            }
            using (Font font = new Font(PrinterS.Ins.fontFamily, SettingsS.Ins.printerFontSize * SystemS.Ins.zoom))
            {
                g.DrawString(line, font, Brushes.Black, 0, y);
                y += font.GetHeight(g);
            }
        }

        /// <returns>The texts of the lines, as printed</returns>
        public static List<string> Print(List<InvoiceLine> lines)
        {
            return lines.ConvertAll(line => line.text);
        }
    }
}

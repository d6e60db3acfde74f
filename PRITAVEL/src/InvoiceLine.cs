namespace PRITAVEL
{
    /// <summary>
    /// One receipt line for Printer; the first line's dpi_to_use sets the print resolution.
    /// </summary>
    public class InvoiceLine
    {
        public string text;
        public int dpi_to_use = 203;

        public InvoiceLine(string text)
        {
            this.text = text;
        }
    }
}

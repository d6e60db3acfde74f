/*
 * Holds one row with two strings and two floats, plus a value comparison.
 */
namespace PRITAVEL.Data
{
    class CSVTwo
    {
        public string gtin = "";
        public string naziv = "";
        public float kolicina;
        public float prod_cena;

        /// <summary>
        /// Rows are equal when gtin, naziv and prod_cena match exactly, and kolicina is ignored.
        /// </summary>
        public bool equals(CSVTwo o)
        {
            if (this.gtin.Equals(o.gtin))
                if (this.naziv.Equals(o.naziv))
                    if (this.prod_cena == o.prod_cena)
                        return true;
            return false;
        }
    }

}

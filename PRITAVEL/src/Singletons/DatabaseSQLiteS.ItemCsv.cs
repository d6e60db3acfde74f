/*
 * Exports the sale items of invoices whose date lies in a range as comma-separated text, one line
 * per item, for a chosen invoice type and transaction type. GetTip turns the two integer codes
 * into the type strings the query filters on. Result rows that CSVTwo.equals matches with an
 * earlier row are merged by summing their quantities, and the merged list is then written out in
 * order of first appearance.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using PRITAVEL.Data;
using System.Text;
using System.Globalization;

namespace PRITAVEL.Singletons
{
    partial class DatabaseSQLiteS
    {
        static readonly object slock = new object();
        private static DatabaseSQLiteS instance = null;

        public string GetCSVTwo(int tipRacuna, int tipTransakcije, string odDatuma, string doDatuma)
        {
            string ceoUpit = "";

            // The type strings are spliced into the query text, and GetTip only ever yields its
            // fixed words.
            GetTip(tipRacuna, tipTransakcije, out string vrstaRacuna, out string vrstaTransakcije);

            if(tipTransakcije != 9)
            {
                // As in GetCSVOne, the transaction type is filtered unless tipTransakcije is 9,
                // which exports every transaction type.
                ceoUpit = "SELECT s.gtin, s.naziv_robe, s.izlaz/s.prod_cena as kolicina, s.prod_cena FROM racun_z z INNER JOIN racun_s s on z.pfr_broj_racuna = s.pfr_broj_racuna WHERE z.pfr_vrsta_racuna = '" + vrstaRacuna + "' and z.pfr_vrsta_transakcije = '" + vrstaTransakcije + "' and z.pfr_datum >= @odDatuma and z.pfr_datum <= @doDatuma;";
            }
            else
            {
                ceoUpit = "SELECT s.gtin, s.naziv_robe, s.izlaz/s.prod_cena as kolicina, s.prod_cena FROM racun_z z INNER JOIN racun_s s on z.pfr_broj_racuna = s.pfr_broj_racuna WHERE z.pfr_vrsta_racuna = '" + vrstaRacuna + "' and z.pfr_datum >= @odDatuma and z.pfr_datum <= @doDatuma;";
            }

            SQLiteCommand cmd = new SQLiteCommand(ceoUpit, sqlite_conn);
            // Both date bounds are inclusive, since the query uses >= and <=.
            cmd.Parameters.AddWithValue("@odDatuma", odDatuma);
            cmd.Parameters.AddWithValue("@doDatuma", doDatuma);
            SQLiteDataReader rdr = cmd.ExecuteReader();

            List<CSVTwo> perItems = new List<CSVTwo>();

            while(rdr.Read())
            {
                CSVTwo temp = new CSVTwo();

                temp.gtin = rdr.GetString(0);
                temp.naziv = rdr.GetString(1);
                // Column 2 is quantity derived as izlaz divided by prod_cena, so izlaz 300 at
                // prod_cena 150 gives 2.
                temp.kolicina = rdr.GetFloat(2);
                temp.prod_cena = rdr.GetFloat(3);

                CSVTwo current = null;

                // This is a linear search, so merging costs quadratic time in the row count. Only
                // kolicina is summed: rows of 2 and 3 become one row of 5 that keeps the first
                // row's gtin, name and price.
                for (int j = 0; j < perItems.Count; j++)
                {
                    if(perItems[j].equals(temp))
                    {
                        current = perItems[j];
                        break;
                    }
                }

                if(current != null)
                {
                    current.kolicina += temp.kolicina;
                }
                else
                {
                    perItems.Add(temp);
                }
            }
            // The reader is closed and the command disposed before the text is built.
            rdr.Close();
            cmd.Dispose();

            StringBuilder sb = new StringBuilder();

            for(int i=0; i < perItems.Count; i++)
            {
                var current = perItems[i];
                // Numbers are written with a decimal point and a name holding the separator is
                // quoted, so the columns stay apart under any culture.
                string naziv = current.naziv.Contains(",") || current.naziv.Contains("\"") ? "\"" + current.naziv.Replace("\"", "\"\"") + "\"" : current.naziv;
                // Fields are joined by a comma and a space; an empty result returns an empty
                // string.
                sb.AppendLine(current.gtin + ", " + naziv + ", " + current.kolicina.ToString(CultureInfo.InvariantCulture) + ", " + current.prod_cena.ToString(CultureInfo.InvariantCulture)); 
            }

            return sb.ToString();               
        }

        /// <summary>
        /// Codes outside the handled values keep the defaults NORMAL and SALE. For example,
        /// tipRacuna 3 with tipTransakcije 1 gives TRAINING and REFUND, and tipTransakcije 9 gives
        /// SALE, which GetCSVTwo then ignores.
        /// </summary>
        private void GetTip(int tipRacuna, int tipTransakcije, out string invoiceType, out string transactionType)
        {
            invoiceType = "NORMAL";
            transactionType = "SALE";

            if(tipRacuna == 0)
            {
                invoiceType = "NORMAL";               
            } else if(tipRacuna == 1)
            {
                invoiceType = "COPY";
            } else if(tipRacuna == 2)
            {
                invoiceType = "PROFORMA";
            } else if(tipRacuna == 3)
            {
                invoiceType = "TRAINING";
            } else if(tipRacuna == 4)
            {
                invoiceType = "ADVANCE";
            }

            if(tipTransakcije == 0)
            {
                transactionType = "SALE";
            } else if(tipTransakcije == 1)
            {
                transactionType = "REFUND";
            }
        }
    }
}

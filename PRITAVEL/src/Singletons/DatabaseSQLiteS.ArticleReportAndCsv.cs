/*
 * Builds text reports from the receipt tables over the shared sqlite_conn connection. One is a
 * fixed-width, 40-column report of articles for one day. The other two are comma-separated
 * summaries over a date range: one totals each tax label and rate, the other totals each payment
 * method and adds deposit and withdrawal totals. Each method drains a reader into local lists or
 * totals and closes it before issuing its next command on the same connection. FR and FF lay out
 * columns and numbers for the day report, while CSVZeroHelper and CSVOneHelper fold rows into
 * running totals keyed by label.
 */
using PRITAVEL.Data;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Text;

namespace PRITAVEL.Singletons
{
    partial class DatabaseSQLiteS
    {
        /// <summary>
        /// Returns a header, one or two lines per distinct article group, and a grand total,
        /// counting only NORMAL and ADVANCE receipts. forDay must match the start of the stored
        /// pfr_datum text, and it must parse with DateTime.Parse or building the header throws.
        /// </summary>
        public string GetIzvestajPoArtiklima(string forDay)
        {
            // artikli, cene, porezi and izlazi are parallel lists, so index t in each describes
            // the same distinct row.
            List<string> artikli = new List<string>();
            List<float> cene = new List<float>();


            var sqlite = sqlite_conn.CreateCommand();

            // DISTINCT collapses identical item rows, such as two sales of the same article at the
            // same price and amount, into one group. The per-group query in the loop picks up
            // every copy again.
            sqlite.CommandText = @"select DISTINCT s.naziv_robe, s.prod_cena, s.poreska_tarifa, s.izlaz from racun_s s INNER join racun_z z on s.pfr_broj_racuna = z.pfr_broj_racuna where (z.pfr_vrsta_racuna = 'NORMAL' or z.pfr_vrsta_racuna = 'ADVANCE') and z.pfr_datum like @dan";
            // The trailing % turns LIKE into a prefix match on the stored date text.
            sqlite.Parameters.AddWithValue("@dan", forDay + "%");
            SQLiteDataReader sqlResult = sqlite.ExecuteReader();

            List<string> porezi = new List<string>();
            List<float> izlazi = new List<float>();

            while (sqlResult.Read())
            {
                porezi.Add(sqlResult.GetString(2));
                izlazi.Add(sqlResult.GetFloat(3));

                artikli.Add(sqlResult.GetString(0));
                cene.Add(sqlResult.GetFloat(1));
            }
            // The reader is closed before the loop runs its own commands on the same connection.
            sqlResult.Close();
            sqlite.Dispose();

            StringBuilder result = new StringBuilder();

            result.AppendLine("==========IZVESTAJ PO ARTIKLIMA=========");

            result.AppendLine(FR("Za dan: ", DateTime.Parse(forDay).ToString("dd.MM.yyyy"), 40));
            result.AppendLine(FR("Vreme izvestaja:", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), 40));

            result.AppendLine("========================================");
            result.AppendLine("NAZIV         Kol.      Cena      PROMET");
            result.AppendLine("----------------------------------------");

           // Grand total over all groups, each group already raised by its calcPorez amount.
           float ukupnoSvega = 0;

            for (int t = 0; t < artikli.Count; t++)
            {
                // Each DISTINCT (name, price, tariff, izlaz) row is re-queried within the same day.
                // The float values are bound as parameters, so they match the stored values exactly
                // under any culture.
                string upit = "select s.poreska_tarifa, s.izlaz, s.prod_cena from racun_s s inner join racun_z z on z.pfr_broj_racuna = s.pfr_broj_racuna where(z.pfr_vrsta_racuna = 'NORMAL' or z.pfr_vrsta_racuna = 'ADVANCE') and naziv_robe = @naziv and prod_cena = @cena and poreska_tarifa = @tarifa and izlaz = @izlaz and z.pfr_datum like @dan;";
                var sqlite2 = new SQLiteCommand(upit, sqlite_conn);
                sqlite2.Parameters.AddWithValue("@naziv", artikli[t]);
                sqlite2.Parameters.AddWithValue("@tarifa", porezi[t]);
                sqlite2.Parameters.AddWithValue("@cena", cene[t]);
                sqlite2.Parameters.AddWithValue("@izlaz", izlazi[t]);
                sqlite2.Parameters.AddWithValue("@dan", forDay + "%");
                SQLiteDataReader sqlResult2 = sqlite2.ExecuteReader();

                // The printed name is the article name followed by its tax labels in parentheses,
                // e.g. "Item(A,E)".
                string naziv = artikli[t] + "(";
                
                    float ukupno = 0, kolicinaUK = 0;

                    // Holds the unique tax-label characters seen across the group's rows, in the
                    // order they first appear.
                    List<string> poreziPoArtiklu = new List<string>();
                    
                    while (sqlResult2.Read())
                    {
                        var tarife = sqlResult2.GetString(0);
                        var izlaz = sqlResult2.GetFloat(1);
                        var cena = sqlResult2.GetFloat(2);

                        // Each character of poreska_tarifa is a separate label, so a value like
                        // "AE" adds "A" and "E".
                        for (int i = 0; i < tarife.Length; i++)
                        {
                            var p = tarife[i];

                            if (!poreziPoArtiklu.Contains(p.ToString()))
                                poreziPoArtiklu.Add(p.ToString());
                        }

                        ukupno += izlaz;
                        // Dividing izlaz by the unit price gives the row's quantity. For example,
                        // two rows with izlaz 200 at price 100 give ukupno 400 and kolicinaUK 4.
                        kolicinaUK += izlaz / cena;
                    }
                    sqlResult2.Close();
                    sqlite2.Dispose();

                    for (int p = 0; p < poreziPoArtiklu.Count; p++)
                    {
                        naziv += poreziPoArtiklu[p];

                        if (p < (poreziPoArtiklu.Count - 1))
                            naziv += ",";
                    }

                    naziv += ")";

                    // Before the group's total enters the grand total, it is raised by whatever
                    // calcPorez returns for the group's sum, quantity and labels.
                    ukupno += TaxRatesS.Ins.calcPorez(ukupno, kolicinaUK, poreziPoArtiklu);
                    ukupnoSvega += ukupno;

                // A name longer than 14 characters would run into the quantity column, which ends
                // at 18. It therefore goes on its own lines, and the numbers follow on a line
                // indented by 14 spaces.
                if (naziv.Length > 14)
                {
                    // Splits the name into 40-character chunks. A 95-character name prints chunks
                    // of 40 and 40 here, and the remaining 15 after the loop. Inside the loop the
                    // length is always over 40, so each chunk is exactly 40 characters.
                    while (naziv.Length > 40)
                    {
                        result.AppendLine(FR(naziv.Substring(0, naziv.Length >= 40 ? 40 : naziv.Length), "", 40));
                        naziv = naziv.Substring(40, naziv.Length - 40);
                    }

                    if (naziv.Length > 0)
                        result.AppendLine(FR(naziv, "", 40));

                    // The nested FR calls right-align quantity to column 18, unit price to 28 and
                    // total to 40. Alignment holds only while each inner part fits its width;
                    // otherwise the text simply runs on.
                    result.AppendLine(FR(FR(FR("              ", FF(kolicinaUK), 18), FF(cene[t]), 28), FF(ukupno), 40));
                }
                else
                    result.AppendLine(FR(FR(FR(naziv, FF(kolicinaUK), 18), FF(cene[t]), 28), FF(ukupno), 40));
            }
            result.AppendLine("----------------------------------------");
            result.AppendLine(FR("Ukupno:", FF(ukupnoSvega), 40));
            result.AppendLine("========================================");

            result.AppendLine("=============KRAJ IZVESTAJA=============");

            return result.ToString();
        }
        /// <summary>
        /// Joins left and right with enough spaces that the result is l characters long. For
        /// example, 7 characters on the left and 8 on the right with l 40 give 25 spaces. If both
        /// parts together exceed l, razmak is zero or negative, so they are joined with no space
        /// and the result is longer than l.
        /// </summary>
        private string FR(string left, string right, int l = 40)
        {
            int razmak = l - (left.Length + right.Length);
            StringBuilder sb = new StringBuilder();

            sb.Append(left);

            // The loop body is empty, and each pass appends one space in the increment clause.
            for (int i = 0; i < razmak; i++, sb.Append(" ")) ;

            sb.Append(right);

            return sb.ToString();
        }
        /// <summary>
        /// Two decimals, at least one integer digit and digit grouping, with the separators taken
        /// from numberFormat.
        /// </summary>
        public string FF(float f)
        {
            return f.ToString("###,0.00", numberFormat);
        }

        /// <summary>
        /// Same as FF but with at least two integer digits, so 5 prints as "05" followed by the
        /// decimal separator and "00".
        /// </summary>
        public string FP(float f)
        {
            return f.ToString("###,00.00", numberFormat);
        }

        /// <summary>
        /// Returns one "label, rate, gross, tax" line per tax label and rate pair, in the order
        /// each pair first appears, with invariant-culture numbers. The date range includes both
        /// ends.
        /// </summary>
        public string GetCSVZero(int tipRacuna, int tipTransakcije, string odDatuma, string doDatuma)
        {
            string sql = "";

            // As in GetCSVOne, code 9 drops the transaction-type filter.
            GetTip(tipRacuna, tipTransakcije, out string vrstaRacuna, out string vrstaTransakcije);
            if (tipTransakcije == 9)
            {
                // ifnull makes an absent second or third tax slot read as an empty label with zero
                // amounts, and CSVZeroHelper skips empty labels.
                sql = "SELECT s.izlaz, z.porez_tarifa_1, z.porez_iznos_1, z.porez_stopa_1, ifnull(z.porez_tarifa_2, ''), ifnull(z.porez_iznos_2, 0), ifnull(z.porez_stopa_2, 0), ifnull(z.porez_tarifa_3, ''), ifnull(z.porez_iznos_3, 0), ifnull(z.porez_stopa_3,0), s.poreska_tarifa, z.pfr_broj_racuna FROM racun_z z INNER JOIN racun_s s on z.pfr_broj_racuna = s.pfr_broj_racuna WHERE z.pfr_vrsta_racuna = @vrstaRacuna and z.pfr_datum >= @odDatuma and z.pfr_datum <= @doDatuma;";

            }
            else
            {
                sql = "SELECT s.izlaz, z.porez_tarifa_1, z.porez_iznos_1, z.porez_stopa_1, ifnull(z.porez_tarifa_2, ''), ifnull(z.porez_iznos_2, 0), ifnull(z.porez_stopa_2, 0), ifnull(z.porez_tarifa_3, ''), ifnull(z.porez_iznos_3, 0), ifnull(z.porez_stopa_3,0), s.poreska_tarifa, z.pfr_broj_racuna FROM racun_z z INNER JOIN racun_s s on z.pfr_broj_racuna = s.pfr_broj_racuna WHERE z.pfr_vrsta_racuna = @vrstaRacuna and z.pfr_vrsta_transakcije = @vrstaTransakcije and z.pfr_datum >= @odDatuma and z.pfr_datum <= @doDatuma;";
            }

            var cmd = new SQLiteCommand(sql, sqlite_conn);
            cmd.Parameters.AddWithValue("@vrstaRacuna", vrstaRacuna);
            // The transaction-type parameter is bound only when the query has that placeholder.
            if (tipTransakcije != 9)
                cmd.Parameters.AddWithValue("@vrstaTransakcije", vrstaTransakcije);
            cmd.Parameters.AddWithValue("@odDatuma", odDatuma);
            cmd.Parameters.AddWithValue("@doDatuma", doDatuma);
            var sqlite = cmd.ExecuteReader();

            List<CSVPorez> porezi = new List<CSVPorez>();
            StringBuilder sb = new StringBuilder();
            HashSet<string> racuni = new HashSet<string>();

            while (sqlite.Read())
            {
                var izlaz = sqlite.GetFloat(0);

                string t1 = sqlite.GetString(1);
                float i1 = sqlite.GetFloat(2);
                float s1 = sqlite.GetFloat(3);

                string t2 = sqlite.GetString(4);
                float i2 = sqlite.GetFloat(5);
                float s2 = sqlite.GetFloat(6);

                string t3 = sqlite.GetString(7);
                float i3 = sqlite.GetFloat(8);
                float s3 = sqlite.GetFloat(9);

                // A row is one item: the receipt's tax counts on its first row only, and the item's
                // izlaz goes to the rates whose label the item carries.
                string oznake = sqlite.GetString(10);
                // HashSet.Add returns true only for a receipt number not seen before. For a
                // receipt with three items, rows two and three therefore pass 0 as the tax amount.
                bool prviRed = racuni.Add(sqlite.GetString(11));
                CSVZeroHelper(porezi, t1, prviRed ? i1 : 0, s1, oznake.Contains(t1) ? izlaz : 0);
                CSVZeroHelper(porezi, t2, prviRed ? i2 : 0, s2, oznake.Contains(t2) ? izlaz : 0);
                // An empty t2 or t3 makes Contains return true, but CSVZeroHelper returns before
                // using the amount.
                CSVZeroHelper(porezi, t3, prviRed ? i3 : 0, s3, oznake.Contains(t3) ? izlaz : 0);
            }
            sqlite.Close();
            cmd.Dispose();

            for (int i = 0; i < porezi.Count; i++)
            {
                var p = porezi[i];

                // Entries are written in insertion order, one line each.
                sb.AppendLine(p.oznaka + ", " + p.stopa.ToString(CultureInfo.InvariantCulture) + ", " + p.bruto.ToString(CultureInfo.InvariantCulture) + ", " + p.porez.ToString(CultureInfo.InvariantCulture));
            }


            return sb.ToString();
        }

        /// <summary>
        /// Folds one tax slot into the list, keyed by both label and rate, so the same label at a
        /// different rate becomes a separate entry. Rates are compared with exact float equality,
        /// and an empty label is ignored.
        /// </summary>
        private void CSVZeroHelper(List<CSVPorez> list, string tarifa, float iznos, float stopa, float totalAmount)
        {
            if (tarifa.Length == 0)
                return;

            CSVPorez csv = null;

            // Entries are added only when no match exists, so at most one entry matches and the
            // loop needs no break.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].oznaka.Equals(tarifa))
                {
                    if (list[i].stopa != stopa)
                        continue;

                    csv = list[i];
                }
            }

            if (csv == null)
            {
                csv = new CSVPorez();
                csv.oznaka = tarifa;
                csv.porez = iznos;
                csv.stopa = stopa;
                // Here bruto is the items' izlaz, which already includes the tax.
                csv.bruto = totalAmount;

                list.Add(csv);
            }
            else
            {
                csv.porez += iznos;
                csv.bruto += totalAmount;
            }
        }

        /// <summary>
        /// Returns an "uplate" line and an "isplate" line, then one line for each payment method
        /// with a non-zero total, in the order each method first had a non-zero amount.
        /// </summary>
        public string GetCSVOne(int tipRacuna, int tipTransakcije, string odDatuma, string doDatuma)
        {
            GetTip(tipRacuna, tipTransakcije, out string vrstaRacuna, out string vrstaTransakcije);


            // One row a receipt, so each receipt's payment amounts count once.
            string sql = "SELECT z.uplata_cek, z.uplata_kes, z.uplata_kartica, z.uplata_mobilni_novac, z.uplata_ostalo, z.uplata_vaucer, z.uplata_virman  FROM racun_z z WHERE z.pfr_vrsta_racuna = @vrstaRacuna and z.pfr_vrsta_transakcije = @vrstaTransakcije and z.pfr_datum >= @odDatuma and z.pfr_datum <= @doDatuma;";

            // Code 9 drops the transaction-type filter, as in GetCSVZero.
            if (tipTransakcije == 9)
                sql = "SELECT z.uplata_cek, z.uplata_kes, z.uplata_kartica, z.uplata_mobilni_novac, z.uplata_ostalo, z.uplata_vaucer, z.uplata_virman  FROM racun_z z WHERE z.pfr_vrsta_racuna = @vrstaRacuna and z.pfr_datum >= @odDatuma and z.pfr_datum <= @doDatuma;";


            var cmd = new SQLiteCommand(sql, sqlite_conn);
            cmd.Parameters.AddWithValue("@vrstaRacuna", vrstaRacuna);
            if (tipTransakcije != 9)
                cmd.Parameters.AddWithValue("@vrstaTransakcije", vrstaTransakcije);
            cmd.Parameters.AddWithValue("@odDatuma", odDatuma);
            cmd.Parameters.AddWithValue("@doDatuma", doDatuma);
            var sqlite = cmd.ExecuteReader();

            List<CSVOne> csv = new List<CSVOne>();

            StringBuilder sb = new StringBuilder();

            while (sqlite.Read())
            {
                float cek = sqlite.GetFloat(0);
                float kes = sqlite.GetFloat(1);
                float kartica = sqlite.GetFloat(2);
                float mobilni = sqlite.GetFloat(3);
                float ostalo = sqlite.GetFloat(4);
                float vaucer = sqlite.GetFloat(5);
                float virman = sqlite.GetFloat(6);

                // These fixed strings key the totals and appear as-is in the output.
                CSVOneHelper(csv, "Ček", cek);
                CSVOneHelper(csv, "Keš", kes);
                CSVOneHelper(csv, "Kartica", kartica);
                CSVOneHelper(csv, "Mobilni novac", mobilni);
                CSVOneHelper(csv, "Ostalo", ostalo);
                CSVOneHelper(csv, "Vaučer", vaucer);
                CSVOneHelper(csv, "Virman", virman);
            }
            sqlite.Close();
            cmd.Dispose();

            // Deposit and withdrawal totals take the rows of uplata_isplata within the date range.
            sql = "select uplata, isplata from uplata_isplata where datum_i_vreme >= @odDatuma and datum_i_vreme <= @doDatuma;";
            // Unlike the receipt query, this one ignores tipRacuna and tipTransakcije.
            cmd = new SQLiteCommand(sql, sqlite_conn);
            cmd.Parameters.AddWithValue("@odDatuma", odDatuma);
            cmd.Parameters.AddWithValue("@doDatuma", doDatuma);
            sqlite = cmd.ExecuteReader();

            float uplate = 0, isplate = 0;

            while (sqlite.Read())
            {
                uplate += sqlite.GetFloat(0);
                isplate += sqlite.GetFloat(1);
            }
            sqlite.Close();
            cmd.Dispose();

            sb.AppendLine("uplate: " + uplate.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("isplate: " + isplate.ToString(CultureInfo.InvariantCulture));

            for (int i = 0; i < csv.Count; i++)
            {
                sb.AppendLine(csv[i].oznaka + ", " + csv[i].iznos.ToString(CultureInfo.InvariantCulture));
            }

            return sb.ToString();

        }

        /// <summary>
        /// Adds an amount to the entry with the given label, creating the entry on first use. Zero
        /// amounts are skipped, so a method unused in the range never appears, while negative
        /// non-zero amounts are added.
        /// </summary>
        private void CSVOneHelper(List<CSVOne> list, string oznaka, float iznos)
        {
            if (iznos == 0)
                return;

            CSVOne csv = null;

            for (int i = 0; i < list.Count; i++)
            {
                // Labels are unique because entries are added only when absent, so at most one
                // entry matches.
                if (list[i].oznaka.Equals(oznaka))
                {
                    csv = list[i];
                }
            }

            if (csv == null)
            {
                csv = new CSVOne();
                csv.oznaka = oznaka;
                csv.iznos = iznos;

                list.Add(csv);
            }
            else
            {
                csv.iznos += iznos;
            }
        }
    }
}

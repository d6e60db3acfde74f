/*
 * Builds fixed-width text reports of receipt turnover from the racun_z header table and the
 * racun_s item table over the shared sqlite_conn connection. GetPresekStanjaDnevniIzvestajForPrint
 * reads the matching receipt headers once and keeps payment, per-tariff tax and per-cashier totals
 * in memory. It then reads item izlaz values for the same receipts, checks them against the
 * payments and lays out the sections. GetPorezFromListByTarifa is its tariff lookup.
 * GetIzvestajPoKasirima lists the cashiers from kasir and runs one payments query per cashier for
 * the day.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace PRITAVEL.Singletons
{
    partial class DatabaseSQLiteS
    {
        /// <summary>
        /// forDay is matched as a text prefix of pfr_datum and later passed to DateTime.Parse, so
        /// in day mode it must be a date in the same leading layout as pfr_datum. The method
        /// returns either the report text or "ERROR".
        /// </summary>
        public String GetPresekStanjaDnevniIzvestajForPrint(String forDay)
        {
            // Set only when forDay is empty; it picks the LIKE pattern and every mode-specific
            // heading further down.
            bool now = false;
            // An empty forDay switches to cut-off mode, taking the time of poslednjiPresek as the
            // lower bound and the cut-off headings below.
            if(forDay.Length == 0)
            {
                // The yyyy-MM-dd HH:mm:ss layout sorts as text in time order, so the >= filter
                // follows time only while pfr_datum is stored in the same layout.
                forDay = poslednjiPresek.ToString("yyyy-MM-dd HH:mm:ss");
                now = true;
            }
            SQLiteDataReader sqlite_reader;
            StringBuilder sb = new StringBuilder();
            // Only NORMAL and ADVANCE receipts are counted. The date filter is a string comparison
            // on pfr_datum: after the cut-off time, or within the day forDay.
            SQLiteCommand racuniCmd = new SQLiteCommand("SELECT pfr_vrsta_racuna, pfr_vrsta_transakcije, kasir, porez_tarifa_1, porez_stopa_1, porez_iznos_1, porez_tarifa_2, porez_stopa_2, porez_iznos_2, porez_tarifa_3, porez_stopa_3, porez_iznos_3, uplata_kes, uplata_cek, uplata_kartica, uplata_virman, uplata_vaucer, uplata_mobilni_novac, uplata_ostalo, avans_uplata, avans_porez from racun_z r where (pfr_vrsta_racuna = 'NORMAL' or pfr_vrsta_racuna = 'ADVANCE') and r.pfr_datum >= @forDay and r.pfr_datum like @dan", sqlite_conn);
            racuniCmd.Parameters.AddWithValue("@forDay", forDay);
            // In cut-off mode the pattern "%" matches every non-null date, which leaves >= as the
            // only bound. In day mode the pattern forDay% keeps just that day's rows.
            racuniCmd.Parameters.AddWithValue("@dan", now ? "%" : forDay + "%");
            // Columns are read by position: 2 is the cashier, 3 to 11 are three tariff/rate/tax
            // triples and 12 to 18 are the seven payment types.
            sqlite_reader = racuniCmd.ExecuteReader();
            float ukupno = 0f;
            float ukupanPorez = 0f;
            float gotovina = 0f;
            float cek = 0f;
            float platnaKartica = 0f;
            float virman = 0f;
            float vaucer = 0f;
            float mobilniNovac = 0f;
            float ostalo = 0f;
            // Both lists grow in the order in which tariffs and cashiers first appear, and the
            // report prints them in that order.
            List<Porez> prometPoTarifama = new List<Porez>();
            List<Kasir> promet_po_kasirima = new List<Kasir>();
            while (sqlite_reader.Read())
            {
                // Each receipt carries up to three tax slots. A slot with an empty tariff label is
                // skipped when tariffs are grouped below.
                String t1 = sqlite_reader.GetString(3);
                float p1 = sqlite_reader.GetFloat(4);
                float iznosP1 = sqlite_reader.GetFloat(5);


                String t2 = sqlite_reader.GetString(6);
                float p2 = sqlite_reader.GetFloat(7);
                float iznosP2 = sqlite_reader.GetFloat(8);

                String t3 = sqlite_reader.GetString(9);
                float p3 = sqlite_reader.GetFloat(10);
                float iznosP3 = sqlite_reader.GetFloat(11);

                String kasir = sqlite_reader.GetString(2);

                // Receipt total from its seven payment columns; for example, cash 100 and card 50
                // give uk = 150.
                float uk = sqlite_reader.GetFloat(12) + sqlite_reader.GetFloat(13) + sqlite_reader.GetFloat(14) + sqlite_reader.GetFloat(15) + sqlite_reader.GetFloat(16) + sqlite_reader.GetFloat(17) + sqlite_reader.GetFloat(18);
                // Adds all three slots, including any with an empty label, so ukupanPorez can
                // exceed the sum of the tariff rows.
                float porezRacuna = iznosP1 + iznosP2 + iznosP3;

                gotovina += sqlite_reader.GetFloat(12);
                cek += sqlite_reader.GetFloat(13);
                platnaKartica += sqlite_reader.GetFloat(14);
                virman += sqlite_reader.GetFloat(15);
                vaucer += sqlite_reader.GetFloat(16);
                mobilniNovac += sqlite_reader.GetFloat(17);
                ostalo += sqlite_reader.GetFloat(18);

                ukupanPorez += porezRacuna;

                // Linear search by cashier name. If no name matches, br ends equal to Count: with
                // [A, B] and cashier C, br reaches 2 and C is appended.
                int br = 0;
                while (br < promet_po_kasirima.Count)
                {
                    if (promet_po_kasirima[br].ime.Equals(kasir))
                    {
                        // Cashier turnover is the payments, which already include the tax.
                        promet_po_kasirima[br].promet += uk;
                        break;
                    }
                    br++;
                }
                if (br >= promet_po_kasirima.Count)
                   promet_po_kasirima.Add(new Kasir(kasir, uk));
                // The first receipt with a tariff creates its entry with that receipt's rate;
                // later receipts only add their tax. Tax of 20 and then 10 under one tariff gives
                // promet 30.
                if (t1.Length > 0)
                {
                    Porez porez1;
                    if ((porez1 = GetPorezFromListByTarifa(prometPoTarifama, t1)) == null)
                        prometPoTarifama.Add(new Porez(t1, p1, iznosP1));
                    else
                        porez1.promet += iznosP1;
                }

                if (t2.Length > 0)
                {
                    Porez porez2;
                    if ((porez2 = GetPorezFromListByTarifa(prometPoTarifama, t2)) == null)
                        prometPoTarifama.Add(new Porez(t2, p2, iznosP2));
                    else
                        porez2.promet += iznosP2;
                }

                if (t3.Length > 0)
                {
                    Porez porez3;
                    if ((porez3 = GetPorezFromListByTarifa(prometPoTarifama, t3)) == null)
                        prometPoTarifama.Add(new Porez(t3, p3, iznosP3));
                    else
                        porez3.promet += iznosP3;
                }
            }
            // Equal to the sum of every receipt's uk, because the seven running totals take the
            // same columns.
            ukupno = gotovina + cek + platnaKartica + virman + vaucer + mobilniNovac + ostalo;
            // The reader must be closed before the command runs again. @forDay and @dan stay
            // bound, so the second query uses the same filter.
            sqlite_reader.Close();
            // The items' izlaz (with tax) of the same receipts, by the same conditions.
            racuniCmd.CommandText = "select s.izlaz from racun_s s\r\n                inner join racun_z r on s.pfr_broj_racuna = r.pfr_broj_racuna\r\n                where (r.pfr_vrsta_racuna = 'NORMAL' or r.pfr_vrsta_racuna = 'ADVANCE') and r.pfr_datum >= @forDay and r.pfr_datum like @dan; ";
            sqlite_reader = racuniCmd.ExecuteReader();
            // One value per item row, so a receipt with several items adds several values.
            float ukupnoBezPoreza = 0f;
            while (sqlite_reader.Read())
            {
                ukupnoBezPoreza += sqlite_reader.GetFloat(0);
            }
            sqlite_reader.Close();
            racuniCmd.Dispose();
            // Stops when payments fall short of the items, e.g. payments 150 and items 160 give
            // -10. The negated comparison also sends a NaN difference to "ERROR"; equal totals
            // pass.
            if (!(ukupno - ukupnoBezPoreza >= 0f))
                return "ERROR";
            if (now)
                sb.AppendLine("==============PRESEK STANJA=============");
            else
                sb.AppendLine("=============DNEVNI IZVESTAJ============");
            sb.AppendLine(FR("Vreme izvestaja:", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), 40));
            if (now)
                sb.AppendLine(FR("Vreme preseka: ", poslednjiPresek.ToString("dd.MM.yyyy HH:mm:ss"), 40));
            else
                sb.AppendLine(FR("Za dan: ", DateTime.Parse(forDay).ToString("dd.MM.yyyy"), 40));
            sb.AppendLine("========================================");
            // Headline turnover is the items' izlaz, which includes the tax, not the payment
            // total; the turnover without tax takes the tax off.
            sb.AppendLine(FR("Ukupan promet: ", FF(ukupnoBezPoreza), 40));
            sb.AppendLine(FR("Ukupan porez: ", FF(ukupanPorez), 40));
            sb.AppendLine(FR("Uk. promet bez poreza: ", FF(ukupnoBezPoreza - ukupanPorez), 40));
            // Written only in cut-off mode, as a label with no value.
            if (now)
                sb.AppendLine("Stanje blagajne: ");
            sb.AppendLine("");
            sb.AppendLine("=========IZNOS POREZA PO STOPAMA========");
            sb.AppendLine("POREZ          STOPA              PROMET");
            sb.AppendLine("----------------------------------------");
            // Adds up the tax of the printed tariff rows only, so tax held in unlabelled slots is
            // missing from this Ukupno.
            float ukupnaCena = 0f;
            int br2 = 0;
            while(br2 < prometPoTarifama.Count)
            {
                Porez porez = prometPoTarifama[br2];
                sb.AppendLine(FR(FR(porez.name_label, FP(porez.stopa) + "%", 21), FF(porez.promet), 40));
                ukupnaCena += porez.promet;
                br2++;
            };
            sb.AppendLine("----------------------------------------");
            sb.AppendLine(FR("Ukupno: ", FF(ukupnaCena), 40));
            sb.AppendLine("========================================");
            sb.AppendLine("");
            sb.AppendLine("===========PROMET PO KASIRIMA===========");
            sb.AppendLine("KASIR                             PROMET");
            sb.AppendLine("----------------------------------------");
            br2 = 0;
            while(br2 < promet_po_kasirima.Count)
            {
                sb.AppendLine(FR(promet_po_kasirima[br2].ime, FF(promet_po_kasirima[br2].promet), 40));
                br2++;
            }
            sb.AppendLine("----------------------------------------");
            // Matches the sum of the cashier rows above: the payments.
            sb.AppendLine(FR("Ukupno: ", FF(ukupno), 40));
            sb.AppendLine("========================================");
            sb.AppendLine("");
            sb.AppendLine("=======PROMET PO VRSTAMA PLACANJA=======");
            sb.AppendLine("VRSTA PLACANJA                    PROMET");
            sb.AppendLine("----------------------------------------");
            // Payment types with a zero or negative total get no row, but they are still counted
            // in the Ukupno below.
            if (gotovina > 0)
                sb.AppendLine(FR("Gotovina: ", FF(gotovina), 40));
            if (cek > 0)
                sb.AppendLine(FR("Cek: ", FF(cek), 40));
            if (platnaKartica > 0)
                sb.AppendLine(FR("Platna kartica: ", FF(platnaKartica), 40));
            if (virman > 0)
                sb.AppendLine(FR("Virman: ", FF(virman), 40));
            if (vaucer > 0)
                sb.AppendLine(FR("Vaucer: ", FF(vaucer), 40));
            if (mobilniNovac > 0)
                sb.AppendLine(FR("Mobilni novac: ", FF(mobilniNovac), 40));
            if (ostalo > 0)
                sb.AppendLine(FR("Ostalo: ", FF(ostalo), 40));
            sb.AppendLine(FR("Ukupno: ", FF(ukupno), 40));
            sb.AppendLine("========================================");
            sb.AppendLine("=============KRAJ IZVESTAJA=============");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the first entry whose label equals tarifa under ordinal, case-sensitive
        /// comparison, or null. The caller treats null as a new tariff to add.
        /// </summary>
        private Porez GetPorezFromListByTarifa(List<Porez> list, String tarifa)
        {
            int br = 0;
            while(br < list.Count) {
                if (list[br].name_label.Equals(tarifa))
                    return list[br];
                br++;
            }
            return null;
        }
        /// <summary>
        /// Only names in the kasir table are reported, each with its own row even when it is 0.
        /// Receipts with a cashier name missing from that table are not counted, so this total can
        /// differ from the daily report. The day filter is the LIKE prefix alone.
        /// </summary>
        public String GetIzvestajPoKasirima(String forDay)
        {
            List<String> kasiri = new List<String>();
            SQLiteDataReader sqlite_reader;
            // All names are read and the reader is closed before the per-cashier queries, so only
            // one reader is open on the connection at a time.
            sqlite_reader = new SQLiteCommand("select ime from kasir;", sqlite_conn).ExecuteReader();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("==========IZVESTAJ PO KASIRIMA==========");
            sb.AppendLine(FR("Vreme izvestaja:", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), 40));
            // forDay must parse as a date here and also work as a pfr_datum prefix in the queries
            // below.
            sb.AppendLine(FR("Za dan: ", DateTime.Parse(forDay).ToString("dd.MM.yyyy"), 40));
            sb.AppendLine("========================================");
            sb.AppendLine("KASIR                             PROMET");
            sb.AppendLine("----------------------------------------");
            while (sqlite_reader.Read())
            {
                kasiri.Add(sqlite_reader.GetString(0));
            }
            sqlite_reader.Close();
            float ukupno = 0f;
            int br = 0;
            while(br < kasiri.Count)
            {
                // One query per cashier: n cashiers make n + 1 queries in all.
                SQLiteCommand cmd = new SQLiteCommand("select uplata_kes, uplata_cek, uplata_kartica, uplata_virman, uplata_vaucer, uplata_mobilni_novac, uplata_ostalo" +
                    " from racun_z where (pfr_vrsta_racuna = 'NORMAL' or pfr_vrsta_racuna = 'ADVANCE') and kasir = @kasir and pfr_datum like @datum ;", sqlite_conn);
                cmd.Parameters.AddWithValue("@kasir", kasiri[br]);
                // Any % or _ inside forDay would act as a LIKE wildcard.
                cmd.Parameters.AddWithValue("@datum", forDay + "%");
                sqlite_reader = cmd.ExecuteReader();
                float uplata = 0;
                while (sqlite_reader.Read())
                {
                    uplata += sqlite_reader.GetFloat(0);
                    uplata += sqlite_reader.GetFloat(1);
                    uplata += sqlite_reader.GetFloat(2);
                    uplata += sqlite_reader.GetFloat(3);
                    uplata += sqlite_reader.GetFloat(4);
                    uplata += sqlite_reader.GetFloat(5);
                    uplata += sqlite_reader.GetFloat(6);
                }
                sqlite_reader.Close();
                cmd.Dispose();
                // Each row is the payments, which include the tax, the same basis as the cashier
                // section of the daily report.
                sb.AppendLine(FR(kasiri[br], FF(uplata), 40));
                // The closing Ukupno is the sum of the rows printed above.
                ukupno += uplata;
                br++;
            }
            sb.AppendLine("----------------------------------------");
            sb.AppendLine(FR("Ukupno:", FF(ukupno), 40));
            sb.AppendLine("========================================");
            return sb.ToString();
        }
    }
}

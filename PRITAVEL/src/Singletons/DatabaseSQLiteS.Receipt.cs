/*
 * Stores the header row of a signed fiscal receipt. Fields of the POS request and of the
 * processor's reply are bound as named parameters of one racun_z insert, tax items fill three
 * slots and payments are summed into seven columns by type, and then the items follow through
 * InsertIntoRacunS. ProcessInvoice calls it under transakcijaLock after signing, and logs any
 * exception thrown here instead of failing.
 */
using System;
using System.Data.SQLite;

namespace PRITAVEL.Singletons
{
    partial class DatabaseSQLiteS
    {
        /// <summary>
        /// Payment types by their fiscal API code 0..6, as names and as the racun_z columns they
        /// are summed into.
        /// </summary>
        private static readonly string[] PAYMENT_TYPES = { "other", "cash", "card", "check", "wiretransfer", "voucher", "mobilemoney" };
        /// <summary>
        /// The two arrays are read with one index, so they must keep the same order and length.
        /// Each column name also builds a parameter name in the binding loop, so it must match the
        /// @..._p names in the SQL.
        /// </summary>
        private static readonly string[] PAYMENT_COLUMNS = { "uplata_ostalo", "uplata_kes", "uplata_kartica", "uplata_cek", "uplata_virman", "uplata_vaucer", "uplata_mobilni_novac" };

        /// <summary>
        /// Writes the racun_z row of a signed invoice, keyed by the processor's totalCounter, and
        /// then its items through InsertIntoRacunS. pfr_datum is sdcDateTime as
        /// "yyyy-MM-dd HH:mm:ss" because the reports compare it as text; the first three taxItems
        /// fill the tax slots, unused slots get '' and 0 since the reports read them as non-null.
        /// </summary>
        public void InsertRacun(dynamic pos_request, dynamic lpfr_response, string requestId, float advancePaid, float advanceTax)
        {
            // The command runs on the shared sqlite_conn and opens no transaction, so the racun_z
            // row is committed on its own before the items are written.
            SQLiteCommand cmd = new SQLiteCommand(sqlite_conn);
            cmd.CommandText = "insert into racun_z(pfr_broj_racuna, pfr_datum, pfr_vrsta_racuna, pfr_vrsta_transakcije, request_id, kasir, " +
                "pfr_ref_broj_racuna, pfr_ref_datum, kupac, kupac_opciono_polje, " +
                "porez_tarifa_1, porez_stopa_1, porez_iznos_1, porez_tarifa_2, porez_stopa_2, porez_iznos_2, porez_tarifa_3, porez_stopa_3, porez_iznos_3, " +
                "uplata_ostalo, uplata_kes, uplata_kartica, uplata_cek, uplata_virman, uplata_vaucer, uplata_mobilni_novac, avans_uplata, avans_porez) " +
                "values(@pfr_broj_racuna_p, @pfr_datum_p, @pfr_vrsta_racuna_p, @pfr_vrsta_transakcije_p, @request_id_p, @kasir_p, " +
                "@pfr_ref_broj_racuna_p, @pfr_ref_datum_p, @kupac_p, @kupac_opciono_polje_p, " +
                "@porez_tarifa_1_p, @porez_stopa_1_p, @porez_iznos_1_p, @porez_tarifa_2_p, @porez_stopa_2_p, @porez_iznos_2_p, @porez_tarifa_3_p, @porez_stopa_3_p, @porez_iznos_3_p, " +
                "@uplata_ostalo_p, @uplata_kes_p, @uplata_kartica_p, @uplata_cek_p, @uplata_virman_p, @uplata_vaucer_p, @uplata_mobilni_novac_p, @avans_uplata_p, @avans_porez_p);";

            cmd.Parameters.AddWithValue("@pfr_broj_racuna_p", lpfr_response.totalCounter.ToString());
            // ProcessInvoice parses the reply with Json.NET's default date handling, so an ISO
            // sdcDateTime arrives as a DateTime and this cast holds.
            cmd.Parameters.AddWithValue("@pfr_datum_p", ((DateTime)lpfr_response.sdcDateTime).ToString("yyyy-MM-dd HH:mm:ss"));
            cmd.Parameters.AddWithValue("@pfr_vrsta_racuna_p", GetStandardVrstaRacuna(pos_request.invoiceType.ToString()));
            cmd.Parameters.AddWithValue("@pfr_vrsta_transakcije_p", GetStandardVrstaTransakcije(pos_request.transactionType.ToString()));
            cmd.Parameters.AddWithValue("@request_id_p", requestId);
            cmd.Parameters.AddWithValue("@kasir_p", OrEmpty(pos_request.cashier));
            cmd.Parameters.AddWithValue("@pfr_ref_broj_racuna_p", OrEmpty(pos_request.referentDocumentNumber));
            // The request was parsed with DateParseHandling.None, so referentDocumentDT is stored
            // as the text the POS sent.
            cmd.Parameters.AddWithValue("@pfr_ref_datum_p", OrEmpty(pos_request.referentDocumentDT));
            cmd.Parameters.AddWithValue("@kupac_p", OrEmpty(pos_request.buyerId));
            cmd.Parameters.AddWithValue("@kupac_opciono_polje_p", OrEmpty(pos_request.buyerCostCenterId));

            for (int i = 0; i < 3; i++)
            {
                string tarifa = "";
                float stopa = 0f, iznos = 0f;
                // Tax items past the third are not stored in racun_z.
                if (i < lpfr_response.taxItems.Count)
                {
                    tarifa = lpfr_response.taxItems[i].label;
                    stopa = lpfr_response.taxItems[i].rate;
                    iznos = lpfr_response.taxItems[i].amount;
                }
                cmd.Parameters.AddWithValue("@porez_tarifa_" + (i + 1) + "_p", tarifa);
                cmd.Parameters.AddWithValue("@porez_stopa_" + (i + 1) + "_p", stopa);
                cmd.Parameters.AddWithValue("@porez_iznos_" + (i + 1) + "_p", iznos);
            }

            // A payment type arrives as a name ("Cash") or as its code ("1").
            float[] uplate = new float[PAYMENT_COLUMNS.Length];
            for (int i = 0; i < pos_request.payment.Count; i++)
            {
                string tip = pos_request.payment[i].paymentType.ToString().Trim().ToLower();
                int t = Array.IndexOf(PAYMENT_TYPES, tip);
                // A known name maps to its index, and anything else is parsed as the code, so
                // "Cash" and "1" both land in uplata_kes, and two cash payments of 100 and 50 sum
                // to 150. A non-numeric unknown name, or a code outside 0..6, throws, and then no
                // row is written.
                uplate[t >= 0 ? t : int.Parse(tip)] += (float)pos_request.payment[i].amount;
            }
            for (int i = 0; i < PAYMENT_COLUMNS.Length; i++)
                cmd.Parameters.AddWithValue("@" + PAYMENT_COLUMNS[i] + "_p", uplate[i]);

            cmd.Parameters.AddWithValue("@avans_uplata_p", advancePaid);
            cmd.Parameters.AddWithValue("@avans_porez_p", advanceTax);
            // The header goes in first; if it throws, InsertIntoRacunS is not reached and no items
            // are stored.
            cmd.ExecuteNonQuery();

            InsertIntoRacunS(pos_request, lpfr_response);
        }

        private static string OrEmpty(dynamic value)
        {
            // A missing field becomes '', so the text columns are never bound to null.
            return value == null ? "" : value.ToString();
        }
    }
}

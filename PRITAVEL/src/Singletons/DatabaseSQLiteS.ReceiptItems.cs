/*
 * Writes one racun_s row for each item of a POS request, on the shared sqlite_conn. Every row
 * takes its receipt number from the LPFR response's totalCounter, and each item gets its own
 * parameterized insert that is executed and disposed before the next item.
 */
using System.Data.SQLite;

namespace PRITAVEL.Singletons
{
    internal partial class DatabaseSQLiteS
    {
        private void InsertIntoRacunS(dynamic pos_request, dynamic lpfr_response)
        {
            string tax_rate = "";

            for (int i = 0; i < pos_request.items.Count; i++)
            {
                // Reset for each item so labels don't carry over from earlier items; labels "A"
                // and "B" are joined into "AB".
                tax_rate = "";
                for (int j = 0; j < pos_request.items[i].labels.Count; j++)
                    tax_rate += pos_request.items[i].labels[j].ToString();

                SQLiteCommand sqlite_cmd_items = new SQLiteCommand(sqlite_conn);
                sqlite_cmd_items.CommandText = "insert into racun_s(pfr_broj_racuna, gtin, naziv_robe, jed_mere, poreska_tarifa, izlaz, prod_cena) " +
                "values(@pfr_broj_racuna_p, @gtin_p, @naziv_robe_p, @jed_mere_p, @poreska_tarifa_p, @izlaz_p, @prod_cena_p);";

                // Every item row of one call gets the same receipt number.
                sqlite_cmd_items.Parameters.AddWithValue("@pfr_broj_racuna_p", lpfr_response.totalCounter.ToString());

                // A missing gtin is stored as an empty string, not as null.
                if (pos_request.items[i].gtin != null)
                    sqlite_cmd_items.Parameters.AddWithValue("@gtin_p", pos_request.items[i].gtin.ToString());
                else
                    sqlite_cmd_items.Parameters.AddWithValue("@gtin_p", "");

                sqlite_cmd_items.Parameters.AddWithValue("@naziv_robe_p", pos_request.items[i].name.ToString());
                sqlite_cmd_items.Parameters.AddWithValue("@jed_mere_p", "");
                sqlite_cmd_items.Parameters.AddWithValue("@poreska_tarifa_p", tax_rate);
                // float.Parse throws a FormatException if the amount's text isn't a number.
                sqlite_cmd_items.Parameters.AddWithValue("@izlaz_p", float.Parse(pos_request.items[i].totalAmount.ToString()));
                sqlite_cmd_items.Parameters.AddWithValue("@prod_cena_p", float.Parse(pos_request.items[i].unitPrice.ToString()));
                sqlite_cmd_items.ExecuteNonQuery();
                sqlite_cmd_items.Dispose();
            }
        }
    }
}

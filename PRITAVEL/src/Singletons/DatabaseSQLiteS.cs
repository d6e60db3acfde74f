/*
 * Lazily creates a single shared instance that opens the application's SQLite database and makes
 * sure its tables exist. Init first sets the last cut time to now, then tries to replace it with a
 * value read from an encrypted JSON file. It then opens one connection, kept in a field, and runs
 * a series of CREATE TABLE IF NOT EXISTS statements through one reused command. Each statement has
 * its own try/catch that writes to the console and moves on, so one failed table does not stop the
 * others. Init must run before anything uses the connection.
 */
using Newtonsoft.Json;
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;

namespace PRITAVEL.Singletons
{
    internal partial class DatabaseSQLiteS
    {
        [JsonIgnore]
        private SQLiteConnection sqlite_conn;

        [JsonIgnore]
        private const string DB_NAME = "database.db";

        /// <summary>
        /// Marked JsonIgnore, so it is not saved with the other state; it starts empty until a
        /// cashier is set.
        /// </summary>
        [JsonIgnore]
        public string currentCashier = ""; // bolje da se ovde nalazi nego da se alocira za svaki ispis

        /// <summary>
        /// Not marked JsonIgnore, unlike the fields above; Init reads it back from db.json under
        /// this same property name.
        /// </summary>
        public DateTime poslednjiPresek;

        /// <summary>
        /// Comma for decimals and dot for grouping, so 1234.5 formatted with "N2" gives "1.234,50".
        /// </summary>
        private NumberFormatInfo numberFormat = new NumberFormatInfo()
        {
            NumberDecimalSeparator = ",",
            NumberGroupSeparator = "."
        };

        private DatabaseSQLiteS() { }

        public static DatabaseSQLiteS Ins
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops a thread that waited on the lock from creating a
                // second instance.
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                        {
                            instance = new DatabaseSQLiteS();
                        }
                    }
                }
                return instance;
            }
        }

        public void Init()
        {
            // upis vremena kada je pocela da se kreira baza
            poslednjiPresek = DateTime.Now;

            // When the file is missing, the current time set above stays as the last cut.
            if (File.Exists(FileS.GetAppBaseDir() + "\\data\\db.json"))
            {
                try
                {
                    // ovde ce se desiti zadrska prilikom deserijalizacije
                    dynamic jsonObject = JsonConvert.DeserializeObject(StringProtectS.Instance.Decrypt(FileS.ReadAllText(FileS.GetAppBaseDir() + "\\data\\db.json")));
                    // The dynamic value is converted to DateTime on assignment; an exception from
                    // reading, decrypting, parsing or converting is swallowed by the empty catch,
                    // so the start time is kept.
                    poslednjiPresek = jsonObject.poslednjiPresek;
                }
                catch (Exception) { }
            }

            string dbPath = FileS.GetAppBaseDir() + "\\data\\" + DB_NAME;
            string cs = $"Data Source={dbPath}";

            // With a plain Data Source string, SQLite creates the database file if it does not
            // exist yet.
            sqlite_conn = new SQLiteConnection(cs);
            sqlite_conn.Open();

            // napravi tabele: 
            SQLiteCommand sqlite_cmd = new SQLiteCommand(sqlite_conn);

            // pfr_broj_racuna := 1/0 /2024
            // u ovu tabelu se upisuje ako je uspesna transakcija, tabela za kesiranje
            // pfr_vrsta_transakcije := 'Promet', 'Avans', 'Knjažna', 'Storno', 'Korekcija'
            // pfr_vrsta_racuna := '' ili 'Profaktura'
            sqlite_cmd.CommandText = @"create table if not exists racun_z(
                pfr_broj_racuna text not null,
                pfr_datum text not null,
                pfr_vrsta_racuna text not null,
                pfr_vrsta_transakcije text not null,
                request_id text,
	            kasir text,
                pfr_ref_broj_racuna text,
                pfr_ref_datum text,
                kupac text,
                kupac_opciono_polje text,
	            porez_tarifa_1 text,
	            porez_stopa_1 real,
	            porez_iznos_1 real,
	            porez_tarifa_2 text,
	            porez_stopa_2 real,
	            porez_iznos_2 real,
	            porez_tarifa_3 text,
	            porez_stopa_3 real,
	            porez_iznos_3 real,
                uplata_kes real,
                uplata_cek real,
                uplata_kartica real,
                uplata_virman real,
                uplata_vaucer real,
                uplata_mobilni_novac real,
                uplata_ostalo real,
                avans_uplata real,
                avans_porez real,
                primary key(pfr_broj_racuna)
            );";
            // The primary key on pfr_broj_racuna means a second receipt with the same number
            // cannot be inserted.
            try
            {
                sqlite_cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ConsoleS.WriteLine("SQL: racun_z error: " + ex.Message);
            }

            // One row per item line, tied to its receipt header in racun_z through
            // pfr_broj_racuna.
            sqlite_cmd.CommandText = @"create table if not exists racun_s(
                redni_broj_id integer primary key autoincrement,
                pfr_broj_racuna text not null,
                gtin text,
                naziv_robe text not null,
                jed_mere text not null,
                poreska_tarifa text not null,
                izlaz real not null,
                prod_cena real not null,
                foreign key(pfr_broj_racuna) references racun_z(pfr_broj_racuna)
                );";
            try
            {
                sqlite_cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ConsoleS.WriteLine("SQL: racun_s error: " + ex.Message);
            }

            // avansi i uplate
            sqlite_cmd.CommandText = @"create table if not exists uplata_isplata(
                redni_broj_id integer primary key autoincrement,
	            datum_i_vreme default current_timestamp,
	            uplata real,
	            isplata real
                );";
            // The untyped datum_i_vreme column defaults to current_timestamp, which SQLite fills
            // as UTC text when an insert leaves it out.
            try
            {
                sqlite_cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ConsoleS.WriteLine("SQL: uplata isplata error: " + ex.Message);
            }

            // napravi tabelu za artikle
            sqlite_cmd.CommandText =
                @"CREATE TABLE IF NOT EXISTS artikli
                (redni_broj_id INTEGER PRIMARY KEY AUTOINCREMENT,
                gtin text,
                sifra_robe text,
                naziv_robe text,
                jed_mere text,
                poreska_tarifa text,
                poreska_stopa real,
                izlaz real,
                prod_cena real
                );";
            try
            {
                sqlite_cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ConsoleS.WriteLine("SQL: racun_z error: " + ex.Message);
            }

            // napravi tabelu za korisnike na kasi

            sqlite_cmd.CommandText =
               @"CREATE TABLE IF NOT EXISTS kasir
                (kasir_id INTEGER PRIMARY KEY AUTOINCREMENT,
                ime text UNIQUE,
                password text
                );";
            // ime is UNIQUE, so adding a cashier with an existing name fails.
            try
            {
                sqlite_cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ConsoleS.WriteLine("SQL: kasir error: " + ex.Message);
            }
        }
    }
}

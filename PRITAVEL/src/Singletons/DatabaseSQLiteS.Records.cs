/*
 * Stores and reads records in SQLite tables through the shared sqlite_conn connection: receipt and
 * transaction type labels, deposits and withdrawals, receipt purges, cashier login and articles.
 * INSERT_Artikl first asks SELECT_Artikl whether the article code exists, and the answer decides
 * between an insert and an update. SELECT_KASIR sets currentCashier on a successful match.
 * ResetStanja changes poslednjiPresek and then calls SaveJsonDB, which serializes the whole
 * object, passes the JSON through StringProtectS.Crypt and writes it to data\db.json.
 */
using PRITAVEL.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;

namespace PRITAVEL.Singletons
{
    internal partial class DatabaseSQLiteS
    {
        /// <summary>
        /// Input is trimmed and lowercased first, so either a word or its digit code matches. For
        /// example, "  Copy " becomes "copy" and returns "COPY", while "5" matches nothing and
        /// returns an empty string. The argument must not be null, because Trim is called on it.
        /// </summary>
        string GetStandardVrstaRacuna(string t)
        {
            t = t.Trim().ToLower();
            if (t.Equals("normal") || t.Equals("0")) return "NORMAL";
            if (t.Equals("proforma") || t.Equals("1")) return "PROFORMA";
            if (t.Equals("copy") || t.Equals("2")) return "COPY";
            if (t.Equals("training") || t.Equals("3")) return "TRAINING";
            if (t.Equals("advance") || t.Equals("4")) return "ADVANCE";
            return "";
        }
        /// <summary>
        /// Works like GetStandardVrstaTransakcije's sibling above but knows only two values: "sale"
        /// or "0" give SALE, and "refund" or "1" give REFUND. Anything else returns an empty
        /// string.
        /// </summary>
        string GetStandardVrstaTransakcije(string t)
        {
            t = t.Trim().ToLower();
            if (t.Equals("sale") || t.Equals("0")) return "SALE";
            if (t.Equals("refund") || t.Equals("1")) return "REFUND";
            return "";
        }

        /// <summary>
        /// Adds one row per call, with both amounts bound as parameters.
        /// </summary>
        public void InsertUplataIsplata(float uplata, float isplata)
        {
            SQLiteCommand cmd = new SQLiteCommand(sqlite_conn);
            cmd.CommandText = "insert into uplata_isplata(uplata, isplata) values(@uplata_p, @isplata_p);";
            cmd.Parameters.AddWithValue("@uplata_p", uplata);
            cmd.Parameters.AddWithValue("@isplata_p", isplata);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Both bounds are inclusive. They are compared as the strings given, so they must use the
        /// same format as the stored datum_i_vreme values for the range to mean dates.
        /// </summary>
        public void BrisiUplataIsplata(string odDatuma, string doDatuma)
        {
            SQLiteCommand cmd = new SQLiteCommand(sqlite_conn);
            cmd.CommandText = "delete from uplata_isplata where datum_i_vreme >= @od_datuma and datum_i_vreme <= @do_datuma;";
            cmd.Parameters.AddWithValue("@od_datuma", odDatuma);
            cmd.Parameters.AddWithValue("@do_datuma", doDatuma);
            cmd.ExecuteNonQuery();
        }
        public void BrisiRacune(string date)
        {
            DbCommand cmd = new SQLiteCommand(sqlite_conn);
            DbParameter dateParam = cmd.CreateParameter();
            dateParam.ParameterName = "@date";
            dateParam.Value = date;
            cmd.Parameters.Add(dateParam);
            // racun_s rows are found through racun_z by pfr_broj_racuna. They must be deleted
            // before racun_z is purged, or the subquery would find nothing and leave them behind.
            cmd.CommandText = "delete from racun_s where pfr_broj_racuna in (select pfr_broj_racuna from racun_z where pfr_datum < @date);";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "delete from racun_z where pfr_datum < @date;";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "delete from uplata_isplata where datum_i_vreme < @date;";
            cmd.ExecuteNonQuery();
        }

        public void Quit()
        {
        }

        public void SaveJsonDB()
        {
            // The path is built by appending a backslash-separated relative path to the
            // application base directory.
            FileS.WriteAllText(FileS.GetAppBaseDir() + @"\data\db.json", StringProtectS.Instance.Crypt(JsonConvert.SerializeObject(this)));
        }

        public void INSERT_KASIR(string ime, string pwd)
        {
            SQLiteCommand cmd = new SQLiteCommand(sqlite_conn);
            cmd.CommandText = @"INSERT INTO kasir (ime, password)
                VALUES (@ime, @password);";
            cmd.Parameters.AddWithValue("@ime", ime);
            cmd.Parameters.AddWithValue("@password", pwd);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Matches on name and password together. Only the first row matters.
        /// </summary>
        public bool SELECT_KASIR(string ime, string pwd)
        {
            using SQLiteCommand selectCmd =
            new SQLiteCommand(@"SELECT * from kasir k where k.ime = @ime and k.password = @password;", sqlite_conn);
            selectCmd.Parameters.AddWithValue("@ime", ime);
            selectCmd.Parameters.AddWithValue("@password", pwd);
            // The reader and command are released on both return paths.
            using SQLiteDataReader reader = selectCmd.ExecuteReader();
            if (reader.Read())
            {
                // Column ordinal 1 of SELECT * is taken as the cashier name, so this depends on
                // the kasir table's column order.
                currentCashier = reader.GetString(1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Upserts by sifra_robe. If a lookup on the code alone returns null, a new row is
        /// inserted; otherwise every other column of the existing row is overwritten. An exception
        /// in either branch yields false instead of propagating.
        /// </summary>
        public bool INSERT_Artikl(Artikl a)
        {
            bool success;
            if(SELECT_Artikl(a.sifra_robe, null, null) == null)
            {
                try
                {
                    SQLiteCommand cmd = new SQLiteCommand(sqlite_conn);
                    cmd.CommandText = @"INSERT INTO artikli (gtin, sifra_robe, naziv_robe, prod_cena, jed_mere)
                VALUES (@gtin, @sifra_robe, @naziv_robe, @prod_cena, @jed_mere);";
                    cmd.Parameters.AddWithValue("@gtin", a.gtin);
                    cmd.Parameters.AddWithValue("@sifra_robe", a.sifra_robe);
                    cmd.Parameters.AddWithValue("@naziv_robe", a.naziv_robe);
                    cmd.Parameters.AddWithValue("@prod_cena", a.prod_cena);
                    cmd.Parameters.AddWithValue("@jed_mere", a.jed_mere);
                    // Logs only the SQL text with placeholder names, not the bound values.
                    ConsoleS.WriteLine(cmd.CommandText);
                    cmd.ExecuteNonQuery();
                    success = true;
                }
                catch(Exception e)
                {
                    success = false;
                }
            }
            else
            {
                try
                {
                    SQLiteCommand cmd = new SQLiteCommand(sqlite_conn);
                    cmd.CommandText = @"UPDATE artikli SET gtin = @gtin, naziv_robe = @naziv_robe, prod_cena = @prod_cena, jed_mere = @jed_mere WHERE sifra_robe = @sifra_robe";
                    cmd.Parameters.AddWithValue("@gtin", a.gtin);
                    cmd.Parameters.AddWithValue("@naziv_robe", a.naziv_robe);
                    cmd.Parameters.AddWithValue("@prod_cena", a.prod_cena);
                    cmd.Parameters.AddWithValue("@jed_mere", a.jed_mere);
                    cmd.Parameters.AddWithValue("@sifra_robe", a.sifra_robe);
                    ConsoleS.WriteLine(cmd.CommandText);
                    cmd.ExecuteNonQuery();
                    success = true;
                }
                catch (Exception e)
                {
                    success = false;
                }
            }
            return success;
        }

        public Artikl? SELECT_Artikl(string? sifraRobe, string? nazivRobe, string? gtin)
        {
            string query = @$"SELECT * from artikli a where ";
            if (sifraRobe != null)
            {
                query += $"a.sifra_robe = @sifra_robe ";
                // The "and" here is added only when naziv_robe follows. The gtin branch adds its
                // own "and" when either earlier condition is present.
                if (nazivRobe != null)
                {
                    query += $"and ";
                }
            }
            if (nazivRobe != null)
            {
                query += $"a.naziv_robe = @naziv_robe ";
            }
            if (gtin != null)
            {
                if (sifraRobe != null || nazivRobe != null)
                {
                    query += $"and ";
                }
                query += $"a.gtin = @gtin ";
            }
            query += ";";
            using SQLiteCommand selectCmd = new SQLiteCommand(query, sqlite_conn);
            // Parameters are added only for the non-null arguments, matching the placeholders that
            // were put into the query.
            if (sifraRobe != null)
            {
                selectCmd.Parameters.AddWithValue("@sifra_robe", sifraRobe);
            }
            if (nazivRobe != null)
            {
                selectCmd.Parameters.AddWithValue("@naziv_robe", nazivRobe);
            }
            if (gtin != null)
            {
                selectCmd.Parameters.AddWithValue("@gtin", gtin);
            }
            // Released before INSERT_Artikl writes, on both return paths.
            using SQLiteDataReader reader = selectCmd.ExecuteReader();
            if (reader.Read())
            {
                // Only the first matching row is returned. Fields map by ordinal: 1 gtin, 2
                // sifra_robe, 3 naziv_robe, 4 jed_mere and 8 prod_cena, so a change to the artikli
                // column order changes these values.
                return new Artikl
                {
                    gtin = reader.GetString(1),
                    sifra_robe = reader.GetString(2),
                    naziv_robe = reader.GetString(3),
                    jed_mere = reader.GetString(4),
                    prod_cena = reader.GetFloat(8)
                };
            }
            return null;
        }
        /// <summary>
        /// Uses the same ordinal mapping as SELECT_Artikl. An empty table gives an empty list
        /// rather than null.
        /// </summary>
        public List<Artikl> SELECT_ALL_Artikl()
        {
            using SQLiteCommand selectCmd =
            new SQLiteCommand(@$"SELECT * from artikli;", sqlite_conn);
            using SQLiteDataReader reader = selectCmd.ExecuteReader();
            List<Artikl> list = new List<Artikl>();
            Artikl a;
            while (reader.Read())
            {
                a = new Artikl();
                a.gtin = reader.GetString(1);
                a.sifra_robe = reader.GetString(2);
                a.naziv_robe = reader.GetString(3);
                a.jed_mere = reader.GetString(4);
                a.prod_cena = reader.GetFloat(8);
                list.Add(a);
            }
            return list;
        }

        public void ResetStanja()
        {
            // Records the current local time as the last cut. SaveJsonDB then writes it into the
            // encrypted JSON snapshot together with the rest of the object's serialized state.
            poslednjiPresek = DateTime.Now;
            SaveJsonDB();
        }
    }
}

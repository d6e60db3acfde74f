/*
 * Persisted application settings. They are read from settings.json in the working directory and
 * written back after loading.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace PRITAVEL
{
    partial class SettingsS
    {
        public string pin = "";

        public string qrKodLinkPrefix = ""; // https://suf.purs.gov.rs/v/?vl=
        public string serverLink = "http://203.0.113.10:4545";
        public string licence = "";

        public string defaultPrinterName = "";
        public int zoom = 100;
        public int width = 288;
        public int printingWidth = 100;
        public int printingHeight = 100;
        public float margins_Left_right = 0;

        public bool insertTemenugica = true;
        /// <summary>
        /// Number of cut sequences printed after an original receipt; cut_space_copy is used for
        /// every other PrintType.
        /// </summary>
        public int cut_space = 3;
        public int cut_space_copy = 3;
        /// <summary>
        /// Number of trailing "-0-" and blank pairs Pdoc_PrintPage emits after the cut; the _copy
        /// value is used for copies.
        /// </summary>
        public int dots_after_cut = 25;
        public int dots_after_cut_copy = 25;
        public bool openCashDrawer = false;
        public int deltaFontWidth = 0;
        public bool print_fiscal_with_CR = true;
        public bool print_fiscal_with_custom = true;
        public bool print_qr_codes = true;
        public bool print_slogan = true;

        /// <summary>
        /// Copies settings.json to settings_backup.json before reading it, and ignores the failure
        /// when no file exists. A missing file is created from the defaults. A file that fails to
        /// parse is replaced with defaults. In every case the result is saved back.
        /// </summary>
        public static void LoadSettings()
        {
            try
            {
                File.WriteAllBytes("settings_backup.json", File.ReadAllBytes("settings.json"));
            }
            catch (Exception)
            {

            }

            if (!File.Exists("settings.json"))
            {
                Ins.SaveSettings();
            }
            else
            {
                try
                {
                     // An empty file deserializes to null and falls back to defaults as well.
                     instance = JsonConvert.DeserializeObject<SettingsS>(System.Text.Encoding.UTF8.GetString(File.ReadAllBytes("settings.json"))) ?? new SettingsS();
                }
                catch (Exception)
                {
                    instance = new SettingsS();
                }

                instance.SaveSettings();
            }
        }
    }
}

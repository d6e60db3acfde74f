using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace PRITAVEL
{
    /// <summary>
    /// Settings persisted as JSON in settings.json in the working directory; every public field is
    /// serialised.
    /// </summary>
    public class SettingsS
    {
        public string lpfrIP = "";
        public string pin = "";

        public string qrKodLinkPrefix = ""; // https://suf.purs.gov.rs/v/?vl=
        public string serverLink = "http://licensing.example/check.php";
        public string licence = "";
        public string esirAPIPort = "10000";

        public string printerName = "";
        public string defaultPrinterName = "";
        public int zoom = 100;
        public int width = 288;
        public int printingWidth = 100;
        public int printingHeight = 100;
        public float margins_Left_right = 0;

        public bool insertTemenugica = true;
        public int cut_space = 3;
        public int cut_space_copy = 3;
        public int dots_after_cut = 25;
        public int dots_after_cut_copy = 25;
        public bool openCashDrawer = false;
        public int deltaFontWidth = 0;
        public bool print_fiscal_with_CR = true;
        public bool print_fiscal_with_custom = true;
        public bool print_qr_codes = true;
        public bool print_slogan = true;

        private static SettingsS instance;
        /// <summary>
        /// On first access the getter creates an instance and then LoadSettings replaces it with
        /// the one read from disk.
        /// </summary>
        public static SettingsS Ins
        {
            get
            {
                if (instance == null)
                {
                    instance = new SettingsS();
                    LoadSettings();
                }
                return instance;
            }
        }

        /// <summary>
        /// Serialises the current static instance, not this, so calling it on a stale reference
        /// still writes the live settings.
        /// </summary>
        public void SaveSettings()
        {
            File.WriteAllBytes("settings.json", System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(instance)));
        }

        public static void LoadSettings()
        {
            try
            {
                // Copies the previous file before it is rewritten; the copy fails silently when no
                // file exists yet.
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
                // An unreadable or corrupt file falls back to defaults, and those defaults then
                // overwrite settings.json; only settings_backup.json keeps the old content.
                try
                {
                     instance = JsonConvert.DeserializeObject<SettingsS>(System.Text.Encoding.UTF8.GetString(File.ReadAllBytes("settings.json")));
                }
                catch (Exception)
                {
                    instance = new SettingsS();
                }

                // Rewriting after load adds any fields missing from an older file with their
                // default values.
                instance.SaveSettings();
            }
        }
    }
}

/*
 * Holds the user settings as one lazily created shared instance and loads them from
 * data\settings.json at startup. Init must run first: it overlays saved values on the field
 * defaults, clears a printer name that matches no installed printer, rebuilds the startup script
 * and writes the result back through SaveSettings. SetRunOnStartup applies a later change of the
 * auto-start option through the current user's Run registry key, and Quit saves the state on exit.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Management;

namespace PRITAVEL
{
    partial class SettingsS
    {
        private static readonly object slock = new object();

        private static SettingsS instance = null;

        // svojstva
        public bool startWithWindows = false;
        /// <summary>
        /// Defaults are used when no settings file exists or a value in it cannot be read.
        /// </summary>
        public string lpfrIP = "";
        public string esirAPIPort = "9000";
        public string printerName = "";
        public float printerFontSize = 8;
        public float printerQRCodeSize = 50;


        private SettingsS()
        {
        }

        public static SettingsS Ins
        {
            get
            {
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                        {
                            instance = new SettingsS();
                        }
                    }
                }

                return instance;
            }
        }

        public void Init()
        {
            // ako settings.json postoji, ucitaj sacuvana podesavanja
            string appBaseDir = Singletons.FileS.GetAppBaseDir();
            // Only when a saved settings file exists are stored values loaded over the defaults.
            bool settingsExist = File.Exists(appBaseDir + "\\data\\settings.json");
            if (settingsExist)
            {
                try
                {
                    dynamic settingsData = JsonConvert.DeserializeObject(Singletons.FileS.ReadAllText(appBaseDir + "\\data\\settings.json"));
                    // Each group of fields has its own try block. A value that cannot be converted
                    // stops the rest of its group, but fields already assigned keep their new
                    // values and later groups are still read.
                    try
                    {
                        lpfrIP = settingsData.lpfrIP;
                        esirAPIPort = settingsData.esirAPIPort;
                    }
                    catch (Exception) { }
                    // A missing serverLink property yields null, so the current value is kept.
                    serverLink = settingsData.serverLink ?? serverLink;
                    try
                    {
                        printerName = settingsData.printerName;
                        printerFontSize = settingsData.printerFontSize;
                        printerQRCodeSize = settingsData.printerQRCodeSize;
                    }
                    catch (Exception) { }
                    try { startWithWindows = settingsData.startWithWindows; } catch (Exception) { }

                    // proveri da li uredjaj postoji u listi, ako ne postoji obrisi podatke da bi se eventualno izabrao drugi
                    bool printerFound = false;
                    // WMI lists the installed printers. If the saved name matches none of them, it
                    // is cleared so another printer can be chosen, and the cleared name is what
                    // SaveSettings stores.
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * from Win32_Printer");

                    foreach (ManagementObject printer in searcher.Get())
                    {
                        if (printer.GetPropertyValue("Name").Equals(printerName))
                        {
                            printerFound = true;
                            break;
                        }
                    }
                    if (!printerFound)
                    {
                        printerName = "";
                    }
                }
                catch (Exception) { }
            }

            // obrisi postojecu vbs datoteku za pokretanje
            try
            {
                // The script is removed first and recreated below only when startWithWindows is
                // set, so a disabled option leaves no stale script behind.
                if (File.Exists(appBaseDir + "\\briririo-esir_startup.vbs"))
                    File.Delete(appBaseDir + "\\briririo-esir_startup.vbs");
            }
            catch (Exception) { }



            // povezi aplikaciju na pokretanje racunara
            if (startWithWindows)
            {
                try
                {
                    // The script runs the executable hidden (window style 0) and waits for it
                    // (True). Init writes only the script and does not touch the Run registry key.
                    Singletons.FileS.WriteAllText(appBaseDir + "\\briririo-esir_startup.vbs",
                        "on error resume next" + "\n" +
                        "CreateObject(\"Wscript.Shell\").Run \"\"\"" + appBaseDir + "BRIRIRIO-ESIR.exe\"\"\", 0, True");
                }
                catch (Exception) { }
            }
            SaveSettings();
        }

        public void SetRunOnStartup(bool runAtStartup)
        {
            string appBaseDir = Singletons.FileS.GetAppBaseDir();

            // brisanje stare vbs skripte
            try
            {
                // Removes the script and the Run entry under the older lpfr name. DeleteValue with
                // false does not throw when the value is absent.
                if (File.Exists(appBaseDir + "\\briririo-lpfr_startup.vbs"))
                    File.Delete(appBaseDir + "\\briririo-lpfr_startup.vbs");
            }
            catch (Exception) { }


            // uzimanje registry kljuca za automatsko pokretanje
            RegistryKey key = Registry.CurrentUser.OpenSubKey(
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

            // obrisati moguci stari zapis
            try
            {
                key.DeleteValue("briririo-lpfr_startup.vbs", false);
            }
            catch (Exception) { }

            if (runAtStartup)
            {
                // povezati aplikaciju sa pokretanjem racunara
                Singletons.FileS.WriteAllText(appBaseDir + "\\briririo-esir_startup.vbs",
                        "on error resume next" + "\n" +
                        "CreateObject(\"Wscript.Shell\").Run \"\"\"" + appBaseDir + "BRIRIRIO-ESIR.exe\"\"\", 0, True");
                // The Run value points at the script, so the program is started through it at
                // logon.
                key.SetValue("briririo-esir_startup.vbs", Path.Combine(appBaseDir, "briririo-esir_startup.vbs"));
            }
            else
            {
                // Turning the option off removes the Run entry and its script.
                key.DeleteValue("briririo-esir_startup.vbs", false);
                // Unlike the cleanup above, these calls are outside a try, so an I/O or registry
                // error reaches the caller. This method does not change startWithWindows or save
                // the settings.
                File.Delete(appBaseDir + "\\briririo-esir_startup.vbs");
            }
            // zatvoriti registry kljuc
            key.Close();
        }

        public void SaveSettings()
        {
            try
            {
                // Json.NET serializes the instance's public fields and properties and leaves out
                // static members such as Ins.
                var jsonString = JsonConvert.SerializeObject(this);

                Singletons.FileS.WriteAllText(
                    Singletons.FileS.GetAppBaseDir() + "\\data\\settings.json", jsonString);
            }
            catch (Exception e)
            {
                // Failures are logged rather than thrown, so a failed write does not abort Init or
                // Quit.
                Singletons.LoggerS.LogError("failed to save settings: " + e.Message);
            }
        }

        public void Quit()
        {
            // Runs on exit so changes made during the session are written to disk.
            SaveSettings();
        }
    }
}

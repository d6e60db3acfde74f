/*
 * Settings dialog for the shared SettingsS instance. On Load it fills the printer list from the
 * installed printers (via WMI), offers two QR sizes, and copies the saved values into the
 * controls. The test button sends a fixed sample receipt to the chosen printer. Accept validates
 * the font size, writes every value back to SettingsS, restarts the REST API if the port changed,
 * saves, refreshes the main form's printer UI and closes. Accept reads the combos that Load fills,
 * so it relies on Load having run first.
 */
using System;
using System.Management;
using System.Windows.Forms;

namespace PRITAVEL
{
    public partial class SettingsForm : Form
    {

        /// <summary>
        /// Making the printer combo a DropDownList means only enumerated printers can be picked, so
        /// SelectedItem is null until Load or the user chooses one.
        /// </summary>
        public SettingsForm()
        {
            InitializeComponent();
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            printer_combo.DropDownStyle = ComboBoxStyle.DropDownList;
        }


        private void SettingsForm_Load(object sender, EventArgs e)
        {
            Text = InfoS.Ins.APP_MODEL_NAME + " - Podešavanja";

            // Win32_Printer returns one object per installed printer; counter follows the combo's
            // insertion index, so default_index lines up with the item that matches the saved
            // name.
            ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * from Win32_Printer");
            int counter = 0;
            int default_index = -1;
            foreach (ManagementObject printer in mos.Get())
            {
                object name = printer.GetPropertyValue("Name");

                // If the saved name matches no installed printer, default_index stays -1 and the
                // combo shows no selection.
                if (name.Equals(SettingsS.Ins.printerName))
                {
                    default_index = counter;
                }

                printer_combo.Items.Add(name);
                counter++;
            }
            if (default_index != -1)
            {
                printer_combo.SelectedIndex = default_index;
            }

            // Only 45 and 50 are offered, with 45 as the default; any saved size other than 50
            // (e.g. 48) is shown as 45 and would be saved as 45 on accept.
            qr_size_combo.DropDownStyle = ComboBoxStyle.DropDownList;
            qr_size_combo.Items.Add(45);
            qr_size_combo.Items.Add(50);
            qr_size_combo.SelectedIndex = 0;
            if (SettingsS.Ins.printerQRCodeSize == 50) qr_size_combo.SelectedIndex = 1;

            esir_api_port_textbox.Text = SettingsS.Ins.esirAPIPort;
            // The float is turned into text with the current culture, the same culture that
            // float.TryParse uses on accept, so the value round-trips.
            podesavanja_font_size_textbox.Text = SettingsS.Ins.printerFontSize+"";
            win_startup.Checked = SettingsS.Ins.startWithWindows;
        }

        private void test_print_Click(object sender, EventArgs e)
        {
            // Requires a chosen printer and a font size that parses before anything is sent to
            // PrinterS.
            if (printer_combo.SelectedItem == null || printer_combo.SelectedItem.ToString().Equals(""))
            {
                MessageBox.Show("Izaberite štampač");
                return;
            }
            float size;
            if (!float.TryParse(podesavanja_font_size_textbox.Text, out size))
            {
                MessageBox.Show("Nepravilna veličina fonta");
                return;
            }

            // The sample lines are padded to 40 characters, so the receipt layout can be checked
            // on paper.
            PrinterS.Ins.PrintText(
                "======= ОВО НИЈЕ ФИСКАЛНИ РАЧУН ========\r\n" +
                "               123456789                \r\n" +
                "               PRIMER DOO               \r\n" +
                "           Primer prodavnica            \r\n" +
                "            Primerska 17B               \r\n" +
                "                Kruševac                \r\n" +
                "----------------------------------------\r\n" +
                "----------- ОБУКА - ПРОДАЈА ------------\r\n" +
                "                Артикли                 \r\n" +
                "========================================\r\n" +
                "Назив   Цена          Кол.        Укупно\r\n" +
                "Utva Lasta 95V-54Utva Lasta 95V-54Utva  \r\n" +
                "Lasta 95V-54Utva Lasta 95V-54Utva Lasta \r\n" +
                "95V-54Utva Lasta 95V-54 (A)             \r\n" +
                "         1,00           1           1,00\r\n" +
                "----------------------------------------\r\n" +
                "Укупан износ рачуна                 1,00\r\n" +
                "Остало                              1,00\r\n" +
                "========================================\r\n" +
                "        ОВО НИЈЕ ФИСКАЛНИ РАЧУН         \r\n" +
                "----------------------------------------\r\n" +
                "Ознака     Име     Стопа           Порез\r\n" +
                "A          VAT     9.00%            0,08\r\n" +
                "----------------------------------------\r\n" +
                "Укупан износ пореза                 0,08\r\n" +
                "========================================\r\n" +
                "ПФР време           08.03.2022. 19:13:06\r\n" +
                "ПФР број рачуна   QD2XWKQN-QD2XWKQN-2233\r\n" +
                "Бројач рачуна                  49/2233ОП\r\n" +
                "========================================\r\n" +
                "======= ОВО НИЈЕ ФИСКАЛНИ РАЧУН ========\r\n", printer_combo.SelectedItem.ToString());
        }

        private void settings_prihvati_Click(object sender, EventArgs e)
        {
            float size;
            if (!float.TryParse(podesavanja_font_size_textbox.Text, out size))
            {
                MessageBox.Show("Nepravilna veličina fonta");
                return;
            }
            // The shared settings instance: every assignment below changes live settings even if a
            // later step fails.
            SettingsS settings = SettingsS.Ins;
            // With no printer picked (the saved one is not installed) the name stays empty.
            settings.printerName = printer_combo.SelectedItem?.ToString() ?? "";
            settings.printerFontSize = size;
            // The items are the integers 45 and 50 and Load always selects one, so this parse gets
            // "45" or "50".
            settings.printerQRCodeSize = float.Parse(qr_size_combo.SelectedItem.ToString());
            settings.startWithWindows = win_startup.Checked;
            // The raw text is compared, but the trimmed text is stored; the REST API is stopped
            // and started again so that it listens on the new port.
            if (!esir_api_port_textbox.Text.Equals(SettingsS.Ins.esirAPIPort))
            {
                settings.esirAPIPort = esir_api_port_textbox.Text.Trim();
                RestS.Ins.StopRestAPI();
                RestS.Ins.StartRestAPI();
            }
            try
            {
                // Any exception from updating the startup registration is ignored, so the settings
                // are still saved and the dialog closes.
                settings.SetRunOnStartup(settings.startWithWindows);
            }catch(Exception)
            {

            }
            // Persist first, then have the main form redraw its printer display from the updated
            // settings.
            SettingsS.Ins.SaveSettings();
            RestS.Ins.mainForm.UpdateStampacUI();
            Close();
        }

        private void settings_odustani_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void licenca_btn_Click(object sender, EventArgs e)
        {
            // Shown modally over this dialog; a form shown with ShowDialog is not disposed on
            // close, hence the explicit Dispose.
            FormLicenca formLicenca = new FormLicenca();
            formLicenca.StartPosition = FormStartPosition.CenterParent;
            formLicenca.ShowDialog();
            formLicenca.Dispose();
        }
    }
}

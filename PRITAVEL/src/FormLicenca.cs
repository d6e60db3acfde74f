using System;
using System.Windows.Forms;
using PRITAVEL.Singletons;

namespace PRITAVEL
{
    /// <summary>
    /// Shows the machine id and the licence state, and activates a licence id at the licence server.
    /// </summary>
    public partial class FormLicenca : Form
    {
        public FormLicenca()
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }

        private void FormLicenca_Load(object sender, EventArgs e)
        {
            this.Text = InfoS.Ins.APP_MODEL_NAME + " - Licenca";
            machine_id_textbox.Text = Algs.Instance.GetPCUniqueID();
            UpdateLicenceState();
        }

        private void UpdateLicenceState()
        {
            License license = ServerS.Ins.license;
            if (license == null)
                licence_state_label.Text = "Licenca nije pronađena";
            else if (license.blocked)
                licence_state_label.Text = "Licenca je blokirana";
            else
                licence_state_label.Text = "Licenca važi do: " + license.valid_until.ToString("dd.MM.yyyy");
        }

        private void activate_button_Click(object sender, EventArgs e)
        {
            // The server's answer is shown as it is, whether the activation succeeded or not.
            message_label.Text = ServerS.Ins.Server_InitLicense(licence_id_textbox.Text.Trim(), out bool success);
            UpdateLicenceState();
        }
    }
}

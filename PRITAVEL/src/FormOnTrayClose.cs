using System;
using System.Windows.Forms;

namespace PRITAVEL
{
    /// <summary>
    /// Asked when the hidden main window is closed from the tray: quit the program or cancel.
    /// </summary>
    public partial class FormOnTrayClose : Form
    {
        public FormOnTrayClose()
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }

        private void FormOnTrayClose_Load(object sender, EventArgs e)
        {
            this.Text = InfoS.Ins.APP_MODEL_NAME + " - Izlaz";
        }

        private void quit_Click(object sender, EventArgs e)
        {
            SystemS.Ins.Quit();
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}

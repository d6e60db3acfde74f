using System;
using System.Windows.Forms;

namespace PRITAVEL
{
    /// <summary>
    /// Modal dialog shown while the startup thread runs; MainForm.HideLoadingDialog closes it.
    /// </summary>
    public partial class Form_Loading : Form
    {
        public Form_Loading()
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }

        private void Form_Loading_Load(object sender, EventArgs e)
        {
            this.Text = InfoS.Ins.APP_MODEL_NAME;
        }
    }
}

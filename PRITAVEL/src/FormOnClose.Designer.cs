using System;
using System.Windows.Forms;

namespace PRITAVEL { 
    public partial class FormOnClose : Form
    {
        private MainForm mainForm;
        private System.ComponentModel.IContainer components = null;
        private Button minimize;
        private Button quit;
        public FormOnClose(MainForm mf)
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.mainForm = mf;
        }

        private void FormOnClose_Load(object sender, EventArgs e)
        {
            this.Text = InfoS.Ins.APP_MODEL_NAME + " - Izlaz";
        }

        private void minimize_Click(object sender, EventArgs e)
        {
            mainForm.Hide();
            this.Close();
        }

        private void quit_Click(object sender, EventArgs e)
        {
            SystemS.Ins.Quit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.Icon = ((System.Drawing.Icon)(new System.ComponentModel.ComponentResourceManager(typeof(FormOnClose)).GetObject("$this.Icon")));
            this.minimize = new System.Windows.Forms.Button();
            this.quit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // minimize
            // 
            this.minimize.Location = new System.Drawing.Point(53, 12);
            this.minimize.Name = "minimize";
            this.minimize.Size = new System.Drawing.Size(106, 23);
            this.minimize.TabIndex = 3;
            this.minimize.Text = "Minimizuj";
            this.minimize.UseVisualStyleBackColor = true;
            this.minimize.Click += new System.EventHandler(this.minimize_Click);
            // 
            // quit
            // 
            this.quit.Location = new System.Drawing.Point(53, 41);
            this.quit.Name = "quit";
            this.quit.Size = new System.Drawing.Size(106, 23);
            this.quit.TabIndex = 2;
            this.quit.Text = "Zatvori program";
            this.quit.UseVisualStyleBackColor = true;
            this.quit.Click += new System.EventHandler(this.quit_Click);
            // 
            // FormOnClose
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(212, 79);
            this.Controls.Add(this.minimize);
            this.Controls.Add(this.quit);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormOnClose";
            this.Text = "IT-ESIR - Izlaz";
            this.Load += new System.EventHandler(this.FormOnClose_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

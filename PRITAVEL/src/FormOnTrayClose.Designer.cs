namespace PRITAVEL
{
    partial class FormOnTrayClose
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button quit;
        private System.Windows.Forms.Button cancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.Icon = ((System.Drawing.Icon)(new System.ComponentModel.ComponentResourceManager(typeof(FormOnClose)).GetObject("$this.Icon")));
            this.quit = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // quit
            // 
            this.quit.Location = new System.Drawing.Point(53, 12);
            this.quit.Name = "quit";
            this.quit.Size = new System.Drawing.Size(106, 23);
            this.quit.TabIndex = 0;
            this.quit.Text = "Zatvori program";
            this.quit.UseVisualStyleBackColor = true;
            this.quit.Click += new System.EventHandler(this.quit_Click);
            // 
            // cancel
            // 
            this.cancel.Location = new System.Drawing.Point(53, 41);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(106, 23);
            this.cancel.TabIndex = 1;
            this.cancel.Text = "Odustani";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // FormOnTrayClose
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(212, 79);
            this.Controls.Add(this.quit);
            this.Controls.Add(this.cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormOnTrayClose";
            this.Text = "BRIRIRIO-ESIR - Izlaz";
            this.Load += new System.EventHandler(this.FormOnTrayClose_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

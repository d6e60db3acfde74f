namespace PRITAVEL
{
    partial class Form_Loading
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label loading_label;
        private System.Windows.Forms.ProgressBar loading_progress;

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
            this.loading_label = new System.Windows.Forms.Label();
            this.loading_progress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // loading_label
            // 
            this.loading_label.Location = new System.Drawing.Point(12, 12);
            this.loading_label.Name = "loading_label";
            this.loading_label.Size = new System.Drawing.Size(188, 23);
            this.loading_label.TabIndex = 0;
            this.loading_label.Text = "Učitavanje, sačekajte...";
            this.loading_label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // loading_progress
            // 
            this.loading_progress.Location = new System.Drawing.Point(12, 41);
            this.loading_progress.Name = "loading_progress";
            this.loading_progress.Size = new System.Drawing.Size(188, 23);
            this.loading_progress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.loading_progress.TabIndex = 1;
            // 
            // Form_Loading
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(212, 79);
            this.ControlBox = false;
            this.Controls.Add(this.loading_label);
            this.Controls.Add(this.loading_progress);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_Loading";
            this.ShowInTaskbar = false;
            this.Text = "BRIRIRIO-ESIR";
            this.Load += new System.EventHandler(this.Form_Loading_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

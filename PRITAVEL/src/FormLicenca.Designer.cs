namespace PRITAVEL
{
    partial class FormLicenca
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label machine_id_label;
        private System.Windows.Forms.TextBox machine_id_textbox;
        private System.Windows.Forms.Label licence_state_label;
        private System.Windows.Forms.Label licence_id_label;
        private System.Windows.Forms.TextBox licence_id_textbox;
        private System.Windows.Forms.Button activate_button;
        private System.Windows.Forms.Label message_label;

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
            this.machine_id_label = new System.Windows.Forms.Label();
            this.machine_id_textbox = new System.Windows.Forms.TextBox();
            this.licence_state_label = new System.Windows.Forms.Label();
            this.licence_id_label = new System.Windows.Forms.Label();
            this.licence_id_textbox = new System.Windows.Forms.TextBox();
            this.activate_button = new System.Windows.Forms.Button();
            this.message_label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // machine_id_label
            // 
            this.machine_id_label.AutoSize = true;
            this.machine_id_label.Location = new System.Drawing.Point(12, 15);
            this.machine_id_label.Name = "machine_id_label";
            this.machine_id_label.Size = new System.Drawing.Size(60, 13);
            this.machine_id_label.TabIndex = 0;
            this.machine_id_label.Text = "ID uređaja:";
            // 
            // machine_id_textbox
            // 
            this.machine_id_textbox.Location = new System.Drawing.Point(90, 12);
            this.machine_id_textbox.Name = "machine_id_textbox";
            this.machine_id_textbox.ReadOnly = true;
            this.machine_id_textbox.Size = new System.Drawing.Size(250, 20);
            this.machine_id_textbox.TabIndex = 1;
            // 
            // licence_state_label
            // 
            this.licence_state_label.Location = new System.Drawing.Point(12, 41);
            this.licence_state_label.Name = "licence_state_label";
            this.licence_state_label.Size = new System.Drawing.Size(328, 20);
            this.licence_state_label.TabIndex = 2;
            this.licence_state_label.Text = "Licenca nije pronađena";
            // 
            // licence_id_label
            // 
            this.licence_id_label.AutoSize = true;
            this.licence_id_label.Location = new System.Drawing.Point(12, 73);
            this.licence_id_label.Name = "licence_id_label";
            this.licence_id_label.Size = new System.Drawing.Size(60, 13);
            this.licence_id_label.TabIndex = 3;
            this.licence_id_label.Text = "ID licence:";
            // 
            // licence_id_textbox
            // 
            this.licence_id_textbox.Location = new System.Drawing.Point(90, 70);
            this.licence_id_textbox.Name = "licence_id_textbox";
            this.licence_id_textbox.Size = new System.Drawing.Size(250, 20);
            this.licence_id_textbox.TabIndex = 4;
            // 
            // activate_button
            // 
            this.activate_button.Location = new System.Drawing.Point(234, 96);
            this.activate_button.Name = "activate_button";
            this.activate_button.Size = new System.Drawing.Size(106, 23);
            this.activate_button.TabIndex = 5;
            this.activate_button.Text = "Aktiviraj";
            this.activate_button.UseVisualStyleBackColor = true;
            this.activate_button.Click += new System.EventHandler(this.activate_button_Click);
            // 
            // message_label
            // 
            this.message_label.Location = new System.Drawing.Point(12, 126);
            this.message_label.Name = "message_label";
            this.message_label.Size = new System.Drawing.Size(328, 40);
            this.message_label.TabIndex = 6;
            // 
            // FormLicenca
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 175);
            this.Controls.Add(this.machine_id_label);
            this.Controls.Add(this.machine_id_textbox);
            this.Controls.Add(this.licence_state_label);
            this.Controls.Add(this.licence_id_label);
            this.Controls.Add(this.licence_id_textbox);
            this.Controls.Add(this.activate_button);
            this.Controls.Add(this.message_label);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLicenca";
            this.Text = "BRIRIRIO-ESIR - Licenca";
            this.Load += new System.EventHandler(this.FormLicenca_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}

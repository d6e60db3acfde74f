namespace PRITAVEL
{
    partial class SettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.printer_combo = new System.Windows.Forms.ComboBox();
            this.test_print = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.esir_api_port_textbox = new System.Windows.Forms.TextBox();
            this.settings_prihvati = new System.Windows.Forms.Button();
            this.settings_odustani = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.podesavanja_font_size_textbox = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.qr_size_combo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.win_startup = new System.Windows.Forms.CheckBox();
            this.licenca_btn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // printer_combo
            // 
            this.printer_combo.FormattingEnabled = true;
            this.printer_combo.Location = new System.Drawing.Point(6, 14);
            this.printer_combo.Name = "printer_combo";
            this.printer_combo.Size = new System.Drawing.Size(159, 21);
            this.printer_combo.TabIndex = 0;
            // 
            // test_print
            // 
            this.test_print.Location = new System.Drawing.Point(6, 92);
            this.test_print.Name = "test_print";
            this.test_print.Size = new System.Drawing.Size(75, 23);
            this.test_print.TabIndex = 2;
            this.test_print.Text = "Test štampa";
            this.test_print.UseVisualStyleBackColor = true;
            this.test_print.Click += new System.EventHandler(this.test_print_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(210, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Esir API port:";
            // 
            // esir_api_port_textbox
            // 
            this.esir_api_port_textbox.Location = new System.Drawing.Point(279, 27);
            this.esir_api_port_textbox.Name = "esir_api_port_textbox";
            this.esir_api_port_textbox.Size = new System.Drawing.Size(50, 20);
            this.esir_api_port_textbox.TabIndex = 4;
            this.esir_api_port_textbox.Text = "9000";
            // 
            // settings_prihvati
            // 
            this.settings_prihvati.Location = new System.Drawing.Point(88, 173);
            this.settings_prihvati.Name = "settings_prihvati";
            this.settings_prihvati.Size = new System.Drawing.Size(75, 23);
            this.settings_prihvati.TabIndex = 5;
            this.settings_prihvati.Text = "Prihvati";
            this.settings_prihvati.UseVisualStyleBackColor = true;
            this.settings_prihvati.Click += new System.EventHandler(this.settings_prihvati_Click);
            // 
            // settings_odustani
            // 
            this.settings_odustani.Location = new System.Drawing.Point(178, 173);
            this.settings_odustani.Name = "settings_odustani";
            this.settings_odustani.Size = new System.Drawing.Size(75, 23);
            this.settings_odustani.TabIndex = 6;
            this.settings_odustani.Text = "Odustani";
            this.settings_odustani.UseVisualStyleBackColor = true;
            this.settings_odustani.Click += new System.EventHandler(this.settings_odustani_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 41);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(74, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Veličina fonta:";
            // 
            // podesavanja_font_size_textbox
            // 
            this.podesavanja_font_size_textbox.Location = new System.Drawing.Point(108, 38);
            this.podesavanja_font_size_textbox.Name = "podesavanja_font_size_textbox";
            this.podesavanja_font_size_textbox.Size = new System.Drawing.Size(50, 20);
            this.podesavanja_font_size_textbox.TabIndex = 8;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.qr_size_combo);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.podesavanja_font_size_textbox);
            this.groupBox1.Controls.Add(this.test_print);
            this.groupBox1.Controls.Add(this.printer_combo);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(192, 124);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Štampač";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(163, 67);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(23, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "mm";
            // 
            // qr_size_combo
            // 
            this.qr_size_combo.FormattingEnabled = true;
            this.qr_size_combo.Location = new System.Drawing.Point(108, 64);
            this.qr_size_combo.Name = "qr_size_combo";
            this.qr_size_combo.Size = new System.Drawing.Size(50, 21);
            this.qr_size_combo.TabIndex = 10;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(93, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Velicina QR koda:";
            // 
            // win_startup
            // 
            this.win_startup.AutoSize = true;
            this.win_startup.Location = new System.Drawing.Point(12, 142);
            this.win_startup.Name = "win_startup";
            this.win_startup.Size = new System.Drawing.Size(183, 17);
            this.win_startup.TabIndex = 59;
            this.win_startup.Text = "Automatski pokreni sa računarom";
            this.win_startup.UseVisualStyleBackColor = true;
            // 
            // licenca_btn
            // 
            this.licenca_btn.Location = new System.Drawing.Point(213, 113);
            this.licenca_btn.Name = "licenca_btn";
            this.licenca_btn.Size = new System.Drawing.Size(75, 23);
            this.licenca_btn.TabIndex = 60;
            this.licenca_btn.Text = "Licenca";
            this.licenca_btn.UseVisualStyleBackColor = true;
            this.licenca_btn.Click += new System.EventHandler(this.licenca_btn_Click);
            // 
            // SettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(339, 208);
            this.Controls.Add(this.licenca_btn);
            this.Controls.Add(this.win_startup);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.settings_odustani);
            this.Controls.Add(this.settings_prihvati);
            this.Controls.Add(this.esir_api_port_textbox);
            this.Controls.Add(this.label2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.Text = "IT-ESIR - Podešavanja";
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox printer_combo;
        private System.Windows.Forms.Button test_print;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox esir_api_port_textbox;
        private System.Windows.Forms.Button settings_prihvati;
        private System.Windows.Forms.Button settings_odustani;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox podesavanja_font_size_textbox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox qr_size_combo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox win_startup;
        private System.Windows.Forms.Button licenca_btn;
    }
}

namespace PRITAVEL
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tab1 = new System.Windows.Forms.TabPage();
            this.machine_id_label = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.stampac_info_label = new System.Windows.Forms.Label();
            this.licence_info_label = new System.Windows.Forms.Label();
            this.esir_api_label = new System.Windows.Forms.Label();
            this.up_time_label = new System.Windows.Forms.Label();
            this.stop_esir_api = new System.Windows.Forms.Button();
            this.start_esir_api = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.vpfr_label_ui = new System.Windows.Forms.Label();
            this.enterPin_button = new System.Windows.Forms.Button();
            this.lpfr_pin_ui = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pin_textbox = new System.Windows.Forms.TextBox();
            this.lpfr_model_textbox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.lpfr_connected_ui = new System.Windows.Forms.Label();
            this.lpfr_proizvodjac_textbox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lpfr_ip_textbox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ping_lpfr_button = new System.Windows.Forms.Button();
            this.proizvodjac_label = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.settings_button = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tab1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tab1);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(441, 317);
            this.tabControl1.TabIndex = 0;
            // 
            // tab1
            // 
            this.tab1.Controls.Add(this.machine_id_label);
            this.tab1.Controls.Add(this.groupBox2);
            this.tab1.Controls.Add(this.groupBox1);
            this.tab1.Location = new System.Drawing.Point(4, 22);
            this.tab1.Name = "tab1";
            this.tab1.Padding = new System.Windows.Forms.Padding(3);
            this.tab1.Size = new System.Drawing.Size(433, 291);
            this.tab1.TabIndex = 0;
            this.tab1.Text = "Main";
            this.tab1.UseVisualStyleBackColor = true;
            // 
            // machine_id_label
            // 
            this.machine_id_label.AutoSize = true;
            this.machine_id_label.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.machine_id_label.Location = new System.Drawing.Point(12, 272);
            this.machine_id_label.Name = "machine_id_label";
            this.machine_id_label.Size = new System.Drawing.Size(61, 13);
            this.machine_id_label.TabIndex = 7;
            this.machine_id_label.Text = "machine_id";
            this.machine_id_label.Click += new System.EventHandler(this.machine_id_label_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.stampac_info_label);
            this.groupBox2.Controls.Add(this.licence_info_label);
            this.groupBox2.Controls.Add(this.esir_api_label);
            this.groupBox2.Controls.Add(this.up_time_label);
            this.groupBox2.Controls.Add(this.stop_esir_api);
            this.groupBox2.Controls.Add(this.start_esir_api);
            this.groupBox2.Location = new System.Drawing.Point(6, 6);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(421, 81);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "ESIR";
            // 
            // stampac_info_label
            // 
            this.stampac_info_label.AutoSize = true;
            this.stampac_info_label.BackColor = System.Drawing.Color.IndianRed;
            this.stampac_info_label.Location = new System.Drawing.Point(172, 60);
            this.stampac_info_label.Name = "stampac_info_label";
            this.stampac_info_label.Size = new System.Drawing.Size(112, 13);
            this.stampac_info_label.TabIndex = 13;
            this.stampac_info_label.Text = "Stampac nije podešen";
            // 
            // licence_info_label
            // 
            this.licence_info_label.AutoSize = true;
            this.licence_info_label.BackColor = System.Drawing.Color.IndianRed;
            this.licence_info_label.Location = new System.Drawing.Point(172, 20);
            this.licence_info_label.Name = "licence_info_label";
            this.licence_info_label.Size = new System.Drawing.Size(120, 13);
            this.licence_info_label.TabIndex = 7;
            this.licence_info_label.Text = "Licenca nije pronadjena";
            // 
            // esir_api_label
            // 
            this.esir_api_label.AutoSize = true;
            this.esir_api_label.BackColor = System.Drawing.Color.IndianRed;
            this.esir_api_label.Location = new System.Drawing.Point(172, 40);
            this.esir_api_label.Name = "esir_api_label";
            this.esir_api_label.Size = new System.Drawing.Size(108, 13);
            this.esir_api_label.TabIndex = 5;
            this.esir_api_label.Text = "Esir api: nije pokrenut";
            // 
            // up_time_label
            // 
            this.up_time_label.AutoSize = true;
            this.up_time_label.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.up_time_label.Location = new System.Drawing.Point(316, 19);
            this.up_time_label.Name = "up_time_label";
            this.up_time_label.Size = new System.Drawing.Size(103, 13);
            this.up_time_label.TabIndex = 6;
            this.up_time_label.Text = "Up time: 0000:00:00";
            // 
            // stop_esir_api
            // 
            this.stop_esir_api.Location = new System.Drawing.Point(9, 48);
            this.stop_esir_api.Name = "stop_esir_api";
            this.stop_esir_api.Size = new System.Drawing.Size(157, 23);
            this.stop_esir_api.TabIndex = 1;
            this.stop_esir_api.Text = "ZAUSTAVI ESIR HTTP API";
            this.stop_esir_api.UseVisualStyleBackColor = true;
            this.stop_esir_api.Click += new System.EventHandler(this.stop_esir_api_Click);
            // 
            // start_esir_api
            // 
            this.start_esir_api.Location = new System.Drawing.Point(9, 19);
            this.start_esir_api.Name = "start_esir_api";
            this.start_esir_api.Size = new System.Drawing.Size(157, 23);
            this.start_esir_api.TabIndex = 0;
            this.start_esir_api.Text = "POKRENI ESIR HTTP API";
            this.start_esir_api.UseVisualStyleBackColor = true;
            this.start_esir_api.Click += new System.EventHandler(this.start_esir_api_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.vpfr_label_ui);
            this.groupBox1.Controls.Add(this.enterPin_button);
            this.groupBox1.Controls.Add(this.lpfr_pin_ui);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.pin_textbox);
            this.groupBox1.Controls.Add(this.lpfr_model_textbox);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.lpfr_connected_ui);
            this.groupBox1.Controls.Add(this.lpfr_proizvodjac_textbox);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.lpfr_ip_textbox);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.ping_lpfr_button);
            this.groupBox1.Location = new System.Drawing.Point(6, 93);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(421, 176);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "LPFR";
            // 
            // vpfr_label_ui
            // 
            this.vpfr_label_ui.AutoSize = true;
            this.vpfr_label_ui.BackColor = System.Drawing.Color.IndianRed;
            this.vpfr_label_ui.Location = new System.Drawing.Point(6, 155);
            this.vpfr_label_ui.Name = "vpfr_label_ui";
            this.vpfr_label_ui.Size = new System.Drawing.Size(145, 13);
            this.vpfr_label_ui.TabIndex = 12;
            this.vpfr_label_ui.Text = "VPFR NIJE KONFIGURISAN";
            // 
            // enterPin_button
            // 
            this.enterPin_button.Location = new System.Drawing.Point(136, 41);
            this.enterPin_button.Name = "enterPin_button";
            this.enterPin_button.Size = new System.Drawing.Size(75, 23);
            this.enterPin_button.TabIndex = 11;
            this.enterPin_button.Text = "Unesi pin";
            this.enterPin_button.UseVisualStyleBackColor = true;
            this.enterPin_button.Click += new System.EventHandler(this.enterPin_button_Click);
            // 
            // lpfr_pin_ui
            // 
            this.lpfr_pin_ui.AutoSize = true;
            this.lpfr_pin_ui.BackColor = System.Drawing.Color.IndianRed;
            this.lpfr_pin_ui.Location = new System.Drawing.Point(217, 46);
            this.lpfr_pin_ui.Name = "lpfr_pin_ui";
            this.lpfr_pin_ui.Size = new System.Drawing.Size(87, 13);
            this.lpfr_pin_ui.TabIndex = 10;
            this.lpfr_pin_ui.Text = "PIN POTREBAN";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "LPFR PIN:";
            // 
            // pin_textbox
            // 
            this.pin_textbox.Location = new System.Drawing.Point(70, 43);
            this.pin_textbox.Name = "pin_textbox";
            this.pin_textbox.Size = new System.Drawing.Size(58, 20);
            this.pin_textbox.TabIndex = 8;
            this.pin_textbox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.enterPinOnEnter);
            // 
            // lpfr_model_textbox
            // 
            this.lpfr_model_textbox.Location = new System.Drawing.Point(126, 127);
            this.lpfr_model_textbox.Name = "lpfr_model_textbox";
            this.lpfr_model_textbox.ReadOnly = true;
            this.lpfr_model_textbox.Size = new System.Drawing.Size(218, 20);
            this.lpfr_model_textbox.TabIndex = 7;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 130);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(69, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "LPFR Model:";
            // 
            // lpfr_connected_ui
            // 
            this.lpfr_connected_ui.AutoSize = true;
            this.lpfr_connected_ui.BackColor = System.Drawing.Color.IndianRed;
            this.lpfr_connected_ui.Location = new System.Drawing.Point(217, 74);
            this.lpfr_connected_ui.Name = "lpfr_connected_ui";
            this.lpfr_connected_ui.Size = new System.Drawing.Size(137, 13);
            this.lpfr_connected_ui.TabIndex = 2;
            this.lpfr_connected_ui.Text = "LPFR NIJE KONEKTOVAN";
            // 
            // lpfr_proizvodjac_textbox
            // 
            this.lpfr_proizvodjac_textbox.Location = new System.Drawing.Point(126, 101);
            this.lpfr_proizvodjac_textbox.Name = "lpfr_proizvodjac_textbox";
            this.lpfr_proizvodjac_textbox.ReadOnly = true;
            this.lpfr_proizvodjac_textbox.Size = new System.Drawing.Size(218, 20);
            this.lpfr_proizvodjac_textbox.TabIndex = 5;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 104);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(94, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "LPFR Proizvođač:";
            // 
            // lpfr_ip_textbox
            // 
            this.lpfr_ip_textbox.Location = new System.Drawing.Point(70, 17);
            this.lpfr_ip_textbox.Name = "lpfr_ip_textbox";
            this.lpfr_ip_textbox.Size = new System.Drawing.Size(282, 20);
            this.lpfr_ip_textbox.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "LPFR IP:";
            // 
            // ping_lpfr_button
            // 
            this.ping_lpfr_button.Location = new System.Drawing.Point(136, 69);
            this.ping_lpfr_button.Name = "ping_lpfr_button";
            this.ping_lpfr_button.Size = new System.Drawing.Size(75, 23);
            this.ping_lpfr_button.TabIndex = 0;
            this.ping_lpfr_button.Text = "PING LPFR";
            this.ping_lpfr_button.UseVisualStyleBackColor = true;
            this.ping_lpfr_button.Click += new System.EventHandler(this.ping_lpfr_button_Click);
            // 
            // proizvodjac_label
            // 
            this.proizvodjac_label.AutoSize = true;
            this.proizvodjac_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.proizvodjac_label.Location = new System.Drawing.Point(120, 320);
            this.proizvodjac_label.Name = "proizvodjac_label";
            this.proizvodjac_label.Size = new System.Drawing.Size(41, 15);
            this.proizvodjac_label.TabIndex = 1;
            this.proizvodjac_label.Text = "label1";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "BRIRIRIO-ESIR";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // settings_button
            // 
            this.settings_button.BackgroundImage = global::PRITAVEL.Properties.Resources.gear;
            this.settings_button.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.settings_button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.settings_button.Location = new System.Drawing.Point(447, 5);
            this.settings_button.Name = "settings_button";
            this.settings_button.Size = new System.Drawing.Size(40, 40);
            this.settings_button.TabIndex = 31;
            this.settings_button.UseVisualStyleBackColor = true;
            this.settings_button.Click += new System.EventHandler(this.settings_button_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(493, 342);
            this.Controls.Add(this.settings_button);
            this.Controls.Add(this.proizvodjac_label);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "IT-ESIR";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.tabControl1.ResumeLayout(false);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tab1;
        private System.Windows.Forms.Label proizvodjac_label;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button stop_esir_api;
        private System.Windows.Forms.Button start_esir_api;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox lpfr_ip_textbox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button ping_lpfr_button;
        private System.Windows.Forms.Button settings_button;
        private System.Windows.Forms.Label lpfr_connected_ui;
        private System.Windows.Forms.TextBox lpfr_model_textbox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox lpfr_proizvodjac_textbox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label esir_api_label;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.Label lpfr_pin_ui;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox pin_textbox;
        private System.Windows.Forms.Button enterPin_button;
        private System.Windows.Forms.Label up_time_label;
        private System.Windows.Forms.Label machine_id_label;
        private System.Windows.Forms.Label licence_info_label;
        private System.Windows.Forms.Label vpfr_label_ui;
        private System.Windows.Forms.Label stampac_info_label;
    }
}

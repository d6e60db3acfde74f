/*
 * The main window of the app. Its handlers display the LPFR, ESIR API, license, printer and VPFR
 * status, and its buttons run the actions behind them. On Shown, startup work runs on a worker
 * thread while a modal loading dialog blocks the UI. After the worker finishes, a second thread
 * refreshes the up-time label roughly once a second until Quit cancels it. Other code calls the
 * public Update and OnLpfrDisconnected methods from any thread, and these marshal onto the UI
 * thread through BeginInvoke. Closing the window is always cancelled, and the decision is passed
 * to a separate dialog.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using PRITAVEL.Singletons;

namespace PRITAVEL
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Static, so Quit can join whichever up-time thread MainForm_Shown last started.
        /// </summary>
        private static Thread upThread;
        /// <summary>
        /// Created once and never replaced. After Quit cancels it, any up-time loop started later
        /// exits on its first check.
        /// </summary>
        private static CancellationTokenSource upThreadToken = new CancellationTokenSource();
        /// <summary>
        /// UTC time taken after startup finishes, so the loading phase is not counted in the up
        /// time.
        /// </summary>
        private DateTime startTime;
        private Form_Loading loadingForm;
        /// <summary>
        /// The hours field counts whole days as well, so it can pass 24; a delta of 1 day 2 h 3 min
        /// 4 s becomes "26:03:04".
        /// </summary>
        public string upTimeStr = "00:00:00";
        /// <summary>
        /// Only the up-time thread takes this lock, around each tick's Invoke, so no two ticks
        /// update the label at the same time.
        /// </summary>
        private static readonly object upTimeLock = new object();

        public MainForm()
        {
            InitializeComponent();
            // Stores this form in RestS once the controls exist.
            RestS.Ins.mainForm = this;

            // Masks the typed PIN; enterPin_button_Click clears the box after each attempt.
            pin_textbox.PasswordChar = '*';
            FormBorderStyle = FormBorderStyle.FixedSingle;          
        }

        /// <summary>
        /// ShowDialog blocks here until HideLoadingDialog closes the dialog. Its modal loop keeps
        /// pumping messages, so the startup worker's Invoke calls still run on the UI thread
        /// meanwhile.
        /// </summary>
        private void ShowLoadingForm()
        {
            loadingForm = new Form_Loading();
            loadingForm.StartPosition = FormStartPosition.CenterParent;
            loadingForm.ShowDialog();
        }

        /// <summary>
        /// Uses Invoke rather than BeginInvoke, so the calling worker waits until the dialog is
        /// closed and disposed. If loadingForm is still null, nothing happens.
        /// </summary>
        public void HideLoadingDialog()
        {
            Invoke(new MethodInvoker(() =>
            {
                if (loadingForm != null)
                {
                    loadingForm.Close();
                    loadingForm.Dispose();
                }
            }));
        }

        /// <summary>
        /// Runs before Shown. The IP box and title come from the values loaded at this point, and
        /// MainForm_Shown refreshes the IP after SystemS.Init.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            InfoS info = InfoS.Ins;
            Text = InfoS.Ins.APP_MODEL_NAME;

            TrayMenuContext();

            lpfr_ip_textbox.Text = SettingsS.Ins.lpfrIP;

            proizvodjac_label.Text = info.PROIZVODJAC_DOO + " | " + info.APP_MODEL_NAME + " verzija: " + info.VERZIJA
                + " | ts: " + ServerS.Ins.app_timestamp;

            // Centres the footer horizontally; for example, a form width of 509 and a label width
            // of 301 give a Left of 104.
            proizvodjac_label.Left = (this.Width - proizvodjac_label.Width) / 2;

            // The ID shown here is what machine_id_label_Click copies to the clipboard.
            machine_id_label.Text = Algs.Instance.GetPCUniqueID();
        }

        /// <summary>
        /// Startup runs SystemS.Init on a worker while the loading dialog is shown modally, and the
        /// LPFR checks on the UI thread through Invoke; the worker closes the dialog through HideLoadingDialog, which lets ShowDialog return and
        /// Join complete.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            Thread thread = new Thread(() =>
            {
                SystemS.Ins.Init();
                // SystemS.Init reads the settings, after MainForm_Load filled the box from the defaults.
                Invoke(new MethodInvoker(() => lpfr_ip_textbox.Text = SettingsS.Ins.lpfrIP));

                // With no saved IP the LPFR is not contacted at startup. The checks read and write
                // controls, so they run on the UI thread.
                if(SettingsS.Ins.lpfrIP.Length != 0)
                {
                    // PingLpfr(false) updates the labels without message boxes, and the PIN status
                    // is checked only when the LPFR answered.
                    Invoke(new MethodInvoker(() =>
                    {
                        if (PingLpfr(false))
                        {
                            CheckForLPFRPinStatus();
                        }
                    }));
                }

                HideLoadingDialog();
            })
            {
                Name = "STARTUP THREAD"
            };
            thread.Start();

            ShowLoadingForm();

            thread.Join();
            // Reset only after the startup worker has finished, because Join blocks until then.
            Program.selfStartCount = 0;

            // Runs after SystemS.Init, so the printer label reflects the loaded printerName.
            UpdateStampacUI();

            startTime = DateTime.UtcNow;
            upThread = new Thread(() =>
            {
                while (!upThreadToken.IsCancellationRequested)
                {
                    // WaitOne returns true as soon as the token is cancelled, which ends the loop;
                    // otherwise it times out after 1050 ms and one tick follows.
                    if (upThreadToken.Token.WaitHandle.WaitOne(
                        /* the thread will exit NO LATER than after this amount of time */
                        TimeSpan.FromMilliseconds(1050)))
                        break;
                    lock (upTimeLock)
                        Invoke(new MethodInvoker(() =>
                        {
                            DateTime curr = DateTime.UtcNow;
                            TimeSpan delta = curr.Subtract(startTime);
                            // If the clock now reads earlier than startTime, the up time restarts
                            // from zero instead of showing a negative value.
                            if (delta.TotalSeconds < 0)
                            {
                                startTime = DateTime.UtcNow;
                                return;
                            }
                            // For example, 3725 s elapsed gives "01:02:05".
                            upTimeStr = $"{delta.Hours + delta.Days * 24:00}:" +
                                $"{delta.Minutes:00}:" +
                                $"{delta.Seconds:00}";
                            up_time_label.Text = "Up time: " + upTimeStr;
                        }));
                }
            });
            upThread.Name = "UP TIME THREAD";
            upThread.Start();
        }

        /// <summary>
        /// Cancels the up-time loop and waits at most one second for it. Any exception is
        /// swallowed, including the one raised when no up-time thread was ever started.
        /// </summary>
        public void Quit()
        {
            try
            {
                upThreadToken.Cancel();
                upThread.Join(1000);
            }
            catch (Exception) { }

        }

        /// <summary>
        /// The form never closes from here because Cancel is always set. A visible window gets
        /// FormOnClose with this form passed in, and a window hidden to the tray gets
        /// FormOnTrayClose.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
            if (this.Visible == true)
            {
                FormOnClose form = new FormOnClose(this);
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowDialog();
                form.Dispose();
            }
            else
            {
                FormOnTrayClose form = new FormOnTrayClose();
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowDialog();
                form.Dispose();
            }
        }

        /// <summary>
        /// Green with the expiry date in dd.MM.yyyy only when a license exists and IsValid()
        /// passes; a null license shows as not found.
        /// </summary>
        public void UpdateLicencaUI()
        {
            this.BeginInvoke(new MethodInvoker(() =>
            {
                if (ServerS.Ins.license != null && ServerS.Ins.license.IsValid())
                {
                    licence_info_label.Text = "Licenca važi do: " + ServerS.Ins.license.valid_until.ToString("dd.MM.yyyy");
                    licence_info_label.BackColor = Color.LightGreen;
                }
                else
                {
                    licence_info_label.Text = "Licenca nije pronadjena";
                    licence_info_label.BackColor = Color.IndianRed;
                }
            }));
        }

        /// <summary>
        /// Shows the printer as set only when printerName is neither null nor empty.
        /// </summary>
        public void UpdateStampacUI()
        {
            this.BeginInvoke(new MethodInvoker(() =>
            {
                if (SettingsS.Ins.printerName != null
                    && SettingsS.Ins.printerName.Length > 0)
                {
                    stampac_info_label.Text = "Štampač podešen";
                    stampac_info_label.BackColor = Color.LightGreen;
                }
                else
                {
                    stampac_info_label.Text = "Štampač nije podešen";
                    stampac_info_label.BackColor = Color.IndianRed;
                }
            }));
        }

        /// <summary>
        /// Clears the make and model shown by the last successful PingLpfr and turns the connection
        /// label red.
        /// </summary>
        public void OnLpfrDisconnected()
        {
            this.BeginInvoke(new MethodInvoker(() =>
            {
                lpfr_proizvodjac_textbox.Text = "";
                lpfr_model_textbox.Text = "";
                lpfr_connected_ui.BackColor = Color.IndianRed;
                lpfr_connected_ui.Text = "LPFR NIJE KONEKTOVAN";
            }));
        }

        /// <summary>
        /// Builds a new tray menu with Show and Exit entries; Exit calls Application.Exit.
        /// </summary>
        private void TrayMenuContext()
        {
            notifyIcon1.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            notifyIcon1.ContextMenuStrip.Items.Add("Prikazi", null, Tray_ShowMainWindow);
            notifyIcon1.ContextMenuStrip.Items.Add("Izlaz", null, Tray_Exit);
        }

        private void Tray_ShowMainWindow(Object sender, EventArgs e)
        {
            this.Show();
        }

        private void Tray_Exit(Object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void settings_button_Click(object sender, EventArgs e)
        {
            SettingsForm form = new SettingsForm();
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowDialog();
            form.Dispose();
        }

        /// <summary>
        /// PIN status is checked and settings are saved only when the ping succeeds; a failed ping
        /// has already shown its own message.
        /// </summary>
        private void ping_lpfr_button_Click(object sender, EventArgs e)
        {
            if (PingLpfr())
            {
                if (CheckForLPFRPinStatus())
                {
                    MessageBox.Show("PIN UNET");
                }
                else
                {
                    MessageBox.Show("PIN potreban");
                }

                SettingsS.Ins.SaveSettings();
            }
        }

        /// <summary>
        /// Success is judged by whether the LPFR response contains "0100", not by the bool
        /// returned. The box is emptied in either case, then a quiet PingLpfr refreshes the
        /// connection labels.
        /// </summary>
        private void enterPin_button_Click(object sender, EventArgs e)
        {
            string lpfr_response;
            bool success = APIClientS.Ins.lpfr_pin(pin_textbox.Text, out lpfr_response);

            pin_textbox.Text = "";

            if (!lpfr_response.Contains("0100"))
            {
                lpfr_pin_ui.Text = "PIN POTREBAN";
                lpfr_pin_ui.BackColor = Color.IndianRed;
                MessageBox.Show("Invalid pin");
            }
            else
            {
                lpfr_pin_ui.Text = "PIN UNET";
                lpfr_pin_ui.BackColor = Color.LightGreen;
                MessageBox.Show("Valid pin");
            }

            PingLpfr(false);

        }

        /// <summary>
        /// Enter in the PIN box acts like clicking the PIN button.
        /// </summary>
        private void enterPinOnEnter(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                enterPin_button_Click(this, new EventArgs());
            }
        }

        /// <summary>
        /// If the trimmed IP box text differs from the stored IP, it is saved before the status
        /// request. A failed request turns the label red and returns false. On success the method
        /// refreshes tax rates, fills make and model from the JSON, and turns the label green. A
        /// JSON parse error leaves those boxes unchanged but still counts as connected. useUI only
        /// decides whether message boxes appear.
        /// </summary>
        public bool PingLpfr(bool useUI = true)
        {
            string lpfr_response = null;

            if (!SettingsS.Ins.lpfrIP.Equals(lpfr_ip_textbox.Text.Trim()))
            {
                SettingsS.Ins.lpfrIP = lpfr_ip_textbox.Text.Trim();
                SettingsS.Ins.SaveSettings();
            }

            if (!APIClientS.Ins.lpfr_status(out lpfr_response))
            {
                lpfr_connected_ui.BackColor = Color.IndianRed;
                lpfr_connected_ui.Text = "LPFR NIJE KONEKTOVAN";
                if (useUI)
                {
                    MessageBox.Show("LPFR NIJE PRONADJEN");
                }
                return false;
            }

            TaxRatesS.Ins.GetTaxRatesFromLPFR(true);

            try
            {
                dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(lpfr_response);
                lpfr_proizvodjac_textbox.Text = (result.make != null) ? result.make : "";
                lpfr_model_textbox.Text = (result.model != null) ? result.model : "";
            }
            catch (Exception) { }

            lpfr_connected_ui.BackColor = Color.LightGreen;
            lpfr_connected_ui.Text = "LPFR KONEKTOVAN";
            if (useUI)
            {
                MessageBox.Show("LPFR Detektovan");
            }
            return true;
        }

        /// <summary>
        /// Sends its own status request instead of reusing PingLpfr's. The label starts red and
        /// turns green only when the parsed JSON has isPinRequired equal to false. A null,
        /// unparseable or missing response returns false.
        /// </summary>
        public bool CheckForLPFRPinStatus()
        {
            string lpfr_response = null;
            bool answer = false;
            APIClientS.Ins.lpfr_status(out lpfr_response);
            lpfr_pin_ui.Text = "PIN POTREBAN";
            lpfr_pin_ui.BackColor = Color.IndianRed;
            try
            {
                dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(lpfr_response);
                if (result != null && result.isPinRequired == false)
                {
                    lpfr_pin_ui.Text = "PIN UNET";
                    lpfr_pin_ui.BackColor = Color.LightGreen;
                    answer = true;
                }
            }
            catch (Exception) { }

            return answer;
        }

        public void UpdateEsirApiUI()
        {
            this.BeginInvoke(new MethodInvoker(() =>
            {
                if (RestS.Ins.RestRunning)
                {
                    esir_api_label.Text = "Esir api: http://localhost:" + SettingsS.Ins.esirAPIPort + "/esir";
                    esir_api_label.BackColor = Color.LightGreen;
                }
                else
                {
                    esir_api_label.Text = "Esir api: nije pokrenut";
                    esir_api_label.BackColor = Color.IndianRed;
                }
            }));
        }

        /// <summary>
        /// When configured is true, the label shows lastNazivProdajnogMesta as read from
        /// VSDCApiClientS at the moment the queued update runs.
        /// </summary>
        public void UpdateVPFRConfiguredUI(bool configured)
        {
            this.BeginInvoke(new MethodInvoker(delegate ()
            {
                if (configured)
                {
                    this.vpfr_label_ui.Text = "VPFR konfigurisan: "
                        + VPFR.VSDCApiClientS.Instance.lastNazivProdajnogMesta;
                    this.vpfr_label_ui.BackColor = Color.LightGreen;
                }
                else
                {
                    this.vpfr_label_ui.Text = "VPFR nije konfigurisan";
                    this.vpfr_label_ui.BackColor = Color.IndianRed;
                }
            }));
        }

        private void start_esir_api_Click(object sender, EventArgs e)
        {
            RestS.Ins.StartRestAPI();
        }

        private void stop_esir_api_Click(object sender, EventArgs e)
        {
            RestS.Ins.StopRestAPI();
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Show();
        }

        /// <summary>
        /// Copies the displayed machine ID so it can be pasted elsewhere.
        /// </summary>
        private void machine_id_label_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(machine_id_label.Text);
        }
    }
}

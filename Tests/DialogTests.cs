/*
 * Drives MainForm's dialogs without showing the main window and checks two settings paths
 * directly. Each UI test creates a MainForm, reads its Handle, and hands Ui.WhenOpen a lambda that
 * works the dialog. It then calls the non-public handler through Call, asserts on what the lambda
 * recorded, and disposes the form. The last two tests act on the shared SettingsS.Ins and the
 * current user's registry, which other tests also read.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using PRITAVEL;
using Xunit;

namespace ESIR.Tests
{
    /// <summary>The dialogs MainForm opens: the loading dialog at start, the tray close dialog and the settings.</summary>
    public class DialogTests
    {
        /// <summary>
        /// Looks the method up by name among non-public instance members, so a renamed or
        /// overloaded handler fails here before any assert runs. Exceptions thrown by the handler
        /// come back wrapped by Invoke.
        /// </summary>
        static void Call(MainForm form, string method, params object[] args)
        {
            typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
        }

        [Fact]
        public void LoadingDialog_IsModalUntilMainFormHidesIt()
        {
            Ui.Run(() =>
            {
                var main = new MainForm();
                // Reading Handle creates the native window without showing the form.
                var handle = main.Handle;
                bool modal = false;
                // The lambda captures Modal while the dialog is up, then ends it through
                // MainForm's own hide call.
                Ui.WhenOpen<Form_Loading>(loading => { modal = loading.Modal; main.HideLoadingDialog(); });
                Call(main, "ShowLoadingForm");
                // Modal is true only for a form shown with ShowDialog, so ShowLoadingForm blocked
                // until the hide call closed the dialog.
                Assert.True(modal);
                Assert.Empty(Application.OpenForms.OfType<Form_Loading>());
                main.Dispose();
            });
        }

        [Fact]
        public void ClosingHiddenWindow_AsksTrayCloseDialog_AndCancelKeepsProgram()
        {
            Ui.Run(() =>
            {
                var main = new MainForm();
                var handle = main.Handle;
                bool asked = false;
                Ui.WhenOpen<FormOnTrayClose>(dialog => { asked = true; Ui.Find<Button>(dialog, "cancel").PerformClick(); });
                // Cancel starts false, so a true Cancel afterwards can only come from the handler
                // keeping the program after the dialog's cancel button.
                var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Call(main, "MainForm_FormClosing", main, closing);
                Assert.True(asked);
                Assert.True(closing.Cancel);
                main.Dispose();
            });
        }

        [Fact]
        public void Settings_AcceptedWithNoPrinterPicked_KeepNoPrinter()
        {
            // Seeds a printer name that is no queue; accepting the dialog without picking a
            // printer must leave printerName empty.
            SettingsS.Ins.printerName = "Nije instaliran";
            Ui.Run(() =>
            {
                var main = new MainForm();
                var handle = main.Handle;
                Ui.WhenOpen<SettingsForm>(settings => Ui.Find<Button>(settings, "settings_prihvati").PerformClick());
                Call(main, "settings_button_Click", main, EventArgs.Empty);
                main.Dispose();
            });
            Assert.Equal("", SettingsS.Ins.printerName);
        }

        [Fact]
        public void StartWithWindows_TurnedOff_RemovesTheRunEntry()
        {
            SettingsS.Ins.SetRunOnStartup(true);
            SettingsS.Ins.SetRunOnStartup(false);
            // Turning startup on first guarantees an entry existed, so the null here comes from
            // SetRunOnStartup(false).
            Assert.Null(Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run").GetValue("briririo-esir_startup.vbs"));
        }

        [Fact]
        public void Settings_FromAnEmptyFile_AreTheDefaults()
        {
            // Keeps the shared SettingsS instance so LoadSettings can replace it here and the
            // finally block can put it back.
            FieldInfo instance = typeof(SettingsS).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            object shared = instance.GetValue(null);
            string cwd = Environment.CurrentDirectory, dir = Path.Combine(Path.GetTempPath(), "esir-settings-" + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(dir);
                // A fresh working folder holding only an empty settings.json leaves LoadSettings
                // nothing but its defaults.
                Environment.CurrentDirectory = dir;
                File.WriteAllText("settings.json", "");
                SettingsS.LoadSettings();
                Assert.Equal("9000", SettingsS.Ins.esirAPIPort);
            }
            finally
            {
                // The working directory and the shared instance are restored before SaveSettings,
                // so the save writes the settings the other tests run with.
                Environment.CurrentDirectory = cwd;
                instance.SetValue(null, shared);
                SettingsS.Ins.SaveSettings();
            }
        }
    }
}

using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PRITAVEL;
using Xunit;

namespace ESIR.Tests
{
    /// <summary>The dialogs MainForm opens: the loading dialog at start and the tray close dialog.</summary>
    public class DialogTests
    {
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
                var handle = main.Handle;
                bool modal = false;
                Ui.WhenOpen<Form_Loading>(loading => { modal = loading.Modal; main.HideLoadingDialog(); });
                Call(main, "ShowLoadingForm");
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
                var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Call(main, "Form1_FormClosing", main, closing);
                Assert.True(asked);
                Assert.True(closing.Cancel);
                main.Dispose();
            });
        }
    }
}

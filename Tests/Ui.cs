// Test helpers for windows: a scenario runs on its own STA thread with a message loop, and a timer
// acts on a dialog once it is open (modal dialogs block the scenario until they close).
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ESIR.Tests
{
    static class Ui
    {
        public static void Run(Action scenario)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { scenario(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(60000)) throw new TimeoutException("UI scenario did not finish");
            if (error != null) throw new Exception("UI scenario failed", error);
        }

        /// <summary>Calls act on the first open TForm; call before the step that shows it.</summary>
        public static void WhenOpen<TForm>(Action<TForm> act) where TForm : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }
    }
}

// The hourly removal of saved invoice replies (those that /esir/proveraRacuna/ answers) older than 14 h.
using System;
using System.IO;
using PRITAVEL.Singletons;
using Xunit;

namespace ESIR.Tests
{
    public class RestApiSavedRepliesTests
    {
        [Fact]
        public void SavedReplies_OlderThan14Hours_AreRemoved()
        {
            string dir = FileS.GetJidPosResponsesBaseDirectory();
            string old = dir + "old-" + Guid.NewGuid().ToString("N"), fresh = dir + "fresh-" + Guid.NewGuid().ToString("N");
            File.WriteAllText(old, "{}");
            File.WriteAllText(fresh, "{}");
            // Only old is moved back 15 h, past the 14 h limit; fresh keeps the current time.
            File.SetLastAccessTime(old, DateTime.Now.AddHours(-15));

            WorkersS.Ins.Init();
            try
            {
                // WaitFor polls until old is gone or its limit of 10 runs out.
                Assert.True(Hosts.WaitFor(() => !File.Exists(old), 10));
                Assert.True(File.Exists(fresh));
            }
            finally
            {
                // Stops the workers started by Init, so they do not outlive the test.
                WorkersS.Ins.Quit();
                File.Delete(fresh);
            }
        }
    }
}

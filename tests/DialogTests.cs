using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NS5000;
using NS5000Z;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Opens both dialogs on the X display (Xvfb) and closes them again.
    /// </summary>
    public class DialogTests
    {
        [Fact]
        public void AboutPanelShowsVersion()
        {
            using (AboutPanel about = new AboutPanel())
            {
                about.Show();
                Application.DoEvents();
                Assert.True(about.Visible);
                Assert.NotNull(about.Icon);
                // Splitting at '\n' leaves each '\r' on its line, so the first line is matched
                // with a trailing "\r".
                string[] lines = about.Controls["label2"].Text.Split('\n');
                Assert.EndsWith("Ver. 1.01\r", lines[0]);
                Assert.StartsWith("\u3000\u3000自動導入システム", lines[2]);
                about.Close();
            }
        }

        [Fact]
        public void BacklashOpensWithoutController()
        {
            Profiles.Write(null);
            using (Backlash dialog = new Backlash(new TeleScope.MyProfile(), new TeleScope.DriverLib()))
            {
                // Both reads fail while the port is closed: the user is warned, the boxes stay
                // empty and OK cannot write them.
                Task user = Desktop.ClickOk();
                dialog.Show();
                // Wait returns false if no warning box was answered within 10 seconds, so the test
                // fails rather than passing unseen.
                Assert.True(user.Wait(10000));
                Application.DoEvents();
                Assert.True(dialog.Visible);
                Assert.Equal("", dialog.Controls["numericUpDown1"].Text);
                Assert.Equal("", dialog.Controls["numericUpDown2"].Text);
                Assert.False(dialog.Controls["button1"].Enabled);
                dialog.Close();
            }
        }

        [Fact]
        public void BacklashStaysOpenWhenTheWriteFails()
        {
            Profiles.Write(Driver.Elements);
            TeleScope.DriverLib drv = new TeleScope.DriverLib();
            Assert.True(drv.Connect());
            using (Backlash dialog = new Backlash(new TeleScope.MyProfile(), drv))
            {
                dialog.Show();
                Application.DoEvents();
                // The link to the mount is lost before the user presses OK.
                NS5000Ctrl.Close();
                // PerformClick raises a modal message box that holds this thread until it is
                // answered, so the clicker must already be running.
                Task user = Desktop.ClickOk();
                ((Button)dialog.Controls["button1"]).PerformClick();
                Assert.True(user.Wait(10000));
                Assert.True(dialog.Visible);
                // The dialog must stay open without setting DialogResult.OK.
                Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                dialog.Close();
            }
            drv.DisconnectEnd();
            Thread.Sleep(600);
        }
    }
}

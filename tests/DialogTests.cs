using System.Windows.Forms;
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
                dialog.Show();
                Application.DoEvents();
                Assert.True(dialog.Visible);
                // Both reads fail while the port is closed, and the boxes show 999.
                Assert.Equal("999", dialog.Controls["numericUpDown1"].Text);
                Assert.Equal("999", dialog.Controls["numericUpDown2"].Text);
                dialog.Close();
            }
        }
    }
}

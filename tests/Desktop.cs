using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Tests
{
    /// <summary>
    /// Answers the driver's modal windows as a user would, with the mouse and keyboard of the X
    /// display (xdotool), while the test's own thread waits in the modal loop.
    /// </summary>
    public static class Desktop
    {
        private static void Xdotool(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            {
                p.WaitForExit(30000);
            }
        }

        private static int OkButtonsShown()
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", "search --onlyvisible --name \"^OK$\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                string ids = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return ids.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
            }
        }

        /// <summary>
        /// Clicks the OK button of the next window that has one, even where a window behind it
        /// shows an OK button too: it waits for one more OK button than are shown now, then
        /// passes over all of them and clicks the last, the one of the window on top.
        /// </summary>
        public static Task ClickOk()
        {
            int shown = OkButtonsShown();
            return Task.Run(() =>
            {
                DateTime end = DateTime.Now.AddSeconds(30);
                while (OkButtonsShown() <= shown && DateTime.Now < end) Thread.Sleep(100);
                Xdotool("search --onlyvisible --name \"^OK$\" mousemove --window %@ 20 10 click 1");
            });
        }

        /// <summary>Types new values into the Backlash dialog's boxes and clicks OK.</summary>
        public static Task EditBacklash(int dec, int ra)
        {
            return Task.Run(() =>
            {
                Xdotool("search --sync --name \"^Backlash$\" sleep 0.5 mousemove --window %1 100 21 click 1");
                Xdotool("key End BackSpace BackSpace BackSpace BackSpace type " + dec);
                Xdotool("key Tab Tab Tab End BackSpace BackSpace BackSpace BackSpace type " + ra);
                Xdotool("search --name \"^OK$\" mousemove --window %1 20 10 click 1");
            });
        }
    }
}

// Stand-in for the native live player. It decodes and renders nothing: it checks the URL it is
// given, keeps the player's state, and posts the first-frame notifications that a real player
// posts once video shows, so that the window's jobs run.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalreNoLib
{
    public class MediaPlayer
    {
        public const int WM_FIRSTFRAME1 = 0x8001;
        public const int WM_FIRSTFRAME2 = 0x8002;
        public const int WM_FIRSTFRAME3 = 0x8003;
        public const int WM_ENDOFSTREAM = 0x8004;

        private double volume = 5;
        private bool mute = false;
        private bool paused = false;
        private bool open = false;
        private bool relay = false;

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// No output-protection query exists here. -2 when two screens have the same bounds, as
        /// a duplicated display has, else 0.
        /// </summary>
        public static int CheckProtect()
        {
            Screen[] screens = Screen.AllScreens;
            if (screens.Select(s => s.Bounds).Distinct().Count() < screens.Length)
            {
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// Opens lorrazo://live?N, or lorrazo://livt?N while the relay runs, and posts FirstFrame1
        /// and FirstFrame2 to hwnd. Any other URL opens nothing.
        /// </summary>
        public void Open(IntPtr hwnd, string url)
        {
            int tunerId;
            bool known = url.StartsWith("lorrazo://live?") || (relay && url.StartsWith("lorrazo://livt?"));
            if (!known || !int.TryParse(url.Substring("lorrazo://live?".Length), out tunerId))
            {
                return;
            }
            open = true;
            paused = false;
            PostMessage(hwnd, WM_FIRSTFRAME1, IntPtr.Zero, IntPtr.Zero);
            PostMessage(hwnd, WM_FIRSTFRAME2, IntPtr.Zero, IntPtr.Zero);
        }

        public void StartRemoteLive(string ip, int port, int tunerId)
        {
            relay = true;
        }

        public void StopRemoteLive()
        {
            relay = false;
        }

        public void StopRender()
        {
            open = false;
        }

        /// <summary>
        /// Each call toggles between paused and playing.
        /// </summary>
        public void PauseRender()
        {
            if (open)
            {
                paused = !paused;
            }
        }

        public void Shutdown(IntPtr hwnd)
        {
            open = false;
            paused = false;
        }

        public double GetVolume()
        {
            return volume;
        }

        public void SetVolume(double volume)
        {
            this.volume = Math.Max(0, Math.Min(10, volume));
        }

        public bool GetMute()
        {
            return mute;
        }

        public void SetMute(bool mute)
        {
            this.mute = mute;
        }
    }
}

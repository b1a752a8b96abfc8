using System;
using System.Windows.Controls;
using CalreNoLib;

namespace CalreNo
{
    /// <summary>
    /// The black video area. It passes MainWindow's calls on to the player, and turns the
    /// player's window messages into events.
    /// </summary>
    public class LorrazoMediaElement : Border
    {
        private MediaPlayer player = new MediaPlayer();

        public event EventHandler FirstFrame1;
        public event EventHandler FirstFrame2;
        public event EventHandler FirstFrame3;
        public event EventHandler EndOfStream;

        public LorrazoMediaElement()
        {
            Background = System.Windows.Media.Brushes.Black;
        }

        public void Open(IntPtr hwnd, string url)
        {
            player.Open(hwnd, url);
        }

        public void StartRemoteLive(string ip, int port, int tunerId)
        {
            player.StartRemoteLive(ip, port, tunerId);
        }

        public void StopRemoteLive()
        {
            player.StopRemoteLive();
        }

        public void StopRender()
        {
            player.StopRender();
        }

        public void PauseRender()
        {
            player.PauseRender();
        }

        public void Shutdown(IntPtr hwnd)
        {
            player.Shutdown(hwnd);
        }

        public double GetVolume()
        {
            return player.GetVolume();
        }

        public void SetVolume(double volume)
        {
            player.SetVolume(volume);
        }

        public bool GetMute()
        {
            return player.GetMute();
        }

        public void SetMute(bool mute)
        {
            player.SetMute(mute);
        }

        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            EventHandler notification = null;
            switch (msg)
            {
                case MediaPlayer.WM_FIRSTFRAME1:
                    notification = FirstFrame1;
                    break;

                case MediaPlayer.WM_FIRSTFRAME2:
                    notification = FirstFrame2;
                    break;

                case MediaPlayer.WM_FIRSTFRAME3:
                    notification = FirstFrame3;
                    break;

                case MediaPlayer.WM_ENDOFSTREAM:
                    notification = EndOfStream;
                    break;

                default:
                    return IntPtr.Zero;
            }
            handled = true;
            notification?.Invoke(this, EventArgs.Empty);
            return IntPtr.Zero;
        }
    }
}

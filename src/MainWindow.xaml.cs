/*
 * Runs one live-TV viewing window for a single tuner. It opens the player's live stream, either
 * locally or through a remote relay, and keeps it running with a watchdog timer and a restart on
 * end of stream. Once a second it copies the tuner's state from an HTTP interface into a view
 * model. Several DispatcherTimers share the window's fields and drive polling, the protection
 * re-check, menu auto-hide, message expiry, cursor hiding, stream retry and channel cycling.
 * Button handlers call the same HTTP interface and pass the returned tuner status to
 * UpdateTunerStatus; an exception in any of these HTTP-backed handlers closes the window. Window
 * placement or full-screen state is restored per tuner on load and saved on close.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using CalreNoLib;
using System.Windows.Interop;

namespace CalreNo
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Becomes true only after Window_Loaded passes the protection check and schedules the
        /// stream open. While it is false, Window_Closing skips all cleanup, so a window closed by
        /// the failed load check never calls StopRender or Shutdown.
        /// </summary>
        private bool isPlay = false;
        /// <summary>
        /// Stays null when PlayerMode equals the value tested in Window_Loaded, which is why
        /// Window_Closing checks it for null before stopping it.
        /// </summary>
        private DispatcherTimer hdcpTimer;
        private DispatcherTimer tunerTimer;
        private DispatcherTimer closeTimer;
        private DispatcherTimer messageTimer;
        private DispatcherTimer cursorTimer;
        /// <summary>
        /// Watchdog that reopens the stream. FirstFrame1 and FirstFrame3 restart it and FirstFrame2
        /// stops it, so it fires only when FirstFrame2 does not follow within the interval.
        /// </summary>
        private DispatcherTimer retryTimer;
        /// <summary>
        /// Tracks whether the title and menu grids are shown; ToggleMenu reads it to choose between
        /// showing and hiding them.
        /// </summary>
        private bool is_show = false;
        /// <summary>
        /// Channel-cycling timer. Button_Click_CH creates it at most once, and its null check keeps
        /// repeated clicks from adding more timers.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Position in service_id for the cycling timer. It is advanced before use, so the first
        /// tick tunes service_id[1], not service_id[0].
        /// </summary>
        private int index = 0;
        /// <summary>
        /// These three are copied from each poll's tuner status and read by the info, list and EPG
        /// handlers. The starting values of 1 hold until the first poll succeeds.
        /// </summary>
        private int currentType = 1;
        private int currentServiceID = 1;
        private int currentEventID = 1;
        /// <summary>
        /// Lets FirstFrame1 copy the player's volume and mute state into the model once, on the
        /// first frame only.
        /// </summary>
        private bool first_play = true;
        /// <summary>
        /// Last logo URL that was built. It starts empty, so the first status update always loads a
        /// logo.
        /// </summary>
        private String lastLogo = "";

        /// <summary>
        /// Sequence that the cycling timer tunes through with type 1, wrapping back to the start
        /// after the last entry.
        /// </summary>
        private int[] service_id = { 1024, 1032, 27704, 1040, 1064, 1048, 1072, 1056, 23608, 23610 };

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts LayoutRoot's DataContext on every call, and nearly every handler relies on it. A
        /// DataContext of another type throws InvalidCastException here, and an unset one yields
        /// null, so callers fail on their first member access.
        /// </summary>
        public MainWindowModel GetViewModel()
        {
            return (MainWindowModel)LayoutRoot.DataContext;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handle is valid by the time Loaded runs. The hook below sends every window
            // message to mediaElement.WndProc, and its return value and handled flag become the
            // window's result.
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;

            HwndSource source = HwndSource.FromHwnd(hwnd);
            source.AddHook(new HwndSourceHook(WndProc));

            Environment env = Environment.GetInstance();
            // Local viewing is detected by comparing IPAddress with the loopback address string.
            // The same test chooses the stream URL, the remote relay and the cleanup path
            // throughout this class. TunerID is zero-based, so TunerID 0 is shown as tuner 1.
            if (env.IPAddress.CompareTo("127.0.0.1") == 0)
            {
                this.Title = "ライブ視聴 (チューナー " + (env.TunerID + 1) + ")";
            }
            else
            {
                this.Title = "ライブ視聴 (サーバー " + env.IPAddress + ", チューナー " + (env.TunerID + 1) + ")";
            }

            // The check runs unless PlayerMode equals this fixed value. A nonzero CheckProtect
            // result ends viewing before any stream opens. Only -2 gets the message about
            // duplicated multi-display output; any other nonzero code gets the general message.
            if (Properties.Settings.Default.PlayerMode != 112233)
            {
                int ret = MediaPlayer.CheckProtect();
                if (ret != 0)
                {
                    if (ret == -2)
                    {
                        System.Windows.MessageBox.Show("マルチディスプレイ環境で表示画面を複製している場合、デジタル放送のコンテンツ保護のため、視聴できません");
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("デジタル放送のコンテンツ保護により、著作権保護をサポートしていないディスプレイ環境では、視聴できません");
                    }
                    // Close runs here while isPlay is still false, so Window_Closing returns at
                    // once and no player cleanup is attempted.
                    this.Close();
                    return;
                }

                // The protection check repeats every 2 seconds for the life of the window, and
                // hdcpTimer_Tick handles a failure.
                hdcpTimer = new DispatcherTimer();
                hdcpTimer.Interval = new TimeSpan(0, 0, 2);
                hdcpTimer.Tick += new EventHandler(hdcpTimer_Tick);
                hdcpTimer.Start();
            }

            mediaElement.FirstFrame1 += new EventHandler(mediaElement_FirstFrame1);
            mediaElement.FirstFrame2 += new EventHandler(mediaElement_FirstFrame2);
            mediaElement.FirstFrame3 += new EventHandler(mediaElement_FirstFrame3);
            mediaElement.EndOfStream += new EventHandler(mediaElement_EndOfStream);

            // BeginInvoke queues the open to run after this handler returns, so the watchdog and
            // other timers below already exist when first-frame events start calling them. For a
            // remote server the relay is started on port PortNo + 1 + TunerID before opening; with
            // PortNo 8000 and tuner 2, that is port 8003.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                dialogSet0.Visibility = Visibility.Visible;
                if (env.IPAddress.CompareTo("127.0.0.1") != 0)
                {
                    mediaElement.StartRemoteLive(env.IPAddress, env.PortNo + 1 + env.TunerID, env.TunerID);
                    mediaElement.Open(hwnd, "lorrazo://livt?" + env.TunerID);
                }
                else
                {
                    mediaElement.Open(hwnd, "lorrazo://live?" + env.TunerID);
                }
            }));

            // Set only after the protection check has passed, which lets Window_Closing tell a
            // playing window from one closed during load.
            isPlay = true;

            // Polls once a second; tunerTimer_Tick stops and restarts it around each request so
            // requests never overlap.
            tunerTimer = new DispatcherTimer(DispatcherPriority.Normal);
            tunerTimer.Interval = new TimeSpan(0, 0, 0, 1);
            tunerTimer.Tick += new EventHandler(tunerTimer_Tick);
            tunerTimer.Start();

            // None of these timers starts here. ShowMenu starts closeTimer, each message display
            // starts messageTimer, and cursorTimer runs only in full screen.
            closeTimer = new DispatcherTimer(DispatcherPriority.Normal);
            closeTimer.Interval = new TimeSpan(0, 0, 0, 5);
            closeTimer.Tick += new EventHandler(closeTimer_Tick);

            messageTimer = new DispatcherTimer(DispatcherPriority.Normal);
            messageTimer.Interval = new TimeSpan(0, 0, 0, 3);
            messageTimer.Tick += new EventHandler(messageTimer_Tick);

            cursorTimer = new DispatcherTimer(DispatcherPriority.Normal);
            cursorTimer.Interval = new TimeSpan(0, 0, 0, 5);
            cursorTimer.Tick += new EventHandler(cursorTimer_Tick);

            retryTimer = new DispatcherTimer(DispatcherPriority.Normal);

            // The watchdog interval is 1 second when the OS minor version is 2 and 15 seconds
            // otherwise. Only Minor is tested, so any major version with minor 2 gets the short
            // interval.
            OperatingSystem osVer = System.Environment.OSVersion;
            if (osVer.Version.Minor == 2)
            {
                retryTimer.Interval = new TimeSpan(0, 0, 0, 1);
            } else
            {
                retryTimer.Interval = new TimeSpan(0, 0, 0, 15);
            }
            retryTimer.Tick += new EventHandler(retryTimer_Tick);

            MainWindowModel m = GetViewModel();
            // Placement is restored only for tuners 0 to 2, each from its own settings. A value of
            // -1 in win_max_n means nothing was saved, 1 opens full screen with cursor hiding, and
            // any other value restores the saved rectangle.
            if (env.TunerID == 0)
            {
                if (Properties.Settings.Default.win_max_1 != -1)
                {
                    if (Properties.Settings.Default.win_max_1 == 1)
                    {
                        m.IsScreen = true;
                        this.Topmost = true;
                        this.WindowStyle = WindowStyle.None;
                        this.WindowState = WindowState.Maximized;
                        cursorTimer.Start();
                    }
                    else
                    {
                        if (Properties.Settings.Default.win_x_1 != -1)
                        {
                            Rectangle rect = new Rectangle(
                                Properties.Settings.Default.win_x_1,
                                Properties.Settings.Default.win_y_1,
                                Properties.Settings.Default.win_width_1,
                                Properties.Settings.Default.win_height_1
                            );

                            // The saved rectangle is applied only if its top-left corner lies
                            // inside some screen's bounds. For example, x = 2500 with a single
                            // 1920-pixel-wide screen at the origin matches no screen, so the
                            // window keeps its default position. Width and height are not tested.
                            foreach (Screen scrn in System.Windows.Forms.Screen.AllScreens)
                            {
                                if (scrn.Bounds.Contains(rect.X, rect.Y))
                                {
                                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                                    this.Left = Properties.Settings.Default.win_x_1;
                                    this.Top = Properties.Settings.Default.win_y_1;
                                    this.Width = Properties.Settings.Default.win_width_1;
                                    this.Height = Properties.Settings.Default.win_height_1;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else if (env.TunerID == 1)
            {
                if (Properties.Settings.Default.win_max_2 != -1)
                {
                    if (Properties.Settings.Default.win_max_2 == 1)
                    {
                        m.IsScreen = true;
                        this.Topmost = true;
                        this.WindowStyle = WindowStyle.None;
                        this.WindowState = WindowState.Maximized;
                        cursorTimer.Start();
                    }
                    else
                    {
                        if (Properties.Settings.Default.win_x_2 != -1)
                        {
                            Rectangle rect = new Rectangle(
                                Properties.Settings.Default.win_x_2,
                                Properties.Settings.Default.win_y_2,
                                Properties.Settings.Default.win_width_2,
                                Properties.Settings.Default.win_height_2
                            );

                            foreach (Screen scrn in System.Windows.Forms.Screen.AllScreens)
                            {
                                if (scrn.Bounds.Contains(rect.X, rect.Y))
                                {
                                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                                    this.Left = Properties.Settings.Default.win_x_2;
                                    this.Top = Properties.Settings.Default.win_y_2;
                                    this.Width = Properties.Settings.Default.win_width_2;
                                    this.Height = Properties.Settings.Default.win_height_2;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else if (env.TunerID == 2)
            {
                if (Properties.Settings.Default.win_max_3 != -1)
                {
                    if (Properties.Settings.Default.win_max_3 == 1)
                    {
                        m.IsScreen = true;
                        this.Topmost = true;
                        this.WindowStyle = WindowStyle.None;
                        this.WindowState = WindowState.Maximized;
                        cursorTimer.Start();
                    }
                    else
                    {
                        if (Properties.Settings.Default.win_x_3 != -1)
                        {
                            Rectangle rect = new Rectangle(
                                Properties.Settings.Default.win_x_3,
                                Properties.Settings.Default.win_y_3,
                                Properties.Settings.Default.win_width_3,
                                Properties.Settings.Default.win_height_3
                            );

                            foreach (Screen scrn in System.Windows.Forms.Screen.AllScreens)
                            {
                                if (scrn.Bounds.Contains(rect.X, rect.Y))
                                {
                                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                                    this.Left = Properties.Settings.Default.win_x_3;
                                    this.Top = Properties.Settings.Default.win_y_3;
                                    this.Width = Properties.Settings.Default.win_width_3;
                                    this.Height = Properties.Settings.Default.win_height_3;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stop followed by Start makes the full watchdog interval count from this frame.
        /// </summary>
        void mediaElement_FirstFrame1(object sender, EventArgs e)
        {
            retryTimer.Stop();
            retryTimer.Start();
            if (first_play)
            {
                first_play = false;
                MainWindowModel m = GetViewModel();
                m.Volume = mediaElement.GetVolume();
                m.IsMute = mediaElement.GetMute();
            }
        }

        /// <summary>
        /// This is the only first-frame event that stops the watchdog without restarting it. It
        /// also hides dialogSet0, the overlay shown at load, on poll faults and after end of
        /// stream.
        /// </summary>
        void mediaElement_FirstFrame2(object sender, EventArgs e)
        {
            retryTimer.Stop();
            dialogSet0.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Restarts the watchdog like FirstFrame1 but does not touch volume or mute.
        /// </summary>
        void mediaElement_FirstFrame3(object sender, EventArgs e)
        {
            retryTimer.Stop();
            retryTimer.Start();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Every message for this window passes through the player first, and the player
            // decides handled and the return value.
            return mediaElement.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cleanup runs only for a window that passed the load-time protection check.
            if (!isPlay)
            {
                return;
            }

            // Timers are stopped before the player is torn down so that neither the poll nor the
            // watchdog can reopen the stream during shutdown.
            if (hdcpTimer != null)
            {
                hdcpTimer.Stop();
            }

            if (tunerTimer != null)
            {
                tunerTimer.Stop();
            }

            if (closeTimer != null)
            {
                closeTimer.Stop();
            }

            if (messageTimer != null)
            {
                messageTimer.Stop();
            }

            if (retryTimer != null)
            {
                retryTimer.Stop();
            }
            // StopRender runs immediately. Shutdown and the remote relay stop are queued and run
            // only after this closing event has returned.
            mediaElement.StopRender();

            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                mediaElement.Shutdown(hwnd);

                Environment env = Environment.GetInstance();
                if (env.IPAddress.CompareTo("127.0.0.1") != 0)
                {
                    mediaElement.StopRemoteLive();
                }
            }));
        }

        /// <summary>
        /// When the periodic protection check fails, playback stops before the message box is
        /// shown. The box is modal, so without this the video would keep playing while it waits.
        /// This timer and the watchdog are stopped first, as timers still tick while the box waits.
        /// </summary>
        private void hdcpTimer_Tick(object sender, EventArgs e)
        {
            // Repeats the load-time check; zero lets viewing continue at the 2-second cadence.
            int ret = MediaPlayer.CheckProtect();
            if (ret != 0)
            {
                hdcpTimer.Stop();
                retryTimer.Stop();
                this.mediaElement.StopRender();
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                    mediaElement.Shutdown(hwnd);

                    Environment env = Environment.GetInstance();
                    if (env.IPAddress.CompareTo("127.0.0.1") != 0)
                    {
                        mediaElement.StopRemoteLive();
                    }
                }));

                if (ret == -2)
                {
                    System.Windows.MessageBox.Show("マルチディスプレイ環境で表示画面を複製している場合、デジタル放送のコンテンツ保護のため、視聴できません");
                }
                else
                {
                    System.Windows.MessageBox.Show("デジタル放送のコンテンツ保護により、著作権保護をサポートしていないディスプレイ環境では、視聴できません");
                }
                // Close runs Window_Closing, which shuts the player down again.
                this.Close();
            }
        }

        private async void tunerTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped before awaiting so a slow response cannot overlap the next
                // tick. It is restarted only at the end of a successful pass, because the catch
                // closes the window instead.
                this.tunerTimer.Stop();

                Environment env = Environment.GetInstance();

                LorrazoHttpIF http = new LorrazoHttpIF();
                http.IPAddress = env.IPAddress;
                http.PortNo = env.PortNo;

                List<TunerStatus> list = await http.GetDeviceStatus();
                // If the server returns fewer entries than TunerID + 1, this throws and the window
                // closes.
                TunerStatus status = list[env.TunerID];

                // Stored so later info, list and EPG requests target what the tuner is actually
                // showing.
                this.currentType = status.Type;
                this.currentServiceID = status.ServiceID;
                this.currentEventID = status.EventID;

                UpdateTunerStatus(status);

                MainWindowModel m = GetViewModel();

                // Faults are checked in order: no lock gives message 5, then CasStatus -1 gives 6,
                // then -2 gives 7. The MessageText guard keeps the 3-second messageTimer from
                // restarting every second. Once that timer resets MessageText to 0, the next poll
                // shows the message again, so a lasting fault reappears about every 4 seconds
                // while the overlay stays up.
                if (status.IsLock == 0)
                {
                    if (m.MessageText != 5) {
                        m.MessageIcon = 1;
                        m.MessageText = 5;
                        dialogSet2.Visibility = Visibility.Visible;
                        messageTimer.Stop();
                        messageTimer.Start();
                    }
                    dialogSet0.Visibility = Visibility.Visible;
                }
                else if (status.CasStatus == -1)
                {
                    if (m.MessageText != 6)
                    {
                        m.MessageIcon = 1;
                        m.MessageText = 6;
                        dialogSet2.Visibility = Visibility.Visible;
                        messageTimer.Stop();
                        messageTimer.Start();
                    }
                    dialogSet0.Visibility = Visibility.Visible;
                }
                else if (status.CasStatus == -2)
                {
                    if (m.MessageText != 7)
                    {
                        m.MessageIcon = 1;
                        m.MessageText = 7;
                        dialogSet2.Visibility = Visibility.Visible;
                        messageTimer.Stop();
                        messageTimer.Start();
                    }
                    dialogSet0.Visibility = Visibility.Visible;
                }
                else
                {
                    if (m.MessageText == 5)
                    {
                        dialogSet2.Visibility = Visibility.Hidden;
                        m.MessageText = 0;
                        messageTimer.Stop();
                    }
                    else if (m.MessageText == 6)
                    {
                        dialogSet2.Visibility = Visibility.Hidden;
                        m.MessageText = 0;
                        messageTimer.Stop();
                    }
                    else if (m.MessageText == 7)
                    {
                        dialogSet2.Visibility = Visibility.Hidden;
                        m.MessageText = 0;
                        messageTimer.Stop();
                    }
                }
                this.tunerTimer.Start();
            }
            catch
            {
                this.Close();
            }
        }

        /// <summary>
        /// A click on the command surface toggles the menu.
        /// </summary>
        private void Command_ButtonClick(object sender, EventArgs e)
        {
            ToggleMenu();
        }

        private void Command_ButtonClick2(object sender, EventArgs e)
        {
            // Closes all menu dialogs and stops the countdown. The menu itself stays visible until
            // it is toggled or hidden.
            this.dialogSet1.Visibility = Visibility.Hidden;
            this.dialogSet3.Visibility = Visibility.Hidden;
            this.dialogSet4.Visibility = Visibility.Hidden;
            closeTimer.Stop();
        }

        private void ToggleMenu()
        {
            if (!is_show)
            {
                ShowMenu();
                return;
            }

            MainWindowModel m = GetViewModel();
            // A pinned menu is not hidden by a click; only unpinning or HideMenu releases it.
            if (m.IsPin) {
                return;
            }
            HideMenu();
        }

        void closeTimer_Tick(object sender, EventArgs e)
        {
            // Fires after 5 idle seconds, and HideMenu stops the timer, so each countdown fires
            // only once.
            HideMenu();
        }

        void messageTimer_Tick(object sender, EventArgs e)
        {
            // This timer is not stopped here, so it keeps firing every 3 seconds. Every message
            // display restarts it, which gives each new message the full 3 seconds.
            dialogSet2.Visibility = Visibility.Hidden;
            MainWindowModel m = GetViewModel();
            m.MessageText = 0;
        }

        private void ShowMenu()
        {
            titleGrid.Visibility = Visibility.Visible;
            menuGrid.Visibility = Visibility.Visible;
            is_show = true;
            // Starts the 5-second auto-hide countdown; ResetCloseTimer restarts it on each menu
            // action.
            closeTimer.Start();
        }

        private void HideMenu()
        {
            titleGrid.Visibility = Visibility.Hidden;
            menuGrid.Visibility = Visibility.Hidden;
            this.dialogSet1.Visibility = Visibility.Hidden;
            this.dialogSet3.Visibility = Visibility.Hidden;
            this.dialogSet4.Visibility = Visibility.Hidden;
            is_show = false;
            MainWindowModel m = GetViewModel();
            // Clearing the pin here means the next time the menu is shown it starts unpinned and
            // will auto-hide.
            m.IsPin = false;
            closeTimer.Stop();
            // Also hides the quality popup, so it never stays open after the menu is gone.
            qualitySetting.Visibility = Visibility.Hidden;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ResetCloseTimer()
        {
            MainWindowModel m = GetViewModel();
            // A pinned menu keeps its countdown stopped; otherwise the countdown restarts from a
            // full 5 seconds.
            if (!m.IsPin)
            {
                closeTimer.Stop();
                closeTimer.Start();
            }
        }

        private void Pin_ButtonClick(object sender, EventArgs e)
        {
            MainWindowModel m = GetViewModel();
            // Unpinning starts the countdown straight away; pinning stops it.
            if (m.IsPin)
            {
                m.IsPin = false;
                closeTimer.Start();
            }
            else
            {
                m.IsPin = true;
                closeTimer.Stop();
            }
        }

        private void Volume_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();
        }

        private void Mute_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();

            MainWindowModel m = GetViewModel();
            // The model flag is flipped and then pushed to the player; the player's own state is
            // not read back.
            if (m.IsMute)
            {
                m.IsMute = false;
            }
            else
            {
                m.IsMute = true;
            }
            mediaElement.SetMute(m.IsMute);
        }

        private void Volume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            MainWindowModel m = GetViewModel();
            // Sends the model's Volume to the player rather than the event's new value.
            mediaElement.SetVolume(m.Volume);
        }

        private void Play_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();

            MainWindowModel m = GetViewModel();
            // The flag is flipped in both branches, and PauseRender is called whichever way it
            // flips.
            if (m.IsPlay)
            {
                m.IsPlay = false;
            }
            else
            {
                m.IsPlay = true;
            }
            mediaElement.PauseRender();
        }

        private async void Info_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();

            // A second click on Info closes the panel without a request.
            if (dialogSet3.Visibility == Visibility.Visible)
            {
                dialogSet3.Visibility = Visibility.Hidden;
                return;
            }

            try
            {
                Environment env = Environment.GetInstance();

                LorrazoHttpIF http = new LorrazoHttpIF();
                http.IPAddress = env.IPAddress;
                http.PortNo = env.PortNo;

                // Uses the type, service and event IDs from the most recent poll.
                EventRecord record = await http.GetEventInfo(currentType, currentServiceID, currentEventID);

                MainWindowModel m = GetViewModel();
                // Set before the null check, so the combined channel label updates even when no
                // event record is returned.
                m.ChannelNoAndName = m.ChannelNo + " " + m.ServiceName;

                // With no record, message 4 is shown instead of the panel.
                if (record == null)
                {
                    m.MessageIcon = 1;
                    m.MessageText = 4;
                    dialogSet2.Visibility = Visibility.Visible;
                    messageTimer.Stop();
                    messageTimer.Start();
                    if (!m.IsPin)
                    {
                        closeTimer.Stop();
                    }
                    return;
                }

                // Start and end times are minutes counted from the Unix epoch. DateTime here has
                // Unspecified kind, which ToLocalTime treats as UTC, so the value is shifted to
                // local time. For example, StartTime 0 and EndTime 30 give a range 30 minutes
                // long.
                DateTime startTime = new DateTime(1970, 1, 1);
                startTime = startTime.AddMinutes(record.StartTime);
                startTime = startTime.ToLocalTime();

                DateTime endTime = new DateTime(1970, 1, 1);
                endTime = endTime.AddMinutes(record.EndTime);
                endTime = endTime.ToLocalTime();

                m.ChannelDate = startTime.ToShortTimeString() + " ～ " + endTime.ToShortTimeString();
                m.ChannelTitle = m.Title;

                // The main and extended descriptions are joined, and the server's <br> breaks
                // become newlines for display.
                String desc = record.Description + record.ExDesc;
                desc = desc.Replace("<br>", "\n");
                m.ChannelDesc = desc;

                // The info panel replaces any other dialog, and stopping the countdown keeps the
                // menu open while the panel is read.
                this.dialogSet1.Visibility = Visibility.Hidden;
                this.dialogSet2.Visibility = Visibility.Hidden;
                this.dialogSet4.Visibility = Visibility.Hidden;
                this.dialogSet3.Visibility = Visibility.Visible;

                if (!m.IsPin)
                {
                    closeTimer.Stop();
                }
            }
            catch
            {
                this.Close();
            }
        }

        private void List_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();

            // A second click closes the list; otherwise the list opens for the channel type from
            // the last poll.
            if (dialogSet1.Visibility == Visibility.Visible)
            {
                dialogSet1.Visibility = Visibility.Hidden;
                return;
            }

            this.dialogSet2.Visibility = Visibility.Hidden;
            this.dialogSet3.Visibility = Visibility.Hidden;
            this.dialogSet4.Visibility = Visibility.Hidden;
            this.dialogSet1.Visibility = Visibility.Visible;
            ShowChannel(currentType);
            MainWindowModel m = GetViewModel();
            if (!m.IsPin)
            {
                closeTimer.Stop();
            }
        }

        private async void Audio_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();

            MainWindowModel m = GetViewModel();
            // Switching audio is refused while recording.
            if (m.IsRec)
            {
                return;
            }
            // This local shadows the cycling index field. AudioIndex 0 requests track 1, and any
            // other value requests track 0.
            int index = 0;
            if (m.AudioIndex == 0) {
                index = 1;
            } else
            {
                index = 0;
            }

            try
            {
                Environment env = Environment.GetInstance();

                LorrazoHttpIF http = new LorrazoHttpIF();
                http.IPAddress = env.IPAddress;
                http.PortNo = env.PortNo;

                GenericResult res = await http.SwitchAudio(env.TunerID, index);

                // A nonzero Result shows message 1, but the returned tuner status is applied
                // either way.
                if (res.Result != 0)
                {
                    m.MessageIcon = 1;
                    m.MessageText = 1;
                    dialogSet2.Visibility = Visibility.Visible;
                    messageTimer.Stop();
                    messageTimer.Start();
                }
                UpdateTunerStatus(res.Tuner);
            }
            catch
            {
                this.Close();
            }
        }

        private void Quality_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();

            // Opening the popup is refused while recording; closing it is always allowed.
            if (qualitySetting.Visibility == Visibility.Hidden)
            {
                MainWindowModel m = GetViewModel();
                if (m.IsRec)
                {
                    return;
                }
                qualitySetting.Visibility = Visibility.Visible;
            }
            else
            {
                qualitySetting.Visibility = Visibility.Hidden;
            }
        }

        private void Quality1_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();
            // The four buttons map to quality values 0 to 3, which match the labels set in
            // UpdateTunerStatus.
            SetBitrate(0);
        }

        private void Quality2_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();
            SetBitrate(1);
        }

        private void Quality3_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();
            SetBitrate(2);
        }

        private void Quality4_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();
            SetBitrate(3);
        }

        private async void SetBitrate(int quality)
        {
            try
            {
                Environment env = Environment.GetInstance();

                LorrazoHttpIF http = new LorrazoHttpIF();
                http.IPAddress = env.IPAddress;
                http.PortNo = env.PortNo;

                GenericResult res = await http.SetBitrate(env.TunerID, quality);

                if (res.Result != 0)
                {
                    MainWindowModel m = GetViewModel();
                    m.MessageIcon = 1;
                    m.MessageText = 1;
                    dialogSet2.Visibility = Visibility.Visible;
                    messageTimer.Stop();
                    messageTimer.Start();
                }
                // The popup closes even when Result is nonzero, after the error message has been
                // queued.
                UpdateTunerStatus(res.Tuner);
                this.qualitySetting.Visibility = Visibility.Hidden;
            }
            catch
            {
                this.Close();
            }
        }

        /// <summary>
        /// Receives status from the poll, the audio switch and the bitrate change, and writes
        /// channel, logo, service, title, audio, quality and recording state into the model.
        /// </summary>
        private void UpdateTunerStatus(TunerStatus tuner)
        {
            MainWindowModel m = GetViewModel();

            // channelChanged is true when the channel number changed in this update. Recording
            // messages are skipped on a channel change, so the status that comes with a switch
            // does not look like a recording start or stop.
            bool channelChanged = false;
            if (m.ChannelNo != tuner.ChannelNo)
            {
                channelChanged = true;
            }

            m.ChannelNo = tuner.ChannelNo;

            Environment env = Environment.GetInstance();
            string logoUrl;

            // The logo URL is built from the server address, channel type and service ID.
            logoUrl = "http://" + env.IPAddress + ":" + env.PortNo + "/logo/logo_" + tuner.Type + "_" + tuner.ServiceID + ".png";

            // The logo is rebuilt only when the URL changes, so steady polls do not reload it.
            // lastLogo is updated even when creation throws, so a failing URL is not retried until
            // the channel changes, and the catch keeps the previous logo.
            if (!lastLogo.Equals(logoUrl))
            {
                try
                {
                    var logoUri = new Uri(logoUrl);
                                                    
                    var logo = new BitmapImage();
                    logo.BeginInit();
                    logo.UriSource = logoUri;
                    logo.EndInit();

                    m.ChannelLogo = logo;
                }
                catch
                {
                }
                lastLogo = logoUrl;
            }

            m.ServiceName = tuner.ServiceName;
            m.Title = tuner.Title;

            m.AudioIndex = tuner.AudioIndex;
            // Index 0 is labelled as the first track; any other value is labelled as the second.
            if (m.AudioIndex == 0)
            {
                audio.InfoStr = "第一\n音声";
            }
            else
            {
                audio.InfoStr = "第二\n音声";
            }

            m.Quality = tuner.Quality;
            // Quality values outside 0 to 3 leave the previous label in place.
            switch (m.Quality)
            {
                case 0:
                    quality.InfoStr = "標準";
                    break;

                case 1:
                    quality.InfoStr = "高画質";
                    break;

                case 2:
                    quality.InfoStr = "長時間";
                    break;

                case 3:
                    quality.InfoStr = "スマホ用";
                    break;
            }

            // A recording stop shows message 3 and a start shows message 2, but only on a real
            // transition without a channel change. IsRec is updated in every case.
            if (tuner.DoRecord == 0)
            {
                if (!channelChanged)
                {
                    if (m.IsRec)
                    {
                        m.MessageIcon = 1;
                        m.MessageText = 3;
                        dialogSet2.Visibility = Visibility.Visible;
                        messageTimer.Stop();
                        messageTimer.Start();
                    }
                }
                m.IsRec = false;
            }
            else
            {
                if (!channelChanged)
                {
                    if (!m.IsRec)
                    {
                        m.MessageIcon = 1;
                        m.MessageText = 2;
                        dialogSet2.Visibility = Visibility.Visible;
                        messageTimer.Stop();
                        messageTimer.Start();
                    }
                }
                m.IsRec = true;
            }
        }

        private async void EventRec_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();

            MainWindowModel m = GetViewModel();
            // Starts a recording with mode 1 only when none is running. IsRec and the start
            // message come from the next status update, not from this call.
            if (m.IsRec)
            {
                return;
            }

            try
            {
                Environment env = Environment.GetInstance();

                LorrazoHttpIF http = new LorrazoHttpIF();
                http.IPAddress = env.IPAddress;
                http.PortNo = env.PortNo;

                await http.StartRecord(env.TunerID, 1);
            }
            catch
            {
                this.Close();
            }
        }

        private async void Rec_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();

            try
            {
                Environment env = Environment.GetInstance();

                LorrazoHttpIF http = new LorrazoHttpIF();
                http.IPAddress = env.IPAddress;
                http.PortNo = env.PortNo;

                MainWindowModel m = GetViewModel();
                // The choice follows the model's IsRec, which can trail the server by up to one
                // poll.
                if (m.IsRec)
                {
                    await http.StopRecord(env.TunerID);
                }
                else
                {
                    await http.StartRecord(env.TunerID, 0);
                }
                this.qualitySetting.Visibility = Visibility.Hidden;
            }
            catch
            {
                this.Close();
            }
        }

        private void Screen_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();

            MainWindowModel m = GetViewModel();

            // Leaving full screen stops cursor hiding and restores the arrow first, so the cursor
            // cannot stay hidden in windowed mode.
            if (m.IsScreen)
            {
                cursorTimer.Stop();
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                m.IsScreen = false;

                this.Topmost = false;
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.WindowState = WindowState.Normal;
            }
            else
            {
                m.IsScreen = true;
                this.Topmost = true;
                this.WindowStyle = WindowStyle.None;
                this.WindowState = WindowState.Maximized;
                cursorTimer.Start();
            } 
        }

        private void Epg_ButtonClick(object sender, EventArgs e)
        {
            ResetCloseTimer();

            Environment env = Environment.GetInstance();
            // Opens the EPG page for the last polled channel type through the shell's handler for
            // the URL.
            Process.Start("http://" + env.IPAddress + ":" + env.PortNo + "/epg.html?channel_type=" + currentType);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // These three buttons reload the channel list for types 1, 2 and 3 without changing
            // currentType.
            ShowChannel(1);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            ShowChannel(2);
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            ShowChannel(3);
        }

        private async void ShowChannel(int type)
        {
            try
            {
                Environment env = Environment.GetInstance();

                LorrazoHttpIF http = new LorrazoHttpIF();
                http.IPAddress = env.IPAddress;
                http.PortNo = env.PortNo;

                List<ChannelRecord> channels = await http.GetChannels(type);
                // If the channel list is null, the shown list and m.Type stay as they were.
                if (channels == null)
                {
                    return;
                }

                MainWindowModel m = GetViewModel();
                // The list is cleared before the second request, so an empty list remains if the
                // events request throws and closes the window.
                m.Channels.Clear();
                m.Type = type;

                List<CurrEventRecord> events = await http.GetCurrEvents(type);
                // Without current events, every channel is listed without a programme title.
                if (events == null)
                {
                    for (int i = 0; i < channels.Count; i++)
                    {
                        m.Channels.Add(new ChannelModel() { Type = channels[i].Type, ServiceID = channels[i].ServiceID, ChannelNo = channels[i].ChannelNo, ServiceName = channels[i].ServiceName });
                    }
                }
                else
                {
                    // Each channel is checked against the events in order, and the first event
                    // that names it decides the outcome. A ServiceID match adds the channel with
                    // that event's title. A ShareServiceID1 or ShareServiceID2 match ends the scan
                    // without adding the channel. No match adds it without a title.
                    for (int i = 0; i < channels.Count; i++)
                    {
                        Boolean find = false;
                        for (int j = 0; j < events.Count; j++)
                        {
                            if (channels[i].ServiceID == events[j].ServiceID)
                            {
                                m.Channels.Add(new ChannelModel() { Type = channels[i].Type, ServiceID = channels[i].ServiceID, ChannelNo = channels[i].ChannelNo, ServiceName = channels[i].ServiceName, Title = events[j].Title });
                                find = true;
                                break;
                            }
                            if (channels[i].ServiceID == events[j].ShareServiceID1)
                            {
                                find = true;
                                break;
                            }
                            if (channels[i].ServiceID == events[j].ShareServiceID2)
                            {
                                find = true;
                                break;
                            }
                        }
                        if (!find)
                        {
                            m.Channels.Add(new ChannelModel() { Type = channels[i].Type, ServiceID = channels[i].ServiceID, ChannelNo = channels[i].ChannelNo, ServiceName = channels[i].ServiceName });
                        }
                    }
                }
            }
            catch
            {
                this.Close();
            }
        }

        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.dialogSet1.Visibility = Visibility.Hidden;
            this.dialogSet2.Visibility = Visibility.Hidden;
            this.dialogSet3.Visibility = Visibility.Hidden;
            this.dialogSet4.Visibility = Visibility.Hidden;
            // Hides the dialogs and marks the menu hidden, while the title and menu grids are left
            // to the restarted countdown below.
            is_show = false;

            // The change is queued so the double-click event finishes first. The async lambda cast
            // to Action runs as async void, so its own catch is the only handler for its failures.
            this.Dispatcher.BeginInvoke((Action)(async () =>
            {
                try
                {
                    MainWindowModel m = GetViewModel();
                    Environment env = Environment.GetInstance();

                    LorrazoHttpIF http = new LorrazoHttpIF();
                    http.IPAddress = env.IPAddress;
                    http.PortNo = env.PortNo;

                    // Tunes by service ID and passes -1 for the channel number;
                    // ChannelInput_ButtonClick does the reverse.
                    await http.ChangeChannel(env.TunerID, m.SelectedChannel.Type, m.SelectedChannel.ServiceID, -1);

                    if (!m.IsPin)
                    {
                        closeTimer.Start();
                    }
                }
                catch
                {
                    this.Close();
                }
            }));
        }

        void mediaElement_EndOfStream(object sender, EventArgs e)
        {
            // Stops rendering at once, then queues a full restart of the player.
            this.mediaElement.StopRender();

            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                mediaElement.Shutdown(hwnd);

                dialogSet0.Visibility = Visibility.Visible;

                Environment env = Environment.GetInstance();
                // A remote stream gets its relay stopped and started again before the reopen,
                // which the watchdog retry does not do.
                if (env.IPAddress.CompareTo("127.0.0.1") != 0)
                {
                    mediaElement.StopRemoteLive();
                    mediaElement.StartRemoteLive(env.IPAddress, env.PortNo + 1 + env.TunerID, env.TunerID);
                    mediaElement.Open(hwnd, "lorrazo://livt?" + env.TunerID);
                }
                else
                {
                    mediaElement.Open(hwnd, "lorrazo://live?" + env.TunerID);
                }

                MainWindowModel m = GetViewModel();
                // Marks the model as playing because a fresh stream has just been opened.
                m.IsPlay = true;
            }));
        }

        private void Button_Click_Input(object sender, RoutedEventArgs e)
        {
            MainWindowModel m = GetViewModel();
            // Clears any earlier entry and swaps the channel list for the number keypad.
            m.ChannelNoInput = "";
            this.dialogSet1.Visibility = Visibility.Hidden;
            this.dialogSet4.Visibility = Visibility.Visible;
            return;
        }

        private void Button_Click_CH(object sender, RoutedEventArgs e)
        {
            // Only one cycling timer is ever created; later clicks do nothing.
            if (dispatcherTimer != null) {
                return;
            }

            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval = new TimeSpan(0, 0, 30);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Start();
        }

        private async void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Wraps at the array length: with ten entries, index 9 becomes 10 and is reset to 0.
            this.index++;
            if (this.index == this.service_id.Length)
            {
                this.index = 0;
            }

            try
            {
                Environment env = Environment.GetInstance();

                LorrazoHttpIF http = new LorrazoHttpIF();
                http.IPAddress = env.IPAddress;
                http.PortNo = env.PortNo;

                // Cycles within type 1 by service ID, with -1 as the channel number.
                await http.ChangeChannel(env.TunerID, 1, this.service_id[this.index], -1);
            }
            catch
            {
                this.Close();
            }
        }

        private void ChannelInput_ButtonClick(object sender, EventArgs e)
        {
            this.dialogSet1.Visibility = Visibility.Hidden;
            this.dialogSet2.Visibility = Visibility.Hidden;
            this.dialogSet3.Visibility = Visibility.Hidden;
            this.dialogSet4.Visibility = Visibility.Hidden;
            is_show = false;

            this.Dispatcher.BeginInvoke((Action)(async () =>
            {
                try
                {
                    MainWindowModel m = GetViewModel();
                    int chNo = 0;
                    try
                    {
                        // An entry that cannot be parsed, including an empty one, returns
                        // silently, without a message and without restarting the countdown.
                        chNo = int.Parse(m.ChannelNoInput);
                    }
                    catch
                    {
                        return;
                    }
                    Environment env = Environment.GetInstance();

                    LorrazoHttpIF http = new LorrazoHttpIF();
                    http.IPAddress = env.IPAddress;
                    http.PortNo = env.PortNo;

                    // Uses m.Type from the last ShowChannel call and -1 for the service ID. A
                    // false result shows message 8.
                    bool retStatus = await http.ChangeChannel(env.TunerID, m.Type, -1, chNo);
                    if (!retStatus)
                    {
                        m.MessageIcon = 1;
                        m.MessageText = 8;
                        dialogSet2.Visibility = Visibility.Visible;
                        messageTimer.Stop();
                        messageTimer.Start();
                    }

                    if (!m.IsPin)
                    {
                        closeTimer.Start();
                    }
                }
                catch
                {
                    this.Close();
                }
            }));
        }

        private void SetChannelNoInput(String addNo)
        {
            MainWindowModel m = GetViewModel();
            // Entry is capped at three digits, so "12" followed by "3" gives "123" and further
            // digits are ignored. Leading zeros parse away, so "012" tunes channel 12.
            if (m.ChannelNoInput.Length == 3) {
                return;
            }
            m.ChannelNoInput += addNo;
        }

        private void ChannelDelete_ButtonClick(object sender, EventArgs e)
        {
            MainWindowModel m = GetViewModel();
            m.ChannelNoInput = "";
            return;
        }

        private void Button1_ButtonClick(object sender, EventArgs e)
        {
            SetChannelNoInput("1");
        }

        private void Button2_ButtonClick(object sender, EventArgs e)
        {
            SetChannelNoInput("2");
        }

        private void Button3_ButtonClick(object sender, EventArgs e)
        {
            SetChannelNoInput("3");
        }

        private void Button4_ButtonClick(object sender, EventArgs e)
        {
            SetChannelNoInput("4");
        }

        private void Button5_ButtonClick(object sender, EventArgs e)
        {
            SetChannelNoInput("5");
        }

        private void Button6_ButtonClick(object sender, EventArgs e)
        {
            SetChannelNoInput("6");
        }

        private void Button7_ButtonClick(object sender, EventArgs e)
        {
            SetChannelNoInput("7");
        }

        private void Button8_ButtonClick(object sender, EventArgs e)
        {
            SetChannelNoInput("8");
        }

        private void Button9_ButtonClick(object sender, EventArgs e)
        {
            SetChannelNoInput("9");
        }

        private void Button0_ButtonClick(object sender, EventArgs e)
        {
            SetChannelNoInput("0");
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MainWindowModel m = GetViewModel();
            // Only full screen hides the cursor; movement shows it again and starts the 5-second
            // hide delay.
            if (m.IsScreen)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                cursorTimer.Start();
            }
        }

        private void cursorTimer_Tick(object sender, EventArgs e)
        {
            // The timer stops itself, so the cursor hides once per idle period, and only if the
            // window is still in full screen.
            cursorTimer.Stop();
            MainWindowModel m = GetViewModel();
            if (m.IsScreen)
            {
                this.Cursor = System.Windows.Input.Cursors.None;
            }
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            MainWindowModel m = GetViewModel();
            // Escape leaves full screen the same way the screen button does; other keys, and
            // Escape in windowed mode, are ignored.
            if (m.IsScreen)
            {
                if (e.Key == Key.Escape)
                {
                    cursorTimer.Stop();
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    m.IsScreen = false;

                    this.Topmost = false;
                    this.WindowStyle = WindowStyle.SingleBorderWindow;
                    this.WindowState = WindowState.Normal;
                }
            }
        }

        void retryTimer_Tick(object sender, EventArgs e)
        {
            // Stops itself so it cannot fire again during the reopen; the next FirstFrame1 or
            // FirstFrame3 restarts it.
            retryTimer.Stop();
            mediaElement.StopRender();
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                mediaElement.Shutdown(hwnd);

                Environment env = Environment.GetInstance();
                // Only the player is reopened; a remote relay started earlier is left running.
                if (env.IPAddress.CompareTo("127.0.0.1") != 0)
                {
                    mediaElement.Open(hwnd, "lorrazo://livt?" + env.TunerID);
                }
                else 
                {
                    mediaElement.Open(hwnd, "lorrazo://live?" + env.TunerID);
                }
            }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindowModel m = GetViewModel();

            Environment env = Environment.GetInstance();
            // Placement is saved per tuner for tuners 0 to 2. In full screen only the flag is
            // written, so the last windowed rectangle is kept. The int casts truncate, so a Left
            // of 100.7 is saved as 100.
            if (env.TunerID == 0)
            {
                if (m.IsScreen)
                {
                    Properties.Settings.Default.win_max_1 = 1;
                }
                else
                {
                    Properties.Settings.Default.win_max_1 = 0;
                    Properties.Settings.Default.win_x_1 = (int)this.Left;
                    Properties.Settings.Default.win_y_1 = (int)this.Top;
                    Properties.Settings.Default.win_width_1 = (int)this.Width;
                    Properties.Settings.Default.win_height_1 = (int)this.Height;
                }
            }
            else if (env.TunerID == 1)
            {
                if (m.IsScreen)
                {
                    Properties.Settings.Default.win_max_2 = 1;
                }
                else
                {
                    Properties.Settings.Default.win_max_2 = 0;
                    Properties.Settings.Default.win_x_2 = (int)this.Left;
                    Properties.Settings.Default.win_y_2 = (int)this.Top;
                    Properties.Settings.Default.win_width_2 = (int)this.Width;
                    Properties.Settings.Default.win_height_2 = (int)this.Height;
                }
            }
            else if (env.TunerID == 2)
            {
                if (m.IsScreen)
                {
                    Properties.Settings.Default.win_max_3 = 1;
                }
                else
                {
                    Properties.Settings.Default.win_max_3 = 0;
                    Properties.Settings.Default.win_x_3 = (int)this.Left;
                    Properties.Settings.Default.win_y_3 = (int)this.Top;
                    Properties.Settings.Default.win_width_3 = (int)this.Width;
                    Properties.Settings.Default.win_height_3 = (int)this.Height;
                }
            }
            // Save runs for every tuner, including those with no placement settings.
            Properties.Settings.Default.Save();
        }
    }
}

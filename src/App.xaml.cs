using System.Windows;

namespace CalreNo
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Command line: CalreNo.exe [IPAddress [PortNo [TunerID]]]. A value left out keeps its
        /// default in Environment.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Environment env = Environment.GetInstance();
            if (e.Args.Length > 0)
            {
                env.IPAddress = e.Args[0];
            }
            if (e.Args.Length > 1)
            {
                env.PortNo = int.Parse(e.Args[1]);
            }
            if (e.Args.Length > 2)
            {
                env.TunerID = int.Parse(e.Args[2]);
            }
        }
    }
}

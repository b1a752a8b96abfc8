namespace CalreNo
{
    /// <summary>
    /// The tuner server and tuner that this window shows, from the command line. 127.0.0.1 is
    /// the local tuner.
    /// </summary>
    public class Environment
    {
        private static readonly Environment instance = new Environment();

        public string IPAddress { get; set; } = "127.0.0.1";
        public int PortNo { get; set; } = 8080;
        public int TunerID { get; set; } = 0;

        private Environment()
        {
        }

        public static Environment GetInstance()
        {
            return instance;
        }
    }
}

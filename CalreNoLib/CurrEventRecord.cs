namespace CalreNoLib
{
    /// <summary>
    /// The programme on air now on ServiceID, and on the services that share it.
    /// </summary>
    public class CurrEventRecord
    {
        public int ServiceID { get; set; }
        public int ShareServiceID1 { get; set; }
        public int ShareServiceID2 { get; set; }
        public string Title { get; set; }
    }
}

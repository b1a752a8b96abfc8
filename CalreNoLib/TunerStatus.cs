/*
 * Holds one tuner's state, deserialized by Json.NET from the server's JSON: GetDeviceStatus
 * returns one per tuner, indexed by TunerID, and each tuner command's GenericResult carries one.
 */
namespace CalreNoLib
{
    /// <summary>
    /// One tuner's state as the tuner server reports it.
    /// </summary>
    public class TunerStatus
    {
        public int Type { get; set; }
        public int ServiceID { get; set; }
        public int EventID { get; set; }
        public int ChannelNo { get; set; }
        public string ServiceName { get; set; }
        public string Title { get; set; }
        public int AudioIndex { get; set; }
        public int Quality { get; set; }
        public int DoRecord { get; set; }
        public int IsLock { get; set; }
        public int CasStatus { get; set; }
    }
}

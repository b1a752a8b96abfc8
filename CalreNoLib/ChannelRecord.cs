namespace CalreNoLib
{
    public class ChannelRecord
    {
        public int Type { get; set; }
        public int ServiceID { get; set; }
        public int ChannelNo { get; set; }
        public string ServiceName { get; set; }
    }
}

namespace CalreNo
{
    /// <summary>
    /// One row of the channel list.
    /// </summary>
    public class ChannelModel
    {
        public int Type { get; set; }
        public int ServiceID { get; set; }
        public int ChannelNo { get; set; }
        public string ServiceName { get; set; }
        public string Title { get; set; }
    }
}

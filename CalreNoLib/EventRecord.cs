namespace CalreNoLib
{
    /// <summary>
    /// A programme. StartTime and EndTime are minutes since 1970-01-01 UTC.
    /// </summary>
    public class EventRecord
    {
        public int StartTime { get; set; }
        public int EndTime { get; set; }
        public string Description { get; set; }
        public string ExDesc { get; set; }
    }
}

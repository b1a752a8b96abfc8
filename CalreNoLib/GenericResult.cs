namespace CalreNoLib
{
    /// <summary>
    /// The answer to a tuner command: Result 0 on success, and the tuner's status after it.
    /// </summary>
    public class GenericResult
    {
        public int Result { get; set; }
        public TunerStatus Tuner { get; set; }
    }
}

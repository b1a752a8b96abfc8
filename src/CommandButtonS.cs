namespace CalreNo
{
    /// <summary>
    /// The smaller CommandButton of the number pad.
    /// </summary>
    public class CommandButtonS : CommandButton
    {
        public CommandButtonS()
        {
            Width = 50;
            Height = 40;
        }
    }
}

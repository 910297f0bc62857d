namespace Logging.OP
{
    /// <summary>
    /// A result that also tells why it could not be worked out: ErrorMessage is empty when Bool is
    /// the answer.
    /// </summary>
    public class BoolAndErrorMessage
    {
        public bool Bool { get; set; }

        public string ErrorMessage { get; set; } = string.Empty;

        public string ToStringForLogging()
        {
            return $"Bool {Bool} ErrorMessage '{ErrorMessage}'";
        }
    }
}

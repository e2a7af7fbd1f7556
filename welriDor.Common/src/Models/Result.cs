/*
 * The outcome of an operation: a success flag, a message and an error scope as text.
 */
namespace welriDor.Common.Models
{
    public class Result
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string ErrorScope { get; set; }
    }
}

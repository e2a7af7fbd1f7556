/*
 * Status levels; Log writes the member's name into each line.
 */
namespace welriDor.Common.Models.Enums
{
    public enum LogStatus
    {
        Default,
        Verbose,
        Information,
        Success,
        Error,
    }
}

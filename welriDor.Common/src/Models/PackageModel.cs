namespace welriDor.Common.Models
{
    /// <summary>
    /// The licence package answer of the service; the plug-in only logs it.
    /// </summary>
    public class PackageModel
    {
    }
}

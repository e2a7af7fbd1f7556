namespace NetOpenX.Rest.Client.Model.NetOpenX
{
    /// <summary>
    /// Gets or Sets Meta
    /// </summary>
    public class Meta
    {
    }
}

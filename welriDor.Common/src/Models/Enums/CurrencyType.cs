namespace welriDor.Common.Models.Enums
{
    /// <summary>
    /// Currencies by their Netsis currency number (NETSIS..KUR.NETSISSIRA), the same numbers as
    /// Constant.NetsisCurrencyTypes.
    /// </summary>
    public enum CurrencyType
    {
        TL = 0,
        USD = 1,
        EUR = 2,
    }
}

using System.Collections.Generic;

namespace welriDor.Common
{
    public static class Constant
    {
        /// <summary>
        /// Netsis currency numbers and their codes. The local currency is known both as "TL" and
        /// "TRY", so a list of pairs is used rather than a dictionary.
        /// </summary>
        public static readonly List<KeyValuePair<int, string>> NetsisCurrencyTypes = new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int, string>(0, "TL"),
            new KeyValuePair<int, string>(0, "TRY"),
            new KeyValuePair<int, string>(1, "USD"),
            new KeyValuePair<int, string>(2, "EUR"),
        };
    }
}

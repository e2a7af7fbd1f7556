using System.Linq;
using System.Text.RegularExpressions;

namespace welriDor.Common.Utility
{
    public static class CommonHelper
    {
        /// <summary>
        /// The IBAN's form: two letters, two check digits, then letters and digits; a Turkish
        /// IBAN is 26 characters long.
        /// </summary>
        public static bool IsIbanMatch(string iban)
        {
            if (string.IsNullOrEmpty(iban) || !Regex.IsMatch(iban, "^[A-Z]{2}[0-9]{2}[A-Z0-9]{11,30}$"))
                return false;

            return !iban.StartsWith("TR") || iban.Length == 26;
        }

        public static bool IsAllCharactersZero(string value)
        {
            return !string.IsNullOrEmpty(value) && value.All(c => c == '0');
        }

        /// <summary>
        /// Turkish letters to their ASCII look-alikes: "Şişli Çarşı" gives "Sisli Carsi".
        /// </summary>
        public static string ToEng(string value)
        {
            if (value == null)
                return null;

            const string turkish = "çÇğĞıİöÖşŞüÜ";
            const string ascii = "cCgGiIoOsSuU";
            var chars = value.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                var index = turkish.IndexOf(chars[i]);
                if (index >= 0)
                    chars[i] = ascii[index];
            }

            return new string(chars);
        }
    }
}

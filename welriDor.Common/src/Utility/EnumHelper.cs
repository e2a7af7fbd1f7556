using System;
using System.ComponentModel;
using System.Linq;

namespace welriDor.Common.Utility
{
    public static class EnumHelper
    {
        /// <summary>
        /// The member's Description attribute, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                                 .Cast<DescriptionAttribute>()
                                 .FirstOrDefault();
            return attribute?.Description ?? value.ToString();
        }
    }
}

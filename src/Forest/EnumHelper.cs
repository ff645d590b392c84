/*
 * Returns an enum value's Description attribute text, else its name; null gives null.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Diagnostics;

namespace Forest
{
    public class EnumHelper
    {
        public static string GetDescription(Enum @enum)
        {
            if (@enum == null)
                return null;

            string description = @enum.ToString();
            try
            {
                // A value matching no single declared member, such as a combined flag, has no
                // field by that name, so GetField returns null and the catch shows the error and
                // kills the process.
                DescriptionAttribute[] attributes =
                    (DescriptionAttribute[])@enum.GetType().GetField(@enum.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes.Length > 0)
                {
                    description = attributes[0].Description;
                }
            }
            catch (Exception m)
            {
                MessageBox.Show(m.Message, "enum description", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                Process.GetCurrentProcess().Kill();
            }

            return description;
        }
    }
}

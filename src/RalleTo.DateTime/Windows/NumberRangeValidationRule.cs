/*
 * A WPF ValidationRule that accepts text parsing as an integer within MinValue and MaxValue, both
 * inclusive, and otherwise returns a message naming the field.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace RalleTo.DateTime.Windows 
{
    public class NumberRangeValidationRule : ValidationRule
    {
        public string Name { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A value that is not a string, or not a whole number such as "3.5", fails the check.
            // With bounds 1 to 60, "60" passes and "61" fails.
            if (int.TryParse(value as string, out int num) && MinValue <= num && num <= MaxValue)
            {
                return ValidationResult.ValidResult;
            }
            else
            {
                return new ValidationResult(false, $"{Name} can set between {MinValue} and {MaxValue}");
            }
        }
    }
}

// Stand-in for the TimeZoneNames NuGet package (not served here): TZNames.GetAbbreviationsForTimeZone,
// with the abbreviations computed from the .NET TimeZoneInfo names (initials of their words).
using System;
using System.Linq;

namespace TimeZoneNames
{
    public class TimeZoneValues
    {
        public string Standard { get; set; }
        public string Daylight { get; set; }
    }

    public static class TZNames
    {
        // The language is not used: the names come from .NET (ICU) in the current UI culture.
        public static TimeZoneValues GetAbbreviationsForTimeZone(string timeZoneId, string language)
        {
            TimeZoneInfo timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            return new TimeZoneValues
            {
                Standard = Abbreviate(timeZone.StandardName),
                Daylight = Abbreviate(timeZone.DaylightName)
            };
        }

        private static string Abbreviate(string name)
        {
            if (name == "Coordinated Universal Time")
            {
                return "UTC";
            }
            string[] words = (name ?? string.Empty).Split(new[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2)
            {
                // A single word is already an abbreviation ("UTC", "IST", "+0530").
                return name;
            }
            return new string(words.Where(w => char.IsLetter(w[0])).Select(w => char.ToUpperInvariant(w[0])).ToArray());
        }
    }
}

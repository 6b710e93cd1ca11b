// Stands in for the TimeAgo package: hands on to Humanizer with the culture the caller names.
using System.Globalization;
using Humanizer;

namespace TimeAgo
{
    public static partial class DateTimeExtensions
    {
        public static string TimeAgo(this DateTime dateTime, string culture) => dateTime.Humanize(culture: new CultureInfo(culture));
    }
}

using System;
using System.Globalization;

namespace TaichiHome.Controls
{
    /// <summary>
    /// Turns a stand-by duration written as a TimeSpan ("d.hh:mm:ss", "hh:mm:ss" or "hh:mm") into
    /// whole hours and minutes; input that does not parse gives an empty text.
    /// </summary>
    public class DateTimeStrParser
    {
        public string OutputStr { get; private set; }

        public DateTimeStrParser(string str)
        {
            TimeSpan duration;
            OutputStr = TimeSpan.TryParse(str, CultureInfo.InvariantCulture, out duration)
                ? string.Format("{0} h {1} min", (int)duration.TotalHours, duration.Minutes)
                : string.Empty;
        }
    }
}

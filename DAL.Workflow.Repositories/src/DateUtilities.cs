using System;
using System.Globalization;

namespace SharedKernel.Global.Helper
{
    public static class DateUtilities
    {
        /// <summary>
        /// The Um Al-Qura date as yyyy/MM/dd, e.g. 2024-03-11 gives 1445/09/01.
        /// </summary>
        public static string ConvertDateToHijri(DateTime date)
        {
            var calendar = new UmAlQuraCalendar();
            return $"{calendar.GetYear(date):0000}/{calendar.GetMonth(date):00}/{calendar.GetDayOfMonth(date):00}";
        }
    }
}

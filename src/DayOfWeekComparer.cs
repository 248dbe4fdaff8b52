/*
 * Orders days of the week Monday first and Sunday last by treating Sunday (0) as 7 before
 * comparing.
 */
using System;
using System.Collections.Generic;

namespace RaldaNo
{
    public class DayOfWeekComparer : IComparer<DayOfWeek>
    {
        private static int ModifyDayOfWeek(DayOfWeek x)
        {
            return x == 0 ? 7 : (int)x;
        }

        public int Compare(DayOfWeek x, DayOfWeek y)
        {
            return ModifyDayOfWeek(x).CompareTo(ModifyDayOfWeek(y));
        }
    }
}

/*
 * Report takes its status as an int, while the nested StatusEnum names status values from 1 to 5.
 */
namespace RaldaNo
{
    using System;

    public interface IReportingService
    {
        void Report(int status, string message);

        public enum StatusEnum
        {
            Start = 1,
            Stop = 2,
            StartTask = 3,
            FinishTask = 4,
            Exception = 5,
        }
    }
}

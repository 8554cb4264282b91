using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    /// <summary>
    /// Scheduling class for calculating the next time for the Synchronisation
    /// </summary>
    public static class Scheduling
    {
        /// <summary>
        /// Calculates the time until next run.
        /// </summary>
        /// <param name="schedules">The schedules.</param>
        /// <param name="firstTaskRun">if set to <c>true</c> [first task run].</param>
        /// <param name="secondsOffset">The seconds offset.</param>
        /// <returns>Time until next run</returns>
        public static TimeSpan CalculateTimeUntilNextRun(List<Schedule> schedules, bool firstTaskRun, int secondsOffset)
        {
            // calculate time until next run
            TimeSpan delayTimeSpan = new TimeSpan();

            // Only a single repeating schedule is treated as an interval; several schedules are
            // always treated as fixed times of day, ignoring IntervalRepeat.
            if (schedules.Count == 1 && schedules[0].IntervalRepeat)
            {
                //type of scheduling that repeates
                if(!firstTaskRun && schedules[0].Start != TimeSpan.Zero)
                {
                    // this will handle the case where a designated time has been set in the configuration file
                    delayTimeSpan = GetTimeUntilNextSheduledRun(schedules[0].Start);
                }
                else
                {
                    //initial time calculated so far from started of the service
                    var now = SystemTime.Now;
                    // Works out to exactly IntervalRepeatMinutes, e.g. 30 gives 00:30:00. The two
                    // SystemTime.Now reads don't cancel, so any gap between them shortens the
                    // delay slightly.
                    delayTimeSpan = now.AddMinutes(schedules[0].IntervalRepeatMinutes).Subtract(SystemTime.Now);
                }
            }
            else if (schedules.Any())
            {
                //scheduled at given time
                var grouping = schedules.Select(sched => sched.Start).ToList();
                // An empty list skips both branches, so the delay is just the seconds offset.
                delayTimeSpan = GetTimeUntilNextSheduledRun(grouping);
            }

            //additional delay, to wait some time after subscription proxy starts before calculating how long we have to wait before running the task again
            return delayTimeSpan.Add(TimeSpan.FromSeconds(secondsOffset));
        }

        /// <summary>
        /// Gets the time until next sheduled run.
        /// </summary>
        /// <param name="schedules">The schedules.</param>
        /// <returns></returns>
        private static TimeSpan GetTimeUntilNextSheduledRun(List<TimeSpan> schedules)
        {
            // Use DateTime.TimeOfDay as this has a datatype of TimeSpan so it can be given a > on the below 
            var now = SystemTime.Now;
            // Schedules are compared as local times of day, so Start values are local clock times.
            var timeNow = now.ToLocalTime().TimeOfDay;

            // First look for first schedule after now
            var firstSchedule =
                schedules.OrderBy(time => time).FirstOrDefault(time => time > timeNow);

            // Calc delayTimeSpan time now then time elapsed until next discovered
            var delayTime = firstSchedule.Subtract(timeNow);

            // If timespan is zero this means there is no schedule today so find the first
            // one tomorrow
            if (firstSchedule == TimeSpan.Zero)
            {
                // Find schedule earliest in day
                firstSchedule = schedules.OrderBy(time => time).FirstOrDefault();

                //Need to calculate time until midnight plus adding running time up to schedule
                delayTime = TimeSpan.FromDays(1) - timeNow + firstSchedule;
            }

            // Example: at 22:00 with schedules 06:00 and 18:00 nothing is later today, so the
            // delay is 24h - 22h + 6h = 8h. A schedule of exactly 00:00 can never match later in
            // the day, and reaches this fallback instead.
            return delayTime;
        }

        /// <summary>
        /// Gets the time until next sheduled run.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        /// <returns></returns>
        private static TimeSpan GetTimeUntilNextSheduledRun(TimeSpan schedule)
        {
            // Wraps the single start time so both paths share the same next-occurrence logic.
            return GetTimeUntilNextSheduledRun(new List<TimeSpan> { schedule });
        }
    }
}

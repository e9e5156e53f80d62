/*
 * Reboots all devices at fixed times of day. The constructor parses a comma-separated list into
 * sorted TimeSpans and, when any are valid, starts a timer that calls CheckAndTriggerReboot every
 * five minutes. Under a lock taken without waiting, so a tick that finds a reboot still running
 * just returns, each call checks whether any slot's latest occurrence has passed since the last
 * successful reboot and, if so, runs the injected delegate synchronously. The last reboot time is
 * the only state kept between ticks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PLS.Utils
{
    /// <summary>
    /// Manages optional timer-based reboots of all devices.
    /// Accepted formats: "hh:mm:ss" (multiple entries comma-separated).
    /// Each slot fires at most once per day.
    /// </summary>
    public sealed class RebootScheduleManager : IDisposable
    {
        /// <summary>
        /// Slots are checked only this often, so a reboot can start up to five minutes after its
        /// time, and the first check waits one full interval.
        /// </summary>
        private static readonly TimeSpan CheckInterval = TimeSpan.FromMinutes(5);

        private readonly List<TimeSpan> _scheduledTimes;
        private readonly object _rebootLock = new object();
        private readonly Func<Task<bool>> _rebootAllDevicesAsync;

        /// <summary>
        /// Set at construction, so slots that passed before the manager was created never fire;
        /// afterwards it moves only when the delegate reports success.
        /// </summary>
        private DateTime _lastRebootTime;
        private Timer _checkTimer;

        public RebootScheduleManager(string scheduleString, Func<Task<bool>> rebootAllDevicesAsync)
        {
            _rebootAllDevicesAsync = rebootAllDevicesAsync ?? throw new ArgumentNullException(nameof(rebootAllDevicesAsync));
            _scheduledTimes = ParseSchedule(scheduleString);
            _lastRebootTime = DateTime.Now;

            if (_scheduledTimes.Count > 0)
            {
                _checkTimer = new Timer(_ => CheckAndTriggerReboot(), null, CheckInterval, CheckInterval);
                Console.WriteLine($"[RebootSchedule] Loaded {_scheduledTimes.Count} time(s): " +
                                  string.Join(", ", _scheduledTimes.Select(t => t.ToString(@"hh\:mm\:ss"))));
            }
            else
            {
                Console.WriteLine("[RebootSchedule] No valid scheduled times found; scheduler inactive.");
            }
        }

        private static List<TimeSpan> ParseSchedule(string scheduleString)
        {
            var result = new List<TimeSpan>();
            if (string.IsNullOrWhiteSpace(scheduleString))
                return result;

            foreach (var raw in scheduleString.Split(','))
            {
                var trimmed = raw.Trim();
                if (string.IsNullOrEmpty(trimmed)) continue;

                // "hh:mm:ss" — straightforward 24-hour TimeSpan
                if (TimeSpan.TryParse(trimmed, CultureInfo.InvariantCulture, out var ts))
                {
                    // TimeSpan parsing accepts day-prefixed or negative values such as
                    // "1.02:00:00" or "-01:00", so this keeps only times within one day.
                    if (ts >= TimeSpan.Zero && ts < TimeSpan.FromDays(1))
                        result.Add(ts);
                    else
                        Console.WriteLine($"[RebootSchedule] Time out of 24-hour range, skipping: '{trimmed}'");
                    continue;
                }

                // "hh:mm AM/PM" — 12-hour with AM/PM designator
                if (DateTime.TryParse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt))
                {
                    result.Add(dt.TimeOfDay);
                    continue;
                }

                Console.WriteLine($"[RebootSchedule] Could not parse scheduled time, skipping: '{trimmed}'");
            }

            result.Sort();
            return result;
        }

        private void CheckAndTriggerReboot()
        {
            if (!Monitor.TryEnter(_rebootLock))
            {
                // A reboot is already in progress; skip this tick.
                return;
            }

            try
            {
                var now = DateTime.Now;

                foreach (var scheduled in _scheduledTimes)
                {
                    // Gives the slot's latest occurrence at or before now: with now 01:00 and slot
                    // 15:00, today's 15:00 is still ahead, so yesterday's 15:00 is used.
                    var nextOccurrence = now.Date.Add(scheduled);
                    if (nextOccurrence > now)
                        nextOccurrence = nextOccurrence.AddDays(-1);

                    // A slot fires when its latest occurrence has passed and no successful reboot
                    // happened since it passed; one reboot covers all earlier slots.
                    if (now >= nextOccurrence && _lastRebootTime < nextOccurrence)
                    {
                        Console.WriteLine($"[RebootSchedule] Scheduled reboot triggered " +
                                          $"(slot: {scheduled:hh\\:mm\\:ss}, now: {now:T}, " +
                                          $"last reboot: {_lastRebootTime:T})");
                        // Blocks the timer thread until the delegate finishes; on false or an
                        // exception the time is left unchanged, so the due slot is retried next
                        // tick, and the break allows at most one reboot per tick.
                        if (_rebootAllDevicesAsync().GetAwaiter().GetResult())
                        {
                            _lastRebootTime = now;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[RebootSchedule] Exception during scheduled reboot: {ex}");
            }
            finally
            {
                Monitor.Exit(_rebootLock);
            }
        }

        public void Dispose()
        {
            _checkTimer?.Dispose();
            _checkTimer = null;
        }
    }
}

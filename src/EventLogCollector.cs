/*
 * Reads every entry of the System event log, with no date filter. It sorts each entry into power
 * events or general events, keeping only its time and a type. The counts go to standard error, and
 * the result feeds the work-time calculation.
 */
using System.Diagnostics;

namespace WorkTimeTracker;

/// <summary>
/// Windowsのシステムイベントログからイベントを収集する
/// </summary>
public static class EventLogCollector
{
    /// <summary>
    /// システムログの全エントリを電源イベントと一般イベントに分類して収集する
    /// </summary>
    /// <returns>ログ収集結果</returns>
    public static EventLogResult Collect()
    {
        var result = new EventLogResult();
        using var log = new EventLog("System");

        // Only the low 16 bits of InstanceId are compared, so qualifier bits above them don't stop
        // 6005 or 6006 from matching.
        foreach (EventLogEntry entry in log.Entries)
        {
            // 6005: event log service started (power on), 6006: stopped (power off)
            var eventType = (entry.InstanceId & 0xFFFF) switch
            {
                6005 => SystemEventType.Startup,
                6006 => SystemEventType.Shutdown,
                _ => SystemEventType.General
            };
            var evt = new SystemEvent { TimeGenerated = entry.TimeGenerated, EventType = eventType };

            if (eventType == SystemEventType.General)
                result.GeneralEvents.Add(evt);
            else
                result.PowerEvents.Add(evt);
        }

        Logger.Info($"システムログを収集しました (電源イベント: {result.PowerEvents.Count}件, 一般イベント: {result.GeneralEvents.Count}件)");
        return result;
    }
}

/*
 * Turns the power and general events of a system-log result into one DailyWorkRecord for each
 * calendar day of a period running from the configured start date to one month later minus a day.
 * Calculate first creates empty records for the whole period. It then buckets each event list by
 * logical date, where hours before the reset hour count toward the previous day, and drops events
 * outside the period. For each day, the start is the earlier of the first startup and the earliest
 * general event, and the end is the later of the last shutdown and the latest general event.
 * Enabled break bands are intersected with that span and subtracted, and the rest is rounded to
 * the configured unit. The class keeps no state between calls.
 */
namespace WorkTimeTracker;

/// <summary>
/// システムログイベントから日別の勤務時間を算出する計算ロジック。
/// 
/// ■ 算出アルゴリズム
/// 1. 各論理日に対応するイベントを収集
/// 2. 形態1: 論理日に電源ON/OFFイベントがあれば、最初の起動と最後の終了を取得
/// 3. 形態2: 論理日に一般イベントがあれば、最早・最遅のイベント時刻を取得
/// 4. 始業 = MIN(電源ONの最初, 一般イベント最早)
/// 5. 終業 = MAX(電源OFFの最後, 一般イベント最遅)
/// 6. 休憩時間 = 始業～終業時間帯内の休憩帯との重複時間
/// 7. 勤務時間 = 終業時間 - 始業時間 - 休憩時間（端数処理適用）
/// </summary>
public static class WorkTimeCalculator
{
    /// <summary>
    /// 勤務時間算出の実行
    /// </summary>
    /// <param name="logResult">ログ収集結果</param>
    /// <param name="settings">アプリケーション設定</param>
    /// <returns>対象期間の日別勤務記録リスト</returns>
    public static List<DailyWorkRecord> Calculate(EventLogResult logResult, AppSettings settings)
    {
        var records = new List<DailyWorkRecord>();
        var startDate = settings.StartDate.Date;
        var endDate = GetEndDate(startDate);
        var resetHour = settings.DayResetHour;

        Logger.Info($"勤務時間の算出を開始します (期間: {startDate:yyyy/MM/dd} ～ {endDate:yyyy/MM/dd})");

        // --- 1. 全期間の日付レコードを初期化 ---
        for (var date = startDate; date <= endDate; date = date.AddDays(1))
        {
            // The records are created in date order, so the returned list always has one entry per
            // day, including days without events.
            records.Add(new DailyWorkRecord { LogicalDate = date });
        }

        // --- 2. イベントを論理日にグループ化 ---
        var powerEventsByDate = AssignEventsToLogicalDays(
            logResult.PowerEvents, resetHour, startDate, endDate);
        var generalEventsByDate = AssignEventsToLogicalDays(
            logResult.GeneralEvents, resetHour, startDate, endDate);

        // --- 3. 各日の勤務時間を算出 ---
        foreach (var record in records)
        {
            var date = record.LogicalDate;
            // A key exists only after at least one event has been added for that date, so the
            // First/Last calls further down never see an empty list.
            var hasPower = powerEventsByDate.ContainsKey(date);
            var hasGeneral = generalEventsByDate.ContainsKey(date);

            // イベントなし → 休憩時間のみ確定（始業・終業は未確定）
            if (!hasPower && !hasGeneral)
            {
                // StartTime, EndTime and WorkTime stay null here, so a day with no events has a
                // zero break and no work time.
                record.BreakTime = TimeSpan.Zero;
                continue;
            }

            // --- 電源イベントからの候補取得 ---
            DateTime? powerStart = null;
            DateTime? powerEnd = null;
            if (hasPower)
            {
                // Sorting first makes FirstOrDefault pick the earliest Startup and LastOrDefault
                // the latest Shutdown. A day with only Shutdown events leaves powerStart null.
                var pEvents = powerEventsByDate[date].OrderBy(e => e.TimeGenerated).ToList();
                var firstStart = pEvents.FirstOrDefault(e => e.EventType == SystemEventType.Startup);
                if (firstStart != null) powerStart = firstStart.TimeGenerated;

                var lastStop = pEvents.LastOrDefault(e => e.EventType == SystemEventType.Shutdown);
                if (lastStop != null) powerEnd = lastStop.TimeGenerated;
            }

            // --- 一般イベントからの候補取得 ---
            DateTime? generalEarliest = null;
            DateTime? generalLatest = null;
            if (hasGeneral)
            {
                var gEvents = generalEventsByDate[date].OrderBy(e => e.TimeGenerated).ToList();
                generalEarliest = gEvents.First().TimeGenerated;
                generalLatest = gEvents.Last().TimeGenerated;
            }

            // --- 始業時間の決定 ---
            record.StartTime = DetermineStartTime(powerStart, generalEarliest);

            // --- 終業時間の決定 ---
            record.EndTime = DetermineEndTime(powerEnd, generalLatest);

            // 終業時間が始業時間以前の場合はnullに戻す
            if (record.StartTime.HasValue && record.EndTime.HasValue
                && record.EndTime.Value <= record.StartTime.Value)
            {
                // This happens, for example, when a day's only data is a single general event: its
                // earliest and latest times are equal, so the end is cleared, and the warning
                // below also fires.
                record.EndTime = null;
                Logger.Warn($"  {date:MM/dd}: 終了時間が開始時間以前のため未確定に設定");
            }

            // 始業が確定しているのに終業が未確定の場合は警告ログ出力
            if (record.StartTime.HasValue && !record.EndTime.HasValue)
            {
                Logger.Warn($"  {date:MM/dd}: 終了時間を確定できませんでした");
            }

            Logger.Debug($"  {date:MM/dd}: " +
                $"電源ON={FormatNullable(powerStart)}, " +
                $"電源OFF={FormatNullable(powerEnd)}, " +
                $"一般最早={FormatNullable(generalEarliest)}, " +
                $"一般最遅={FormatNullable(generalLatest)} → " +
                $"開始={FormatNullable(record.StartTime)}, " +
                $"終了={FormatNullable(record.EndTime)}");

            // --- 休憩時間の算出 ---
            if (record.StartTime.HasValue && record.EndTime.HasValue)
            {
                var breakTime = TimeSpan.Zero;

                if (settings.Break1Enabled)
                {
                    // Each band is clipped to this day's start–end span. With a 12:00–13:00 band
                    // and work from 09:00 to 18:00 on the logical date, this adds 60 minutes.
                    breakTime += CalcBreakOverlap(
                        record.StartTime.Value, record.EndTime.Value,
                        settings.Break1Start, settings.Break1End,
                        record.LogicalDate, resetHour);
                }

                if (settings.Break2Enabled)
                {
                    breakTime += CalcBreakOverlap(
                        record.StartTime.Value, record.EndTime.Value,
                        settings.Break2Start, settings.Break2End,
                        record.LogicalDate, resetHour);
                }

                record.BreakTime = breakTime;

                // --- 生の勤務時間を計算（丸め前）---
                var rawWorkTime = record.EndTime.Value - record.StartTime.Value - record.BreakTime;
                // The sum of two break bands can exceed the span when the bands overlap each
                // other, so the clamp stops WorkTime from going negative.
                if (rawWorkTime < TimeSpan.Zero) rawWorkTime = TimeSpan.Zero;

                // --- 勤務時間の端数処理 ---
                record.WorkTime = ApplyRounding(rawWorkTime,
                    settings.RoundingUnitMinutes, settings.RoundingMode);

                Logger.Debug($"    休憩={record.BreakTime.TotalMinutes:F0}分, " +
                    $"勤務={record.WorkTime.Value.TotalMinutes:F0}分 " +
                    $"(丸め前={rawWorkTime.TotalMinutes:F1}分)");
            }
        }

        Logger.Info("勤務時間の算出が完了しました");
        return records;
    }

    /// <summary>
    /// 始業時間を決定する: MIN(電源ON最初, 一般最早)
    /// </summary>
    private static DateTime? DetermineStartTime(DateTime? powerStart, DateTime? generalEarliest)
    {
        if (powerStart.HasValue && generalEarliest.HasValue)
            return powerStart.Value < generalEarliest.Value ? powerStart.Value : generalEarliest.Value;
        // If only one candidate exists it is used; if neither exists the result is null.
        return powerStart ?? generalEarliest;
    }

    /// <summary>
    /// 終業時間を決定する: MAX(電源OFF最後, 一般最遅)
    /// </summary>
    private static DateTime? DetermineEndTime(DateTime? powerEnd, DateTime? generalLatest)
    {
        if (powerEnd.HasValue && generalLatest.HasValue)
            return powerEnd.Value > generalLatest.Value ? powerEnd.Value : generalLatest.Value;
        // A day with startups but no shutdown and no general events gets a null end here.
        return powerEnd ?? generalLatest;
    }

    /// <summary>
    /// イベントリストを論理日ごとにグループ化する
    /// </summary>
    private static Dictionary<DateTime, List<SystemEvent>> AssignEventsToLogicalDays(
        List<SystemEvent> events, int resetHour, DateTime startDate, DateTime endDate)
    {
        var result = new Dictionary<DateTime, List<SystemEvent>>();

        foreach (var evt in events)
        {
            var logicalDate = GetLogicalDate(evt.TimeGenerated, resetHour);

            // 対象期間内のイベントのみ含める
            if (logicalDate < startDate || logicalDate > endDate) continue;

            if (!result.ContainsKey(logicalDate))
                result[logicalDate] = new List<SystemEvent>();

            result[logicalDate].Add(evt);
        }

        return result;
    }

    /// <summary>
    /// 始業〜終業の時間帯と休憩帯の重複時間を算出する
    /// </summary>
    private static TimeSpan CalcBreakOverlap(
        DateTime workStart, DateTime workEnd,
        TimeSpan breakStart, TimeSpan breakEnd,
        DateTime logicalDate, int resetHour)
    {
        // A band whose end is not after its start, including one that wraps past midnight,
        // contributes nothing.
        if (breakEnd <= breakStart) return TimeSpan.Zero;

        // A band that starts before the reset hour lies after midnight, on the next calendar day.
        var bandDate = breakStart.Hours < resetHour ? logicalDate.Date.AddDays(1) : logicalDate.Date;
        var breakStartDt = bandDate + breakStart;
        // The end uses the same bandDate as the start, so a band is never split across two
        // calendar days.
        var breakEndDt = bandDate + breakEnd;

        // The overlap is the intersection of the two intervals: the later start and the earlier
        // end.
        var overlapStart = workStart > breakStartDt ? workStart : breakStartDt;
        var overlapEnd = workEnd < breakEndDt ? workEnd : breakEndDt;

        return overlapEnd > overlapStart ? overlapEnd - overlapStart : TimeSpan.Zero;
    }

    /// <summary>
    /// 丸め処理を適用する
    /// </summary>
    private static TimeSpan ApplyRounding(TimeSpan value, int unitMinutes, RoundingMode mode)
    {
        // A unit of 0 or 1 minute returns the value unchanged, so sub-minute precision is kept.
        if (unitMinutes <= 1) return value;

        var totalMinutes = value.TotalMinutes;
        // Example: 487.5 minutes with a 15-minute unit gives 32.5 units, so Floor yields 480
        // minutes and Ceiling yields 495 minutes.
        var rounded = mode == RoundingMode.Floor
            ? Math.Floor(totalMinutes / unitMinutes) * unitMinutes
            : Math.Ceiling(totalMinutes / unitMinutes) * unitMinutes;

        return TimeSpan.FromMinutes(rounded);
    }

    /// <summary>
    /// 論理日を取得する（リセット時刻を考慮）
    /// </summary>
    private static DateTime GetLogicalDate(DateTime actualTime, int resetHour)
    {
        // With reset hour 5, an event at 03:00 belongs to the previous day and one at 05:00 to its
        // own day. A reset hour of 0 always uses the calendar date.
        if (resetHour > 0 && actualTime.Hour < resetHour)
            return actualTime.Date.AddDays(-1);
        return actualTime.Date;
    }

    /// <summary>
    /// 開始年月日から終了年月日を算出する（1ヶ月間から1日引いた日）。
    /// 例: 2025/6/10 → 2025/7/9
    /// </summary>
    public static DateTime GetEndDate(DateTime startDate) =>
        startDate.AddMonths(1).AddDays(-1);

    /// <summary>
    /// DateTime? を書式付き文字列に変換する（デバッグログ用）
    /// </summary>
    private static string FormatNullable(DateTime? dt)
    {
        // Only the time of day is shown, and null appears as "---".
        return dt.HasValue ? dt.Value.ToString("HH:mm:ss") : "---";
    }
}

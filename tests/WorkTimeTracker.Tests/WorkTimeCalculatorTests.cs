/*
 * Checks the rules behind WorkTimeCalculator.Calculate. The period runs one month inclusive, and
 * the reset hour splits logical days. Start and end are the earliest and latest events of either
 * kind, and an end not after start is dropped. Break time is the overlap with a band, and work
 * time is rounded. Helpers place events on 2025/6/10 and pick that day's record out of the result.
 */
namespace WorkTimeTracker.Tests;

/// <summary>
/// WorkTimeCalculator.Calculate が拠り所とする規則のテスト
/// </summary>
public class WorkTimeCalculatorTests
{
    /// <summary>
    /// Day is both the period start and the record CalculateDay picks, so events must fall on it or
    /// before 05:00 of the next day.
    /// </summary>
    private static readonly DateTime Day = new(2025, 6, 10);

    /// <summary>テスト用の設定（期間 2025/6/10～、リセット5時、休憩なし、丸めなし）</summary>
    private static AppSettings Settings() => new()
    {
        StartDate = Day,
        DayResetHour = 5,
        RoundingUnitMinutes = 1,
        RoundingMode = RoundingMode.Floor
    };

    /// <summary>"HH:mm" の時刻を 2025/6/10 の日時にする（"+1 " を前に付けると翌日）</summary>
    private static DateTime At(string time) => time.StartsWith("+1 ")
        ? Day.AddDays(1) + TimeSpan.Parse(time[3..])
        : Day + TimeSpan.Parse(time);

    private static SystemEvent Event(SystemEventType type, string time) =>
        new() { EventType = type, TimeGenerated = At(time) };

    /// <summary>
    /// Splits the events into the two lists the way the collector does, so callers can pass them
    /// mixed; Single throws if Day has no record or more than one.
    /// </summary>
    private static DailyWorkRecord CalculateDay(AppSettings settings, params SystemEvent[] events)
    {
        var logResult = new EventLogResult
        {
            PowerEvents = events.Where(e => e.EventType != SystemEventType.General).ToList(),
            GeneralEvents = events.Where(e => e.EventType == SystemEventType.General).ToList()
        };
        return WorkTimeCalculator.Calculate(logResult, settings).Single(r => r.LogicalDate == Day);
    }

    [Fact]
    public void Period_IsOneMonthInclusive_AndDaysWithoutEventsStayEmpty()
    {
        // From 6/10 the period ends on 7/9, the day before the same date next month, which gives
        // 30 daily records.
        Assert.Equal(new DateTime(2025, 7, 9), WorkTimeCalculator.GetEndDate(Day));

        var records = WorkTimeCalculator.Calculate(new EventLogResult(), Settings());

        Assert.Equal(30, records.Count);
        Assert.All(records, r =>
        {
            Assert.Null(r.StartTime);
            Assert.Null(r.EndTime);
            Assert.Null(r.WorkTime);
            Assert.Equal(TimeSpan.Zero, r.BreakTime);
        });
    }

    [Fact]
    public void ResetHour_MovesEarlierEventsToThePreviousLogicalDay()
    {
        // With reset hour 5, 04:59 on 6/11 still ends 6/10's record while 05:00 opens 6/11's, so
        // records[0] and records[1] are those two days in order.
        var logResult = new EventLogResult
        {
            GeneralEvents =
            {
                Event(SystemEventType.General, "09:00"),
                Event(SystemEventType.General, "+1 04:59"),
                Event(SystemEventType.General, "+1 05:00"),
                Event(SystemEventType.General, "+1 06:00")
            }
        };

        var records = WorkTimeCalculator.Calculate(logResult, Settings());

        Assert.Equal(At("+1 04:59"), records[0].EndTime);
        Assert.Equal(At("+1 05:00"), records[1].StartTime);
    }

    /// <summary>
    /// In the first row the power events lie outside the general ones, and in the second row the
    /// general ones do; start and end follow whichever is outermost.
    /// </summary>
    [Theory]
    [InlineData("08:50", "09:10", "18:00", "18:10", "08:50", "18:10")]
    [InlineData("09:00", "08:40", "18:30", "18:10", "08:40", "18:30")]
    public void StartIsEarliest_AndEndIsLatest_OfPowerAndGeneralEvents(
        string powerOn, string generalFirst, string generalLast, string powerOff,
        string expectedStart, string expectedEnd)
    {
        var record = CalculateDay(Settings(),
            Event(SystemEventType.Startup, powerOn),
            Event(SystemEventType.General, generalFirst),
            Event(SystemEventType.General, generalLast),
            Event(SystemEventType.Shutdown, powerOff));

        Assert.Equal(At(expectedStart), record.StartTime);
        Assert.Equal(At(expectedEnd), record.EndTime);
    }

    [Fact]
    public void EndNotAfterStart_IsLeftNull_WithoutWorkTime()
    {
        // The only end candidate, 08:00, is not after the 09:00 start, so the record keeps its
        // start but has no end or work time.
        var record = CalculateDay(Settings(),
            Event(SystemEventType.Shutdown, "08:00"),
            Event(SystemEventType.Startup, "09:00"));

        Assert.Equal(At("09:00"), record.StartTime);
        Assert.Null(record.EndTime);
        Assert.Null(record.WorkTime);
    }

    /// <summary>
    /// Rows: a disabled band gives 0; work from 12:30 overlaps 12:00–13:00 by 30 minutes; a band
    /// whose start is after its end gives 0; 21:00 to 03:00 covers the next morning's 01:00–02:00
    /// band for 60 minutes.
    /// </summary>
    [Theory]
    [InlineData(false, "12:00", "13:00", "08:50", "18:10", 0)]
    [InlineData(true, "12:00", "13:00", "12:30", "18:10", 30)]
    [InlineData(true, "13:00", "12:00", "08:50", "18:10", 0)]
    [InlineData(true, "01:00", "02:00", "21:00", "+1 03:00", 60)]
    public void BreakTime_IsTheBandsOverlapWithTheWorkSpan(
        bool enabled, string bandStart, string bandEnd, string workStart, string workEnd, int expectedMinutes)
    {
        var settings = Settings();
        settings.Break1Enabled = enabled;
        settings.Break1Start = TimeSpan.Parse(bandStart);
        settings.Break1End = TimeSpan.Parse(bandEnd);

        var record = CalculateDay(settings,
            Event(SystemEventType.Startup, workStart),
            Event(SystemEventType.Shutdown, workEnd));

        Assert.Equal(TimeSpan.FromMinutes(expectedMinutes), record.BreakTime);
        // With a 1-minute unit nothing is rounded, so work time is exactly span minus break, e.g.
        // 12:30–18:10 is 5:40, less 0:30 gives 5:10.
        Assert.Equal(At(workEnd) - At(workStart) - record.BreakTime, record.WorkTime);
    }

    /// <summary>
    /// 09:00 to 17:07:30 is 487.5 minutes. Floor to 15 gives 480, Ceiling gives 495, and a 1-minute
    /// unit keeps the half minute.
    /// </summary>
    [Theory]
    [InlineData(15, RoundingMode.Floor, 480)]
    [InlineData(15, RoundingMode.Ceiling, 495)]
    [InlineData(1, RoundingMode.Ceiling, 487.5)]
    public void WorkTime_IsRoundedToTheUnit(int unit, RoundingMode mode, double expectedMinutes)
    {
        var settings = Settings();
        settings.RoundingUnitMinutes = unit;
        settings.RoundingMode = mode;

        var record = CalculateDay(settings,
            Event(SystemEventType.Startup, "09:00"),
            Event(SystemEventType.Shutdown, "17:07:30"));

        Assert.Equal(TimeSpan.FromMinutes(expectedMinutes), record.WorkTime);
    }
}

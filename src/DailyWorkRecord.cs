namespace WorkTimeTracker;

/// <summary>
/// 1日分の勤務時間記録
/// </summary>
public class DailyWorkRecord
{
    /// <summary>論理日（リセット時刻による区切りで決定された日付）</summary>
    public DateTime LogicalDate { get; set; }

    /// <summary>始業時間（該当なしの場合はnull）</summary>
    public DateTime? StartTime { get; set; }

    /// <summary>終業時間（該当なしの場合はnull）</summary>
    public DateTime? EndTime { get; set; }

    /// <summary>休憩時間</summary>
    public TimeSpan BreakTime { get; set; }

    /// <summary>勤務時間（始業～終業 - 休憩、該当なしの場合はnull）</summary>
    public TimeSpan? WorkTime { get; set; }
}

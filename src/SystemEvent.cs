namespace WorkTimeTracker;

/// <summary>
/// システムログから収集した1件のイベント
/// </summary>
public class SystemEvent
{
    /// <summary>イベント発生日時</summary>
    public DateTime TimeGenerated { get; set; }

    /// <summary>イベント種別</summary>
    public SystemEventType EventType { get; set; }
}

namespace WorkTimeTracker;

/// <summary>
/// ログ収集結果
/// </summary>
public class EventLogResult
{
    /// <summary>電源ON/OFFイベント</summary>
    public List<SystemEvent> PowerEvents { get; set; } = new();

    /// <summary>電源ON/OFF以外の一般イベント</summary>
    public List<SystemEvent> GeneralEvents { get; set; } = new();
}

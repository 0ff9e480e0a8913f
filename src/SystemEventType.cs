namespace WorkTimeTracker;

/// <summary>
/// システムイベントの種別を表す列挙型
/// </summary>
public enum SystemEventType
{
    /// <summary>電源ON</summary>
    Startup,

    /// <summary>電源OFF</summary>
    Shutdown,

    /// <summary>一般システムログ</summary>
    General
}

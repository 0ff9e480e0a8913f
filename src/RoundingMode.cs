namespace WorkTimeTracker;

/// <summary>
/// 勤務時間の端数処理方法
/// </summary>
public enum RoundingMode
{
    /// <summary>切捨て</summary>
    Floor,

    /// <summary>切上げ</summary>
    Ceiling
}

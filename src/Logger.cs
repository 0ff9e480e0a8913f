namespace WorkTimeTracker;

/// <summary>
/// 標準エラー出力へのログ出力（標準出力は勤務表の出力に使う）
/// </summary>
public static class Logger
{
    /// <summary>情報ログを出力する</summary>
    public static void Info(string message) => Write("INFO", message);

    /// <summary>警告ログを出力する</summary>
    public static void Warn(string message) => Write("WARN", message);

    /// <summary>デバッグログを出力する</summary>
    public static void Debug(string message) => Write("DEBUG", message);

    /// <summary>レベル付きで1行出力する</summary>
    private static void Write(string level, string message) =>
        Console.Error.WriteLine($"[{level}] {message}");
}

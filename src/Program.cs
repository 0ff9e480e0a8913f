/*
 * Loads settings, collects the System log and turns it into daily records. It writes one
 * space-separated line per record to standard output: date, start, end, break and work time, with
 * "---" where a value is missing.
 */
using System.Globalization;

namespace WorkTimeTracker;

/// <summary>
/// システムログから1ヶ月分の勤務表を出力するプログラムの起動処理
/// </summary>
public static class Program
{
    /// <summary>
    /// 設定を読み込み、システムログを収集して日別の勤務表を標準出力に出力する
    /// </summary>
    /// <param name="args">第1引数: 設定ファイルのパス（省略時はプログラムと同じフォルダのsettings.json）</param>
    public static void Main(string[] args)
    {
        // A first argument is taken as the settings path; otherwise settings.json beside the
        // executable is used, whatever the current folder is.
        var settingsPath = args.Length > 0
            ? args[0]
            : Path.Combine(AppContext.BaseDirectory, "settings.json");
        var settings = AppSettings.Load(settingsPath);

        var records = WorkTimeCalculator.Calculate(EventLogCollector.Collect(), settings);

        foreach (var record in records)
        {
            // The hh\:mm format shows only the Hours part of a TimeSpan and drops whole days, so
            // 25 hours would print as 01:00.
            Console.WriteLine(string.Join(" ",
                record.LogicalDate.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture),
                FormatTime(record.StartTime),
                FormatTime(record.EndTime),
                record.BreakTime.ToString(@"hh\:mm"),
                record.WorkTime?.ToString(@"hh\:mm") ?? "---"));
        }
    }

    /// <summary>
    /// DateTime? を HH:mm 形式に変換する（nullは "---"）
    /// </summary>
    private static string FormatTime(DateTime? dt) =>
        dt?.ToString("HH:mm", CultureInfo.InvariantCulture) ?? "---";
}

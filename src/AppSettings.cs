/*
 * Holds the period start, the hour that ends each logical day, two optional break bands and the
 * work-time rounding rule, all read from one JSON file by Load before any calculation.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace WorkTimeTracker;

/// <summary>
/// アプリケーション設定（JSONファイルから読み込む）
/// </summary>
public class AppSettings
{
    /// <summary>対象期間の開始年月日</summary>
    public DateTime StartDate { get; set; }

    /// <summary>日付の区切りとなるリセット時刻（時）</summary>
    public int DayResetHour { get; set; }

    /// <summary>休憩1を使用するか</summary>
    public bool Break1Enabled { get; set; }

    /// <summary>休憩1の開始時刻</summary>
    public TimeSpan Break1Start { get; set; }

    /// <summary>休憩1の終了時刻</summary>
    public TimeSpan Break1End { get; set; }

    /// <summary>休憩2を使用するか</summary>
    public bool Break2Enabled { get; set; }

    /// <summary>休憩2の開始時刻</summary>
    public TimeSpan Break2Start { get; set; }

    /// <summary>休憩2の終了時刻</summary>
    public TimeSpan Break2End { get; set; }

    /// <summary>勤務時間の端数処理単位（分）</summary>
    public int RoundingUnitMinutes { get; set; }

    /// <summary>勤務時間の端数処理方法</summary>
    public RoundingMode RoundingMode { get; set; }

    /// <summary>
    /// 設定ファイル（JSON）を読み込む
    /// </summary>
    /// <param name="path">設定ファイルのパス</param>
    public static AppSettings Load(string path)
    {
        // The enum converter lets the JSON give RoundingMode by its member name, such as "Floor"
        // or "Ceiling".
        var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
        // Keys missing from the file keep their defaults (zero, false, TimeSpan.Zero), and a JSON
        // null document comes back as null in spite of the !.
        return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(path), options)!;
    }
}

/*
 * Runs Main end to end on a temporary System.log, found through EVENTLOG_DIR, and checks the
 * standard output it captures.
 */
namespace WorkTimeTracker.Tests;

/// <summary>
/// 起動処理（設定読込→システムログ収集→算出→勤務表出力）のテスト
/// </summary>
public class ProgramTests
{
    [Fact]
    public void Main_PrintsTheMonthsTableFromTheSystemLog()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllLines(Path.Combine(dir, "System.log"),
        [
            "2025-06-12 08:50:00,6005",
            "2025-06-12 10:00:00,7036",
            "2025-06-12 18:10:00,6006",
            "2025-06-14 09:00:00,6005",
            "2025-06-15 02:00:00,7001"
        ]);
        Environment.SetEnvironmentVariable("EVENTLOG_DIR", dir);
        var output = new StringWriter();
        Console.SetOut(output);

        Program.Main([Path.Combine(AppContext.BaseDirectory, "settings.json")]);

        var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(30, lines.Length);
        // 08:50 to 18:10 is 9:20. Less the 1:00 break that is 8:20, and it prints as 08:15, so the
        // settings.json in use must round down to 15 minutes.
        Assert.Equal("2025/06/12 08:50 18:10 01:00 08:15", lines[2]);
        Assert.Equal("2025/06/13 --- --- 00:00 ---", lines[3]);
        // The 02:00 event on the 15th falls before the reset hour, so it ends the 14th: 09:00 to
        // 02:00 is 17:00, or 16:00 after the break.
        Assert.Equal("2025/06/14 09:00 02:00 01:00 16:00", lines[4]);
    }
}

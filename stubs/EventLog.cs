// Stand-in for the Windows event log service and the System.Diagnostics.EventLog package,
// compiled only off Windows. Log NAME is read from NAME.log in the folder that EVENTLOG_DIR
// names (the current folder when unset), one entry a line: "yyyy-MM-dd HH:mm:ss,<event id>".
using System.Globalization;

namespace System.Diagnostics;

/// <summary>
/// イベントログ（Windows以外で使うスタブ）
/// </summary>
public class EventLog : IDisposable
{
    /// <summary>ログ名のテキストファイルからエントリを読み込む</summary>
    /// <param name="logName">ログ名（例: System）</param>
    public EventLog(string logName)
    {
        var dir = Environment.GetEnvironmentVariable("EVENTLOG_DIR") ?? ".";
        Entries = File.ReadLines(Path.Combine(dir, logName + ".log"))
            .Select(line => new EventLogEntry(line))
            .ToList();
    }

    /// <summary>ログのエントリ</summary>
    public List<EventLogEntry> Entries { get; }

    /// <summary>解放処理（スタブでは何もしない）</summary>
    public void Dispose() { }
}

/// <summary>
/// イベントログの1エントリ（Windows以外で使うスタブ）
/// </summary>
public class EventLogEntry
{
    /// <summary>"yyyy-MM-dd HH:mm:ss,イベントID" の1行から作成する</summary>
    internal EventLogEntry(string line)
    {
        var fields = line.Split(',');
        TimeGenerated = DateTime.ParseExact(fields[0], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        InstanceId = long.Parse(fields[1], CultureInfo.InvariantCulture);
    }

    /// <summary>イベント発生日時</summary>
    public DateTime TimeGenerated { get; }

    /// <summary>イベントID</summary>
    public long InstanceId { get; }
}

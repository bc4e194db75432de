// スタブ: 配布されていないパッケージ Csv の代替。
// プログラムが呼ぶメンバーだけを持ち、CSV の読み書きそのものは CsvHelper に任せる。
using System.Globalization;
using CsvHelper;
using CsvHelper.Configuration;

namespace Csv;

/// <summary>先頭行をヘッダーとして扱うかどうか</summary>
public enum HeaderMode
{
    HeaderPresent,
    HeaderAbsent
}

/// <summary>CSV読み込みの設定</summary>
public class CsvOptions
{
    public HeaderMode HeaderMode { get; set; }
}

public static class CsvReader
{
    /// <summary>CSVテキストを読み、1行ずつ列番号で引ける配列として返す</summary>
    public static IEnumerable<string[]> ReadFromText(string text, CsvOptions options)
    {
        using var parser = new CsvParser(new StringReader(text), CultureInfo.InvariantCulture);
        if (options.HeaderMode == HeaderMode.HeaderPresent)
        {
            parser.Read();
        }
        while (parser.Read())
        {
            yield return parser.Record!;
        }
    }
}

public static class CsvWriter
{
    /// <summary>ヘッダーと行をCSVテキストにする</summary>
    public static string WriteToText(string[] header, IEnumerable<string[]> rows, char separator, bool hasHeader)
    {
        using var text = new StringWriter();
        using (var csv = new CsvHelper.CsvWriter(text, new CsvConfiguration(CultureInfo.InvariantCulture) { Delimiter = separator.ToString() }))
        {
            foreach (var row in hasHeader ? rows.Prepend(header) : rows)
            {
                foreach (var field in row)
                {
                    csv.WriteField(field);
                }
                csv.NextRecord();
            }
        }
        return text.ToString();
    }
}

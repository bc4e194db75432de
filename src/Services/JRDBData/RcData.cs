using Csv;
using System.IO;

namespace JRDBer4TF.Services.JRDBData;

/// <summary>競馬場印のデータ</summary>
public class RcData : CommonData
{
    // **** データ項目************************ ***対応位置*** データ
    // -------------------- -----------------------------------------
    // 1RACEKEY ************* 1～8 長さ:８ **************************
    /// <summary>レースキー</summary>
    public string JrdbRaceKey { get; set; } = "";
    /// <summary>TFJV用レースキー</summary>
    private string JraRaceKey { get; init; } = "";

    // 2*レース名 ********** 9～13 長さ:５ **************************
    // 3距離 **************** 14～17 長さ：４ *************************
    // 4回数 **************** 18～19 長さ：２ *************************
    // 5日数 **************** 20～21 長さ：２ *************************
    // 6基準オッズ（単勝） **** 22～27 長さ：６ 単位:.1倍 ***************
    // 7基準人気順 ************ 28～29 長さ:２ */***********************
    // 8レースコメント ********* 30～109 長さ:8０ **********************
    /// <summary>レースコメント</summary>
    private string RaceComment { get; init; } = "";

    /// <summary>最新のrcデータを取得します</summary>
    /// <param name="filename">対象のファイル名</param>
    /// <returns>rcデータ</returns>
    public List<RcData> GetJrdbRcRecords(string filename)
    {
        // If the provider cannot supply Shift-JIS, the file is read as UTF-8 instead, so non-ASCII
        // comments would decode differently.
        var provider = System.Text.CodePagesEncodingProvider.Instance;
        var enc = provider.GetEncoding("shift_jis") ?? System.Text.Encoding.GetEncoding("UTF-8");

        // Shift-JIS → .NET string
        var text = File.ReadAllText(filename, enc);

        // The file has no header row; every line is data with the race key in column 0 and the
        // comment in column 1.
        var options = new CsvOptions
        {
            HeaderMode = HeaderMode.HeaderAbsent                        // ヘッダー行が無い
        };

        // The TFJV key is derived from both the file name and the 8-character JRDB key, so the
        // same key can map differently depending on which file it came from.
        var rows = CsvReader.ReadFromText(text, options);
        return [.. rows.Select(line => new RcData()
        {
            JrdbRaceKey = line[0],                                  // レースキー（8桁）
            RaceComment = line[1],                                  // レースコメント
            JraRaceKey = ChangeRaceKey(filename, line[0])           // レースキー（TFJV用）
        })];
    }

    /// <summary>（競馬場印）ファイルを書き出します</summary>
    /// <param name="filename">対象のファイル名</param>
    /// <param name="list">レース予想データ</param>
    public void WriteJrdbRcFileForTfjv(
        string filename, List<RcData> list)
    {
        // レースIDで並び替え
        list = [.. list.OrderBy(r => r.JraRaceKey)];
        
        // Header
        string[] header =
        [
            "JRAKey",
            "VALUE"
        ];

        // Row
        List<string[]> rows = [.. list.Select(raceHorse => new[]
        {
            raceHorse.JraRaceKey,
            raceHorse.RaceComment
        })];

        // Rows are sorted by the TFJV race key before writing, so output order does not depend on
        // input order.
        var csv = CsvWriter.WriteToText(header, rows, ',', hasHeader: true);

        // ----- 保存（Shift-JISで書く） -----
        var provider = System.Text.CodePagesEncodingProvider.Instance;
        // The encoding choice mirrors the reader: Shift-JIS, with UTF-8 used only if the provider
        // returns null.
        var enc = provider.GetEncoding("shift_jis") ?? System.Text.Encoding.GetEncoding("UTF-8");
        // The file is written anew, so converting the same RC file again does not add a second
        // header and block.
        File.WriteAllText(filename ,csv, enc);
    }
}

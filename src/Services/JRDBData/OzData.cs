/*
 * Turns a fixed-width odds file into a per-horse CSV. Assigning OddsRecord immediately slices that
 * line into race key, meeting fields, registered-horse count and three odds arrays, so an OzData
 * is fully parsed as soon as its record is set. CreateCsvFileForTfjv reads a code page 932 file
 * line by line into a list of such objects and passes it to JrdbOddsToTfjvCsv. That method expands
 * each race into one TargetOddsRecord per registered horse, resolves that horse's pair odds
 * against every other horse number from the flat 153-entry array, and writes the rows under a
 * fixed 37-column header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Csv;

using JRDBer4TF.Services.Settings;

namespace JRDBer4TF.Services.JRDBData;

/// <summary>
/// JRDBの投票オッズデータ
/// </summary>
public class OzData
{
    /// <summary>レースキーの位置</summary>
    private const int RaceKeyPosition = 1;
    /// <summary>競馬場コードの位置</summary>
    private const int CourseCodePosition = 1;
    /// <summary>開催回（年）の位置</summary>
    private const int HoldingYearPosition = 3;
    /// <summary>開催回（場）の位置</summary>
    private const int HoldingRoundPosition = 5;
    /// <summary>開催回（日）の位置</summary>
    private const int HoldingDayPosition = 6;
    /// <summary>レース番号の位置</summary>
    private const int RaceNoPosition = 7;
    /// <summary>登録頭数の位置</summary>
    private const int TorokuTosuPosition = 9;
    /// <summary>単勝オッズ（JRDB基準）の位置</summary>
    private const int TanshoOddsStandardPosition = 11;
    /// <summary>複勝オッズ（JRDB基準）の位置</summary>
    private const int FukushoOddsStandardPosition = 101;
    /// <summary>馬連オッズ（JRDB基準）の位置</summary>
    private const int UmarenOddsStandardPosition = 191;
    /// <summary>投票オッズのレコード</summary>
    private string _oddsRecord = "";
    /// <summary>
    /// The raw fixed-width line. Its setter is what triggers parsing, so the parsed properties
    /// reflect the last assigned record unless they are set directly afterwards, and any format
    /// error raised while parsing surfaces from the assignment itself.
    /// </summary>
    public string OddsRecord
    {
        get { return _oddsRecord; }
        set
        {
            _oddsRecord = value;
            // Runs on every assignment and overwrites every parsed property. The three odds arrays
            // are refilled in place rather than replaced, so a caller holding a reference to one
            // of them sees the new values.
            SetJrdbOzData();
        }
    }

    /// <summary>レースキーの長さ</summary>
    private const int RaceKeyLength = 8;
    /// <summary>競馬場コードの長さ</summary>
    private const int CourseCodeLength = 2;
    /// <summary>開催回（年）の長さ</summary>
    private const int HoldingYearLength = 2;
    /// <summary>開催回（場）の長さ</summary>
    private const int HoldingRoundLength = 1;
    /// <summary>開催回（日）の長さ</summary>
    private const int HoldingDayLength = 1;
    /// <summary>レース番号の長さ</summary>
    private const int RaceNoLength = 2;
    /// <summary>登録頭数の長さ</summary>
    private const int TorokuTosuLength = 2;
    /// <summary>単勝オッズの長さ</summary>
    private const int TanshoOddsLength = 5;
    /// <summary>複勝オッズの長さ</summary>
    private const int FukushoOddsLength = 5;
    /// <summary>馬連オッズの長さ</summary>
    private const int UmarenOddsLength = 5;

    /// <summary>単勝オッズ配列の数</summary>
    private const int TanshoOddsAmount = 18;
    /// <summary>複勝オッズ配列の数</summary>
    private const int FukushoOddsAmount = 18;
    /// <summary>馬連オッズ配列の数</summary>
    private const int UmarenOddsAmount = 153;

    // プロパティ --------------------------------------------------
    /// <summary>レースキー</summary>
    public string RaceKey { get; set; } = null!;
    /// <summary>競馬場コード</summary>
    public string CourseCode { get; set; } = null!;
    /// <summary>開催回（年）</summary>
    public decimal HoldingYear { get; set; }
    /// <summary>開催回（場）</summary>
    public decimal HoldingRound { get; set; }
    /// <summary>開催回（日）</summary>
    public decimal HoldingDay { get; set; }
    /// <summary>レース番号</summary>
    public decimal RaceNo { get; set; }
    /// <summary>登録頭数</summary>
    public decimal TorokuTosu { get; set; }
    /// <summary>単勝オッズ</summary>
    public decimal?[] TanshoOdds { get; set; } = new decimal?[TanshoOddsAmount];
    /// <summary>複勝オッズ</summary>
    public decimal?[] FukushoOdds { get; set; } = new decimal?[FukushoOddsAmount];
    /// <summary>馬連オッズ</summary>
    public decimal?[] UmarenOdds { get; set; } = new decimal?[UmarenOddsAmount];

    /// <summary>JRDB投票オッズデータを取得します</summary>
    private void SetJrdbOzData()
    {
        // 01-08 レースキー

        RaceKey = StringExtensions.Substring(_oddsRecord, RaceKeyPosition, RaceKeyLength, StringType.TwoKinds);

        // 01-02 競馬場コード
        // 例／｛札幌｝「01」

        CourseCode = StringExtensions.Substring(_oddsRecord, CourseCodePosition, CourseCodeLength, StringType.TwoKinds);

        // 03-04 開催回（年）

        string wYear = StringExtensions.Substring(_oddsRecord, HoldingYearPosition, HoldingYearLength, StringType.TwoKinds);

        // Only the exact text "99" maps to 1999; every other two-digit year is added to 2000, so
        // "07" gives 2007, and a non-numeric year makes decimal.Parse throw.
        if (wYear.Equals("99"))
        {
            HoldingYear = 1999;
        }
        else
        {
            HoldingYear = 2000m + decimal.Parse(wYear);
        }

        // 05   開催回（場）

        HoldingRound = decimal.Parse(_oddsRecord.Substring(HoldingRoundPosition - 1, HoldingRoundLength));

        // 06   開催回（日）（16進数）

        string wDay = StringExtensions.Substring(_oddsRecord, HoldingDayPosition, HoldingDayLength, StringType.TwoKinds);

        // The day is a single hexadecimal digit, so "a" parses to 10 and "9" to 9; the int result
        // widens to decimal.
        HoldingDay = int.Parse(wDay, NumberStyles.HexNumber);

        // 07-08 レース番号

        RaceNo = decimal.Parse(StringExtensions.Substring(_oddsRecord, RaceNoPosition, RaceNoLength, StringType.TwoKinds));

        // 09-10 登録頭数

        TorokuTosu = decimal.Parse(StringExtensions.Substring(_oddsRecord, TorokuTosuPosition, TorokuTosuLength, StringType.TwoKinds));

        // 単勝オッズ(ＪＲＤＢ基準)
        for (int i = 0; i < TanshoOddsAmount; i++)
        {
            // Each win-odds field is five characters wide, so entry i starts at 11 + 5i: entry 0
            // covers 11–15 and entry 17 covers 96–100, which is why the place block starts at 101.
            // The stride is the literal 5, so it has to change together with TanshoOddsLength.
            string wTansho = StringExtensions.Substring(_oddsRecord, TanshoOddsStandardPosition + (i * 5), TanshoOddsLength, StringType.TwoKinds);

            TanshoOdds[i] = null;
            // A blank or whitespace-only field leaves the slot null instead of reaching
            // decimal.Parse, which would throw on it.
            if (string.IsNullOrWhiteSpace(wTansho))
            {
                TanshoOdds[i] = null;
            }
            else
            {
                // decimal.Parse uses the current culture's number format and tolerates surrounding
                // spaces, so a padded field such as " 12.3" parses where the culture uses a point.
                TanshoOdds[i] = decimal.Parse(wTansho);
            }
        }

        // 複勝オッズ(ＪＲＤＢ基準)
        for (int i = 0; i < FukushoOddsAmount; i++)
        {
            // Same five-character stride starting at 101: the 18 entries end at 190, so the
            // pair-odds block begins right after at 191.
            string wFukusho = StringExtensions.Substring(_oddsRecord, FukushoOddsStandardPosition + (i * 5), FukushoOddsLength, StringType.TwoKinds);

            FukushoOdds[i] = null;
            // There is one place value per horse; a blank field stays null and later prints as an
            // empty CSV field.
            if (string.IsNullOrWhiteSpace(wFukusho))
            {
                FukushoOdds[i] = null;
            }
            else
            {
                FukushoOdds[i] = decimal.Parse(wFukusho);
            }
        }

        // 馬連のオッズ(ＪＲＤＢ基準)
        for (int i = 0; i < UmarenOddsAmount; i++)
        {
            // The 153 entries, one per unordered pair of 18 horse numbers (18 × 17 / 2), run from
            // 191 to 955; the order of pairs is decoded in JrdbOddsToTfjvCsv.
            string wUmaren = StringExtensions.Substring(_oddsRecord, UmarenOddsStandardPosition + (i * 5), UmarenOddsLength, StringType.TwoKinds);

            UmarenOdds[i] = null;
            // A null here is later written as "0.0" in the CSV, not as an empty field.
            if (string.IsNullOrWhiteSpace(wUmaren))
            {
                UmarenOdds[i] = null;
            }
            else
            {
                UmarenOdds[i] = decimal.Parse(wUmaren);
            }
        }
    }

    /// <summary>Jrdbのoddsファイルをcsvファイルに書き込む</summary>
    public void CreateCsvFileForTfjv(string file, UserSettings settings)
    {
        // Holds one parsed OzData per line of the input file, in file order.
        List<OzData> wOddsList = [];

        // パス
        string wCsvPath = settings.TfjvPath + @"\HY_DATA";

        // Code page 932 is not available on .NET Core without this provider. Registering it here
        // also covers the write in JrdbOddsToTfjvCsv, which is private and called only from this
        // method.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        // 読み込み（Shift-JISデコードを指定して.NET内部文字列に読む）
        using (StreamReader sr = new(file, Encoding.GetEncoding(932)))
        {
            // Nothing catches parse errors, so a single malformed line throws out of this loop
            // before the existing CSV is deleted or any output is written.
            while (!sr.EndOfStream)
            {
                // Setting OddsRecord in the initializer parses the line at once; the state of the
                // instance this method runs on is never used.
                OzData wData = new()
                {
                    OddsRecord = sr.ReadLine()!
                };
                wOddsList.Add(wData);
            }
        }

        // The source path is passed along only so the output file name can be derived from it.
        JrdbOddsToTfjvCsv(wCsvPath, file, wOddsList);
    }

    /// <summary>JRDBのoddsをtfjvのcsvに変換する</summary>
    /// <param name="csvPath">csvファイルのパス</param>
    /// <param name="jrdbFile">JRDBのファイル名</param>
    /// <param name="list">暫定投票データ</param>
    private void JrdbOddsToTfjvCsv(string csvPath, string jrdbFile, List<OzData> list)
    {
        // パスの結合
        string wFile = $"{csvPath}\\OD{Path.GetFileNameWithoutExtension(jrdbFile)[2..]}.csv";

        // 既存ファイルの削除
        if (File.Exists(wFile))
        {
            // The output is named OD plus the source name without its extension and its first two
            // characters, so OZ123456.txt becomes OD123456.csv in csvPath; a name shorter than two
            // characters makes the slice throw. The old file is removed before any rows are built,
            // so if conversion throws, neither the old nor a new file is left.
            File.Delete(wFile);
        }

        // One entry per horse across all races, in input order.
        List<TargetOddsRecord> oddsRecords = [];

        // 暫定投票データからtfjvのデータに変換
        for (int j = 0; j < list.Count; j++)
        {
            OzData wOd = list[j];

            // One row per registered horse, numbered 1 to TorokuTosu, with decimal.ToInt16
            // dropping any fraction. A count of zero yields no rows for that race, and a count
            // above 18 runs past the 18-entry odds arrays and throws IndexOutOfRangeException.
            for (int i = 0; i < decimal.ToInt16(wOd.TorokuTosu); i++)
            {
                // RaceId appends the horse number as two digits (01, 02, …) to the race key. A
                // null odds slot prints as an empty string through Nullable.ToString, and the
                // single place value fills both the low and the high column.
                TargetOddsRecord oddsRecord = new()
                {
                    RaceId = $"{wOd.RaceKey}{i + 1:00}",
                    CountOfHorses = wOd.TorokuTosu.ToString(),                // レース登録頭数
                    HorseNumber = (i + 1).ToString(),                       // 馬番
                    BracketNumber = "0",                                    // 枠番
                    WinOdds = wOd.TanshoOdds[i].ToString()!,                // 単勝オッズ
                    PlaceOddsLow = wOd.FukushoOdds[i].ToString()!,          // 複勝最小オッズ
                    PlaceOddsHigh = wOd.FukushoOdds[i].ToString()!          // 複勝最大オッズ
                };

                // 登録頭数の兼ね合いから順番を算出し、馬連オッズを格納する。
                for (int k = 0; k < TanshoOddsAmount; k++)
                {
                    // Columns for horse numbers above the registered count get "0.0", so every row
                    // still has 18 pair-odds columns.
                    if (k >= decimal.ToInt16(wOd.TorokuTosu))
                    {
                        oddsRecord.UmarenOdds[k] = "0.0";
                    }
                    else
                    {
                        // The pair index is 1-based over pairs ordered (1,2)…(1,18), (2,3)…(2,18),
                        // … (17,18). The smaller horse number selects a block by summing 17, 16, …
                        // for each lower number, and the gap to the larger number is the offset
                        // within that block.
                        int umaban1 = i + 1;
                        int umaban2 = k + 1;
                        int wUmarenNo = 0;
                        if (umaban1 < umaban2)
                        {
                            int sum = 17;           // 和
                            // Adds the sizes of the blocks for every horse number below umaban1;
                            // for example, umaban1 = 3 adds 17 + 16 = 33.
                            for (int w = 0; w < umaban1 - 1; w++)
                            {
                                wUmarenNo += sum;
                                sum--;
                            }

                            // Adds the offset inside the block: horses 2 and 5 give 17 + 3 = 20,
                            // read below from UmarenOdds[19], while (1,2) gives 1 and (17,18)
                            // gives 153, the last entry.
                            wUmarenNo += umaban2 - umaban1;
                        }
                        else if (umaban1 == umaban2)
                        {
                            // A horse paired with itself has no pair odds, so -1 marks the
                            // diagonal column.
                            wUmarenNo = -1;
                        }
                        else
                        {
                            // Same count with the two numbers swapped, so (5,2) reaches the same
                            // entry as (2,5), and each row lists its own horse against every other
                            // horse.
                            int sum = 17;
                            for (int w = 0; w < umaban2 - 1; w++)
                            {
                                wUmarenNo += sum;
                                sum--;
                            }

                            wUmarenNo += umaban1 - umaban2;
                        }

                        if (wUmarenNo == -1)
                        {
                            oddsRecord.UmarenOdds[k] = "0.0";
                        }
                        else if (!wOd.UmarenOdds[wUmarenNo - 1].HasValue)
                        {
                            // Unlike blank win or place odds, a missing pair value is written as
                            // "0.0" rather than left empty.
                            oddsRecord.UmarenOdds[k] = "0.0";
                        }
                        else
                        {
                            // The decimal is formatted with the current culture.
                            oddsRecord.UmarenOdds[k] = wOd.UmarenOdds[wUmarenNo - 1].ToString()!;
                        }
                    }
                }

                // 枠連オッズ
                for (int k = 0; k < 8; k++)
                {
                    // No bracket odds are parsed from the record, so all eight columns get "0.0",
                    // just as BracketNumber is fixed at "0".
                    oddsRecord.WakurenOdds[k] = "0.0";
                }

                oddsRecords.Add(oddsRecord);
            }
        }

        // 37 columns: ten per-horse fields, 18 pair-odds columns, 8 bracket-odds columns, then the
        // output time. The writer matches header and values by position, so this order must stay
        // in step with the array built for each row below.
        string[] header =
        [
            "RaceID",
            "Tosu",
            "TimeFlag",
            "ShutokuTime",
            "Umaban",
            "Wakuban",
            "Bamei",
            "Tansho",
            "FukushoKagen",
            "FukushoJogen",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "UmarenOdds",
            "WakurenOdds",
            "WakurenOdds",
            "WakurenOdds",
            "WakurenOdds",
            "WakurenOdds",
            "WakurenOdds",
            "WakurenOdds",
            "WakurenOdds",
            "ShutsuryokuTime"
        ];

        List<string[]> datas = [];
        foreach (var or in oddsRecords)
        {
            // TimeFlag, GetTime, HorseName and OutputTime are not assigned in this method, so they
            // carry whatever TargetOddsRecord initialises them to.
            string[] add =
            [
                or.RaceId,                     // レースID(新)
                or.CountOfHorses,              // 登録データ
                or.TimeFlag,                   // 時間
                or.GetTime,                    // 取得時刻
                or.HorseNumber,                // 馬番
                or.BracketNumber,              // 枠番
                or.HorseName,                  // 馬名
                or.WinOdds,                    // 単勝オッズ
                or.PlaceOddsLow,               // 複勝下限オッズ
                or.PlaceOddsHigh,              // 複勝上限オッズ
                or.UmarenOdds[0],              // 馬連（１頭目との組み合わせ）
                or.UmarenOdds[1],              // 馬連（２頭目との組み合わせ）
                or.UmarenOdds[2],              // 馬連（３頭目との組み合わせ）
                or.UmarenOdds[3],              // 馬連（４頭目との組み合わせ）
                or.UmarenOdds[4],              // 馬連（５頭目との組み合わせ）
                or.UmarenOdds[5],              // 馬連（６頭目との組み合わせ）
                or.UmarenOdds[6],              // 馬連（７頭目との組み合わせ）
                or.UmarenOdds[7],              // 馬連（８頭目との組み合わせ）
                or.UmarenOdds[8],              // 馬連（９頭目との組み合わせ）
                or.UmarenOdds[9],              // 馬連（１０頭目との組み合わせ）
                or.UmarenOdds[10],             // 馬連（１１頭目との組み合わせ）
                or.UmarenOdds[11],             // 馬連（１２頭目との組み合わせ）
                or.UmarenOdds[12],             // 馬連（１３頭目との組み合わせ）
                or.UmarenOdds[13],             // 馬連（１４頭目との組み合わせ）
                or.UmarenOdds[14],             // 馬連（１５頭目との組み合わせ）
                or.UmarenOdds[15],             // 馬連（１６頭目との組み合わせ）
                or.UmarenOdds[16],             // 馬連（１７頭目との組み合わせ）
                or.UmarenOdds[17],             // 馬連（１８頭目との組み合わせ）
                or.WakurenOdds[0],             // 枠連（１枠目との組み合わせ）
                or.WakurenOdds[1],             // 枠連（２枠目との組み合わせ）
                or.WakurenOdds[2],             // 枠連（３枠目との組み合わせ）
                or.WakurenOdds[3],             // 枠連（４枠目との組み合わせ）
                or.WakurenOdds[4],             // 枠連（５枠目との組み合わせ）
                or.WakurenOdds[5],             // 枠連（６枠目との組み合わせ）
                or.WakurenOdds[6],             // 枠連（７枠目との組み合わせ）
                or.WakurenOdds[7],             // 枠連（８枠目との組み合わせ）
                or.OutputTime                  // 出力時間
            ];

            // After the loop, every row is rendered with a header line and saved in code page 932,
            // which depends on the provider registered in CreateCsvFileForTfjv.
            datas.Add(add);
        }

        // ----- 書き出し（ヘッダーつき） -----
        string csvContent = CsvWriter.WriteToText(header, datas, ',', true);

        // ----- 保存（Shift-JISで書く） -----
        File.WriteAllText(wFile, csvContent, Encoding.GetEncoding(932));
    }
}

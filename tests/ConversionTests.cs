/*
 * Tests the conversion of JRDB data into TFJV files without any download. Each test writes
 * fixed-width Shift_JIS records, zipped or plain, into a fresh work folder through TestSetup, runs
 * GetMarksAndIndexFiles or one data class, and compares what is written under the TFJV folder.
 * Record positions are 1-based columns: the 8-character race key sits at 1 and the horse number at
 * 9.
 */
using JRDBer4TF.Helpers;
using JRDBer4TF.Models;
using JRDBer4TF.Services.JRDBData;
using JRDBer4TF.Services.Settings;
using System.ComponentModel;

namespace JRDBer4TF.Tests;

public class ConversionTests
{
    /// <summary>中山 25年 1回 10日目(16進で a) 1R・2R</summary>
    private const string Race1 = "06251a01";
    private const string Race2 = "06251a02";
    /// <summary>
    /// Converted holding key of Race1: year 2025 from the file name, course 06, meeting 01 and day
    /// 10 from the hex a; the mark files and the KY csv are named after it.
    /// </summary>
    private const string Holding = "2025060110";

    private readonly string _workPath = TestSetup.NewFolder();
    /// <summary>
    /// The TFJV folder itself is not created here, so each test decides whether it exists;
    /// ConversionErrors relies on it being missing.
    /// </summary>
    private readonly string _tfjvPath = Path.Combine(TestSetup.NewFolder(), "TFJV");
    /// <summary>
    /// ReportProgress throws unless WorkerReportsProgress is true, and the model reports progress
    /// through this worker.
    /// </summary>
    private readonly BackgroundWorker _worker = new() { WorkerReportsProgress = true };

    /// <summary>KYIのレコード（レースキー、馬番、その他の項目）</summary>
    internal static byte[] Ky(string raceKey, string horseNumber, params (int, string)[] fields) =>
        TestSetup.Record(1024, [(1, raceKey), (9, horseNumber), .. fields]);

    /// <summary>
    /// Builds an expected mark line from the race key and 18 slots, filling slots past the given
    /// marks with two spaces; a full-width mark is two Shift_JIS bytes, so a line is 12 + 18 × 2 =
    /// 48 bytes.
    /// </summary>
    private static string MarkLine(string raceKey, params string[] marks) =>
        raceKey + string.Concat(Enumerable.Range(0, 18).Select(i => i < marks.Length ? marks[i] : "  "));

    [Fact]
    public void ConvertsOneRaceDayIntoTfjvData()
    {
        Directory.CreateDirectory(Path.Combine(_tfjvPath, "HY_DATA"));
        // Columns 55, 535 and 573 become the Idm, MankenIndex and GaikyuList cells of the KY csv;
        // 327 carries the values shown in Mark02, and 390 with 394 those in Mark03.
        TestSetup.Zip(Path.Combine(_workPath, "KYI250105.zip"), ("KYI250105.txt",
        [
            Ky(Race1, "01", (327, "1"), (390, " 3"), (394, "2"), (55, " 45.5"), (535, " 12"), (573, "ノーザンファーム天栄")),
            Ky(Race1, "03", (327, "4"), (390, "12"), (535, "  7")),
            Ky(Race2, "02", (327, "2"), (55, "-12.0"))
        ]));
        TestSetup.Zip(Path.Combine(_workPath, "CYB250105.zip"), ("CYB250105.txt", [TestSetup.Record(100, (1, Race1), (9, "01"), (36, "A"), (37, "1"))]));
        TestSetup.Zip(Path.Combine(_workPath, "SED250105.zip"), ("SED250105.txt", [TestSetup.Record(400, (1, Race1), (9, "01"), (19, "20250105"), (220, "3"))]));
        TestSetup.Zip(Path.Combine(_workPath, "SKB250105.zip"), ("SKB250105.txt", [TestSetup.Record(300, (1, Race1), (9, "01"), (250, "003"))]));
        TestSetup.Zip(Path.Combine(_workPath, "TYB250105.zip"), ("TYB250105.txt", [TestSetup.Record(100, (1, Race1), (9, "01"), (95, "2"))]));
        // Odds fields are five columns wide; quinella pairs start at 191 in the order 1-2, 1-3 and
        // so on for 18 horses, so 196 is pair 1-3 and 276 is the eighteenth pair, 2-3.
        TestSetup.Zip(Path.Combine(_workPath, "OZ250105.zip"), ("OZ250105.txt",
        [
            TestSetup.Record(960, (1, Race1), (9, "03"), (11, "  2.5"), (16, " 10.1"), (21, "  5.0"),
                (101, "  1.2"), (106, "  3.0"), (111, "  1.8"), (191, " 12.3"), (196, "  8.8"), (276, " 30.0")),
            // 行末の空白がない短いレコード: 行の外の項目は空欄
            TestSetup.Record(20, (1, Race2), (9, "02"), (11, "  4.0"), (16, "  6.5"))
        ]));
        TestSetup.Zip(Path.Combine(_workPath, "RCA250105.zip"), ("RCA250105.txt", [TestSetup.Sjis.GetBytes($"{Race1},先行有利")]));
        var settings = new UserSettings
        {
            TfjvPath = _tfjvPath,
            Mark02 = (int)Options.TotalMark,
            Mark03 = (int)Options.GoalPositionAndRank,
            Mark04 = (int)Options.ShiageHenka,
            Mark05 = (int)Options.BataiMark,
            Mark06 = (int)Options.Bit,
            Mark07 = (int)Options.TY_Odds,
            Mark08 = (int)Options.ChokyoryoHyoka,
            KyIdm = true,
            KyMankenIndex = true,
            GaikyuList = true,
            OddsFile = true,
            RaceCommentList = true
        };

        var result = ChangeProcessModel.GetMarksAndIndexFiles(_workPath, settings, _worker);

        Assert.Equal(ErrorKind.NoError, result);
        var myData = Path.Combine(_tfjvPath, "MY_DATA");
        string MarkFile(int n) => Path.Combine(myData, $"UmaMark{n}", $"UM{Holding}.DAT");
        // 馬印: 1行1レース、馬番1～18の印を2バイトずつ
        var expected = MarkLine("202506011001", "◎", "  ", "注");
        // Comparing the first 48 raw bytes checks that every mark fills exactly two Shift_JIS
        // bytes, which reading lines alone would not show.
        Assert.Equal(TestSetup.Sjis.GetBytes(expected), File.ReadAllBytes(MarkFile(2))[..48]);
        Assert.Equal([expected, MarkLine("202506011002", "  ", "○")], File.ReadAllLines(MarkFile(2), TestSetup.Sjis));
        Assert.Equal(MarkLine("202506011001", "B3", "  ", "  "), File.ReadAllLines(MarkFile(3), TestSetup.Sjis)[0]);
        Assert.Equal(MarkLine("202506011001", "++"), File.ReadAllLines(MarkFile(4), TestSetup.Sjis)[0]);
        Assert.Equal(MarkLine("202506011001", "良"), File.ReadAllLines(MarkFile(5), TestSetup.Sjis)[0]);
        Assert.Equal(MarkLine("202506011001", "Ｒ"), File.ReadAllLines(MarkFile(6), TestSetup.Sjis)[0]);
        Assert.Equal(MarkLine("202506011001", "○"), File.ReadAllLines(MarkFile(7), TestSetup.Sjis)[0]);
        Assert.Equal(MarkLine("202506011001", "A "), File.ReadAllLines(MarkFile(8), TestSetup.Sjis)[0]);
        // 指数・リスト: 選んだ項目だけ、空欄の数値は空のセル
        Assert.Equal(
            ["JRAKey,Idm,MankenIndex,GaikyuList", "20250601100101,45.5,12,ノーザンファーム天栄", "20250601100103,,7,", "20250601100202,-12.0,,"],
            File.ReadAllLines(Path.Combine(myData, $"KY{Holding}.csv"), TestSetup.Sjis));
        // KY rows are keyed by the 12-digit race key plus the horse number, while the RCA output
        // keeps the source file's date in its name instead of the holding key.
        Assert.Equal(["JRAKey,VALUE", "202506011001,先行有利"], File.ReadAllLines(Path.Combine(myData, "RCA250105.csv"), TestSetup.Sjis));
        // オッズ: 3番の馬の馬連は 1番と(1-3)、2番と(2-3)、自分と登録頭数の外は 0.0
        var odds = File.ReadAllLines(_tfjvPath + @"\HY_DATA\OD250105.csv", TestSetup.Sjis);
        // Row 3 is horse 3 of race 1: 5.0 comes from column 21, its quinella cells with horses 1
        // and 2 from columns 196 (8.8) and 276 (30.0), and the remaining 24 cells are 0.0.
        Assert.Equal(string.Join(",", ["06251a0103", "3", "5", "00:00", "3", "0", "", "5.0", "1.8", "1.8", "8.8", "30.0",
            .. Enumerable.Repeat("0.0", 16 + 8), "00:00"]), odds[3]);
        // Row 5 is horse 2 of race 2: the 20-byte record ends at column 20, so 6.5 from column 16
        // appears and every quinella cell is 0.0.
        Assert.Equal(string.Join(",", ["06251a0202", "2", "5", "00:00", "2", "0", "", "6.5", "", "", .. Enumerable.Repeat("0.0", 18 + 8), "00:00"]), odds[5]);
        // 選ばれていないものは出力せず、変換したファイルは作業フォルダに残さない
        Assert.Equal(["KY2025060110.csv", "RCA250105.csv", "UmaMark2", "UmaMark3", "UmaMark4", "UmaMark5", "UmaMark6", "UmaMark7", "UmaMark8"],
            Directory.GetFileSystemEntries(myData).Select(Path.GetFileName).Order());
        // After a successful run both the zip files and their extracted texts are gone from the
        // work folder.
        Assert.Empty(Directory.GetFiles(_workPath));
    }

    [Fact]
    public void ConversionErrors()
    {
        var settings = new UserSettings { TfjvPath = _tfjvPath, KyIdm = true };
        Assert.Equal(ErrorKind.NotUploadFile, ChangeProcessModel.GetMarksAndIndexFiles(_workPath, settings, _worker));

        // TFJVフォルダがない
        TestSetup.Zip(Path.Combine(_workPath, "KYI250105.zip"), ("KYI250105.txt", [Ky(Race1, "01", (55, " 45.5"))]));
        Assert.Equal(ErrorKind.RegistFailed, ChangeProcessModel.GetMarksAndIndexFiles(_workPath, settings, _worker));

        // TFJVフォルダに書き込めない（MY_DATA がファイル）。変換できなかったファイルは残す
        Directory.CreateDirectory(_tfjvPath);
        File.WriteAllText(Path.Combine(_tfjvPath, "MY_DATA"), "");
        TestSetup.Zip(Path.Combine(_workPath, "KYI250106.zip"), ("KYI250106.txt", [Ky(Race1, "01", (55, " 45.5"))]));
        Assert.Equal(ErrorKind.RegistFailed, ChangeProcessModel.GetMarksAndIndexFiles(_workPath, settings, _worker));
        // The zips are gone but both extracted texts remain, including KYI250105.txt left by the
        // earlier failed run.
        Assert.Equal(["KYI250105.txt", "KYI250106.txt"], Directory.GetFiles(_workPath).Select(Path.GetFileName).Order());
    }

    [Fact]
    public void RaceCommentsAreWrittenWhenTheCallReturns()
    {
        var rcFile = Path.Combine(_workPath, "RCA250105.txt");
        File.WriteAllBytes(rcFile, TestSetup.Sjis.GetBytes(string.Join("\r\n", Enumerable.Range(1, 2000).Select(i => $"{Race1},先行有利{i}"))));
        var csvFile = Path.Combine(_workPath, "RCA250105.csv");
        var rc = new RcData();

        rc.WriteJrdbRcFileForTfjv(csvFile, rc.GetJrdbRcRecords(rcFile));
        // 2000 rows plus the header line, all present as soon as the call returns.
        Assert.Equal(2001, File.ReadAllLines(csvFile, TestSetup.Sjis).Length);

        // 同じRCファイルをもう一度変換しても、ヘッダーと行は重ならない
        rc.WriteJrdbRcFileForTfjv(csvFile, rc.GetJrdbRcRecords(rcFile));
        // The second write replaces the file instead of appending, so the count stays 2001.
        Assert.Equal(2001, File.ReadAllLines(csvFile, TestSetup.Sjis).Length);
    }

    [Fact]
    public void RaceKeyTakesYearFromFileNameAndDayAsHex()
    {
        // The year comes from the file name (25 gives 2025, 99 gives 1999) and the day digit is
        // hex: a becomes 10, while 2 in the second key becomes 02.
        Assert.Equal("202506011001", CommonData.ChangeRaceKey("CYB250105.txt", "06251a01"));
        Assert.Equal("199905010211", CommonData.ChangeRaceKey("KYI990105.txt", "05991211"));
        Assert.Throws<FormatException>(() => CommonData.ChangeRaceKey("KYI250105.txt", "06251g01"));
    }

    [Fact]
    public void BlankNumericFieldsAreNull()
    {
        var ky = new KyData("KYI250105.txt", TestSetup.Sjis.GetString(Ky(Race1, "01")));
        var se = new SeData("SED250105.txt", TestSetup.Sjis.GetString(TestSetup.Record(400, (1, Race1), (9, "01"), (19, "20250105"))));
        var ty = new TyData("TYB250105.txt", TestSetup.Sjis.GetString(TestSetup.Record(100, (1, Race1), (9, "01"), (31, " 12.5"))));

        // Blank numeric columns become null, while the position-rank text fields keep their two
        // spaces.
        Assert.Equal((null, null, null, "  ", "  "), (ky.Idm, ky.GoalRank, ky.TenThousandTicketIndex, ky.GoalCoursePositionRank, ky.GoalCoursePositionRank2Char));
        Assert.Equal((null, null, null), (se.Idm, se.FirstIndex, se.Last3FurlongTime));
        Assert.Equal((null, 12.5m, null), (ty.OddsIndex, ty.PaddockIndex, ty.LastTotalIndex));
    }

    [Fact]
    public void QuinellaOddsArePairedByHorseNumbers()
    {
        // 18頭、馬連の組番 k (1-2 が 1、17-18 が 153) のオッズを k にする
        var fields = Enumerable.Range(0, 153).Select(i => (191 + i * 5, $"{i + 1,5}")).Prepend((9, "18")).Prepend((1, Race1));
        var ozFile = Path.Combine(_workPath, "OZ250105.txt");
        // The 153 quinella values are right-aligned five-character numbers from column 191, and
        // column 9 gives 18 horses.
        File.WriteAllBytes(ozFile, TestSetup.Record(960, [.. fields]));
        Directory.CreateDirectory(Path.Combine(_tfjvPath, "HY_DATA"));

        new OzData().CreateCsvFileForTfjv(ozFile, new UserSettings { TfjvPath = _tfjvPath });

        var rows = File.ReadAllLines(_tfjvPath + @"\HY_DATA\OD250105.csv").Skip(1).Select(line => line.Split(',')).ToArray();
        string Umaren(int horse, int partner) => rows[horse - 1][9 + partner];
        Assert.Equal(("1", "11", "0.0"), (Umaren(1, 2), Umaren(1, 12), Umaren(1, 1)));
        // Pair 3-5 is number 35: 17 pairs begin with 1 and 16 with 2, so 3-4 is 34 and 3-5 is 35,
        // shown in both horses' rows.
        Assert.Equal(("35", "35"), (Umaren(3, 5), Umaren(5, 3)));
        Assert.Equal(("153", "153"), (Umaren(17, 18), Umaren(18, 17)));
    }
}

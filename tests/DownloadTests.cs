using JRDBer4TF.Helpers;
using JRDBer4TF.Models;
using JRDBer4TF.Services.JRDB;
using JRDBer4TF.Services.Settings;
using System.ComponentModel;

namespace JRDBer4TF.Tests;

public class DownloadTests : IClassFixture<JrdbServerFixture>
{
    /// <summary>
    /// Relative to today so the test days stay recent; a day before last December gives
    /// SetDateError in DownloadErrors.
    /// </summary>
    private static readonly DateTime Day1 = DateTime.Today.AddDays(-2);
    private static readonly DateTime Day2 = DateTime.Today.AddDays(-1);

    private readonly string _workPath = TestSetup.NewFolder();
    private readonly BackgroundWorker _worker = new() { WorkerReportsProgress = true };

    public DownloadTests(JrdbServerFixture server)
    {
        // サーバにあるもの: KY・CYの2日分、SEの1日分、KYの2023年の年次アーカイブ
        foreach (var (folder, prefix, days) in new[] { ("Kyi", "KYI", new[] { Day1, Day2 }), ("Cyb", "CYB", [Day1, Day2]), ("Sed", "SED", [Day1]) })
        {
            foreach (var day in days)
            {
                // Server paths follow {folder}/{yyyy}/{prefix}{yyMMdd}.zip, each archive holding
                // one text file of the same name.
                Archive(server, $"{folder}/{day:yyyy}/{prefix}{day:yyMMdd}.zip", $"{prefix}{day:yyMMdd}.txt");
            }
        }
        Archive(server, "Kyi/2023/KYI_2023.zip", "KYI230105.txt", "KYI230106.txt");
    }

    private static void Archive(JrdbServerFixture server, string path, params string[] files)
    {
        var zipPath = Path.Combine(server.DataPath, path);
        // IClassFixture shares one server and data folder across the class while this constructor
        // runs for every test, so existing archives are not rebuilt.
        if (File.Exists(zipPath) is false)
        {
            // Each text holds one 10-byte record; these tests do not read the contents.
            TestSetup.Zip(zipPath, [.. files.Select(file => (file, new[] { TestSetup.Record(10) }))]);
        }
    }

    private static UserSettings Member(string password = JrdbServerFixture.Password) =>
        new() { JrdbId = JrdbServerFixture.Id, Password = password };

    private string[] WorkFiles() => [.. Directory.GetFiles(_workPath).Select(Path.GetFileName).Order()!];

    [Fact]
    public async Task DownloadsSelectedKindsOfEachDay()
    {
        var settings = Member();
        settings.KyIdm = true;
        settings.CyOikiriIndex = true;

        // Only KY and CY are selected, so the SED archive on the server is skipped, and the zips
        // are saved without being unpacked.
        var result = await new ChangeProcessModel().DownloadFiles(_workPath, settings, Day1, Day2, CancellationToken.None, _worker);

        Assert.Equal(ErrorKind.NoError, result);
        Assert.Equal([$"CYB{Day1:yyMMdd}.zip", $"CYB{Day2:yyMMdd}.zip", $"KYI{Day1:yyMMdd}.zip", $"KYI{Day2:yyMMdd}.zip"], WorkFiles());
    }

    [Fact]
    public async Task DownloadErrors()
    {
        var model = new ChangeProcessModel();
        var settings = Member();
        settings.KyIdm = true;

        // The server answers 401 to a wrong password.
        Assert.Equal(ErrorKind.NoJrdbMember, await model.DownloadFiles(_workPath, Member("wrong"), Day1, Day2, CancellationToken.None, _worker));
        Assert.Equal(ErrorKind.NoJrdbMember, await model.DownloadFiles(_workPath, new UserSettings(), Day1, Day2, CancellationToken.None, _worker));
        var beforeLastDecember = new DateTime(DateTime.Today.Year - 1, 11, 30);
        // With no end date only the start date is requested, and it lies before last December.
        Assert.Equal(ErrorKind.SetDateError, await model.DownloadFiles(_workPath, settings, beforeLastDecember, null, CancellationToken.None, _worker));
        // The server has no archives for days after today.
        Assert.Equal(ErrorKind.NoDataFile, await model.DownloadFiles(_workPath, settings, DateTime.Today.AddDays(10), DateTime.Today.AddDays(11), CancellationToken.None, _worker));
        // 何も選んでいなければ、配信日はあってもダウンロードするものがない
        Assert.Equal(ErrorKind.NotUploadFile, await model.DownloadFiles(_workPath, Member(), Day1, Day2, CancellationToken.None, _worker));
        // None of the failing calls leaves a file behind.
        Assert.Empty(WorkFiles());
    }

    [Fact]
    public async Task CancelStopsTheDownload()
    {
        var settings = Member();
        settings.KyIdm = true;
        using var cancellation = new CancellationTokenSource();
        // 進捗の通知はワーカが動いていないときその場で届くので、ダウンロードの開始時に確実にキャンセルできる
        _worker.ProgressChanged += (sender, e) => cancellation.Cancel();

        // The first progress report cancels the token, so the call returns CancelRequest rather
        // than throwing.
        var result = await new ChangeProcessModel().DownloadFiles(_workPath, settings, Day1, Day2, cancellation.Token, _worker);

        Assert.Equal(ErrorKind.CancelRequest, result);
        Assert.Empty(WorkFiles());
    }

    [Fact]
    public async Task DownloadsPastYearsArchive()
    {
        var model = new ChangeProcessModel();
        var settings = Member();
        settings.KyIdm = true;

        // A 2023 range fetches the whole yearly archive as one zip.
        Assert.Equal(ErrorKind.NoError, await model.DownloadFilesPast(_workPath, settings, new DateTime(2023, 1, 1), new DateTime(2023, 12, 31), CancellationToken.None, _worker));
        Assert.Equal(["KYI_2023.zip"], WorkFiles());
        // The server has no archives for 2020 or 2021.
        Assert.Equal(ErrorKind.SetDateError, await model.DownloadFilesPast(_workPath, settings, new DateTime(2020, 1, 1), new DateTime(2021, 12, 31), CancellationToken.None, _worker));
    }

    [Fact]
    public void SettingsSelectTheKindsToDownload()
    {
        // (設定, KY, CY, OZ, TY, SE, SK)
        var cases = new (Action<UserSettings> Set, bool[] Kinds)[]
        {
            (s => s.KyMankenIndex = true, [true, false, false, false, false, false]),
            (s => s.Mark02 = (int)Options.GoalPositionAndRank, [true, false, false, false, false, false]),
            (s => s.Mark08 = (int)Options.LastIndexRank, [true, false, false, false, false, false]),
            (s => s.Mark03 = (int)Options.ShiageHenka, [false, true, false, false, false, false]),
            (s => s.OddsFile = true, [false, false, true, false, false, false]),
            (s => s.Mark04 = (int)Options.TY_Batai, [false, false, false, true, false, false]),
            (s => s.Mark05 = (int)Options.BataiMark, [false, false, false, false, true, false]),
            (s => s.SeLast3FTime = true, [false, false, false, false, true, false]),
            (s => s.Mark06 = (int)Options.Bit, [false, false, false, false, false, true]),
            (s => s.HorseRaceCommentList = true, [false, false, false, false, false, true]),
            (s => s.RaceCommentList = true, [false, false, false, false, false, false])
        };
        // Each case starts from empty UserSettings with one option changed, so any true flag comes
        // from that option alone; RaceCommentList selects none of the six kinds.
        foreach (var (set, kinds) in cases)
        {
            var settings = new UserSettings();
            set(settings);
            Assert.Equal(kinds, new[] { JrdbModel.IsKyFile(settings), JrdbModel.IsCyFile(settings), JrdbModel.IsOzFile(settings),
                JrdbModel.IsTyFile(settings), JrdbModel.IsSeFile(settings), JrdbModel.IsSkFile(settings) });
        }
    }
}

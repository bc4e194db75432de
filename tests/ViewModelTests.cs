/*
 * Tests the view models against the server fixture, with settings reset to defaults before each
 * test because xUnit builds a new instance per test. It checks that setters save at once and raise
 * PropertyChanged, and that three view models created together don't overwrite each other's saved
 * fields. It also checks that a run without an ID stops with the no-member message, and that a run
 * downloads an archive from the server and writes a mark file into the TFJV folder. RunToEnd plays
 * the UI thread by pumping posted callbacks from a queue.
 */
using JRDBer4TF.Services.Settings;
using JRDBer4TF.ViewModels;
using System.Collections.Concurrent;
using System.ComponentModel;

namespace JRDBer4TF.Tests;

public class ViewModelTests : IClassFixture<JrdbServerFixture>
{
    private readonly JrdbServerFixture _server;

    public ViewModelTests(JrdbServerFixture server)
    {
        _server = server;
        // Saving a default UserSettings wipes whatever an earlier test stored.
        UserSettingsCrud.SaveSettings(new UserSettings());
    }

    [Fact]
    public void UserDataIsSavedAndPasswordChangeIsNotified()
    {
        var viewModel = new SetUserDataViewModel();
        List<string?> changed = [];
        viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

        viewModel.JrdbId = "member";
        viewModel.Password = "secret";
        viewModel.TfjvPath = @"C:\TFJV";

        Assert.Contains(nameof(SetUserDataViewModel.Password), changed);
        // No explicit save is called; the assertion relies on the setters having written the
        // settings file.
        var saved = UserSettingsCrud.LoadSettings();
        Assert.Equal(("member", "secret", @"C:\TFJV"), (saved.JrdbId, saved.Password, saved.TfjvPath));
    }

    [Fact]
    public void ViewsDoNotUndoEachOthersSettings()
    {
        // 3つの画面は同時に作られ、それぞれ起動時の設定を持っている
        var userData = new SetUserDataViewModel();
        var marks = new OutputMarkViewModel();
        var files = new OutputFileViewModel();

        // Each model loaded the same defaults; the saved file must end up holding all three
        // changes, so no save may write back another model's stale values.
        marks.Mark02 = Options.TotalMark;
        files.Settings.KyIdm = true;
        files.Save();
        userData.JrdbId = "member";

        var saved = UserSettingsCrud.LoadSettings();
        Assert.Equal(((int)Options.TotalMark, true, "member"), (saved.Mark02, saved.KyIdm, saved.JrdbId));
    }

    [Fact]
    public void RunWithoutJrdbIdEndsWithNoMemberMessage()
    {
        var viewModel = new ChangeProcessViewModel();

        var log = RunToEnd(viewModel, "JRDB会員登録が確認できません");

        Assert.EndsWith($"JRDB会員登録が確認できません. IDとパスワードを確認してください.{Environment.NewLine}", log);
    }

    [Fact]
    public void RunDownloadsAndConvertsIntoTfjvFolder()
    {
        // Yesterday's KYI archive is placed under {DataPath}/Kyi/{yyyy}, matching StartDate below
        // so the run requests that day.
        var day = DateTime.Today.AddDays(-1);
        TestSetup.Zip(Path.Combine(_server.DataPath, "Kyi", $"{day:yyyy}", $"KYI{day:yyMMdd}.zip"),
            ($"KYI{day:yyMMdd}.txt", [ConversionTests.Ky("06251a01", "01", (327, "1"))]));
        var tfjvPath = TestSetup.NewFolder();
        UserSettingsCrud.SaveSettings(new UserSettings
        {
            JrdbId = JrdbServerFixture.Id, Password = JrdbServerFixture.Password, TfjvPath = tfjvPath, Mark02 = (int)Options.TotalMark
        });
        var viewModel = new ChangeProcessViewModel { StartDate = day };

        var log = RunToEnd(viewModel, "処理が完了しました");

        Assert.Contains($"KYI{day:yyMMdd}.zipダウンロード完了", log);
        // With Mark02 set to TotalMark, the converted output goes to UmaMark2 and the line must
        // start with the race key followed by the ◎ mark.
        var markFile = Path.Combine(tfjvPath, "MY_DATA", "UmaMark2", $"UM20{day:yy}060110.DAT");
        Assert.StartsWith($"20{day:yy}06011001◎  ", File.ReadAllText(markFile, TestSetup.Sjis));
    }

    /// <summary>
    /// 画面と同じく、ワーカの通知を1つのスレッドで順に受けながら実行し、経過の表示を返す
    /// </summary>
    private static string RunToEnd(ChangeProcessViewModel viewModel, string finalMessage)
    {
        // Installing QueueContext sends the worker's posted updates into the queue instead of the
        // thread pool, so they run here in order.
        var context = new QueueContext();
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(context);
        try
        {
            viewModel.Run();
            var deadline = DateTime.Now.AddSeconds(30);
            // Runs queued updates until the log shows the final message or nothing arrives before
            // the 30-second deadline.
            while (viewModel.Log.Contains(finalMessage) is false && context.Queue.TryTake(out var work, deadline - DateTime.Now))
            {
                work();
            }
            return viewModel.Log;
        }
        finally
        {
            // The previous context is restored so later tests on this thread are unaffected.
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    private sealed class QueueContext : SynchronizationContext
    {
        public BlockingCollection<Action> Queue { get; } = [];

        /// <summary>
        /// Only Post is queued; Send keeps the base behaviour of running immediately.
        /// </summary>
        public override void Post(SendOrPostCallback d, object? state) => Queue.Add(() => d(state));
    }
}

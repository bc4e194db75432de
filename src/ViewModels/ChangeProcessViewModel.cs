/*
 * Runs the JRDB download and the conversion on a BackgroundWorker and collects their progress text
 * in Log. Run clears Log, makes a fresh token and starts Worker_DoWork, which downloads past-year
 * or daily files into the Work folder and converts them only after NoError. The model receives the
 * worker itself, so its progress reports reach Log through ProgressChanged, and
 * Worker_RunWorkerCompleted adds one closing message.
 */
using JRDBer4TF.Helpers;
using JRDBer4TF.Models;
using JRDBer4TF.Services.Settings;
using System.ComponentModel;
using System.IO;

namespace JRDBer4TF.ViewModels
{
    /// <summary>
    /// 変換処理画面のViewModel。ダウンロードと変換をバックグラウンドワーカで実行し、経過を表示する
    /// </summary>
    public class ChangeProcessViewModel : INotifyPropertyChanged
    {
        #region フィールド

        private readonly BackgroundWorker _worker = new() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private CancellationTokenSource _cancellation = new();
        private string _log = "";

        #endregion

        public ChangeProcessViewModel()
        {
            _worker.DoWork += Worker_DoWork;
            // A UserState that is not a string gives null here, and appending null leaves Log
            // unchanged.
            _worker.ProgressChanged += (sender, e) => Log += e.UserState as string;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        #region プロパティ

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>開始日</summary>
        public DateTime StartDate { get; set; } = DateTime.Today;

        /// <summary>終了日（なければ開始日だけ）</summary>
        public DateTime? EndDate { get; set; }

        /// <summary>過年度データをダウンロードするかどうか</summary>
        public bool IsPast { get; set; }

        /// <summary>処理の経過</summary>
        public string Log
        {
            get => _log;
            private set
            {
                _log = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Log)));
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// ダウンロードと変換を開始する（実行中は何もしない）
        /// </summary>
        public void Run()
        {
            // RunWorkerAsync throws while the worker is busy, so a second Run during a run returns
            // early and keeps the current Log and token.
            if (_worker.IsBusy)
            {
                return;
            }
            // A cancelled CancellationTokenSource stays cancelled, so without a new one every run
            // after Cancel would start with a token that is already cancelled.
            _cancellation = new CancellationTokenSource();
            Log = "";
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// 実行中の処理にキャンセルを要求する
        /// </summary>
        public void Cancel()
        {
            _worker.CancelAsync();
            _cancellation.Cancel();
        }

        private void Worker_DoWork(object? sender, DoWorkEventArgs e)
        {
            var settings = UserSettingsCrud.LoadSettings();
            // 作業フォルダは設定ファイルと同じ場所
            var workPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), UserSettingsCrud.AppName, "Work");
            var model = new ChangeProcessModel();
            var download = IsPast
                ? model.DownloadFilesPast(workPath, settings, StartDate, EndDate, _cancellation.Token, _worker)
                : model.DownloadFiles(workPath, settings, StartDate, EndDate, _cancellation.Token, _worker);
            // Blocks the worker thread until the download ends; GetResult rethrows a failure as
            // the original exception, not an AggregateException, so a cancellation reaches e.Error
            // as OperationCanceledException.
            var result = download.GetAwaiter().GetResult();
            e.Result = result == ErrorKind.NoError ? ChangeProcessModel.GetMarksAndIndexFiles(workPath, settings, _worker) : result;
        }

        private void Worker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // e.Result is read only when e.Error is null, because reading Result of a worker whose
            // DoWork threw raises an exception.
            var message = e.Error switch
            {
                null => GetMessage((ErrorKind)e.Result!),
                OperationCanceledException => GetMessage(ErrorKind.CancelRequest),
                _ => e.Error.Message
            };
            Log += message + Environment.NewLine;
        }

        /// <summary>
        /// エラー種類ごとのメッセージ
        /// </summary>
        private static string GetMessage(ErrorKind errorKind) => errorKind switch
        {
            ErrorKind.NoError => "処理が完了しました.",
            ErrorKind.NoDataFile => "対象データがありません.",
            ErrorKind.NoJrdbMember => "JRDB会員登録が確認できません. IDとパスワードを確認してください.",
            ErrorKind.RegistFailed => "TFJVフォルダへの登録に失敗しました.",
            ErrorKind.NotUploadFile => "ダウンロード対象ファイルがありません.",
            ErrorKind.SetDateError => "指定日がJRDBの配信日と違います.",
            ErrorKind.CancelRequest => "キャンセルしました.",
            _ => errorKind.ToString()
        };

        #endregion
    }
}

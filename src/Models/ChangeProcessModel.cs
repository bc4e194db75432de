/*
 * Downloads JRDB zip archives into a work folder and then turns them into mark and index output.
 * The two download methods follow one path: make the folder, check membership, read which file
 * kinds the settings enable, ask the server for dates or years that have data, then fetch each
 * enabled kind in a fixed order and sum the file counts. GetMarksAndIndexFiles must run after a
 * download, since it only works on zip files already in the folder and deletes them once
 * extracted. Progress text and cancellation both go through the BackgroundWorker passed in.
 */
using JRDBer4TF.Helpers;
using JRDBer4TF.Services.Common;
using JRDBer4TF.Services.JRDB;
using JRDBer4TF.Services.Settings;
using JRDBer4TF.Services.TFJV;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace JRDBer4TF.Models
{
    public class ChangeProcessModel
    {
        #region メソッド

        /// <summary>
        /// 指定されたフォルダに指定されたファイルが存在するかをチェックする
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="fileName">ファイル名</param>
        /// <returns>true:ファイルあり false:ファイルなし</returns>
        public bool IsFileInFolder(string folderPath, string fileName)
        {
            // A missing folder returns false at once; otherwise the file name is joined onto the
            // folder path and that exact path is tested.
            if (Directory.Exists(folderPath) is false)
            {
                return false;
            }
            return File.Exists(Path.Combine(folderPath, fileName));
        }

        /// <summary>
        /// JRDBから指定された日付のデータファイルをダウンロードする
        /// </summary>
        /// <param name="workPath">作業フォルダパス</param>
        /// <param name="settings">ユーザー設定情報</param>
        /// <param name="start">開始日</param>
        /// <param name="end">終了日</param>
        /// <param name="token">キャンセル要求情報</param>
        /// <param name="worker">バックグラウンドワーカ(進捗状況通知に利用する)</param>
        /// <returns>処理終了後のエラー種類</returns>
        internal async Task<ErrorKind> DownloadFiles(string workPath, UserSettings settings, DateTime start, DateTime? end, CancellationToken token, BackgroundWorker worker)
        {
            // Start and end are cut to their date part, so any time of day passed in has no effect
            // on the range.
            var s = DateOnly.FromDateTime(start);
            // With no end date the range is the single start day; for example, a start of 10:30 on
            // a given day with a null end gives s and e both equal to that day.
            var e = end.HasValue is false ? s : DateOnly.FromDateTime(end ?? DateTime.Now.Date);

            // The work folder is created before any check, so it exists even when the method later
            // returns an error code.
            if (Directory.Exists(workPath) is false)
            {
                Directory.CreateDirectory(workPath);
            }

            // JRDB会員登録状況チェック
            if (JrdbModel.IsMemberCheck(settings) is false)
            {
                // Membership is tested before the date rule and before any server query, so a
                // non-member gets NoJrdbMember whatever dates were chosen.
                return ErrorKind.NoJrdbMember;
            }

            // ダウンロードファイルリスト作成
            bool IsDownloadKyFile = JrdbModel.IsKyFile(settings);
            // Each kind's flag is read from settings once, here; a kind whose flag is false is
            // skipped below and adds zero to the count.
            bool IsDownloadCyFile = JrdbModel.IsCyFile(settings);
            bool IsDownloadOzFile = JrdbModel.IsOzFile(settings);
            bool IsDownloadTyFile = JrdbModel.IsTyFile(settings);
            bool IsDownloadSeFile = JrdbModel.IsSeFile(settings);
            bool IsDownloadSkFile = JrdbModel.IsSkFile(settings);

            // 指定日が前年12月より前の場合はエラーとする
            if (s.Year < DateTime.Now.Year-1 || (s.Year == DateTime.Now.Year-1 && s.Month < 12))
            {
                // Only the start date is tested. With the current year Y, a start in Y-2 or
                // earlier, or in January to November of Y-1, is rejected, while December of Y-1
                // onward passes; the end date is never checked against this rule.
                return ErrorKind.SetDateError;
            }

            // ファイルサーバから対象データがある日付を取得する
            var getDates = await JrdbModel.GetDataDates(settings, s, e, token).ConfigureAwait(false);

            // An empty date list means the server has nothing in the range, reported as NoDataFile
            // before any download begins.
            if (getDates.Count == 0)
            {
                return ErrorKind.NoDataFile;
            }

            // fileCount sums the counts returned by each download call; result is set to 0 for a
            // skipped kind so the same add step works for every kind.
            int fileCount = 0;
            int result;

            // Kinds are fetched one after another in the order KY, CY, OZ, TY, SE, SK, each with
            // start and finish messages sent at progress 0.
            if (IsDownloadKyFile)
            {
                worker.ReportProgress(0, $"KYファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadKyZipFiles(settings, getDates, workPath, worker, token).ConfigureAwait(false);
                // Cancellation is checked only after a download call returns, through either the
                // worker's flag or the token; a cancel skips every later kind and returns
                // CancelRequest, and nothing here removes files already placed in the work folder.
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"KYファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;

            if (IsDownloadCyFile)
            {
                worker.ReportProgress(0, $"CYファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadCyZipFiles(settings, getDates, workPath, worker, token).ConfigureAwait(false);
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"CYファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;


            if (IsDownloadOzFile)
            {
                worker.ReportProgress(0, $"OZファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadOzZipFiles(settings, getDates, workPath, worker, token).ConfigureAwait(false);
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"OZファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;

            if (IsDownloadTyFile)
            {
                worker.ReportProgress(0, $"TYファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadTyZipFiles(settings, getDates, workPath, worker, token).ConfigureAwait(false);
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"TYファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;
            if (IsDownloadSeFile)
            {
                worker.ReportProgress(0, $"SEファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadSeZipFiles(settings, getDates, workPath, worker, token).ConfigureAwait(false);
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"SEファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;
            if (IsDownloadSkFile)
            {
                worker.ReportProgress(0, $"SKファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadSkZipFiles(settings, getDates, workPath, worker, token).ConfigureAwait(false);
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"SKファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;

            // At least one file across all kinds is needed for success: if KY returns 3 and every
            // other kind 0, fileCount is 3 and the result is NoError; if all return 0, the result
            // is NotUploadFile even though dates were found.
            return fileCount == 0 ? ErrorKind.NotUploadFile : ErrorKind.NoError;
        }

        /// <summary>
        /// JRDBから指定された期間の過年度データファイルをダウンロードする
        /// </summary>
        /// <param name="workPath">作業フォルダパス</param>
        /// <param name="settings">ユーザー設定情報</param>
        /// <param name="start">開始日</param>
        /// <param name="end">終了日</param>
        /// <param name="token">キャンセル要求情報</param>
        /// <param name="worker">バックグラウンドワーカ(進捗状況通知に利用する)</param>
        /// <returns>処理終了後のエラー種類</returns>
        internal async Task<ErrorKind> DownloadFilesPast(string workPath, UserSettings settings, DateTime start, DateTime? end, CancellationToken token, BackgroundWorker worker)
        {
            var s = DateOnly.FromDateTime(start);
            // Same date handling as DownloadFiles, but there is no December rule here; the year
            // lookup below decides whether the range is usable.
            var e = end.HasValue is false ? s : DateOnly.FromDateTime(end ?? DateTime.Now.Date);

            if (Directory.Exists(workPath) is false)
            {
                Directory.CreateDirectory(workPath);
            }

            // JRDB会員登録状況チェック
            if (JrdbModel.IsMemberCheck(settings) is false)
            {
                return ErrorKind.NoJrdbMember;
            }

            // ダウンロードファイルリスト作成
            bool IsDownloadKyFile = JrdbModel.IsKyFile(settings);
            // The OZ flag is not read here, so OZ archives are never fetched for past years
            // whatever the settings say.
            bool IsDownloadCyFile = JrdbModel.IsCyFile(settings);
            // 過年度のOZファイルはダウンロードしない
            bool IsDownloadTyFile = JrdbModel.IsTyFile(settings);
            bool IsDownloadSeFile = JrdbModel.IsSeFile(settings);
            bool IsDownloadSkFile = JrdbModel.IsSkFile(settings);

            // ファイルサーバから過年度の対象データがある年を取得する
            var getYears = await JrdbModel.GetDataYears(settings, s, e, token).ConfigureAwait(false);

            if (getYears.Count == 0)
            {
                // An empty year list is reported as SetDateError, not NoDataFile as in
                // DownloadFiles, so callers see a bad range rather than missing data.
                return ErrorKind.SetDateError;
            }

            int fileCount = 0;
            int result;

            // Same sequence and cancellation checks as DownloadFiles, minus OZ, with each call
            // given the year list instead of dates.
            if (IsDownloadKyFile)
            {
                worker.ReportProgress(0, $"KYファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadKyZipFilesPast(settings, getYears, workPath, worker, token).ConfigureAwait(false);
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"KYファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;

            if (IsDownloadCyFile)
            {
                worker.ReportProgress(0, $"CYファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadCyZipFilesPast(settings, getYears, workPath, worker, token).ConfigureAwait(false);
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"CYファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;

            if (IsDownloadTyFile)
            {
                worker.ReportProgress(0, $"TYファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadTyZipFilesPast(settings, getYears, workPath, worker, token).ConfigureAwait(false);
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"TYファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;
            if (IsDownloadSeFile)
            {
                worker.ReportProgress(0, $"SEファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadSeZipFilesPast(settings, getYears, workPath, worker, token).ConfigureAwait(false);
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"SEファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;
            if (IsDownloadSkFile)
            {
                worker.ReportProgress(0, $"SKファイルダウンロード開始.{Environment.NewLine}");
                result = await JrdbModel.DownloadSkZipFilesPast(settings, getYears, workPath, worker, token).ConfigureAwait(false);
                if (worker.CancellationPending || token.IsCancellationRequested)
                {
                    return ErrorKind.CancelRequest;
                }
                worker.ReportProgress(0, $"SKファイルダウンロード完了.{Environment.NewLine}");
            }
            else
            {
                result = 0;
            }

            fileCount += result;

            // Same rule as DownloadFiles: a total of zero files across the five kinds gives
            // NotUploadFile.
            return fileCount == 0 ? ErrorKind.NotUploadFile : ErrorKind.NoError;
        }

        /// <summary>
        /// ダウンロードしたJRDBのKY,CY,SE,SK,TYファイルからマーク・指標情報を取得する
        /// </summary>
        /// <param name="workPath">作業フォルダパス</param>
        /// <param name="settings">ユーザー設定情報</param>
        /// <param name="worker">バックグラウンドワーカ(進捗状況通知に利用する)</param>
        /// <returns>処理終了後のエラー種類</returns>
        public static ErrorKind GetMarksAndIndexFiles(string workPath, UserSettings settings, BackgroundWorker worker)
        {
            // Only zip files directly inside workPath are picked up; the list is built once so the
            // same set is both extracted and then deleted.
            var zipFiles = Directory.EnumerateFiles(workPath, "*.zip").ToList();

            // No archives means nothing was downloaded, so the method stops with NotUploadFile and
            // conversion never runs.
            if (zipFiles.Count==0)
            {
                return ErrorKind.NotUploadFile;
            }

            JrdbModel.ZipFileExtract(workPath,zipFiles, worker);

            // Every listed archive is deleted after extraction, so a second call on the same
            // folder finds none and returns NotUploadFile.
            foreach(var zipFile in zipFiles)
            {
                File.Delete(zipFile);
            }

            // The conversion step's result is returned unchanged as this method's result.
            return TargetModel.ChangeProcess(workPath, settings, worker);
        }
        #endregion
    }
}

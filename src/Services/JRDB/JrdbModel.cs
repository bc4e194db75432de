/*
 * Fetches data archives from the member data server over HTTP with Basic authentication: it checks
 * membership, finds which daily or yearly archives exist, downloads them into a work folder and
 * extracts them. The Kinds table links each server folder and file prefix to a settings predicate.
 * GetArchives uses that table to read only the needed kinds' index pages. GetDataDates and
 * GetDataYears match the zip links on those pages against archive paths built from dates or years.
 * The download methods build the same paths and fetch them one by one through the shared client.
 * ZipFileExtract then unpacks a given list of zip paths into the work folder.
 */
using JRDBer4TF.Services.JRDBData.Const;
using JRDBer4TF.Services.Settings;
using JRDBer4TF.Services.TFJV;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;

namespace JRDBer4TF.Services.JRDB
{
    /// <summary>
    /// JRDB会員データサーバからのデータファイル取得（会員確認、配信日の取得、ダウンロード、解凍）
    /// </summary>
    public static class JrdbModel
    {
        #region 定数

        /// <summary>JRDB会員データのアドレス（環境変数 JRDB_URL で置き換えられる）</summary>
        private const string DefaultUrl = "http://www.jrdb.com/member/datazip/";

        /// <summary>index.html の中のアーカイブへのリンク（{yyyy}/{ファイル名}.zip）</summary>
        private static readonly Regex ArchiveLink = new("href=\"(\\d{4}/[^\"]+\\.zip)\"");

        /// <summary>
        /// Shared by every request in this class. Credentials travel in each request's header
        /// rather than on the client, so calls made with different settings can use the same
        /// instance.
        /// </summary>
        private static readonly HttpClient Client = new();

        /// <summary>ファイルの種類（サーバのフォルダ名、ファイル名の接頭辞、必要かどうか）</summary>
        private static readonly (string Folder, string Prefix, Func<UserSettings, bool> IsNeeded)[] Kinds =
        [
            (JrdbFileKind.KyFolder, JrdbFileKind.KyPrefix, IsKyFile),
            (JrdbFileKind.CyFolder, JrdbFileKind.CyPrefix, IsCyFile),
            (JrdbFileKind.SeFolder, JrdbFileKind.SePrefix, IsSeFile),
            (JrdbFileKind.SkFolder, JrdbFileKind.SkPrefix, IsSkFile),
            (JrdbFileKind.TyFolder, JrdbFileKind.TyPrefix, IsTyFile),
            (JrdbFileKind.OzFolder, JrdbFileKind.OzPrefix, IsOzFile)
        ];

        #endregion

        #region メソッド

        /// <summary>
        /// JRDB会員かどうかをチェックする（ID・パスワードで会員データのアドレスに接続できるか）
        /// </summary>
        /// <param name="settings">ユーザー設定情報</param>
        /// <returns>true:会員 false:会員ではない</returns>
        public static bool IsMemberCheck(UserSettings settings)
        {
            // An empty ID or password counts as not a member, and the server is not contacted.
            if (string.IsNullOrEmpty(settings.JrdbId) || string.IsNullOrEmpty(settings.Password))
            {
                return false;
            }
            // Requests the base address itself, since the relative path is empty. Any non-success
            // status, such as a rejected login, yields false. A network failure surfaces as an
            // exception from Send rather than as false. Send is synchronous, so the caller blocks
            // until the reply arrives.
            using var response = Client.Send(CreateRequest(settings, ""));
            return response.IsSuccessStatusCode;
        }

        /// <summary>KYファイルが必要な設定かどうか</summary>
        public static bool IsKyFile(UserSettings settings)
        {
            // KY data is needed when any KY index or list flag is on, or when any of mark slots 2
            // to 8 uses a KY-derived mark. The range patterns rely on the numeric order of the
            // Options members. Adding or moving a member between TotalMark and KyushaHyokaMark, or
            // between GoalPositionAndRank and Last3FPositionRank2Char, changes this test.
            return settings.KyIdm || settings.KyJockeyIndex || settings.KyInformationIndex || settings.KyTotalIndex
                || settings.KyPopularIndex || settings.KyTrainingIndex || settings.KyStableIndex || settings.KyGekisoIndex
                || settings.KyTenkaiFirstIndex || settings.KyTenkaiPaceIndex || settings.KyTenkaiLastIndex
                || settings.KyTenkaiPositionIndex || settings.KyMankenIndex || settings.KyHorseStartIndex
                || settings.GaikyuList || settings.YosoTokkiList || settings.YosoTaikeiList
                || TargetModel.GetMarkOptions(settings).Any(m => m.Option is >= Options.TotalMark and <= Options.KyushaHyokaMark
                    or >= Options.GoalPositionAndRank and <= Options.Last3FPositionRank2Char
                    or Options.GaikyuMark or Options.GekisoType or Options.GekisoTypeAll
                    or Options.FirstIndexRank or Options.LastIndexRank);
        }

        /// <summary>CYファイルが必要な設定かどうか</summary>
        public static bool IsCyFile(UserSettings settings)
        {
            // CY is needed by its two index flags or by a mark slot set to ChokyoryoHyoka or
            // ShiageHenka.
            return settings.CyOikiriIndex || settings.CyShiageIndex
                || TargetModel.GetMarkOptions(settings).Any(m => m.Option is Options.ChokyoryoHyoka or Options.ShiageHenka);
        }

        /// <summary>OZファイルが必要な設定かどうか</summary>
        public static bool IsOzFile(UserSettings settings)
        {
            // OZ depends on the odds file flag alone; no mark option in GetMarks reads OZ data.
            return settings.OddsFile;
        }

        /// <summary>TYファイルが必要な設定かどうか</summary>
        public static bool IsTyFile(UserSettings settings)
        {
            // As with KY, the range TY_Odds to TY_Batai relies on the declared order of Options.
            return settings.TyOddsIndex || settings.TyPaddockIndex || settings.TyLastTotalIndex
                || TargetModel.GetMarkOptions(settings).Any(m => m.Option is >= Options.TY_Odds and <= Options.TY_Batai);
        }

        /// <summary>SEファイルが必要な設定かどうか</summary>
        public static bool IsSeFile(UserSettings settings)
        {
            // BataiMark is the mark option here that draws on SE records.
            return settings.SeIdm || settings.SeSoten || settings.SeBabasa || settings.SeRacePace || settings.SeDeokure
                || settings.SePosition || settings.SeFuri || settings.SeFirstFuri || settings.SeMiddleFuri || settings.SeLastFuri
                || settings.SeRaceChosei || settings.SeFirstIndex || settings.SeLastIndex || settings.SePaceIndex
                || settings.SeRacePaceIndex || settings.SeFirst3FTime || settings.SeLast3FTime
                || TargetModel.GetMarkOptions(settings).Any(m => m.Option is Options.BataiMark);
        }

        /// <summary>SKファイルが必要な設定かどうか</summary>
        public static bool IsSkFile(UserSettings settings)
        {
            // The Bit mark comes from SK records, as do the two list flags.
            return settings.KekkaTokkiList || settings.HorseRaceCommentList
                || TargetModel.GetMarkOptions(settings).Any(m => m.Option is Options.Bit);
        }

        /// <summary>
        /// 指定期間のうち、必要なファイルの日次アーカイブがサーバにある日付を取得する
        /// （必要なファイルがない設定では、いずれかのファイルがある日付）
        /// </summary>
        /// <param name="settings">ユーザー設定情報</param>
        /// <param name="s">開始日</param>
        /// <param name="e">終了日</param>
        /// <param name="token">キャンセル要求情報</param>
        /// <returns>データがある日付</returns>
        public static async Task<List<DateOnly>> GetDataDates(UserSettings settings, DateOnly s, DateOnly e, CancellationToken token)
        {
            // Index pages are fetched once for the whole range, so each date below is checked in
            // memory. An HTTP failure on any needed kind throws before any date is tested.
            var archives = await GetArchives(settings, token).ConfigureAwait(false);
            List<DateOnly> dates = [];
            // Both ends are inclusive. When s is after e the loop never runs and the list is
            // empty.
            for (var date = s; date <= e; date = date.AddDays(1))
            {
                // A date qualifies when any fetched kind lists its daily archive, so the other
                // kinds may lack that date; the download methods skip those after a 404. The path
                // compared is "{yyyy}/{prefix}{yyMMdd}.zip", for example "{yyyy}/KYI{yyMMdd}.zip"
                // for KY, and it must equal a captured href exactly.
                if (archives.Any(a => a.Files.Contains(DailyArchive(a.Prefix, date))))
                {
                    dates.Add(date);
                }
            }
            return dates;
        }

        /// <summary>
        /// 指定期間の年のうち、必要なファイルの年次アーカイブがサーバにある年を取得する
        /// </summary>
        /// <param name="settings">ユーザー設定情報</param>
        /// <param name="s">開始日</param>
        /// <param name="e">終了日</param>
        /// <param name="token">キャンセル要求情報</param>
        /// <returns>データがある年</returns>
        public static async Task<List<int>> GetDataYears(UserSettings settings, DateOnly s, DateOnly e, CancellationToken token)
        {
            var archives = await GetArchives(settings, token).ConfigureAwait(false);
            // Enumerable.Range yields every calendar year from s.Year to e.Year. For start year Y
            // and end year Y+2, the count is 3 and the years are Y, Y+1 and Y+2, each checked
            // against "{year}/{prefix}_{year}.zip". If e's year is one before s's year, the count
            // is 0 and the list is empty. Anything earlier gives a negative count, and
            // Enumerable.Range throws ArgumentOutOfRangeException.
            return [.. Enumerable.Range(s.Year, e.Year - s.Year + 1)
                .Where(year => archives.Any(a => a.Files.Contains(YearlyArchive(a.Prefix, year))))];
        }

        /// <summary>KYファイル（日次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadKyZipFiles(UserSettings settings, List<DateOnly> dates, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.KyFolder, dates.Select(d => DailyArchive(JrdbFileKind.KyPrefix, d)), workPath, worker, token);

        /// <summary>CYファイル（日次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadCyZipFiles(UserSettings settings, List<DateOnly> dates, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.CyFolder, dates.Select(d => DailyArchive(JrdbFileKind.CyPrefix, d)), workPath, worker, token);

        /// <summary>OZファイル（日次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadOzZipFiles(UserSettings settings, List<DateOnly> dates, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.OzFolder, dates.Select(d => DailyArchive(JrdbFileKind.OzPrefix, d)), workPath, worker, token);

        /// <summary>TYファイル（日次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadTyZipFiles(UserSettings settings, List<DateOnly> dates, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.TyFolder, dates.Select(d => DailyArchive(JrdbFileKind.TyPrefix, d)), workPath, worker, token);

        /// <summary>SEファイル（日次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadSeZipFiles(UserSettings settings, List<DateOnly> dates, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.SeFolder, dates.Select(d => DailyArchive(JrdbFileKind.SePrefix, d)), workPath, worker, token);

        /// <summary>SKファイル（日次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadSkZipFiles(UserSettings settings, List<DateOnly> dates, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.SkFolder, dates.Select(d => DailyArchive(JrdbFileKind.SkPrefix, d)), workPath, worker, token);

        /// <summary>KYファイル（年次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadKyZipFilesPast(UserSettings settings, List<int> years, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.KyFolder, years.Select(y => YearlyArchive(JrdbFileKind.KyPrefix, y)), workPath, worker, token);

        /// <summary>CYファイル（年次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadCyZipFilesPast(UserSettings settings, List<int> years, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.CyFolder, years.Select(y => YearlyArchive(JrdbFileKind.CyPrefix, y)), workPath, worker, token);

        /// <summary>TYファイル（年次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadTyZipFilesPast(UserSettings settings, List<int> years, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.TyFolder, years.Select(y => YearlyArchive(JrdbFileKind.TyPrefix, y)), workPath, worker, token);

        /// <summary>SEファイル（年次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadSeZipFilesPast(UserSettings settings, List<int> years, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.SeFolder, years.Select(y => YearlyArchive(JrdbFileKind.SePrefix, y)), workPath, worker, token);

        /// <summary>SKファイル（年次）をダウンロードする</summary>
        /// <returns>ダウンロードしたファイル数</returns>
        public static Task<int> DownloadSkZipFilesPast(UserSettings settings, List<int> years, string workPath, BackgroundWorker worker, CancellationToken token)
            => DownloadZipFiles(settings, JrdbFileKind.SkFolder, years.Select(y => YearlyArchive(JrdbFileKind.SkPrefix, y)), workPath, worker, token);

        /// <summary>
        /// ダウンロードしたzipファイルを作業フォルダに解凍する（同名のファイルは上書き）
        /// </summary>
        /// <param name="workPath">作業フォルダパス</param>
        /// <param name="zipFiles">zipファイルのリスト</param>
        /// <param name="worker">バックグラウンドワーカ(進捗状況通知に利用する)</param>
        public static void ZipFileExtract(string workPath, List<string> zipFiles, BackgroundWorker worker)
        {
            // Archives are extracted in list order. Because overwriteFiles is true, a later
            // archive replaces same-named files from an earlier one. An exception from one zip
            // ends the loop, leaving earlier extractions in place.
            foreach (var zipFile in zipFiles)
            {
                ZipFile.ExtractToDirectory(zipFile, workPath, overwriteFiles: true);
                // Progress is reported with percent 0 and a message only. The worker must have
                // WorkerReportsProgress enabled, or ReportProgress throws
                // InvalidOperationException.
                worker.ReportProgress(0, $"{Path.GetFileName(zipFile)}解凍完了.{Environment.NewLine}");
            }
        }

        /// <summary>日次アーカイブのサーバ上のパス（{yyyy}/{接頭辞}{yyMMdd}.zip）</summary>
        private static string DailyArchive(string prefix, DateOnly date) => $"{date:yyyy}/{prefix}{date:yyMMdd}.zip";

        /// <summary>年次アーカイブのサーバ上のパス（{yyyy}/{接頭辞}_{yyyy}.zip）</summary>
        private static string YearlyArchive(string prefix, int year) => $"{year}/{prefix}_{year}.zip";

        /// <summary>
        /// 必要な種類（必要なものがなければ全種類）の index.html から、サーバにあるアーカイブを取得する
        /// </summary>
        private static async Task<List<(string Prefix, HashSet<string> Files)>> GetArchives(UserSettings settings, CancellationToken token)
        {
            // Filtering keeps the declared order of Kinds, so index pages are requested in that
            // order.
            var kinds = Kinds.Where(k => k.IsNeeded(settings)).ToList();
            if (kinds.Count == 0)
            {
                // When no kind is needed, all kinds are read, which makes GetDataDates return
                // dates that hold any kind of archive.
                kinds = [.. Kinds];
            }
            List<(string Prefix, HashSet<string> Files)> archives = [];
            foreach (var kind in kinds)
            {
                // Pages are fetched one after another. EnsureSuccessStatusCode turns a failed page
                // for any kind into an HttpRequestException that abandons the whole lookup.
                using var response = await Client.SendAsync(CreateRequest(settings, $"{kind.Folder}/index.html"), token).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                var html = await response.Content.ReadAsStringAsync(token).ConfigureAwait(false);
                // Group 1 is the href relative to the kind's folder, in the same
                // "{yyyy}/{file}.zip" form the archive path builders produce. The HashSet drops
                // duplicate links and makes each lookup constant-time.
                archives.Add((kind.Prefix, [.. ArchiveLink.Matches(html).Select(m => m.Groups[1].Value)]));
            }
            return archives;
        }

        /// <summary>
        /// アーカイブを作業フォルダにダウンロードする。サーバにないものは飛ばし、キャンセル要求があれば止める
        /// </summary>
        /// <returns>ダウンロードしたファイル数</returns>
        private static async Task<int> DownloadZipFiles(UserSettings settings, string folder, IEnumerable<string> archives, string workPath, BackgroundWorker worker, CancellationToken token)
        {
            // Counts only archives actually written, not those skipped after a 404.
            int fileCount = 0;
            foreach (var archive in archives)
            {
                // The token is checked before each request, so a cancellation between files ends
                // the loop and returns the count so far. A cancellation during a request surfaces
                // from SendAsync or the reads as an OperationCanceledException instead.
                if (token.IsCancellationRequested)
                {
                    break;
                }
                using var response = await Client.SendAsync(CreateRequest(settings, $"{folder}/{archive}"), token).ConfigureAwait(false);
                // A missing archive is expected for dates where only another kind has data, so a
                // 404 is skipped. Any other failure status throws on the next line.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    continue;
                }
                response.EnsureSuccessStatusCode();
                // Only the bare file name is kept, so the year folder is dropped and the zip lands
                // directly in workPath, replacing any same-named file. The whole body is buffered
                // in memory before writing.
                var fileName = Path.GetFileName(archive);
                await File.WriteAllBytesAsync(Path.Combine(workPath, fileName), await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false), token).ConfigureAwait(false);
                worker.ReportProgress(0, $"{fileName}ダウンロード完了.{Environment.NewLine}");
                fileCount++;
            }
            return fileCount;
        }

        /// <summary>
        /// 会員データサーバへのリクエストを作る（Basic認証付き）
        /// </summary>
        /// <param name="settings">ユーザー設定情報</param>
        /// <param name="path">会員データのアドレスからの相対パス</param>
        private static HttpRequestMessage CreateRequest(UserSettings settings, string path)
        {
            // The variable is read on every request, so a change to it takes effect on the next
            // call.
            var url = Environment.GetEnvironmentVariable("JRDB_URL");
            // Trailing slashes are trimmed and one is appended, so a value ending in no slash or
            // in several ends in exactly one before the path is joined. DefaultUrl already ends
            // with a slash and is used as is.
            var baseUrl = string.IsNullOrEmpty(url) ? DefaultUrl : url.TrimEnd('/') + "/";
            // A new message is built for each call because an HttpRequestMessage can be sent only
            // once.
            var request = new HttpRequestMessage(HttpMethod.Get, baseUrl + path);
            // The Basic credentials are the Base64 of the UTF-8 bytes of the ID, a colon and the
            // password.
            request.Headers.Authorization = new AuthenticationHeaderValue(
                "Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{settings.JrdbId}:{settings.Password}")));
            return request;
        }

        #endregion
    }
}

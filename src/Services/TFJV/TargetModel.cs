/*
 * Converts extracted files in the work folder into mark files and CSVs under the MY_DATA folder of
 * TfjvPath. ChangeProcess walks the files in name order and routes each by prefix. RC and OZ files
 * are converted at once by their own classes, and the other kinds are parsed into per-kind record
 * lists. Those lists feed GetMarks and WriteMarkFiles for each mark slot that has a mark set, and
 * WriteIndexFiles with the Item tables. GetMarkOptions is shared with JrdbModel, so the slot
 * settings drive both downloading and conversion. Converted source files are deleted only after
 * all output succeeds.
 */
using Csv;
using JRDBer4TF.Helpers;
using JRDBer4TF.Services.Common;
using JRDBer4TF.Services.JRDBData;
using JRDBer4TF.Services.JRDBData.Const;
using JRDBer4TF.Services.Settings;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;

namespace JRDBer4TF.Services.TFJV
{
    /// <summary>
    /// 解凍したJRDBのファイルを、TARGET frontier JVのデータ（馬印、指数・リストのCSV、オッズ、レースコメント）に変換する
    /// </summary>
    public static class TargetModel
    {
        #region 定数

        /// <summary>馬印ファイルの1レースの頭数</summary>
        private const int MarkHorses = 18;

        /// <summary>馬印1頭分のバイト数</summary>
        private const int MarkBytes = 2;

        /// <summary>KYファイルの指数（KyIndexの順）とリスト</summary>
        private static readonly Item<KyData>[] KyItems =
        [
            new(nameof(KyIndex.Idm), s => s.KyIdm, k => k.Idm),
            new(nameof(KyIndex.JockeyIndex), s => s.KyJockeyIndex, k => k.JockeyIndex),
            new(nameof(KyIndex.InformationIndex), s => s.KyInformationIndex, k => k.InformationIndex),
            new(nameof(KyIndex.TotalIndex), s => s.KyTotalIndex, k => k.TotalIndex),
            new(nameof(KyIndex.PopularIndex), s => s.KyPopularIndex, k => k.PopularityIndex),
            new(nameof(KyIndex.TrainingIndex), s => s.KyTrainingIndex, k => k.TrainingIndex),
            new(nameof(KyIndex.StableIndex), s => s.KyStableIndex, k => k.StableIndex),
            new(nameof(KyIndex.GekisoIndex), s => s.KyGekisoIndex, k => k.IntenseRunningIndex),
            new(nameof(KyIndex.TenkaiFirstIndex), s => s.KyTenkaiFirstIndex, k => k.FirstIndex),
            new(nameof(KyIndex.TenkaiPaceIndex), s => s.KyTenkaiPaceIndex, k => k.PaceIndex),
            new(nameof(KyIndex.TenkaiLastIndex), s => s.KyTenkaiLastIndex, k => k.LastIndex),
            new(nameof(KyIndex.TenkaiPositionIndex), s => s.KyTenkaiPositionIndex, k => k.PositionIndex),
            new(nameof(KyIndex.MankenIndex), s => s.KyMankenIndex, k => k.TenThousandTicketIndex),
            new(nameof(KyIndex.HorseStartIndex), s => s.KyHorseStartIndex, k => k.HorseStartIndex),
            new(nameof(UserSettings.GaikyuList), s => s.GaikyuList, k => k.PasturagePlace),
            new(nameof(UserSettings.YosoTokkiList), s => s.YosoTokkiList,
                k => Code.GetUmatokki(k.HorseTokki1) + Code.GetUmatokki(k.HorseTokki2) + Code.GetUmatokki(k.HorseTokki3)),
            new(nameof(UserSettings.YosoTaikeiList), s => s.YosoTaikeiList, k => k.BodyType.Trim())
        ];

        /// <summary>CYファイルの指数（CyIndexの順）</summary>
        private static readonly Item<CyData>[] CyItems =
        [
            new(nameof(CyIndex.OikiriIndex), s => s.CyOikiriIndex, c => c.FinalPieceOfWorkIndex),
            new(nameof(CyIndex.ShiagariIndex), s => s.CyShiageIndex, c => c.FinishUpIndex)
        ];

        /// <summary>SEファイルの指数（SeIndexの順）</summary>
        private static readonly Item<SeData>[] SeItems =
        [
            new(nameof(SeIndex.Idm), s => s.SeIdm, e => e.Idm),
            new(nameof(SeIndex.Soten), s => s.SeSoten, e => e.RawScore),
            new(nameof(SeIndex.Babasa), s => s.SeBabasa, e => e.CourseConditionDifference),
            new(nameof(SeIndex.RacePace), s => s.SeRacePace, e => e.Pace),
            new(nameof(SeIndex.Deokure), s => s.SeDeokure, e => e.StartDelay),
            new(nameof(SeIndex.Position), s => s.SePosition, e => e.Positioning),
            new(nameof(SeIndex.Furi), s => s.SeFuri, e => e.Disadvantage),
            new(nameof(SeIndex.FirstFuri), s => s.SeFirstFuri, e => e.FirstDisadvantage),
            new(nameof(SeIndex.MiddleFuri), s => s.SeMiddleFuri, e => e.MiddleDisadvantage),
            new(nameof(SeIndex.LastFuri), s => s.SeLastFuri, e => e.LastDisadvantage),
            new(nameof(SeIndex.RaceChosei), s => s.SeRaceChosei, e => e.Adjustment),
            new(nameof(SeIndex.FirstIndex), s => s.SeFirstIndex, e => e.FirstIndex),
            new(nameof(SeIndex.LastIndex), s => s.SeLastIndex, e => e.LastIndex),
            new(nameof(SeIndex.PaceIndex), s => s.SePaceIndex, e => e.PaceIndex),
            new(nameof(SeIndex.RacePaceIndex), s => s.SeRacePaceIndex, e => e.RacePaceIndex),
            new(nameof(SeIndex.First3FTime), s => s.SeFirst3FTime, e => e.First3FurlongTime),
            new(nameof(SeIndex.Last3FTime), s => s.SeLast3FTime, e => e.Last3FurlongTime)
        ];

        /// <summary>SKファイルのリスト</summary>
        private static readonly Item<SkData>[] SkItems =
        [
            new(nameof(UserSettings.KekkaTokkiList), s => s.KekkaTokkiList, k => string.Concat(k.SpecialNoteCodes.Select(Code.GetUmatokki))),
            new(nameof(UserSettings.HorseRaceCommentList), s => s.HorseRaceCommentList, k => k.RaceComment.Trim())
        ];

        /// <summary>TYファイルの指数（TyIndexの順）</summary>
        private static readonly Item<TyData>[] TyItems =
        [
            new(nameof(TyIndex.OddsIndex), s => s.TyOddsIndex, t => t.OddsIndex),
            new(nameof(TyIndex.PaddockIndex), s => s.TyPaddockIndex, t => t.PaddockIndex),
            new(nameof(TyIndex.LastTotalIndex), s => s.TyLastTotalIndex, t => t.LastTotalIndex)
        ];

        #endregion

        #region メソッド

        /// <summary>
        /// 作業フォルダの解凍済みファイルを種類ごとに変換し、TFJVフォルダに登録する。変換したファイルは削除する
        /// </summary>
        /// <param name="workPath">作業フォルダパス</param>
        /// <param name="settings">ユーザー設定情報</param>
        /// <param name="worker">バックグラウンドワーカ(進捗状況通知に利用する)</param>
        /// <returns>処理終了後のエラー種類</returns>
        public static ErrorKind ChangeProcess(string workPath, UserSettings settings, BackgroundWorker worker)
        {
            // A missing TFJV folder returns RegistFailed before the work folder is touched, so no
            // file is converted or deleted.
            if (Directory.Exists(settings.TfjvPath) is false)
            {
                return ErrorKind.RegistFailed;
            }

            // On .NET, code page 932 (Shift_JIS) is available only after CodePagesEncodingProvider
            // is registered; without it GetEncoding(932) throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var sjis = Encoding.GetEncoding(932);
            var myDataPath = Path.Combine(settings.TfjvPath, "MY_DATA");
            List<KyData> ky = [];
            List<CyData> cy = [];
            List<SeData> se = [];
            List<SkData> sk = [];
            List<TyData> ty = [];
            // Collects only the files actually handled, so skipped files stay in the work folder
            // and are never deleted.
            List<string> convertedFiles = [];

            try
            {
                // Files are processed in sorted name order, so records of each kind are appended
                // in file-name order, for example KYI files with earlier yyMMdd before later ones.
                foreach (var file in Directory.GetFiles(workPath).Order())
                {
                    var fileName = Path.GetFileName(file);
                    // RC is tested before the extension check, so RC files of any extension are
                    // converted. When RaceCommentList is off they are skipped and stay in the work
                    // folder.
                    if (fileName.StartsWith(JrdbFileKind.RcPrefix))
                    {
                        if (settings.RaceCommentList is false)
                        {
                            continue;
                        }
                        Directory.CreateDirectory(myDataPath);
                        var rc = new RcData();
                        // The CSV takes the RC file's base name: a file named RC{rest}.txt becomes
                        // RC{rest}.csv in MY_DATA.
                        rc.WriteJrdbRcFileForTfjv(Path.Combine(myDataPath, $"{Path.GetFileNameWithoutExtension(file)}.csv"), rc.GetJrdbRcRecords(file));
                    }
                    else if (Path.GetExtension(file) != ".txt")
                    {
                        // The comparison is case-sensitive, so ".TXT" files and leftover zips are
                        // skipped and kept.
                        continue;
                    }
                    else if (fileName.StartsWith(JrdbFileKind.KyPrefix))
                    {
                        // Each line is one record. A malformed line throws from the record
                        // constructor, and that exception is not caught below, so it propagates
                        // out of ChangeProcess.
                        ky.AddRange(File.ReadAllLines(file, sjis).Select(record => new KyData(file, record)));
                    }
                    else if (fileName.StartsWith(JrdbFileKind.CyPrefix))
                    {
                        cy.AddRange(File.ReadAllLines(file, sjis).Select(record => new CyData(file, record)));
                    }
                    else if (fileName.StartsWith(JrdbFileKind.SePrefix))
                    {
                        se.AddRange(File.ReadAllLines(file, sjis).Select(record => new SeData(file, record)));
                    }
                    else if (fileName.StartsWith(JrdbFileKind.SkPrefix))
                    {
                        sk.AddRange(File.ReadAllLines(file, sjis).Select(record => new SkData(file, record)));
                    }
                    else if (fileName.StartsWith(JrdbFileKind.TyPrefix))
                    {
                        ty.AddRange(File.ReadAllLines(file, sjis).Select(record => new TyData(file, record)));
                    }
                    else if (fileName.StartsWith(JrdbFileKind.OzPrefix) && settings.OddsFile)
                    {
                        // OZ files are converted only when OddsFile is on. Otherwise they fall
                        // through to the final else and remain in the work folder.
                        new OzData().CreateCsvFileForTfjv(file, settings);
                    }
                    else
                    {
                        continue;
                    }
                    worker.ReportProgress(0, $"{fileName}変換完了.{Environment.NewLine}");
                    convertedFiles.Add(file);
                }

                // With nothing converted, NoDataFile is returned and no mark or CSV file is
                // written.
                if (convertedFiles.Count == 0)
                {
                    return ErrorKind.NoDataFile;
                }

                // 馬印
                foreach (var (position, option) in GetMarkOptions(settings).Where(m => m.Option != Options.NoMark))
                {
                    // NoMark slots were filtered out above. An option that GetMarks does not map
                    // yields no marks, so its folder is created but no file is written.
                    var marks = GetMarks(option, ky, cy, se, sk, ty);
                    // Each slot gets its own folder, named by the numeric value of its
                    // MarkPositions member.
                    WriteMarkFiles(Path.Combine(myDataPath, $"UmaMark{(int)position}"), marks, sjis);
                }

                // 指数・リスト
                WriteIndexFiles(myDataPath, "KY", ky, k => k.JraHoldingKey, k => k.JraRaceKey, k => k.HorseNumber, KyItems, settings, sjis);
                // Each call writes nothing when its record list is empty or when none of its items
                // is selected.
                WriteIndexFiles(myDataPath, "CY", cy, c => c.JraHoldingKey, c => c.JraRaceKey, c => c.HorseNumber, CyItems, settings, sjis);
                WriteIndexFiles(myDataPath, "SE", se, e => e.JraHoldingKey, e => e.JraRaceKey, e => e.HorseNumber, SeItems, settings, sjis);
                WriteIndexFiles(myDataPath, "SK", sk, k => k.JraHoldingKey, k => k.JraRaceKey, k => k.HorseNumber, SkItems, settings, sjis);
                WriteIndexFiles(myDataPath, "TY", ty, t => t.JraHoldingKey, t => t.JraRaceKey, t => t.HorseNumber, TyItems, settings, sjis);
                worker.ReportProgress(0, $"TFJVフォルダ登録完了.{Environment.NewLine}");
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // IO or access failures stop the run and leave the work files undeleted, so a
                // retry converts them again. Output already written to MY_DATA stays.
                return ErrorKind.RegistFailed;
            }

            // Deletion runs only after every output has been written. Any exception above returns
            // or propagates before reaching this point.
            foreach (var file in convertedFiles)
            {
                File.Delete(file);
            }
            return ErrorKind.NoError;
        }

        /// <summary>
        /// マーク2～8の位置と、それぞれに設定されたマークの種類
        /// </summary>
        /// <param name="settings">ユーザー設定情報</param>
        internal static (MarkPositions Position, Options Option)[] GetMarkOptions(UserSettings settings) =>
        [
            (MarkPositions.Mark02, (Options)settings.Mark02),
            (MarkPositions.Mark03, (Options)settings.Mark03),
            (MarkPositions.Mark04, (Options)settings.Mark04),
            (MarkPositions.Mark05, (Options)settings.Mark05),
            (MarkPositions.Mark06, (Options)settings.Mark06),
            (MarkPositions.Mark07, (Options)settings.Mark07),
            (MarkPositions.Mark08, (Options)settings.Mark08)
        ];

        /// <summary>
        /// マークの種類に応じて、元のデータから1頭ずつの馬印を取り出す
        /// </summary>
        /// <returns>（開催キー、レースキー、馬番、馬印）の並び</returns>
        private static IEnumerable<(string HoldingKey, string RaceKey, int HorseNumber, string Mark)> GetMarks(
            Options option, List<KyData> ky, List<CyData> cy, List<SeData> se, List<SkData> sk, List<TyData> ty)
        {
            // These helpers tag each mark with its record's keys. The sequences are lazy, so they
            // are evaluated only when WriteMarkFiles enumerates them.
            IEnumerable<(string, string, int, string)> Ky(Func<KyData, string> mark) => ky.Select(k => (k.JraHoldingKey, k.JraRaceKey, k.HorseNumber, mark(k)));
            IEnumerable<(string, string, int, string)> Cy(Func<CyData, string> mark) => cy.Select(c => (c.JraHoldingKey, c.JraRaceKey, c.HorseNumber, mark(c)));
            IEnumerable<(string, string, int, string)> Ty(Func<TyData, string> mark) => ty.Select(t => (t.JraHoldingKey, t.JraRaceKey, t.HorseNumber, mark(t)));

            // GekisoType shows the type only when IntenseRunningMark is "1", and gives an empty
            // mark otherwise. Any option not listed maps to an empty sequence.
            return option switch
            {
                Options.TotalMark => Ky(k => Code.GetShirushi(k.TotalMark)),
                Options.IdmMark => Ky(k => Code.GetShirushi(k.IdmMark)),
                Options.InformationMark => Ky(k => Code.GetShirushi(k.InformationMark)),
                Options.JockeyMark => Ky(k => Code.GetShirushi(k.JockeyMark)),
                Options.StableMark => Ky(k => Code.GetShirushi(k.StableMark)),
                Options.TrainingMark => Ky(k => Code.GetShirushi(k.TrainingMark)),
                Options.GekisoMark => Ky(k => Code.GetGekisouShirushi(k.IntenseRunningMark)),
                Options.TenkaiMark => Ky(k => Code.GetTenkaiKigo(k.TenkaiSymbol)),
                Options.TenkaiShirushi => Ky(k => Code.GetTenkaiShirushi(k.GoalCoursePositionRank2Char)),
                Options.MankenMark => Ky(k => Code.GetMankenShirushi(k.TenThousandTicketMark)),
                Options.ChokyoYajirushiMark => Ky(k => Code.GetChokyoYajirushi(k.TrainingArrowCode)),
                Options.KyushaHyokaMark => Ky(k => Code.GetKyushaHyoka(k.StableEvaluationCode)),
                Options.ChokyoryoHyoka => Cy(c => c.TrainingAmountEvaluation),
                Options.ShiageHenka => Cy(c => Code.GetShiageHenka(c.FinishUpIndexChange)),
                Options.GoalPositionAndRank => Ky(k => k.GoalCoursePositionRank),
                Options.GoalPositionKanji => Ky(k => k.GoalCoursePositionKanji),
                Options.GoalPositionRank2Char => Ky(k => k.GoalCoursePositionRank2Char),
                Options.Last3FPositionAndRank => Ky(k => k.Last3FPositionRank),
                Options.Last3FPositionKanji => Ky(k => k.Last3FPositionKanji),
                Options.Last3FPositionRank2Char => Ky(k => k.Last3FPositionRank2Char),
                Options.GaikyuMark => Ky(k => Code.GetGaikyuUmaMark(k.PasturagePlace)),
                Options.GekisoType => Ky(k => k.IntenseRunningMark == "1" ? k.IntenseRunningType : ""),
                Options.GekisoTypeAll => Ky(k => k.IntenseRunningType),
                Options.BataiMark => se.Select(e => (e.JraHoldingKey, e.JraRaceKey, e.HorseNumber, Code.GetBataiMark(e.BataiCode))),
                Options.Bit => sk.Select(k => (k.JraHoldingKey, k.JraRaceKey, k.HorseNumber, Code.GetHamiMark(k.BitCode))),
                Options.FirstIndexRank => Ky(k => Code.GetRankMark(k.FirstIndexRank)),
                Options.LastIndexRank => Ky(k => Code.GetRankMark(k.LastIndexRank)),
                Options.TY_Odds => Ty(t => Code.GetShirushi(t.OddsMark)),
                Options.TY_Paddock => Ty(t => Code.GetShirushi(t.PaddockMark)),
                Options.TY_LastTotal => Ty(t => Code.GetShirushi(t.LastTotalMark)),
                Options.TY_Batai => Ty(t => Code.GetBataiMark(t.BodyCode)),
                _ => []
            };
        }

        /// <summary>
        /// 開催ごとの馬印ファイル（UM{開催キー}.DAT）を書き出す。
        /// 1行に1レース、レースキーの後に馬番1～18の馬印を2バイトずつ並べる
        /// </summary>
        /// <param name="folder">馬印フォルダ（MY_DATA/UmaMark{n}）</param>
        /// <param name="marks">1頭ずつの馬印</param>
        /// <param name="sjis">Shift-JIS</param>
        private static void WriteMarkFiles(string folder, IEnumerable<(string HoldingKey, string RaceKey, int HorseNumber, string Mark)> marks, Encoding sjis)
        {
            // The folder is created even when there are no marks.
            Directory.CreateDirectory(folder);
            // One file per holding key, so races whose keys differ only in their last two
            // characters share a file.
            foreach (var holding in marks.GroupBy(m => m.HoldingKey))
            {
                // Lines are ordered by race key, and each line is the race key followed by 18
                // two-byte slots for horse numbers 1 to 18.
                var lines = holding.GroupBy(m => m.RaceKey).OrderBy(race => race.Key).Select(race =>
                    race.Key + string.Concat(Enumerable.Range(1, MarkHorses).Select(number =>
                    {
                        // A missing horse number gives a default tuple whose Mark is null, which
                        // becomes "". With duplicate horse numbers in a race, the first record
                        // wins. Numbers outside 1 to 18 are not written.
                        var mark = race.FirstOrDefault(m => m.HorseNumber == number).Mark ?? "";
                        // Padding is counted in Shift_JIS bytes. A full-width mark takes 2 bytes
                        // and gets no space, a half-width one gets 1 space, and an empty one gets
                        // 2. Math.Max keeps the count non-negative, so a mark longer than 2 bytes
                        // is written whole.
                        return mark + new string(' ', Math.Max(0, MarkBytes - sjis.GetByteCount(mark)));
                    })));
                // Any existing file for the holding is replaced, and WriteAllLines ends every line
                // with a line break.
                File.WriteAllLines(Path.Combine(folder, $"UM{holding.Key}.DAT"), lines, sjis);
            }
        }

        /// <summary>
        /// 開催ごとの指数・リストのCSVファイル（{種類}{開催キー}.csv）を書き出す。選ばれた項目がなければ書かない
        /// </summary>
        /// <param name="myDataPath">MY_DATAフォルダ</param>
        /// <param name="kind">ファイルの種類（KY,CY,SE,SK,TY）</param>
        /// <param name="records">1頭ずつのデータ</param>
        /// <param name="holdingKey">開催キー</param>
        /// <param name="raceKey">TFJV用レースキー</param>
        /// <param name="horseNumber">馬番</param>
        /// <param name="items">出力できる項目</param>
        /// <param name="settings">ユーザー設定情報</param>
        /// <param name="sjis">Shift-JIS</param>
        private static void WriteIndexFiles<T>(string myDataPath, string kind, List<T> records,
            Func<T, string> holdingKey, Func<T, string> raceKey, Func<T, int> horseNumber,
            Item<T>[] items, UserSettings settings, Encoding sjis)
        {
            var selected = items.Where(item => item.IsSelected(settings)).ToList();
            if (selected.Count == 0)
            {
                // With no selected item nothing is created, not even MY_DATA.
                return;
            }
            Directory.CreateDirectory(myDataPath);
            // Column order follows the Item table, filtered to selected items.
            string[] header = ["JRAKey", .. selected.Select(item => item.Header)];
            // One CSV per holding key, replacing any earlier file with the same name.
            foreach (var holding in records.GroupBy(holdingKey))
            {
                // Rows are sorted by race key, then horse number. The key column is the race key
                // plus a two-digit horse number, so horse 5 gives "{raceKey}05" and horse 12 gives
                // "{raceKey}12".
                var rows = holding.OrderBy(raceKey).ThenBy(horseNumber).Select(record => (string[])
                [
                    $"{raceKey(record)}{horseNumber(record):00}",
                    .. selected.Select(item => Convert.ToString(item.Value(record), CultureInfo.InvariantCulture) ?? "")
                ]);
                // The CSV text is written in Shift_JIS.
                File.WriteAllText(Path.Combine(myDataPath, $"{kind}{holding.Key}.csv"), CsvWriter.WriteToText(header, rows, ',', true), sjis);
            }
        }

        #endregion

        /// <summary>指数・リストのCSVの1列（ヘッダー、選ばれているか、値）</summary>
        private sealed record Item<T>(string Header, Func<UserSettings, bool> IsSelected, Func<T, object?> Value);
    }
}

/*
 * Result codes for the download and conversion steps: zero means no error and every failure code
 * is negative.
 */
namespace JRDBer4TF.Helpers
{
    public enum ErrorKind
    {
        NoError = 0,            // エラーではない
        NoDataFile = -1,        // 対象データがない
        NoJrdbMember = -2,      // JRDB会員登録なし
        RegistFailed = -10,     // 生成したファイルをユーザー指定フォルダに登録失敗
        NotUploadFile = -20,    // ダウンロード対象ファイルがない
        SetDateError = -30,     // 指定日がJRDBの配信日と違う
        CancelRequest = -100   // キャンセル要求
    }
}

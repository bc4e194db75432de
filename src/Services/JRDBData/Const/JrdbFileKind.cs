/*
 * Holds each data kind's folder on the member data server and the prefix that its archive and
 * extracted file names start with. JrdbModel joins folder and archive path to form a request.
 * TargetModel picks files out of the work folder by prefix. RC has only a prefix here.
 */
namespace JRDBer4TF.Services.JRDBData.Const;

/// <summary>
/// JRDBデータファイルの種類ごとの定数（サーバのフォルダ名とファイル名の接頭辞）
/// </summary>
public static class JrdbFileKind
{
    /// <summary>競走馬データ(KY)</summary>
    public const string KyFolder = "Kyi";
    public const string KyPrefix = "KYI";
    /// <summary>調教分析データ(CY)</summary>
    public const string CyFolder = "Cyb";
    public const string CyPrefix = "CYB";
    /// <summary>成績データ(SE)</summary>
    public const string SeFolder = "Sed";
    public const string SePrefix = "SED";
    /// <summary>成績拡張データ(SK)</summary>
    public const string SkFolder = "Skb";
    public const string SkPrefix = "SKB";
    /// <summary>直前情報データ(TY)</summary>
    public const string TyFolder = "Tyb";
    public const string TyPrefix = "TYB";
    /// <summary>基準オッズデータ(OZ)</summary>
    public const string OzFolder = "Oz";
    public const string OzPrefix = "OZ";
    /// <summary>レースコメントデータ(RC)</summary>
    public const string RcPrefix = "RC";
}

/*
 * Shared test setup. A module initializer points XDG_DATA_HOME at a temp folder before any test
 * runs, so settings saved by tests never touch the real profile. Record builds space-padded
 * Shift-JIS fixed-length records, and Zip writes them CRLF-terminated into archive entries that
 * tests drop where the server or converter reads them.
 */
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;

// 設定ファイルと環境変数を共有するので、テストは順に実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JRDBer4TF.Tests;

/// <summary>テストの共通準備: 設定ファイルの場所を一時フォルダにし、固定長レコードとアーカイブを作る</summary>
internal static class TestSetup
{
    /// <summary>
    /// Code page 932 is only available through CodePagesEncodingProvider.
    /// </summary>
    public static readonly Encoding Sjis = CodePagesEncodingProvider.Instance.GetEncoding(932)!;

    [ModuleInitializer]
    internal static void Initialize()
    {
        // Linuxでは LocalApplicationData が XDG_DATA_HOME になる（フォルダがあるときだけ）
        var dataHome = Directory.CreateTempSubdirectory("jrdber4tf-home").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
    }

    /// <summary>新しい一時フォルダ</summary>
    public static string NewFolder() => Directory.CreateTempSubdirectory("jrdber4tf").FullName;

    /// <summary>空白で埋めた固定長レコードの、1始まりのバイト位置に値を置く（Shift-JIS）</summary>
    public static byte[] Record(int length, params (int Position, string Value)[] fields)
    {
        // Unset positions stay as spaces, so only the listed fields carry data.
        var bytes = Enumerable.Repeat((byte)' ', length).ToArray();
        foreach (var (position, value) in fields)
        {
            // Positions are 1-based, hence the minus one. Record(5, (2, "AB")) yields the bytes "
            // AB  ". A value running past the end makes CopyTo throw.
            Sjis.GetBytes(value).CopyTo(bytes, position - 1);
        }
        return bytes;
    }

    /// <summary>レコードを改行でつないだファイルを1つずつ入れたzipを作る</summary>
    public static void Zip(string zipPath, params (string Name, byte[][] Records)[] entries)
    {
        // The archive may sit in a new year subfolder, so its parent is created first.
        Directory.CreateDirectory(Path.GetDirectoryName(zipPath)!);
        using var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create);
        foreach (var (name, records) in entries)
        {
            using var stream = zip.CreateEntry(name).Open();
            foreach (var record in records)
            {
                stream.Write(record);
                // Every record, the last included, ends with CRLF.
                stream.Write("\r\n"u8);
            }
        }
    }
}

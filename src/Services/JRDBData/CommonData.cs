using System;
using System.Linq;
using System.Text;
using System.IO;

namespace JRDBer4TF.Services.JRDBData
{
    public class CommonData
    {
        /// <summary>
        /// Slices by byte position, not character position, because Shift-JIS mixes one-byte and
        /// two-byte characters; startbyte is 1-based.
        /// </summary>
        internal static string JVstring(string source, int startbyte, int length, bool isjapanese = true, Encoding encoding = null)
        {
            // CodePagesをエンコーディングプロバイダーとして登録
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // デフォルトのエンコーディングを設定（Shift-JIS）
            encoding = encoding ?? Encoding.GetEncoding("Shift_JIS");

            // JVDataの資料では1-origin fixedなので、そこだけ直しています
            startbyte--;

            // サブストリング無いを文バイトで求めないといけないので、文字列をバイト配列に変換してから計算しています
            byte[] sourceBytes = encoding.GetBytes(source);

            // 元の文字列のバイト数を超えた場合は、エラー
            if (startbyte < 0 || startbyte >= sourceBytes.Length)
            {
                // Positions are 1-based, so a start of 0 becomes -1 here and is rejected, as is
                // any start past the last byte.
                throw new ArgumentOutOfRangeException(nameof(startbyte));
            }

            // 元の文字列から指定したバイト数分を取得します
            var actualLength = Math.Min(length, sourceBytes.Length - startbyte);
            byte[] newBytes = new byte[actualLength];
            Array.Copy(sourceBytes, startbyte, newBytes, 0, actualLength);

            // 指定したバイト数をShift-JISの文字列に変換して返します
            return encoding.GetString(newBytes);
        }

        /// <summary>
        /// Builds the year-prefixed key from the 8-character race key and the file name, e.g. key
        /// "05252a11" with file "CYB250101" gives "2025" + "05" + "0" + "2" + "10" + "11" =
        /// "2025050210" + "11".
        /// </summary>
        internal static string ChangeRaceKey(string filename, string jrdbracekey)
        {
            string jo = jrdbracekey[..2];
            string kaiji = jrdbracekey.Substring(2, 2);
            string nichiji = jrdbracekey.Substring(4, 1);
            string nichiji16 = jrdbracekey.Substring(5, 1);
            string RR = jrdbracekey.Substring(6, 2);
            // The two year digits are the two characters of the file name after its three-letter
            // prefix; kaiji "99" switches the century prefix to "19".
            string yyyy = (kaiji == "99" ? "19" : "20") + Path.GetFileNameWithoutExtension(filename)[3..5];
            // The day character is hexadecimal, so "a" becomes "10"; a character that is not a hex
            // digit throws a FormatException.
            return yyyy + jo + "0" + nichiji + Convert.ToInt32(nichiji16, 16).ToString("D2") + RR;

        }
    }

    internal static class StringExtensions
    {
        /// <summary>
        /// 指定したStringTypeに基づいて、開始バイト位置を取り出して戻す
        /// </summary>
        public static string Substring(this string baseString, int startByte, int length, StringType type)
        {
            // Any failure, such as a range outside the string (a line shorter than the field),
            // returns an empty field rather than throwing.
            try
            {
                switch (type)
                {
                    case (StringType.OneKind):
                        {
                            return baseString.Substring(startByte - 1, length);
                        }
                    case (StringType.TwoKinds):
                        {
                            // Code page 932 is used to get bytes so that the start and length
                            // count Shift-JIS bytes; cutting in the middle of a two-byte character
                            // decodes to a replacement character.
                            var ep = CodePagesEncodingProvider.Instance;
                            // JISでエンコードすると文字列が半角文字に置換される。
                            // なので、getByteしておく
                            byte[] sjisByteData = (ep.GetEncoding(932) ?? Encoding.UTF8).GetBytes(baseString);
                            // 指定したバイト数をShift-JISの文字列に変換して返します
                            return (ep.GetEncoding(932) ?? Encoding.UTF8).GetString(sjisByteData, startByte - 1, length);
                        }
                    default:
                        {
                            return baseString.Substring(startByte - 1, length);
                        }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}

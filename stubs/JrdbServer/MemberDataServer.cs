// スタブ: JRDB会員データサーバの代替（本物のサーバはここにないため、テストと試用に 127.0.0.1 で動かす）。
// データフォルダの {フォルダ}/{yyyy}/*.zip を本物と同じパスで配信し、{フォルダ}/index.html はそこにあるアーカイブから作る。
// Basic認証のIDとパスワードが起動時に渡されたものと違う要求には 401 を返す。
using System.Net;
using System.Text;

namespace JrdbServer;

public sealed class MemberDataServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly string _dataPath;
    private readonly string _authorization;
    private readonly string _basePath;

    /// <param name="dataPath">データフォルダ（{フォルダ}/{yyyy}/*.zip）</param>
    /// <param name="id">会員ID</param>
    /// <param name="password">パスワード</param>
    /// <param name="url">待ち受けるアドレス（例 http://127.0.0.1:5080/）</param>
    public MemberDataServer(string dataPath, string id, string password, string url)
    {
        _dataPath = dataPath;
        _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{id}:{password}"));
        _basePath = new Uri(url).AbsolutePath;
        _listener.Prefixes.Add(url);
    }

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public void Dispose() => _listener.Close();

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (_listener.IsListening is false)
            {
                return;
            }
            Respond(context);
        }
    }

    private void Respond(HttpListenerContext context)
    {
        using var response = context.Response;
        if (context.Request.Headers["Authorization"] != _authorization)
        {
            response.StatusCode = (int)HttpStatusCode.Unauthorized;
            response.AddHeader("WWW-Authenticate", "Basic realm=\"JRDB\"");
            return;
        }

        var path = Uri.UnescapeDataString(context.Request.Url!.AbsolutePath)[_basePath.Length..];
        var file = Path.Combine(_dataPath, path);
        byte[] body;
        if (path == "")
        {
            body = Encoding.UTF8.GetBytes("<html><body>JRDB member data</body></html>");
        }
        else if (path.EndsWith("/index.html"))
        {
            body = Encoding.UTF8.GetBytes(Index(Path.GetDirectoryName(file)!));
        }
        else if (path.EndsWith(".zip") && File.Exists(file))
        {
            body = File.ReadAllBytes(file);
        }
        else
        {
            response.StatusCode = (int)HttpStatusCode.NotFound;
            return;
        }
        response.OutputStream.Write(body);
    }

    /// <summary>フォルダの {yyyy}/*.zip へのリンクを並べた index.html</summary>
    private static string Index(string folder)
    {
        string[] archives = Directory.Exists(folder)
            ? [.. Directory.GetDirectories(folder).SelectMany(year => Directory.GetFiles(year, "*.zip")).Order()]
            : [];
        var links = archives.Select(archive =>
            $"<a href=\"{Path.GetFileName(Path.GetDirectoryName(archive))}/{Path.GetFileName(archive)}\">{Path.GetFileName(archive)}</a><br>");
        return $"<html><body>{string.Concat(links)}</body></html>";
    }
}

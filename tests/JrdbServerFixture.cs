/*
 * Runs a MemberDataServer on a loopback port for the lifetime of a test class and points JRDB_URL
 * at it. The server serves DataPath with the member credentials below, and Dispose stops it and
 * clears JRDB_URL.
 */
using JrdbServer;
using System.Net;
using System.Net.Sockets;

namespace JRDBer4TF.Tests;

/// <summary>JRDBの代替サーバを 127.0.0.1 の空いているポートで動かし、JRDB_URL をそこに向ける</summary>
public sealed class JrdbServerFixture : IDisposable
{
    /// <summary>
    /// Passed to the server as its member credentials; tests save the same pair into settings so a
    /// run can log in.
    /// </summary>
    public const string Id = "member";
    public const string Password = "secret";

    private readonly MemberDataServer _server;

    /// <summary>サーバが配信するデータフォルダ（{フォルダ}/{yyyy}/*.zip）</summary>
    public string DataPath { get; } = TestSetup.NewFolder();

    public JrdbServerFixture()
    {
        // Port 0 makes the OS pick a free port; the listener is stopped at once so the server can
        // bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _server = new MemberDataServer(DataPath, Id, Password, url);
        _server.Start();
        Environment.SetEnvironmentVariable("JRDB_URL", url);
    }

    public void Dispose()
    {
        _server.Dispose();
        Environment.SetEnvironmentVariable("JRDB_URL", null);
    }
}

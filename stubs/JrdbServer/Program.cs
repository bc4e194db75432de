// スタブ: JRDB会員データサーバの代替を起動する。
// 使い方: dotnet run --project stubs/JrdbServer -- <データフォルダ> <会員ID> <パスワード> <アドレス>
if (args.Length != 4)
{
    Console.Error.WriteLine("usage: JrdbServer <data folder> <member id> <password> <url, e.g. http://127.0.0.1:5080/>");
    return 1;
}
using var server = new JrdbServer.MemberDataServer(args[0], args[1], args[2], args[3]);
server.Start();
Console.WriteLine($"JRDB stand-in: serving {args[0]} at {args[3]} (Ctrl+C to stop)");
await Task.Delay(Timeout.Infinite);
return 0;

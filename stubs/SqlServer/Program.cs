// Stand-in for SQL Server: a small TDS server that hands the library's stored-procedure calls
// on to MariaDB (one MariaDB connection per client connection). It is not SQL Server and carries
// only what the library's SqlClient calls use; see DESIGN.md, "The SQL Server stand-in".
using System.Net;
using System.Net.Sockets;
using SqlServerStandIn;

int port = int.Parse(Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT") ?? "1433");
string mariaDb = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_MARIADB")
    ?? "Server=127.0.0.1;Port=3307;User ID=standin;Password=standin";

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() => new Session(client, mariaDb).Run()) { IsBackground = true }.Start();
}

// Stand-in for the update web server (http://updates.example/...), which can't be reached here.
// It serves the files of one folder over HTTP on 127.0.0.1 and is reached as a proxy: with
// http_proxy=http://127.0.0.1:PORT the programs' requests arrive as "GET http://updates.example/a/b",
// answered with FOLDER/a/b, or 404 when there is no such file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class UpdateServer
{
    static void Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: mono UpdateServer.exe PORT FOLDER");
            Environment.Exit(2);
        }
        Start(int.Parse(args[0]), args[1]);
        Console.WriteLine("Serving " + Path.GetFullPath(args[1]) + " on http://127.0.0.1:" + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Listens on 127.0.0.1:port (0 picks a free port) and serves folder in the background.</summary>
    public static TcpListener Start(int port, string folder)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client, folder)) { IsBackground = true }.Start();
                }
            }
            catch (ObjectDisposedException)
            {
                // The process is ending.
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Serve(TcpClient client, string folder)
    {
        try
        {
            Answer(client, folder);
        }
        catch (IOException)
        {
            // The client went away.
        }
    }

    static void Answer(TcpClient client, string folder)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            string path = request.Length > 1 ? request[1] : "/";
            if (path.StartsWith("http://"))
                path = path.Substring(path.IndexOf('/', "http://".Length));
            string file = Path.Combine(folder, Uri.UnescapeDataString(path.Split('?')[0]).TrimStart('/'));
            byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not found");
            string head = (File.Exists(file) ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length
                + "\r\nConnection: close\r\n\r\n";
            Console.WriteLine(request[0] + " " + path + " -> " + head.Substring(9, 3));
            stream.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}

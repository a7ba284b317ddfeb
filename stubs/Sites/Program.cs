// Stand-in for www.faz.net and www.starobserver.org, which no machine here reaches. The site
// plugins reach it through http_proxy, so each request line holds the whole URL: it serves the file
// stored here under the URL's host and path ("/" serves the host's index.html), with today's date
// where a page holds {TODAY}, and answers 404 for anything else.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Sites
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
            listener.Start();
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    try
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var requestLine = reader.ReadLine() ?? string.Empty;
                        while (!string.IsNullOrEmpty(reader.ReadLine()))
                        {
                        }
                        Answer(stream, Find(args[0], requestLine));
                    }
                    catch (IOException)
                    {
                        // The client went away before the answer; the next one is served.
                    }
                }
            }
        }

        private static byte[] Find(string folder, string requestLine)
        {
            var parts = requestLine.Split(' ');
            Uri url;
            if (parts.Length != 3 || !Uri.TryCreate(parts[1], UriKind.Absolute, out url))
                return null;
            var file = Path.Combine(folder, url.Host, url.AbsolutePath.Substring(1));
            if (url.AbsolutePath.EndsWith("/"))
                file = Path.Combine(file, "index.html");
            if (!File.Exists(file))
                return null;
            if (!file.EndsWith(".html"))
                return File.ReadAllBytes(file);
            return Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{TODAY}", DateTime.Today.ToString("dd.MM.yyyy")));
        }

        private static void Answer(Stream stream, byte[] body)
        {
            var status = body == null ? "404 Not Found" : "200 OK";
            body = body ?? Encoding.ASCII.GetBytes(status);
            var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length +
                                               "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}

// Stand-in for the studio's bundle web server (not shipped with the project): serves a folder over
// HTTP on loopback (127.0.0.1, a free port). GET of a path answers the file, else 404; each request
// is logged (Debug.Log and Requests) so one can see which files were fetched.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class BundleService
{
    readonly string root;
    readonly List<string> requests = new List<string>();
    TcpListener listener;

    public BundleService(string folder) { root = Path.GetFullPath(folder) + Path.DirectorySeparatorChar; }

    public int Port { get; private set; }
    /// <summary>The paths asked for so far, in order (e.g. "/Model/cake.assetbundle").</summary>
    public string[] Requests { get { lock (requests) return requests.ToArray(); } }

    public void Start()
    {
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        TcpListener l = listener;
        new Thread(() => Serve(l)) { IsBackground = true, Name = "BundleService" }.Start();
        Debug.Log("BundleService: serving " + root + " at http://127.0.0.1:" + Port + "/");
    }

    public void Stop()
    {
        listener?.Stop();
        listener = null;
    }

    void Serve(TcpListener l)
    {
        while (true)
        {
            TcpClient client;
            try { client = l.AcceptTcpClient(); }
            catch (Exception) { return; } // stopped
            ThreadPool.QueueUserWorkItem(_ => Answer(client));
        }
    }

    void Answer(TcpClient client)
    {
        try
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] line = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { } // headers
                string method = line[0], path = line.Length > 1 ? Uri.UnescapeDataString(line[1].Split('?')[0]) : "/";
                lock (requests) requests.Add(path);

                string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
                int status = method != "GET" ? 405 : file.StartsWith(root) && File.Exists(file) ? 200 : 404;
                byte[] body = status == 200 ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes(status == 404 ? "Not Found" : "Method Not Allowed");
                Debug.Log("BundleService: " + method + " " + path + " " + status);
                string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Method Not Allowed") +
                              "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(body, 0, body.Length);
            }
        }
        catch (IOException) { } // the client went away
    }
}

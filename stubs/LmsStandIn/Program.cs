// Stand-in for the LMS, which cannot be reached from here: a small HttpListener server that answers what
// LMSIntegrationManager and the web UI ask of it, from the users and books in <data folder>/lms.json.
// GET  /Services/Login, POST /Services/Login (CheckAccess), /Services/GetBookList2, /Services/BookDownload;
// any other path is a file of the data folder, or a folder of it served as {folder}.zip.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using MELLATEC.Offline.LMSIntegration;
using Newtonsoft.Json;

class LmsData
{
    public List<LmsAccount> users = new List<LmsAccount>();
    public List<LMSBook> books = new List<LMSBook>();
}

class LmsAccount
{
    public string user_name;
    public string password;
    public List<int> books = new List<int>();
    public LMSUser user;
}

static class Program
{
    const string WrongUser = "Kullanıcı adı veya şifre hatalı.";
    static string dataFolder;

    static void Main(string[] args)
    {
        dataFolder = Path.GetFullPath(args[0]);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:5080/");
        listener.Start();
        Console.WriteLine("LMS stand-in listening, data from " + dataFolder);
        while (true)
        {
            var context = listener.GetContext();
            try { Answer(context.Request, context.Response); }
            catch (Exception e) { Console.WriteLine(e); context.Response.StatusCode = 500; }
            context.Response.Close();
        }
    }

    static void Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
        var data = JsonConvert.DeserializeObject<LmsData>(File.ReadAllText(Path.Combine(dataFolder, "lms.json")));
        var account = data.users.FirstOrDefault(u => u.user_name == request.QueryString["user_name"] && u.password == request.QueryString["password"]);
        var path = request.Url.AbsolutePath;

        if (path == "/Services/Login")
        {
            if (account == null)
                Send(response, new LMSUser { Status = false, ErrorMessage = WrongUser });
            else
            {
                account.user.Status = true;
                Send(response, account.user);
            }
        }
        else if (path == "/Services/GetBookList2")
        {
            if (account == null)
                Send(response, new LMSBookList { Status = false, ErrorMessage = WrongUser });
            else
                Send(response, new LMSBookList { Status = true, BookList = data.books.Where(b => account.books.Contains(b.Id)).ToList() });
        }
        else if (path == "/Services/BookDownload")
        {
            var partFolder = Path.Combine(dataFolder, "packages", request.QueryString["file_id"] ?? "");
            if (account == null || !Directory.Exists(partFolder))
                response.StatusCode = 404;
            else
                SendZip(response, partFolder);
        }
        else
        {
            var file = Path.Combine(dataFolder, path.TrimStart('/'));
            var zippedFolder = Path.ChangeExtension(file, null);
            if (File.Exists(file))
                Send(response, File.ReadAllBytes(file));
            else if (file.EndsWith(".zip") && Directory.Exists(zippedFolder))
                SendZip(response, zippedFolder);
            else
                response.StatusCode = 404;
        }
    }

    static void Send(HttpListenerResponse response, object answer)
    {
        response.ContentType = "application/json; charset=utf-8";
        Send(response, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer)));
    }

    static void SendZip(HttpListenerResponse response, string folder)
    {
        var zip = Path.GetTempFileName();
        File.Delete(zip);
        ZipFile.CreateFromDirectory(folder, zip);
        Send(response, File.ReadAllBytes(zip));
        File.Delete(zip);
    }

    static void Send(HttpListenerResponse response, byte[] body)
    {
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }
}

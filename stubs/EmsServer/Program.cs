// Stand-in for the Sentinel EMS licensing server (REST v5 and v4_2 web services), which can't be had
// here. It listens on 127.0.0.1 at the port it is given and refuses every request with 401: no EID,
// entitlement, activation or ticket is ever granted. It prints one line per request.
using System;
using System.IO;
using System.Net;
using System.Text;

static class EmsServer
{
    static void Main(string[] args)
    {
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
        listener.Start();
        Console.WriteLine("EMS stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + (body.Length > 0 ? " " + body : ""));

            bool json = (request.Headers["Accept"] ?? "").Contains("json");
            string refusal = json
                ? "{\"stat\":\"fail\",\"code\":401,\"message\":\"Refused: this EMS stand-in grants nothing.\"}"
                : "<EMSResponse><stat>fail</stat><code>401</code><message>Refused: this EMS stand-in grants nothing.</message></EMSResponse>";
            byte[] bytes = Encoding.UTF8.GetBytes(refusal);
            context.Response.StatusCode = 401;
            context.Response.ContentType = json ? "application/json" : "application/xml";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}

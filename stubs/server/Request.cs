// Server stand-in: one received request, with its route (the "r" of the query), form fields, files and token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Server
{
    public sealed class UploadedFile
    {
        public string Field;
        public string FileName;
        public string ContentType;
        public byte[] Data;
    }

    public sealed class Request
    {
        public string Method;
        public string Route = "";
        public string UrlPath = "/";
        public string Token = "";
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public List<UploadedFile> Files = new List<UploadedFile>();

        /// <summary>
        /// A field of the form, else of the query, else "".
        /// </summary>
        public string Get(string name)
        {
            string value;
            if (Fields.TryGetValue(name, out value) || Query.TryGetValue(name, out value))
            {
                return value ?? "";
            }
            return "";
        }

        internal static Request Read(HttpListenerRequest http)
        {
            Request request = new Request();
            request.Method = http.HttpMethod;
            foreach (string key in http.QueryString.AllKeys)
            {
                if (key != null)
                {
                    request.Query[key] = http.QueryString[key];
                }
            }
            request.Route = request.Get("r");
            request.UrlPath = http.Url.AbsolutePath;
            request.Token = ReadToken(http.Headers["Authorization"]);

            byte[] body;
            using (MemoryStream stream = new MemoryStream())
            {
                http.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }
            string type = http.ContentType ?? "";
            Match boundary = Regex.Match(type, "boundary=\"?([^\";]+)\"?");
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundary.Success)
            {
                request.ReadMultipart(body, boundary.Groups[1].Value);
            }
            else if (body.Length > 0)
            {
                var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                foreach (string key in form.AllKeys)
                {
                    if (key != null)
                    {
                        request.Fields[key] = form[key];
                    }
                }
            }
            return request;
        }

        // The header is "appid=…&version=…[&token=…]&secret=…" (003 HttpHeader.createHeaders).
        private static string ReadToken(string header)
        {
            if (string.IsNullOrEmpty(header))
            {
                return "";
            }
            foreach (string part in header.Split('&'))
            {
                if (part.StartsWith("token="))
                {
                    return part.Substring("token=".Length);
                }
            }
            return "";
        }

        private void ReadMultipart(byte[] body, string boundary)
        {
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                if (start + 1 >= body.Length || (body[start] == '-' && body[start + 1] == '-'))
                {
                    return;
                }
                start += 2;
                int headersEnd = IndexOf(body, headerEnd, start);
                if (headersEnd < 0)
                {
                    return;
                }
                int dataStart = headersEnd + headerEnd.Length;
                int next = IndexOf(body, delimiter, dataStart);
                if (next < 0)
                {
                    return;
                }
                string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
                byte[] data = new byte[Math.Max(0, next - 2 - dataStart)];
                Array.Copy(body, dataStart, data, 0, data.Length);

                string name = Regex.Match(headers, ";\\s*name=\"([^\"]*)\"").Groups[1].Value;
                Match filename = Regex.Match(headers, ";\\s*filename=\"([^\"]*)\"");
                if (filename.Success)
                {
                    UploadedFile file = new UploadedFile();
                    file.Field = name;
                    file.FileName = filename.Groups[1].Value;
                    file.ContentType = Regex.Match(headers, "Content-Type:\\s*([^\\r\\n]+)", RegexOptions.IgnoreCase).Groups[1].Value;
                    file.Data = data;
                    Files.Add(file);
                }
                else
                {
                    Fields[name] = Encoding.UTF8.GetString(data);
                }
                pos = next;
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int k = 0;
                while (k < pattern.Length && data[i + k] == pattern[k])
                {
                    k++;
                }
                if (k == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

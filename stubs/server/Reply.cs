// Server stand-in: a reply, mostly {"errorcode":"0","msg":…,"data":…} as the program's requests parse it.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    public sealed class Reply
    {
        private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public int Status = 200;
        public string Code = "0";
        public string ContentType = "application/json; charset=utf-8";
        public string Body = "";
        /// <summary>
        /// A file's bytes, sent instead of Body when set.
        /// </summary>
        public byte[] Data;

        public static Reply Ok(JsonNode data)
        {
            return Json("0", "", data, 200);
        }

        /// <summary>
        /// data is "" rather than null: Login reads a string data of a refusal as a captcha url,
        /// and a JSON null there would throw in the client.
        /// </summary>
        public static Reply Error(string code, string msg, int status = 200)
        {
            return Json(code, msg, "", status);
        }

        public static Reply Html(string title)
        {
            Reply reply = new Reply();
            reply.ContentType = "text/html; charset=utf-8";
            reply.Body = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + System.Net.WebUtility.HtmlEncode(title) + "</title></head><body></body></html>";
            return reply;
        }

        public static Reply File(byte[] data)
        {
            Reply reply = new Reply();
            reply.ContentType = "application/octet-stream";
            reply.Data = data;
            return reply;
        }

        private static Reply Json(string code, string msg, JsonNode data, int status)
        {
            JsonObject body = new JsonObject
            {
                ["errorcode"] = code,
                ["msg"] = msg,
                ["data"] = data
            };
            Reply reply = new Reply();
            reply.Status = status;
            reply.Code = code;
            reply.Body = body.ToJsonString(s_Json);
            return reply;
        }
    }
}

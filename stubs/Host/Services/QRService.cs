// Stand-in for the QR-code service that the backpack QR window and the desktop gift centre call
// (HttpProtocol.QRCODE_URL): an HTTP server on 127.0.0.1 at a free port. A POST of
// {"src_str": text, "parameters": {"qrcode_level", "qrcode_module", "qrcode_border"}} is answered with
// {"data": {"base64_str": "data:image/png;base64,…"}}, a real QR code of the text (QRCoder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using LitJson;
using QRCoder;

namespace Baidu.VR.Zion.Server
{
    public sealed class QRService : LocalService
    {

        /// <summary>The address to give HttpProtocol.QRCODE_URL.</summary>
        public string Url { get; }
        /// <summary>The texts encoded, in order.</summary>
        public List<string> Encoded { get; } = new List<string>();

        QRService() { Url = $"http://{Host}/qrcode/api/v1/qrcode/genqrcode"; }

        public static QRService Start() => new QRService();

        protected override void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            string reply;
            try
            {
                var request = JsonMapper.ToObject(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
                string text = (string)request["src_str"];
                var options = request.ContainsKey("parameters") ? request["parameters"] : new JsonData();
                var level = options.ContainsKey("qrcode_level") ? Enum.Parse<QRCodeGenerator.ECCLevel>((string)options["qrcode_level"]) : QRCodeGenerator.ECCLevel.M;
                int module = options.ContainsKey("qrcode_module") ? (int)options["qrcode_module"] : 4;
                bool border = !options.ContainsKey("qrcode_border") || (int)options["qrcode_border"] != 0;
                using var data = new QRCodeGenerator().CreateQrCode(text, level);
                byte[] png = new PngByteQRCode(data).GetGraphic(module, new byte[] { 0, 0, 0, 255 }, new byte[] { 255, 255, 255, 255 }, border);
                lock (Encoded) Encoded.Add(text);
                reply = JsonMapper.ToJson(new Dictionary<string, object>
                {
                    ["data"] = new Dictionary<string, object> { ["base64_str"] = "data:image/png;base64," + Convert.ToBase64String(png) },
                });
            }
            catch (Exception e)
            {
                response.StatusCode = 400;
                reply = JsonMapper.ToJson(new Dictionary<string, object> { ["error"] = e.Message });
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            response.ContentType = "application/json";
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}

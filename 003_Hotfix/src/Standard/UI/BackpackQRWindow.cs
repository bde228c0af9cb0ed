/*
 * Requests a QR code image from a remote service when the window starts, and shows it on the
 * HomePage/Icon image. Start calls InitQR, which builds a JSON body with LitJson, posts it through
 * HttpClient, reads the base64 string under data.base64_str, and passes it to
 * Base64StringToTexture to build a Texture2D that becomes a Sprite. Failures at the request,
 * status or JSON level are only logged, and the image keeps its current sprite. A Close UI event
 * asks the shared canvas to close this window.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Baidu.VR;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Standard.Core;

namespace Hotfix.Standard.UI
{
    class BackpackQRWindow : XRBehaviour
    {
        public override void OnEnable()
        {
            Debug.LogWarning("[Zion]BackpackQRWindow OnEnable");
        }
        public override void OnDisable()
        {
            Debug.LogWarning("[Zion]BackpackQRWindow OnDisable");
        }

        public override void OnDestroy()
        {
        }
        public override void Start()
        {
            InitQR();
        }

        /// <summary>
        /// Writes text into a child named Title under parent. Each lookup is guarded, so a missing
        /// parent, child or Text component leaves everything untouched instead of throwing.
        /// </summary>
        private void SetTitle(Transform parent, string text)
        {
            Transform trans = null;
            Text tText = null;
            if (parent)
            {
                trans = parent.Find("Title");
                if (trans)
                {
                    tText = trans.GetComponent<Text>();
                    if (tText)
                    {
                        tText.text = text;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the calling thread: each .Result waits, first for the POST and then for the body
        /// read, so Start does not return until the service answers or the request fails.
        /// </summary>
        private void InitQR()
        {
            //多个qrcode请设置不同的src_str
            JsonData json = new JsonData();
            json["src_str"] = "https://vr.portal.example/product/xirang";
            json["force"] = 1;
            JsonData parameters = new JsonData();
            parameters["base64_en"] = 1;
            parameters["qrcode_level"] = "H";
            parameters["qrcode_border"] = 1;
            parameters["qrcode_module"] = 4;
            parameters["qrcode_version"] = 1;
            parameters["logo_url"] = "https://cdn.portal.example/qrcode/logos/vr_logo.jpg";
            parameters["qrcode_ratio"] = 29;
            json["parameters"] = parameters;
            // Serialised with LitJson and tagged application/json explicitly, because
            // StringContent on its own sends text/plain.
            HttpContent jsonData = new StringContent(JsonMapper.ToJson(json));
            jsonData.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            HttpClient httpClient = new HttpClient();
            HttpResponseMessage response;
            try
            {
                // A PostAsync failure comes out of .Result wrapped in an AggregateException. Only
                // its inner message is logged, and the window keeps its existing icon.
                response = httpClient.PostAsync(HttpProtocol.QRCODE_URL, jsonData).Result;
            }
            catch (AggregateException e)
            {
                Debug.LogError("genqrcode error: " + e.InnerException?.Message);
                return;
            }
            // A non-success status still yields a response object, so it is logged whole rather
            // than caught as an exception.
            if (response.IsSuccessStatusCode)
            {
                var readResult = response.Content.ReadAsStringAsync();
                JsonData data;
                if (JsonMapper.ToObject(readResult.Result).TryGetValue("data", out data))
                {
                    string base64Str = data["base64_str"].ToString();
                    Texture2D qrTexture2d = Base64StringToTexture(base64Str);
                    // Depends on a HomePage child that contains an Icon child with an Image
                    // component under this window's transform.
                    Image imageVR = BaseMono.transform.Find("HomePage").Find("Icon").GetComponent<Image>();
                    // The sprite covers the whole decoded texture with a centred pivot, so its
                    // size follows whatever resolution the service returned.
                    Sprite vrSprite = Sprite.Create(qrTexture2d, new Rect(0, 0, qrTexture2d.width, qrTexture2d.height), new Vector2(0.5f, 0.5f));
                    imageVR.sprite = vrSprite;
                }
                else
                    Debug.LogError("genqrcode json is error: " + readResult.Result);
            }
            else
                Debug.LogError("genqrcode error: " + response);
        }

        public override bool OnUIEventListener(string EventType, GameObject go)
        {
            Debug.Log("BackpackQRWindow::OnUIEventListener EventType:" + EventType);
            // Only the exact string Close is handled. Every event, handled or not, returns false.
            if (EventType == "Close")
                Zion.Instance.uiCanvas.Close(BaseMono.gameObject);
            return false;
        }

        public Texture2D Base64StringToTexture(string base64Str)
        {
            try
            {
                // Strips each listed data-URI prefix so that only the raw base64 payload reaches
                // Convert.FromBase64String. A string with none of these prefixes passes through
                // unchanged.
                base64Str = base64Str.Replace("data:image/png;base64,", "").Replace("data:image/jgp;base64,", "").Replace("data:image/jpg;base64,", "").Replace("data:image/jpeg;base64,", "");
                byte[] bytes = Convert.FromBase64String(base64Str);
                // The 10x10 size is only the starting size: LoadImage replaces it with the
                // dimensions of the decoded PNG or JPEG.
                Texture2D texture = new Texture2D(10, 10);
                texture.LoadImage(bytes);
                return texture;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}

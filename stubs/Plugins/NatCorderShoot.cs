// Stands in for the NatCorder recorder behaviour (NatSuite.Recorders) that the camera panel drives: screenshots are written as
// PNG files, and a recording becomes a small MP4-like file (ftyp, moov/mvhd with the recorded duration, mdat with one entry per
// recorded frame) handed to onRecorderingCall when it stops.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace NatSuite.Recorders
{
    public class NatCorderShoot : MonoBehaviour
    {
        public RawImage rawImage;
        public Action<Texture2D, string, byte[]> onRecorderingCall;

        bool recording;
        int width, height, frames;
        float startTime;
        string folder;
        Texture2D startTexture;

        public void PrepareRecord() => frames = 0;

        public Texture2D GetScreenShotTexture(Camera camera, string folderPath, ref string fullname)
        {
            var texture = Capture(camera);
            Directory.CreateDirectory(folderPath);
            fullname = Path.Combine(folderPath, DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".png");
            File.WriteAllBytes(fullname, texture.EncodeToPNG());
            return texture;
        }

        // The last argument (the audio source) is not recorded.
        public void RecordingToMP4(int width, int height, Camera camera, string folderPath, AudioSource audioSource)
        {
            this.width = width; this.height = height; folder = folderPath;
            startTexture = Capture(camera);
            startTime = Time.time;
            frames = 0;
            recording = true;
        }

        public void StopRecording()
        {
            if (!recording) return;
            recording = false;
            var mdat = new List<byte>();
            for (int i = 0; i < frames; i++) mdat.AddRange(Int(i));
            var mvhd = new List<byte>(new byte[12]);
            mvhd.AddRange(Int(1000));
            mvhd.AddRange(Int((int)((Time.time - startTime) * 1000f)));
            mvhd.AddRange(Int(0x10000));
            mvhd.AddRange(new byte[76]);
            var file = new List<byte>();
            file.AddRange(Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0isomavc1")));
            file.AddRange(Box("moov", Box("mvhd", mvhd.ToArray()).ToArray()));
            file.AddRange(Box("mdat", mdat.ToArray()));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".mp4");
            byte[] data = file.ToArray();
            File.WriteAllBytes(path, data);
            onRecorderingCall?.Invoke(startTexture, path, data);
        }

        void Update() { if (recording) frames++; }

        Texture2D Capture(Camera camera)
        {
            var rt = camera != null ? camera.targetTexture : null;
            return new Texture2D(rt != null ? rt.width : width > 0 ? width : Screen.width, rt != null ? rt.height : height > 0 ? height : Screen.height);
        }

        static byte[] Int(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static List<byte> Box(string type, byte[] payload)
        {
            var box = new List<byte>(Int(8 + payload.Length));
            box.AddRange(Encoding.ASCII.GetBytes(type));
            box.AddRange(payload);
            return box;
        }
    }
}

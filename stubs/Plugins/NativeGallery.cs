// Stands in for the NativeGallery plug-in: a save to the device gallery is written under
// <persistentDataPath>/Gallery/<album>/<file name> and always granted.
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public static Permission SaveImageToGallery(Texture2D image, string album, string filename) => Save(image.EncodeToPNG(), album, filename);

    public static Permission SaveVideoToGallery(byte[] mediaBytes, string album, string filename) => Save(mediaBytes, album, filename);

    static Permission Save(byte[] bytes, string album, string filename)
    {
        string dir = Path.Combine(Application.persistentDataPath, "Gallery", album);
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, filename), bytes);
        return Permission.Granted;
    }
}

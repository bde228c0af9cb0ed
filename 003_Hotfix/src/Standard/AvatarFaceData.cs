using ALLATRO.Nuwa;

namespace Hotfix.Standard
{
    /// <summary>
    /// A role's pinched face, stored with the role as JSON.
    /// </summary>
    public class AvatarFaceData
    {
        public WebFaceData pinchFaceData;
    }
}

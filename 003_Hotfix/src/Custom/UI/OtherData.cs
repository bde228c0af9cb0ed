/*
 * Plain holder of a texture, a name, a float time and a mute flag.
 */
using UnityEngine;

namespace Hotfix.Custom.UI
{
    public class OtherData
    {
        public Texture texture;
        public string OtherAvatarName;
        public float sendAddTime;
        public bool isMute;
    }
}

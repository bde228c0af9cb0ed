using System.Collections.Generic;

namespace Hotfix.Standard
{
    /// <summary>
    /// A role's chosen part ids, keyed by AvatarPartType name ("HAIR": 2), stored with the role as JSON.
    /// </summary>
    public class AvatarEquipmentData
    {
        public Dictionary<string, int> parts = new Dictionary<string, int>();
    }
}

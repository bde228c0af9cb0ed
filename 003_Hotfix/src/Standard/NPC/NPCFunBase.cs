/*
 * Empty shared base for the NPC function behaviours; it adds nothing to XRBehaviour.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;


namespace Hotfix.Standard.NPC
{
    namespace NPCFunction
    {
        public class NPCFunBase : XRBehaviour
        {
        }
    }

}

/*
 * Sends ShowWurenChe in Start, which makes WurenChe show its hidden vehicle root.
 */
using Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition;

namespace Hotfix.Custom.WorldCongress
{
    internal class WurenCheController : XRBehaviour
    {
        public override void Start()
        {
            com.ootii.Messages.MessageDispatcher.SendMessage("ShowWurenChe");
        }
    }
}

/*
 * Gives hotfix behaviours a base class whose methods forward player settings to PlayerSetting,
 * statically for input mode and through its Singleton2 instance for placement.
 */
using Baidu.VR;
using Baidu.VR.Zion;
using UnityEngine;
using XRBehaviour = Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition.XRBehaviour;

namespace Hotfix.DeveloperTool
{
    public class StandardXRBehaviour : XRBehaviour
    {
        /// <summary>
        /// false为显示手柄，true为不显示手柄，手部追踪
        /// </summary>
        public void inputMode(bool needHand)
        {
            PlayerSetting.inputMode(needHand);
        }
        
        /// <summary>
        /// 将玩家脚位置传送到指定位置
        /// </summary>
        public void SetPlayerPosition(float x, float y,float z)
        {
            // The three floats are packed into one Vector3 and assigned as a whole position.
            Vector3 vector3 = new Vector3(x, y, z);
            Singleton2<PlayerSetting>.Instance.position = vector3;
        }

        public void SetPlayerRotation(float x, float y, float z)
        {
            Vector3 vector3 = new Vector3(x, y, z);
            Singleton2<PlayerSetting>.Instance.rotation = vector3;
        }

        /// <summary>
        /// Unlike the float setters, takes ready vectors and passes both in one call.
        /// </summary>
        public void SetPlayerFeetAndLookDir(Vector3 feet, Vector3 look)
        {
            Singleton2<PlayerSetting>.Instance.SetPlayerFeetAndLookDir(feet, look);
        }
    }
}

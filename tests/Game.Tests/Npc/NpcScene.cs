using Baidu.VR.Zion.Server;
using Hotfix;
using UnityEngine;
using Xunit;

namespace Game.Tests.Npc
{
    // The world the NPC components live in: the program started in-process into the big world, where a test
    // places each scene object as the scene would.
    static class NpcScene
    {
        public static void Boot(int platform = DllMain.PLATFORM_PCWIN)
        {
            PlayerLoop.Reset();
            GameServer.Start();
            DllMain.DllLoaded();
            DllMain.Main(platform);
            Assert.True(PlayerLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BigWorld", 30));
        }
    }
}

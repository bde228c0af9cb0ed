/*
 * Loads a big-world scene from prefab text and drives its shows through game-server commands, then
 * checks particle playback, coupon dialogs and sync commands. Picks records every SYNC_CMD command
 * sent after it is called. The first test is logged in and gets a coupon. The second boots as a
 * guest, who reaches the world through the LookAround button and must see no shower, no command
 * and no package item.
 */
using System.Collections.Generic;
using System.Linq;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Server;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.World.WorldScenes;

namespace Game.Tests.World
{
    // The big world's cross-screen shows (BigWorldSceneManager routes CROSS_SCREEN_MSG to FireworkItem): fireworks, and a
    // red-envelope shower that ends in a coupon from the game server.
    public class FireworkTests
    {
        /// <summary>
        /// Each ExtralDatas entry hands the listed scene paths to the hotfix behaviour on that
        /// node, which is how FireworkItem reaches the roots and the red envelope.
        /// </summary>
        const string BigWorld = @"
BigWorld
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.Scene.BigWorldSceneManager
  Fireworks
    : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.Firework.FireworkItem ExtralDatas=[@Fireworks/Roots, @Fireworks/RedEnvelope]
    Roots
      Effect_1
        : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.Firework.ParticleItem ExtralDatas=[@Fireworks/Roots/Effect_1]
        Burst
          : ParticleSystem
      Effect_2
        : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.Firework.ParticleItem ExtralDatas=[@Fireworks/Roots/Effect_2]
        Burst
          : ParticleSystem
    RedEnvelope
      : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.Firework.ParticleItem ExtralDatas=[@Fireworks/RedEnvelope/Anchor]
      Anchor
        : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.Firework.RedEnvelopFollowPlayer ExtralDatas=[@Fireworks/RedEnvelope/Anchor]
        Shower
          : ParticleSystem";

        /// <summary>
        /// Paths are relative to BigWorld/Fireworks, so "Roots/Effect_1/Burst" names the first
        /// effect's particle system.
        /// </summary>
        static ParticleSystem Particles(string path) => GameObject.Find("BigWorld/Fireworks/" + path).GetComponent<ParticleSystem>();

        static List<string> Picks()
        {
            var picks = new List<string>();
            // Each call adds a fresh listener and returns its own list, so only commands sent
            // after the call are captured.
            MessageDispatcher.AddListener("SYNC_CMD", m => picks.Add(((SyncObject)m.Data).cmd), true);
            return picks;
        }

        [Fact]
        public void FireworksPlayTheirEffect_ARedEnvelopeGivesACouponAndItsDialog()
        {
            Start(null, null, "BigWorld", BigWorld);
            // Back into the big world: the first scene's FireworkItem is gone and only the new one hears the shows.
            Enter("希壤大世界");
            var picks = Picks();

            // Only Effect_1 plays, and three seconds of frames later it has stopped.
            Assert.Equal("Fireworks 1", GameServer.Instance.Execute("fireworks 1 3"));
            PlayerLoop.Step(2);
            Assert.True(Particles("Roots/Effect_1/Burst").isPlaying);
            Assert.False(Particles("Roots/Effect_2/Burst").isPlaying);
            PlayerLoop.Run(3);
            Assert.False(Particles("Roots/Effect_1/Burst").isPlaying);

            // Id 9 has no coupon: the server says so, and neither a command nor a dialog follows,
            // as the later asserts on picks and the package show.
            Assert.Equal("no coupon 9", GameServer.Instance.Execute("redenvelope 9 4"));
            GameServer.Instance.Execute("redenvelope 2 4");
            Assert.True(Until(() => Particles("RedEnvelope/Anchor/Shower").isPlaying, 101));
            var dialog = Dialog(6);
            Assert.Equal("获得优惠券", dialog.title.text);
            Assert.Equal("您被一个红包砸中了，快去背包中查看吧！", dialog.content.text);
            Assert.False(Particles("RedEnvelope/Anchor/Shower").isPlaying);
            // Only the command for coupon 2 was sent, once.
            Assert.Equal(new[] { "#cliAddCoupon 2" }, picks);
            // Coupon 2 adds exactly one package item, whose static id is 3002.
            Assert.Single(ClientManager.Instance.Package.Values, i => i.nStaticId == 3002u);
            dialog.confirmBtn.onClick.Invoke();
            PlayerLoop.Step(2);
            // The == comparison uses Unity's null check, which is true once the dialog object has
            // been destroyed after the confirm.
            Assert.True(dialog == null);
        }

        [Fact]
        public void AGuestSeesNoShowerAndGetsNoCoupon()
        {
            Boot("nobody", "BigWorld", BigWorld);
            Button lookAround = null;
            Assert.True(Until(() => (lookAround = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == "LookAround")) != null, 30));
            lookAround.onClick.Invoke();
            Assert.True(Until(() => Scene() == "BigWorld" && GameServer.Instance.CurrentSpace != null, 30));
            var picks = Picks();

            GameServer.Instance.Execute("redenvelope 2 4");
            // Until returns false here: the shower never starts for a guest within the wait.
            Assert.False(Until(() => Particles("RedEnvelope/Anchor/Shower").isPlaying, 105));
            Assert.Empty(picks);
            Assert.Empty(ClientManager.Instance.Package);
        }
    }
}

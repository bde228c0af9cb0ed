// Stand-in for the game server: answers the hot-fix's request messages from its own state.
// Phase 1 only defines the class; the answers come with the server areas (GameServer.*.cs).
namespace Baidu.VR.Zion.Server
{
    public partial class GameServer
    {
    }
}

/*
 * Two effect kinds: firework is 0 and redenvelop is 1.
 */
namespace Hotfix.Standard.BigWorld.Firework
{
    public enum EffectType
    {
        firework,
        redenvelop
    }
}

/*
 * Declares GetUrl, a delegate that takes an int id and returns nothing.
 */
namespace Hotfix.Standard.NPC
{
    public delegate void GetUrl(int id);
}

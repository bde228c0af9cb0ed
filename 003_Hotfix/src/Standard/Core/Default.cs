/*
 * Three small interfaces exposing a settable index, a ZData payload and a selected flag.
 */
namespace Hotfix.Standard.Core
{
    public interface IIndex
    {
        int index { get; set; }
    }

    public interface IData
    {
        ZData data { get; set; }
    }

    interface ISelect
    {
        bool selected { get; set; }
    }
}

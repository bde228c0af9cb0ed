using Baidu.VR.Zion;
using Hotfix.Standard.Core;

namespace Hotfix.Standard.UI
{
    /// <summary>
    /// One backpack item as the item lists show it, copied from the account's PackItem.
    /// </summary>
    public class PackItemZData : ZData
    {
        public ulong nId;
        public uint nStaticId;
        public uint nNum;
        public bool nNew;
        public string strLink;

        public void Init(PackItem item)
        {
            nId = item.nId;
            nStaticId = item.nStaticId;
            nNum = item.nNum;
            nNew = item.nNew;
            strLink = item.strLink ?? "";
        }
    }
}

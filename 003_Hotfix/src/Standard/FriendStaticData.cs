/*
 * Declares a static Phone holder, four delegate signatures, and a result struct pairing a success
 * flag and message with FriendList data.
 */
using Baidu.VR.Zion;

namespace Hotfix.Standard
{
    public static class FriendStaticData
    {
        /// <summary>
        /// Static and mutable, so every reader sees the last assigned Phone; it starts as null.
        /// </summary>
        public static Phone curPhone = null;
    }

    public delegate void FriendResponse(FriendApply message);
    public delegate void FriendUpdate();
    public delegate void FriendSenCallbackMulti(FriendReponse reponse);
    public delegate void FriendPhoneCallback(Phone phone);

    public struct FriendReponse
    {
        public bool isSucceed;
        public string message;
        public FriendList data;
    }
}

/*
 * Holds the NPC and bubble-dialog config tables behind a lazily created shared instance, and
 * relays like-related values between callers. Each setter stores the latest value in a public
 * field and then raises a static event carrying only the id, so handlers read that field
 * afterward. Each send method passes a request id to handlers registered earlier through the
 * matching Set method, and does nothing until one is registered.
 */
using UnityEngine;
namespace Hotfix.Standard.NPC
{
    public class XRnpc
    {
        private static XRnpc instance;
        private NPCData npcData;
        private BubbleDialogData bubbleData;
        public int intLikeNumber;
        public bool canLike;
        public string strUrlImagel;
        public bool likeSuccess;
        /// <summary>
        /// Creates the instance on the first call, and its constructor reads both config tables
        /// then, so Zion.Instance.configs must be loaded before that first call.
        /// </summary>
        public static XRnpc GetInstance()
        {
            if (instance == null)
            {
                instance = new XRnpc();
            }
            return instance;
        }
        public static event GetUrl GetImageUrl;
        public static event GetUrl GetLikeNumber;
        public static event GetUrl GetCanLike;
        public static event GetUrl GiveALikeResult;
        public XRnpc()
        {
            npcData = Zion.Instance.configs.GetConfig<NPCData>();
            bubbleData = Zion.Instance.configs.GetConfig<BubbleDialogData>();
        }
        public NonPlayerData GetNpcData(int npcId)
        {
            // Any exception from the lookup, such as an id missing from the table, is logged and
            // turned into null, so callers must check for null.
            try
            {
                return npcData.NonPlayerDatas[npcId];
            }
            catch (System.Exception)
            {
                Debug.Log("使用了表中没有的Id ：" + npcId);
                return null;
            }
        }
        public NpcBubble GetBubbleData(int id)
        {
            try
            {
                return bubbleData.NpcBubbles[id];
            }
            catch (System.Exception)
            {
                Debug.Log("使用了表中没有的Id ：" + id);
                return null;
            }
            
        }
        public void SetLikeNumber(int id,int likeNumber)
        {
            // All NPCs share this one field, so a handler must read it for its id before the next
            // set call overwrites it.
            intLikeNumber = likeNumber;
            
            if(GetLikeNumber!=null)
                GetLikeNumber(id);
        }
        public void SetCanLike(int id,bool canLike)
        {
            this.canLike = canLike;
            if (GetCanLike != null)
                GetCanLike(id);
        }
        public void SetUrl(int id,string url)
        {
            strUrlImagel=url;
            if (GetImageUrl != null)
                GetImageUrl(id);
        }
        public void SetGiveALikeResult(int id,bool success)
        {
            likeSuccess=success;
            if (GiveALikeResult != null)
                GiveALikeResult(id);
        }
        System.Action<int> sendLike;
        /// <summary>
        /// Handlers add up, one per poster. While none is set, SendLikeMessage drops the request.
        /// </summary>
        public void SetLikeMessage(System.Action<int> ac)
        {
            sendLike += ac;
        }
        public void SendLikeMessage(int id)
        {
            if (sendLike != null)
                sendLike(id);
        }
        System.Action<int> sendCancelLike;
        public void SendCancelLikeMessage(int id)
        {
            if(sendCancelLike != null)
                sendCancelLike(id);
        }
        public void SetCancleLikeMessage(System.Action<int> ac)
        {
            sendCancelLike += ac;
        }
        System.Action<int> getUrl;
        public void SetGetUrlMessage( System.Action<int> ac)
        {
            // This assigns rather than adds, so a later call replaces the earlier handler, unlike
            // the like and cancel-like handlers.
            getUrl = ac;
        }
        public void SendGetUrlMessage(int id)
        {
            getUrl?.Invoke(id);
        }
    }
}

// Stand-in for the main app's client state holders: ClientManager (login, version, voice and
// space state), GlobalData (the own player), NetworkManager and the voice-chat (RTC) client.
// They hold what they are set to; the game-server stand-in (Server/) fills them in.
using System.Collections.Generic;
using UnityEngine;
using Baidu.VR.Zion.Internal.Message;

namespace Baidu.VR.Zion
{
    public class AccountInfo
    {
        public string name = "";
        public bool isLogin;
    }

    public class ClientManager : Singleton2<ClientManager>
    {
        public AccountInfo AccountInfo = new AccountInfo();
        public bool IsLogin;
        public bool AnonymousLogin;
        public bool NetworkConnected;
        public bool DevelopVersion;
        public bool AuditVersion;
        public bool CloudPhone;
        public bool Flutter;
        public uint VersionCliType;
        public uint VersionChannelType;
        public string VersionEquipType;
        public int WorldIndex;
        public ulong CurSpaceId;
        public Vector3 InitPosition;
        public Quaternion InitRotation = Quaternion.identity;
        public string CurPlayerCG;
        public bool CGPlaying;
        public bool ForceSingleMode;
        /// <summary>Round trip to the server, in milliseconds.</summary>
        public uint Latency;
        public long coinXirang;
        public bool ChatForbid;
        public bool voiceUserBan;
        /// <summary>Seconds until the voice ban ends (0: none).</summary>
        public long unForbidTime;
        public Dictionary<ulong, PackItem> Package = new Dictionary<ulong, PackItem>();
        /// <summary>True once Shutdown was asked for.</summary>
        public bool IsShutdown;

        readonly RtcClient rtcClient = new RtcClient();
        readonly RtcManager rtcManager = new RtcManager();
        float voiceRange = 5;

        public ulong GetCurSpaceId() => CurSpaceId;
        public RtcClient GetRtcClient() => rtcClient;
        public RtcManager GetRtcManager() => rtcManager;
        public bool GetMicrophoneEnable() => rtcClient.GetMicrophoneEnable();
        public void SetMicrophoneEnable(bool enable) => rtcClient.SetMicrophoneEnable(enable);
        public float GetVoiceRange() => voiceRange;
        public void SetVoiceRange(float range)
        {
            if (voiceRange != range) Debug.Log(System.FormattableString.Invariant($"[Rtc] voice range {range:0.##}"));
            voiceRange = range;
        }
        public void Shutdown() => IsShutdown = true;
    }

    /// <summary>The voice-chat client: holds the switches it is set to and the players it does not play; the log tells when the microphone or speaker switches.</summary>
    public class RtcClient
    {
        bool mic, speaker = true, bgm = true, nearVolume = true;

        public bool GetMicrophoneEnable() => mic;
        public void SetMicrophoneEnable(bool enable) { if (mic != enable) Debug.Log("[Rtc] microphone " + (enable ? "on" : "off")); mic = enable; }
        public bool GetSpeakerEnable() => speaker;
        public void SetSpeakerEnable(bool enable) { if (speaker != enable) Debug.Log("[Rtc] speaker " + (enable ? "on" : "off")); speaker = enable; }
        public bool BGMEnabled => bgm;
        public void EnableBGM() => bgm = true;
        public void DisableBGM() => bgm = false;
        public bool NearVolumeEnabled => nearVolume;
        public void EnableNearVolume() => nearVolume = true;
        public void DisableNearVolume() => nearVolume = false;
        /// <summary>Players whose voice the player does not hear.</summary>
        public readonly HashSet<ulong> MutedUsers = new HashSet<ulong>();
        public void SetRemoteAudioEnable(ulong userId, bool enable)
        {
            if (enable ? MutedUsers.Remove(userId) : MutedUsers.Add(userId)) Debug.Log($"[Rtc] {userId} {(enable ? "heard" : "muted")}");
        }
    }

    /// <summary>The voice-chat rooms: whether the player is in the conference room.</summary>
    public class RtcManager
    {
        public bool InConference { get; private set; }
        public void EnterConference() => InConference = true;
        public void LeaveConference() => InConference = false;
    }

    /// <summary>The own player. Shared by every instance (callers reach it through Singleton and Singleton2).</summary>
    public class GlobalData : Singleton2<GlobalData>
    {
        static NetworkPlayer me;
        static GlobalData() { PlayerLoop.OnReset += () => me = null; }
        public NetworkPlayer Me { get => me; set => me = value; }
    }

    /// <summary>A player in the space: its id, name, avatar and stored looks.</summary>
    public class NetworkPlayer
    {
        public ulong NetworkId;
        public string name;
        public NetworkAvatar Avatar;
        public uint? nSitNO;
        public string faces;
        public string equipment;
        public long AppealNO;

        /// <summary>The explorer number; false when the player has none.</summary>
        public bool GetNAppealNO(out long uuid)
        {
            uuid = AppealNO;
            return AppealNO != 0;
        }
    }

    /// <summary>The connection to the game server.</summary>
    public class NetworkManager : Singleton2<NetworkManager>
    {
        public Networker Networker = new Networker();
        public uint Latency;
        /// <summary>Server time in milliseconds.</summary>
        public long SvrTimestamp => System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public class Networker
    {
        public bool Connected = true;
        public void Disconnect() => Connected = false;
    }

    /// <summary>One item of the player's package.</summary>
    public class PackItem
    {
        public ulong nId;
        public uint nStaticId;
        public uint nNum;
        public uint nPos;
        public bool nNew;
        public string strLink;
    }
}

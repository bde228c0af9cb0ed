namespace Hotfix.Standard
{
    /// <summary>
    /// The panel FriendAddUI.ChangeType shows for an avatar: an add button, "request sent", or delete
    /// for a friend.
    /// </summary>
    public static class EFriendUiType
    {
        public const int AddFriend = 0;
        public const int ApplyFriend = 1;
        public const int IsFriend = 2;
    }
}

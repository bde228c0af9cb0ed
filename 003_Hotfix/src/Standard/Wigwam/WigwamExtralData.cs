namespace Hotfix.Standard.Wigwam
{
    /// <summary>
    /// WigwamController's ExtralDatas slots, in prefab order.
    /// </summary>
    public enum WigwamExtralData
    {
        BillBoardM,
        SingleModelMain,
        PartModelMain,
        StageRoot,
        FirstPoint,
        SecondPoint,
        MediaPlayerCtrlMain,
        MediaPlayerCtrlPart,
        WigwamPlayer,
    }
}

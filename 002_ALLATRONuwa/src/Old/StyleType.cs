namespace ALLATRO.Nuwa.Old
{
    /// <summary>空间类型</summary>
    public enum StyleType
    {
        /// <summary>拟人</summary>
        Personific,
        /// <summary>真实</summary>
        Realism,
        /// <summary>卡通</summary>
        Cartoon,
        /// <summary>空间数量</summary>
        Lenght,
    }
}

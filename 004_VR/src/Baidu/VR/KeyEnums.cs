namespace Baidu.VR
{
    /// <summary>
    /// Controller keys. The per-hand keys come first; the keys at or after BackLeft are the
    /// compound ones (InputController.CompoundKeyEnums), apart from X, Y, A and B. The other
    /// spellings callers use are aliases of the key they mean.
    /// </summary>
    public enum KeyEnums
    {
        SelectLeft,
        SelectRight,
        MenuLeft,
        MenuRight,
        GraspLeft,
        GraspRight,
        TouchpadTouchedLeft,
        TouchpadTouchedRight,
        TouchpadPressedLeft,
        TouchpadPressedRight,
        ThumbstickPressedLeft,
        ThumbstickPressedRight,
        BackLeft,
        BackRight,
        X,
        Y,
        A,
        B,
        Select,
        Menu,
        Grasp,
        TouchpadTouched,
        TouchpadPressed,
        ThumbstickPressed,
        Back,

        Trigger = SelectLeft,
        TRIGGER = SelectLeft,
        LeftTrigger = SelectLeft,
        TRIGGER_R = SelectRight,
        RightTrigger = SelectRight,
        PIN_A = GraspLeft,
        LeftGrip = GraspLeft,
        PIN_C = GraspRight,
        RightGrip = GraspRight,
        AppButton = MenuLeft,
        BUTTON_F = X,
        ABtn = A,
        BUTTON_G = A,
        BBtn = B,
    }

    public enum HeadEnums
    {
    }

    public enum AxisEnums
    {
    }
}

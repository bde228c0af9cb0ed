namespace Hotfix.Standard
{
    /// <summary>
    /// Avatar part kinds. 0 to 5 are face parts, shaped by bones; FACE (the default value) is the face
    /// part whose page also shows the skin colours. SKIN takes a skin colour id (SkinColor is its other
    /// name); HAIR to BADGE are models shown under their roots.
    /// </summary>
    public enum AvatarPartType
    {
        FACE,
        BROW,
        EYE,
        NOSE,
        MOUTH,
        EAR,
        SKIN,
        SkinColor = SKIN,
        HAIR,
        CLOTH,
        SHOES,
        GLASS,
        BRACELET,
        BADGE,
    }
}

/*
 * Declares three avatar enums for style, head-top display and gender; gender None is -1, before
 * Male 0 and Female 1.
 */
namespace Hotfix.Standard
{
    public enum AvatarStyle
    {
        Style_5,
        Style_7,
        Style_3,
    }

    public enum HeadTopShowType
    {
        Name,
        Effect,
        Firend,
    }

    public enum AvatarGender
    {
        None = -1,
        Male,
        Female,
    }

}

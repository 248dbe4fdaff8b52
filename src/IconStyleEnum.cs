/*
 * Icon style values numbered 0 to 3, so InnerRectangle is the enum's default value.
 */
namespace RaldaNo
{
    public enum IconStyleEnum
    {
        InnerRectangle = 0,
        OuterRectangle,
        Glow,
        Shadow
    }
}

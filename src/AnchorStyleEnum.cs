/*
 * Powers-of-two flag values that combine bitwise, so Top|Left gives 5.
 */
namespace RaldaNo
{
    using System;

    [Flags]
    public enum AnchorStyleEnum
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
    }
}

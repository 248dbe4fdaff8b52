/*
 * Delegate type that takes no arguments and returns a bool.
 */
namespace RaldaNo
{
    public delegate bool GetBoolValueDelegate();
}

/*
 * Delegate type that takes a bool and returns nothing.
 */
namespace RaldaNo
{
    public delegate void SetBoolValueDelegate(bool value);
}

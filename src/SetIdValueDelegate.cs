/*
 * Delegate type that takes a nullable long, so null can be passed.
 */
namespace RaldaNo
{
    public delegate void SetIdValueDelegate(long? value);
}

/*
 * Delegate type that takes no arguments and returns nothing.
 */
namespace RaldaNo
{
    public delegate void EventHappensDelegate();
}

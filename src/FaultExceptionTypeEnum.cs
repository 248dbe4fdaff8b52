/*
 * Fault severity values start at 1, so the enum's default value, 0, matches no member.
 */
namespace RaldaNo
{
    public enum FaultExceptionTypeEnum
    {
        Fatal = 1,
        Warning = 2,
    }
}

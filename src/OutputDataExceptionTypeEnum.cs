/*
 * Output error severity values, where Error is 0 and so the enum's default value.
 */
namespace RaldaNo
{
    public enum OutputDataExceptionTypeEnum
    {
        Error = 0,
        Fatal = 1,
        Warning = 2,
    }
}

/*
 * Exposes a nullable numeric Id together with a string Code, both read-only.
 */
namespace RaldaNo
{
    public interface IIdCode
    {
        long? Id { get; }

        string Code { get; }
    }
}

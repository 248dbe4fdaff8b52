/*
 * Exposes a selection flag that can be both read and set.
 */
namespace RaldaNo
{
    public interface IIsSelected
    {
        bool IsSelected { get; set; }
    }
}

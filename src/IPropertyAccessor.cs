/*
 * Reads and writes one value on a target object given as object.
 */
namespace RaldaNo
{
    public interface IPropertyAccessor
    {
        object Get(object target);
        void Set(object target, object value);
    }
}

/*
 * IList extension that finds, removes and replaces items by id, where the id is given directly or
 * taken from an item.
 */
namespace RaldaNo
{
    using System.Collections;

    public interface ITDList : IList
    {
        object FindById(object item);

        object FindById(long id);

        object FindById(long? id);

        bool RemoveById(object item);

        bool RemoveById(long? id);

        bool ReplaceById(object item);
        
        bool AddOrReplaceById(object item);
    }
}

/*
 * Generic contract for loading and saving a whole sequence of items at once.
 */
namespace Foundation.Update
{
    using System.Collections.Generic;

    public interface IEnumerableStorage<T>
    {
        IEnumerable<T> Load();

        void Save(IEnumerable<T> items);
    }
}

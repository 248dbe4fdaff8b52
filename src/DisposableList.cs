/*
 * Collects disposable objects so they can be disposed together. Dispose only calls Flush, which
 * disposes the held items in the order they were added and then empties the list, so a second
 * Flush or Dispose does nothing more. Every Add and AddRange overload ends in the params Add,
 * which skips nulls and items already in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace RaldaNo
{
    /// <summary>
    /// Class contains a list of IDisposable, all items will be disposed when Dipose is called
    /// </summary>
    public class DisposableList : IDisposable
    {
        /// <summary>
        /// The list is exposed directly, so items added here bypass the null and duplicate checks
        /// in Add.
        /// </summary>
        public List<IDisposable> ObjectsToDispose { get; } = new List<IDisposable>();

        public void Dispose()
        {
            this.Flush();
        }

        public void Flush()
        {
            foreach (var item in ObjectsToDispose)
            {
                // An exception from one item is swallowed so the remaining items still get
                // disposed.
                try
                {
                    if (item != null)
                    {
                        item.Dispose();
                    }
                }
                catch
                {
                }
            }
            this.ObjectsToDispose.Clear();
        }
        #region Add

        public void Add(params IDisposable[] items)
        {
            if (items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                if (item != null)
                {
                    if (!ObjectsToDispose.Contains(item))
                    {
                        ObjectsToDispose.Add(item);
                    }
                }

            }
        }

        public void Add(Object obj)
        {
            // An object that is not IDisposable becomes null, which the params overload then
            // skips, so it is silently ignored.
            this.Add(obj as IDisposable);
        }

        public void AddRange(IList objects)
        {
            if (objects != null)
            {
                // Elements that are not IDisposable, and null elements, are dropped the same way
                // as in Add(Object).
                foreach (var obj in objects)
                {
                    this.Add(obj as IDisposable);
                }
            }

        }

        public void AddRange(ICollection objects)
        {
            if (objects != null)
            {
                foreach (var obj in objects)
                {
                    this.Add(obj as IDisposable);
                }
            }
        }

        public void AddRange(IEnumerable objects)
        {
            if (objects != null)
            {
                foreach (var obj in objects)
                {
                    this.Add(obj as IDisposable);
                }
            }

        }
        #endregion Add
    }
}

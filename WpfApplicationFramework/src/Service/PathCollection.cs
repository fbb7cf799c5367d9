/*
 * Keeps a list of path strings that rejects null or empty entries and entries containing
 * characters from Path.GetInvalidPathChars. Collection<string> sends Add, Insert and the indexer
 * setter through InsertItem and SetItem, so every way of storing an item is checked. Each
 * rejection is raised as a ServiceException that wraps the underlying exception together with the
 * method that failed.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;

namespace WpfApplicationFramework.Service
{
    public sealed class PathCollection : Collection<string>
    {
        /// <summary>
        /// Only code in this assembly can create an instance.
        /// </summary>
        internal PathCollection()
        {
        }

        protected override void InsertItem(int index, string item)
        {
            // An index equal to Count is allowed, because inserting there appends; this is the
            // path Add takes.
            if (index < 0 || index > this.Count)
            {
                var ex = new IndexOutOfRangeException(string.Format("Index is out of range. >> {0}", index));
                throw new ServiceException(ex.Message, MethodBase.GetCurrentMethod(), ex);
            }

            ValidatePath(item);

            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, string item)
        {
            // Unlike insertion, Count itself is rejected here, since a replacement needs an
            // existing slot.
            if (index < 0 || index >= this.Count)
            {
                var ex = new IndexOutOfRangeException(string.Format("Index is out of range. >> {0}", index));
                throw new ServiceException(ex.Message, MethodBase.GetCurrentMethod(), ex);
            }

            ValidatePath(item);

            base.SetItem(index, item);
        }

        /// <summary>
        /// Called before the base class stores anything, so a failed check leaves the collection
        /// unchanged.
        /// </summary>
        private void ValidatePath(string item)
        {
            // Null or EmptyString.
            if (string.IsNullOrEmpty(item))
            {
                var ex = new ArgumentException("\"item\" argument is invalid.", "item");
                throw new ServiceException(ex.Message, MethodBase.GetCurrentMethod(), ex);
            }

            // A path that contains any of these characters is refused as a whole; no part of it is
            // stored.
            var invalidPathChars = Path.GetInvalidPathChars();
            var invalidFileNameChars = Path.GetInvalidPathChars();

            // InvalidPath.
            if (item.IndexOfAny(invalidPathChars) >= 0 || item.IndexOfAny(invalidFileNameChars) >= 0)
            {
                var ex = new ArgumentException(string.Format("Path is invalid. >> {0}", item), "item");
                throw new ServiceException(ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }
    }
}

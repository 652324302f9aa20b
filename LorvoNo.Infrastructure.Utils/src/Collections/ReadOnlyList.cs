/*
 * The List counterpart: MakeReadOnly makes IsReadOnly report true through ICollection<T> and
 * IList, and nothing clears it.
 */
using System.Collections.Generic;
using System.Collections;


namespace LorvoNo.Infrastructure.Utils.Collections
{
    public class ReadOnlyList<T> : List<T>, ICollection<T>, IEnumerable<T>, ICollection, IEnumerable, IList
    {
        private bool isReadOnly;

        public ReadOnlyList() {}

        public void MakeReadOnly()
        {
            isReadOnly = true;
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return isReadOnly; }
        }

        bool IList.IsReadOnly
        {
            get { return isReadOnly; }
        }
    }
}

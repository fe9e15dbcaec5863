/*
 * Steps through an ItemCollection by index. The position starts at -1, so Current is only valid
 * after MoveNext has returned true. MoveNext stops at Count - 1, and Reset returns to before the
 * first item.
 */
using System.Collections;

namespace Evdador.Xml.Rss
{
    public class ItemEnumerator : IEnumerator
    {
        int position;
        ItemCollection list;

        public ItemEnumerator(ItemCollection list)
        {
            this.position = -1;
            this.list = list;
        }

        public void Reset()
        {
            position = -1;
        }

        public Item Current
        {
            get
            {
                return list[position];
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return list[position];
            }
        }

        public bool MoveNext()
        {
            if (position < (list.Count - 1))
            {
                position++;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Evdador.Forms
{
    /// <summary>
    /// Keeps a most-recently-used list as numbered string values under a key in HKEY_CURRENT_USER.
    /// </summary>
    public class MruManager
    {
       // Properties ...................................................................

        public string Location
        {
            set { m_location = value; }
            get { return m_location; }
        }

        public int MaxItems
        {
            set { m_maxItems = value; }
            get { return m_maxItems; }
        }

        public string[] CachedMruList
        {
            get { return m_cachedMruList; }
        }

        // Fields ...................................................................
        private string m_location;
        private int m_maxItems;
        private string[] m_cachedMruList = null;

        // Constructors .............................................................

        /**
        *   Default constructor: No arg
        */
        public MruManager() : this(null)
        {
        }

        public MruManager(string location)
        {
            this.Location = location;
        }

        // Public methods ...........................................................

        /**
         *   使一个项目文件或者URL绑定到MRU列表中
         * Makes an item most recently used.    <item> - The item, which is a
         * file name or a URL.
         */
        public void AddItemToMruList(string item)
        {
            // Validate arguments
            if (String.IsNullOrEmpty(item))
                throw new ArgumentNullException("item");

            string[] mru_list;

            // The new item is placed first and any earlier copy is dropped, so adding again moves
            // it to the front. A MaxItems of zero or less means no limit.
            mru_list = GetMruList(this.MaxItems, item);

            SetMruList(mru_list);
        }

        /**
        *   
        * 从MRU列表删除一个文件或者URL
        * Deletes an item from the MRU list. <item> is a file name or a URL.
        */
        public void DeleteItemFromMruList(string item)
        {
            // Validate arguments
            if (String.IsNullOrEmpty(item))
                throw new ArgumentNullException("item");

            string[] mru_list;

            mru_list = GetMruList();

            if (mru_list == null)
                return;

            List<string> temp = new List<string>();

            foreach (string slot in mru_list)
            {
                if (slot != item)
                    temp.Add(slot);
            }

            string[] remaining = temp.ToArray();
            SetMruList(remaining);
            m_cachedMruList = remaining.Length > 0 ? remaining : null;
        }

        /**
        *   Gets (all of) the items from MRU list, possibly with a 'recent' item
        * included. If <limit> is less than or equal to zero, there is (in
        * effect) no limit and all of the items will be obtained.
        * @param limit     The max number of items to retrieve
        * @param recentItem    A new item that should be included in the list. If
        * non-null <recentItem> will be the first in the list which is the desired
        * actions for an MRU manager.
        * @return The items of the MRU list, or null if there are no items.
        */
        public string[] GetMruList()
        {
            return GetMruList(0);
        }

        public string[] GetMruList(int limit)
        {
            return GetMruList(limit, null);
        }

        public string[] GetMruList(string recentItem)
        {
            return GetMruList(0, recentItem);
        }

        /// <summary>
        /// Returns null when there are no items. Only values with integer names are read. The items
        /// come in the order of their numbers, with recentItem first when it is given.
        /// </summary>
        public string[] GetMruList(int limit, string recentItem)
        {
            string[] mru_list = null;

            RegistryKey reg_key = Registry.CurrentUser.OpenSubKey(Location);

            if (reg_key != null)
            {
                SortedList<int, string> sorted_list = new SortedList<int, string>();

                foreach (string value in reg_key.GetValueNames())
                {
                    try
                    {
                        // A value name that does not parse as an integer throws FormatException,
                        // so that value is skipped.
                        int key = Int32.Parse(value);

                        string item = (string)reg_key.GetValue(value, null);

                        if (item != null)
                        {
                            // Skip the 'recent' item; it is placed first in the list.
                            if (recentItem == null || item != recentItem)
                                sorted_list[key] = item;
                        }
                    }
                    catch (FormatException)
                    {
                        // MRU keys should only be integer values.
                    }
                }
                List<string> temp_list = new List<string>(sorted_list.Values);

                // Count plus one for the recent item. For example, 5 stored items with limit 4 and
                // a recent item give an array of 4: the recent item and 3 stored ones.
                int total_size = recentItem != null ? temp_list.Count + 1 : temp_list.Count;
                int list_size = limit > 0 ? Math.Min(limit, total_size) : total_size;

                if (list_size > 0)
                {
                    int i;
                    mru_list = new string[list_size];

                    if (recentItem != null)
                    {
                        mru_list[0] = recentItem;
                        i = 1;
                    }
                    else
                    {
                        i = 0;
                    }

                    // Add the rest.
                    temp_list.CopyTo(0, mru_list, i, list_size - i);
                }

                reg_key.Close();
            }
            else if (!String.IsNullOrEmpty(recentItem))
            {
                mru_list = new string[1];
                mru_list[0] = recentItem;
            }

            // Cache it:
            m_cachedMruList = mru_list;

            return mru_list;
        }

        private void SetMruList(string[] mru)
        {
            if (mru == null)
                throw new ArgumentNullException("mru");

            // DELETE this manager's record (key)!
            Registry.CurrentUser.DeleteSubKey(Location, false);

            RegistryKey reg_key = Registry.CurrentUser.CreateSubKey(Location);

            if (reg_key == null)
            {
                throw new ApplicationException("Could not create the MRU registry key!");
            }

            int i = 0;

            // Save the new MRU list
            foreach (string item in mru)
            {
                if (item != null)
                {
                    // Names are 1-based and zero-padded to two digits, such as 01 through 09, then
                    // 10. Null entries are skipped without taking a number.
                    reg_key.SetValue((++i).ToString("0#"), item, RegistryValueKind.String);
                }
            }

            reg_key.Close();
        }
    }
}

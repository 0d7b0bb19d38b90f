namespace DALVERA.Common.Utilities
{
    /// <summary>Used when we wish to bind the display text of an enumAttribute to a different value</summary>
    public struct SubsystemEnum<EnumT>
    {
        public static Array Items
        {
            // Returns a copy, so changing the returned array does not alter the registered items.
            get => s_enumItems.ToArray();
        }

        /// <summary>
        /// Walks names in declaration order. Items are taken from rangeStart through rangeEnd
        /// inclusive, and "Invalid" is always included. A null rangeEnd runs to the end.
        /// </summary>
        public static Array LimitedItems(string rangeStart, string? rangeEnd = null)
        {
            // GetValues and GetNames share the same value order, which lets the index pair each
            // name with its value.
            EnumT[] enumItems = (EnumT[])Enum.GetValues(typeof(EnumT));

            bool inRange = false;

            List<SubsystemEnum<EnumT>> enumList = new();

            int index = -1;
            foreach(var text in Enum.GetNames(typeof(EnumT)))
            {
                ++index;
                if(text != "Invalid")
                {
                    if(rangeStart == text)
                    {
                        inRange = true;
                    }
                    if(!inRange)
                        continue;
                }
                enumList.Add(new SubsystemEnum<EnumT>(text, enumItems[index]));
                if(rangeEnd == text)
                {
                    inRange = false;
                }
            }

            return enumList.ToArray();
        }

        /// <summary>
        /// Each entry is either "Start:End" or a single name. A single name adds only that item,
        /// because inRange is cleared right after it.
        /// </summary>
        public static Array LimitedItems(string[] include)
        {
            EnumT[] enumItems = (EnumT[])Enum.GetValues(typeof(EnumT));

            List<SubsystemEnum<EnumT>> enumList = new();

            //Iterate through the include lists
            foreach(var vector in include)
            {
                int index = -1;
                bool inRange = false;
                //split range by ':'
                var range = vector.Split(':');
                //Iterate through the enum
                foreach(var text in Enum.GetNames(typeof(EnumT)))
                {
                    ++index;
                    //if invalid is passed-all items are in the list
                    if(text != "Invalid")
                    {
                        //if the current range is the start of the range then set inRange to true
                        if(range[0] == text)
                        {
                            inRange = true;
                        }
                        //if not in range continue to the next iteration of the loop
                        if(!inRange)
                            continue;
                    }
                    //Only add if the enum value does not already exist in the list. Prevents duplicate enum entries
                    if(enumList.IndexOf(new SubsystemEnum<EnumT>(text, enumItems[index]))==-1)
                    {
                        enumList.Add(new SubsystemEnum<EnumT>(text, enumItems[index]));
                    }

                    //If range passed has an end process for this
                    if(range.Length > 1)
                    {
                        //if the current range is the end of the range then set inRange to false
                        if(range[1] == text)
                        {
                            inRange = false;
                        }
                    }
                    else
                    {
                        inRange = false;
                    }
                }
            }

            return enumList.ToArray();
        }

        /// <summary>Constructor - initializes the attribute properties for each entry in the enumAttribute</summary>
        static SubsystemEnum()
        {
            // Runs once per EnumT and loads every declared name; AddItem can append more later.
            s_enumItems = new List<SubsystemEnum<EnumT>>();

            foreach(EnumT namedValue in (EnumT[])Enum.GetValues(typeof(EnumT)))
            {
                AddItem(Enum.GetName(typeof(EnumT), namedValue!)!, namedValue);
            }
        }

        /// <summary>Populate the list of (text, bit) pairs</summary>
        public static void AddItem(string text, EnumT value)
        {
            s_enumItems.Add(new SubsystemEnum<EnumT>(text, value));
        }

        /// <summary>Populate the list of (text, bit) pairs</summary>
        public static void AddItem(string text, int value)
        {
            s_enumItems.Add(new SubsystemEnum<EnumT>(text, (EnumT)Enum.ToObject(typeof(EnumT), value)));
        }

        /// <summary>Constructor</summary>
        public SubsystemEnum(string text, EnumT value)
        {
            _text = text;
            _value = value;
        }

        /// <summary>Allows a SubsystemEnum to be constructed directly from an enumAttribute value without passing text</summary>
        public static implicit operator SubsystemEnum<EnumT>(EnumT value)
        {
            int ivalue = Convert.ToInt32(value);
            foreach(SubsystemEnum<EnumT> e in s_enumItems)
            {
                int eValue = Convert.ToInt32(e._value);
                if(eValue == ivalue)
                    return e;
            }

            // A value with no matching item falls back to the first item, which throws if there
            // are no items at all.
            return s_enumItems[0];
        }

        public static implicit operator EnumT(SubsystemEnum<EnumT> subsystemEnum)
        {
            return subsystemEnum._value;
        }

        /// <summary>Display text describing the attribute enumAttribute value</summary>
        public override string ToString()
        {
            return _text;
        }

        private static readonly List<SubsystemEnum<EnumT>> s_enumItems;

        #region Private member data
        private        readonly string _text;
        private        readonly EnumT  _value;
        #endregion
    }
}

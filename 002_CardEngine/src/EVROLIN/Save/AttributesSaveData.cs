using System;
using System.Collections.Generic;

namespace EVROLIN.Save
{
    /// <summary>
    /// The values of an attributes component: each attribute (by asset name) with its base and
    /// current value.
    /// </summary>
    [Serializable]
    public class AttributesSaveData
    {
        [Serializable]
        public class Entry
        {
            public string attribute;
            public float baseValue;
            public float currentValue;
        }

        public List<Entry> attributes = new List<Entry>();
    }
}

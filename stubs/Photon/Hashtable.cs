// Stand-in for ExitGames.Client.Photon.Hashtable (Photon3Unity3D): a dictionary where a missing key reads null.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int capacity) : base(capacity)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                // A null key reads null here, whereas Photon's Hashtable passes it to TryGetValue,
                // which throws.
                if (key != null && TryGetValue(key, out value))
                {
                    return value;
                }
                return null;
            }
            set
            {
                base[key] = value;
            }
        }

        public object Clone()
        {
            Hashtable copy = new Hashtable(Count);
            foreach (KeyValuePair<object, object> pair in this)
            {
                copy.Add(pair.Key, pair.Value);
            }
            return copy;
        }
    }
}

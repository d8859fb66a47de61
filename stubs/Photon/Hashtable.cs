// Stand-in for Photon's ExitGames.Client.Photon.Hashtable: the property table of rooms and players.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// A Dictionary whose indexer gives null for a missing key instead of throwing, as Photon's does.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }
    }
}

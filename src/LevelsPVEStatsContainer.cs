using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Per-level PVE settings read from an XML TextAsset in Resources; the list index is the level
/// number.
/// </summary>
[XmlRoot("LevelsPVEStatsCollection")]
public class LevelsPVEStatsContainer
{
    [XmlArray("LevelsPVEStatsList")]
    [XmlArrayItem("LevelsPVEStats")]
    public List<LevelsPVEStats> LevelsPVEStatsList = new List<LevelsPVEStats>();

    public static LevelsPVEStatsContainer Load(string path)
    {
        TextAsset xml = Resources.Load<TextAsset>(path);

        XmlSerializer serializer = new XmlSerializer(typeof(LevelsPVEStatsContainer));
        using (StringReader reader = new StringReader(xml.text))
        {
            return serializer.Deserialize(reader) as LevelsPVEStatsContainer;
        }
    }
}

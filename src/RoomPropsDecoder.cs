/*
 * Turns room property strings into display names, mode enum values and scene names. The mode and
 * map helpers parse their argument with int.Parse, which throws on non-numeric text.
 */
using UnityEngine.UI;
using UnityEngine;

public static class RoomPropsDecoder {

	private static string modeNameTemp;

	private static string[] mapNames = new string[]{
		"IslandText", "DesertText", "IcebergText", "MoonText", "LavaText", "BridgeText", "MarsText", "TowerText", "MountainText"
	};
	
	private static string[] mapNamesTranslated = new string[mapNames.Length];
	private static bool mapNamesTranslatedFlag = false;
	
	private static string mapNameTemp;

	private static string sceneName;
	private static int IdInt;

	/// <summary>
	/// Unknown ids, including 5 through 10, fall back to DEATHMATCH.
	/// </summary>
	public static string GetModeName (string modeId) {
		switch (int.Parse(modeId)) {
            case 0:
                return "TEAM DEATHMATCH";
            case 1:
                return "DEATHMATCH";
            case 2:
                return "DEFENCE";
            case 3:
                return "ASSAULT";
            case 4:
                return "ASSAULT PVP";
            case 11:
                return "SURVIVE";
            default:
                return "DEATHMATCH";
        }
    }

	public static PlayerSpawner.GameMode GetModeType (string modeId) {
		int modeInt = int.Parse(modeId);

		// The number is cast straight to the enum, so ids must match its underlying values; an id
		// with no matching member still casts without error.
		return (PlayerSpawner.GameMode) modeInt;
	}

	public static string GetMapName (string mapId) {
		int mapInt = int.Parse(mapId);
		
		mapNameTemp = mapNames[mapInt];

		// All map keys are translated on the first call and cached in a static array that shown
		// code never resets. An id outside 0 to 8 throws on the array lookup.
		if (!mapNamesTranslatedFlag) {
			for (int i = 0; i<mapNames.Length; i++){
				mapNamesTranslated[i] = LocalisationManager.Translate(mapNames[i]);
			}
			mapNamesTranslatedFlag = true;
		}

		mapNameTemp = mapNamesTranslated[mapInt];
		
		return mapNameTemp;
	}

	public static string GetSceneName (string mapId) {
		// This is plain concatenation; for example, "3" gives game_level3.
		return  "game_level" + mapId;
	}
}

/*
 * Keeps the player's crystal and experience totals in PlayerPrefs. Each total is written as
 * MakeString text encrypted with B64X.Encrypt, and read back with B64X.Decrypt and ReadString. The
 * static wrappers send every call to one instance, which is found in the scene or built from the
 * "CrystalsManager" resource. Each change re-reads the stored value, so the PlayerPrefs entry, not
 * the fields, is the value of record. Crystal changes also refresh the on-screen text, show a
 * notification and raise OnChangeCrystalsCount. Experience is capped at
 * ExperienceVisualizer.maxExperience when that is positive, and a higher cloud level replaces
 * local experience.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Assets.Scripts.Common;
using System;

public class CrystalsManager : MonoBehaviour {
    /// <summary>
    /// First part of the crystal cipher key; CheckLegacy uses it alone to read the legacy entry.
    /// </summary>
    public static string ccp = "CRYSTALS_KEY_PLACEHOLDER";
    /// <summary>
    /// First part of the experience cipher key, joined with MenuManager.EndState.
    /// </summary>
    public static string ep = "EXPERIENCE_KEY_PLACEHOLDER";
    private static CrystalsManager _instance;
    public delegate void ChangeCrystalsCountEvent(int count);
    /// <summary>
    /// Handlers receive the amount of the change, not the new total, and are raised only when a
    /// change is applied.
    /// </summary>
    public static event ChangeCrystalsCountEvent OnChangeCrystalsCount;

    private int crystalsCount;
    private int experienceCount;

    private Text crystalsText;
    private NotificationsManager notificationsManager;
    private int maxExp;
    private string tempStr;
    /// <summary>
    /// PlayerPrefs keys for the encrypted crystal and experience strings; ppEKey is the experience
    /// entry.
    /// </summary>
    private string ppCKey = "networkPingStats";
    private string ppEKey = "networkDnsStats";


    /// <summary>
    /// Runs findElements on every enable, so the text reference and the stored entries are set up
    /// again each time.
    /// </summary>
    void OnEnable()
    {
        findElements();
    }

    private void findElements()
    {
        crystalsText = ObjectFinder.CrystalCountText(); // Text

        // Runs before the HasKey checks, so a migrated legacy count is already under ppCKey and is
        // not overwritten with zero.
        CheckLegacy();

        // Seeding zero ensures later reads always find an entry written in the current format.
        if (!PlayerPrefs.HasKey(ppCKey))
        {
            InstanceSetCrystalsCount(0);
        }
        if (!PlayerPrefs.HasKey(ppEKey))
        {
            InstanceSetExperienceCount(0);        
        }

        crystalsCount = InstanceGetCrystalsCount();

        if (crystalsText != null)
        {
            crystalsText.text = crystalsCount.ToString();
        }
    }

    public void InstanceChangeCrystalsCount(int changeCount)
    {
        // Starts from the stored value, so the change applies to what is saved even if the field
        // is stale.
        crystalsCount = InstanceGetCrystalsCount();

        // A change that would go below zero is dropped entirely. With 5 crystals, -8 leaves 5, and
        // no save, notification or event happens.
        if (crystalsCount + changeCount >= 0)
        {
            crystalsCount = crystalsCount + changeCount;
            InstanceSetCrystalsCount(crystalsCount);
            // Gains are shown as "+n"; other amounts are shown as given, so -3 shows "-3".
            if (changeCount > 0)
            {
                NotificationsManager.ShowNotification(NotificationsManager.NotificationType.PlusCrystal, "+" + changeCount.ToString());
            }
            else
            {
                NotificationsManager.ShowNotification(NotificationsManager.NotificationType.MinusCrystal, changeCount.ToString());
            }
            // Handler exceptions are caught and logged, because the count is already saved by this
            // point.
            try
            {
                if (OnChangeCrystalsCount != null) OnChangeCrystalsCount(changeCount);
            }
            catch
            {
                Debug.Log("OnChangeCrystalsCount failed");
            }

        }
        // Refreshed even when the change was rejected, so the text still shows the stored count.
        if (crystalsText != null)
        {
            crystalsText.text = crystalsCount.ToString();
        }
    }


    public int InstanceGetCrystalsCount()
    {
        // The key is ccp plus MenuManager.MidState and must match the one in
        // InstanceSetCrystalsCount for the stored value to be read back.
        tempStr = B64X.Decrypt(PlayerPrefs.GetString(ppCKey), ccp + MenuManager.MidState);

        return ReadString(tempStr);
    }

    public int InstanceGetExperienceCount()
    {
       
        tempStr = B64X.Decrypt(PlayerPrefs.GetString( ppEKey ), ep + MenuManager.EndState);
        return ReadString(tempStr);
    }

    public void InstanceSetCrystalsCount(int _count)
    {
        // Saved immediately, so a crash right after a change keeps the new total.
        tempStr = B64X.Encrypt(MakeString(_count), ccp + MenuManager.MidState);
        PlayerPrefs.SetString(ppCKey, tempStr);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// _localData is passed only to ExperienceVisualizer; the cloud path passes false.
    /// </summary>
    public void InstanceSetExperienceCount(int _count, bool _localData = true)
    {
        // The cap applies only when maxExp is positive. With a max of 500, 620 is stored as 500; a
        // max of 0 means no cap.
        maxExp = ExperienceVisualizer.maxExperience;
        if (maxExp > 0)
        {
            _count = _count > maxExp ? maxExp : _count;
        }

        tempStr = B64X.Encrypt(MakeString(_count), ep + MenuManager.EndState);
        PlayerPrefs.SetString(ppEKey, tempStr );
        PlayerPrefs.Save();
        // Shows the value just saved, also for a direct set, which leaves the experienceCount
        // field as it was.
        ExperienceVisualizer.UpdateExperienceVisualisation( _count, _localData);
    }

    public void InstanceChangeExperienceCount(int changeCount)

    {
        // Zero returns before any read, write or visual update.
        if ( changeCount == 0)
        {
            return;
        }

        maxExp = ExperienceVisualizer.maxExperience;
        experienceCount = InstanceGetExperienceCount();
        // A result below zero is rejected. 10 plus -15 stays 10 and nothing is saved.
        if (experienceCount + changeCount >= 0)
        {
            experienceCount = experienceCount + changeCount;

            if ( maxExp > 0 )
            {
                experienceCount = experienceCount > maxExp ? maxExp : experienceCount;
            }

            InstanceSetExperienceCount(experienceCount);
        }
    }

    /// <summary>
    /// Lazy singleton: it uses the cached instance, then a scene search, and otherwise instantiates
    /// the resource prefab, which must carry this component, and keeps it across scene loads.
    /// </summary>
    public static CrystalsManager instance
    { 
                get
            { 
                if (_instance == null)
                { 
                _instance = (CrystalsManager)FindObjectOfType(typeof(CrystalsManager));  
                    if (_instance == null)
                    { 
                GameObject singleton = (GameObject)Instantiate(Resources.Load("CrystalsManager"));    
                _instance = singleton.GetComponent<CrystalsManager>(); 
                singleton.name = "(singleton) " + typeof(CrystalsManager).ToString();  
                DontDestroyOnLoad(singleton);  
                    }
                } 
            return _instance; }
                }

    /// <summary>
    /// Returns the first run of digits, so "abc:42" gives 42 and text with no digits gives 0. A
    /// minus sign is not matched, and a digit run beyond int range makes int.Parse throw.
    /// </summary>
    private int ReadString(string stringVal)
    {
        Match m = Regex.Match(stringVal, @"(\d+)");
        if (m.Success)
        {
            return int.Parse(m.Groups[1].Value);
            }
        return 0;
    }
    /// <summary>
    /// The prefix contains no digits, so ReadString's first digit run is the count itself.
    /// </summary>
    private string MakeString( int count)
    {
        return "DxtgfQybF:" + count;
    }

    /// <summary>
    /// Moves a count stored under the legacy key, encrypted with ccp alone, into ppCKey. Values
    /// over 1,000,000 become 0, so 1,000,000 is kept and 1,000,001 is reset. Deleting the key makes
    /// this run once.
    /// </summary>
    private void CheckLegacy()
    {
        if ( PlayerPrefs.HasKey("CrystalsCountEncrypted" ) )
        {
            string str = B64X.Decrypt(PlayerPrefs.GetString("CrystalsCountEncrypted"), ccp);
            int stored = ReadString(str);
            stored = stored > 1000000 ? 0 : stored;
            InstanceSetCrystalsCount(stored);
            PlayerPrefs.DeleteKey("CrystalsCountEncrypted");
            PlayerPrefs.Save(); 
        }
    }
    /// <summary>
    /// Only raises progress. A cloud level of 3.5 against a local 4.2 changes nothing, while a
    /// higher one is turned into an experience count by GetExpCount and saved with _localData
    /// false. A parse failure propagates to the caller.
    /// </summary>
    private void InstanceReadCloudData(string _clodData)
    {
        float cloudFloat = 0f;
        try
        {
            cloudFloat = float.Parse(_clodData);
        }
        catch (Exception)
        {
            cloudFloat = 0f;
            throw;
        }
        Debug.Log("PGS loaded level data loadedLevelProp: " + cloudFloat);
        float myLevel = ExperienceVisualizer.GetLevelFloat();
        if (cloudFloat > myLevel)
        {
            int cExp = ExperienceVisualizer.GetExpCount(cloudFloat);
            InstanceSetExperienceCount(cExp, false);
        }
    }

    /// <summary>
    /// Creates the instance if needed, then sets up the text and the stored entries.
    /// </summary>
    public static void Initialise()
    {
        CrystalsManager.instance.findElements();
    }
    public static void changeCrystalsCount(int count)
    {
        CrystalsManager.instance.InstanceChangeCrystalsCount(count);
    }

    public static int GetCrystalsCount()
    {
        return CrystalsManager.instance.InstanceGetCrystalsCount();
    }

    public static void ChangeExperienceCount(int count)
    {
        CrystalsManager.instance.InstanceChangeExperienceCount(count);
    }

    public static void SetExperienceCount(int _count, bool _localData = true)
    {
        CrystalsManager.instance.InstanceSetExperienceCount(_count, _localData);
    }

    public static int GetExperienceCount()
    {
        return CrystalsManager.instance.InstanceGetExperienceCount();
    }

    /// <summary>
    /// Produces the level as text, which ReadCloudData parses back with float.Parse; both use the
    /// current culture's number format.
    /// </summary>
    public static string CreateCloudData()
    {
         return ExperienceVisualizer.GetLevelFloat().ToString() ;
    }

    public static void ReadCloudData( string _data )
    {
        CrystalsManager.instance.InstanceReadCloudData(_data);
    }
}

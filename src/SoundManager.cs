/*
 * Provides a found or created singleton whose shown use is writing a message to the Unity log
 * through testMessage.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    private static SoundManager _instance;

    public static SoundManager Instance {
        get {
            if (_instance == null) {
                _instance = (SoundManager)FindObjectOfType(typeof(SoundManager));

                if (_instance == null) {
                    Debug.Log("try to create");
                    // With no instance in the scene, one is built from the resource prefab named
                    // Test and kept across scene loads.
                    GameObject go = Instantiate(Resources.Load<GameObject>("Test"));
                    _instance = go.GetComponent<SoundManager>();
                    go.name = "(singleton) " + typeof(SoundManager).ToString();

                    DontDestroyOnLoad(go);

                }
            }

            return _instance;
        }
    }

    public static void testMessage(string msg) {
        Instance.LogMessage(msg); //instance creates singleton
    }

    private void LogMessage(string msg) {
        Debug.Log(msg);
    }

}

/*
 * Drives BulletSlow updates from one Update: each registered bullet gets ManagedUpdate once per
 * frame, in registration order.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpdateManager : MonoBehaviour {

    private static UpdateManager _instance;

    public List<BulletSlow> bulletsSlow = new List<BulletSlow>();

    public static UpdateManager instance {
        get {
            if (_instance == null) {
                _instance = (UpdateManager)FindObjectOfType(typeof(UpdateManager));

                if (_instance == null) {
                    GameObject go = Instantiate(Resources.Load<GameObject>("UpdateManager"));
                    _instance = go.GetComponent<UpdateManager>();
                    go.name = "(singleton) " + typeof(UpdateManager).ToString();

                    DontDestroyOnLoad(go);

                }
            }

            return _instance;
        }
    }

    void Update() {
        for (int i = 0; i < bulletsSlow.Count; i++) {
            bulletsSlow[i].ManagedUpdate();
        }
    }

    void InstanceRegister(BulletSlow bulletSlow) {
        bulletsSlow.Add(bulletSlow);
    }

    public void InstanceUnregister(BulletSlow bulletSlow) {
        bulletsSlow.Remove(bulletSlow);
    }

    /// <summary>
    /// Registering creates the manager if needed, while unregistering never does; each Register
    /// call adds an entry, so a bullet registered twice updates twice per frame until it is removed
    /// twice.
    /// </summary>
    public static void Register(BulletSlow bulletSlow) {
        if (_instance != null) {
            _instance.InstanceRegister(bulletSlow);
        }
        else {
            instance.InstanceRegister(bulletSlow);
        }
    }

    public static void Unregister(BulletSlow bulletSlow) {
        if (_instance != null) {
            _instance.InstanceUnregister(bulletSlow);
        }
    }

}

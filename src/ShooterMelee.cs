/*
 * Holds melee timing, animation and sound settings on top of ShooterBullet and switches shootByRPC
 * off when the component starts.
 */
using Photon;
using UnityEngine;

public class ShooterMelee : ShooterBullet {

    [Space(10)]
    public float meleeCooldownTime = 3;

    public float maxActionTime = 1;
    public float hitTime = 0.5f;
    public int animationIndex;
    public GameObject meleeWeaponModel;
    public AudioClip whooshSound;

    private void Start() {
        shootByRPC = false;
    }
}

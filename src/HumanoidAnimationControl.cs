using UnityEngine;

/// <summary>
/// Drives the humanoid's animator: the pose for the weapon it holds.
/// </summary>
public class HumanoidAnimationControl : MonoBehaviour
{
    private Animator animator;
    static readonly int weaponPoseId = Animator.StringToHash("WeaponPose");

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void SetWeaponPose(int poseId)
    {
        if (animator != null)
        {
            animator.SetInteger(weaponPoseId, poseId);
        }
    }
}

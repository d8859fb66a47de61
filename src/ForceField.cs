/*
 * Base class whose damage, recharge and local-control hooks do nothing until a force field variant
 * overrides them.
 */
using UnityEngine;

public class ForceField : MonoBehaviour
{
    public virtual void RecieveDamage(float damage) { }
    public virtual void RechargeForceField() { }
    public virtual void CheckLocalControl() {}
}

/*
 * Base trigger whose subclasses implement Activate, Deactivate and set activated.
 */
using UnityEngine;

public abstract class ActivatableTrigger : MonoBehaviour, IActivatable, IDeactivatable
{
    protected bool activated = false;
    public abstract void Activate();

    public abstract void Deactivate();
}

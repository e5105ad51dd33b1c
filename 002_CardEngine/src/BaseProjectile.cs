/*
 * Base for projectile components: subclasses supply targeting and launch, while this class turns a
 * target object into an aim point and manages a target-reached event. Detaching from the parent is
 * deferred to LateUpdate through a flag.
 */
using EVROLIN;
using UnityEngine;
using UnityEngine.Events;

public abstract class BaseProjectile : MonoBehaviour
{
    public UnityEvent onTargetReached = new UnityEvent();

    private bool requestUnparenting;

    public abstract void SetTarget(GameObject target, bool orientTowardTargetAtSpawn = true);

    public abstract void SetTarget(Vector3 targetPos, bool orientTowardTargetAtSpawn = true);

    public abstract void StartProjectile();

    public Vector3 ComputeTargetPositionFromGao(GameObject gao)
    {
        // Objects with an ICharacter are aimed at through the overridable character point;
        // anything else uses its transform position.
        if (gao.TryGetComponent(out ICharacter c))
            return ComputeTargetPositionFromCharacter(c);

        return gao.transform.position;
    }

    public virtual Vector3 ComputeTargetPositionFromCharacter(ICharacter character)
    {
        // Aims at mid-height, e.g. anchor height 2 gives a point 1 unit above the character's
        // position.
        return character.transform.position + Vector3.up * character.NavigationAnchor.GetHeight() / 2;
    }

    public void AddTargetReachedListener(UnityAction targetReachedCallback) => onTargetReached.AddListener(targetReachedCallback);

    public void RemoveTargetReachedListener(UnityAction targetReachedCallback) => onTargetReached.RemoveListener(targetReachedCallback);

    public virtual void SetEmitterTransform(Transform transform)
    {
        // to override this method in some classes
    }

    public void RequestUnparenting() => requestUnparenting = true;

    private void LateUpdate()
    {
        // The flag is cleared after detaching, so each request unparents once.
        if (requestUnparenting)
        {
            transform.SetParent(null);
            requestUnparenting = false;
        }
    }
}

/*
 * Drives a flammable object through the states kept in FlammableComponentBase. StartFire takes a
 * pooled particle effect, plays it and shrinks the object to zero over fireDuration. Update then
 * stops emission, waits for the particles to die, and returns the object to its pool or disables
 * it. OnEnable records the scale and resets to Idle, and OnDisable returns the effect and restores
 * that scale, so a pooled object can burn again. It also creates the preview counterpart used by
 * preview battles.
 */
using UnityEngine;
using DG.Tweening;

namespace EVROLIN
{
    //-------------------------------------------------------------------------
    public class FlammableComponent : FlammableComponentBase, Battle.IPreviewComponentFactory
    {
        [SerializeField]
        float fireDuration = 3.0f;

        [SerializeField]
        float firePropagationTime = 1.0f;

        [SerializeField]
        GameObject fireEffectPrefab;

        /// <summary>
        /// Captured in OnEnable so OnDisable can undo the shrink tween.
        /// </summary>
        Vector3 originalScale = Vector3.one;

        private float burnTime;
        private ParticleSystem fireFx;
        private Tween scaleTween;

        private IPrefabPools prefabPools;

        public override float FirePropagationTime => firePropagationTime;

        void Awake()
        {
            prefabPools = GameManagers.GetManager<PrefabPools>();
        }

        void OnEnable()
        {
            originalScale = transform.localScale;
            state = State.Idle;
        }

        void OnDisable()
        {
            if (fireFx != null)
            {
                prefabPools.ReturnToPool(fireFx.gameObject);
                fireFx = null;
            }

            scaleTween?.Kill();
            transform.localScale = originalScale;
        }

        /// <summary>
        /// burnTime counts only while burning and is reset in StartFire; with the default 3
        /// seconds, emission stops on the first frame past 3.
        /// </summary>
        void Update()
        {
            if (state == State.Burning)
            {
                burnTime += Time.deltaTime;
                if (burnTime > fireDuration)
                {
                    fireFx.Stop();

                    state = State.WaitForFxEnd;
                }
            }
            else if (state == State.WaitForFxEnd)
            {
                if (!fireFx.IsAlive())
                {
                    state = State.Burned;
                    Debug.Log($"{name} has burned out on {GetComponent<Navigation.NavigationAnchorComponentBase>()?.CurrentCell}");

                    // Objects from a pool go back to it; others are just deactivated, and both
                    // paths run OnDisable cleanup.
                    if (TryGetComponent<PoolablePrefab>(out var poolablePrefab)
                        && poolablePrefab.IsComingFromPool())
                    {
                        poolablePrefab.ReturnToPool();
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a zero-damage fire spread from this object's own cell, with no record of
        /// characters damaged.
        /// </summary>
        private void DebugPropagateFireFromHere()
        {
            if (TryGetComponent<Navigation.NavigationAnchorComponentBase>(out var navigationAnchorComponent))
            {
                GameManagers.GetManager<DamagePropagationManager>().PropagateDamage(new(navigationAnchorComponent.CurrentCell), new DamageContext(0, null, null, DamageType.Fire), null);
            }
        }

        public override bool StartFire()
        {
            if (base.StartFire())
            {
                // An effect kept from an earlier burn is reused instead of taking another from the
                // pool.
                if (fireFx == null)
                {
                    fireFx = prefabPools.GetFromPool(fireEffectPrefab).GetComponent<ParticleSystem>();
                }

                fireFx.transform.SetPositionAndRotation(transform.position, transform.rotation);
                fireFx.Play();
                Debug.Log($"{name} catches fire on {GetComponent<Navigation.NavigationAnchorComponentBase>()?.CurrentCell}");
                burnTime = 0.0f;

                // Scale effect
                scaleTween = transform.DOScale(0.0f, fireDuration);
                return true;
            }
            else
            {
                return false;
            }
        }

        public Battle.IPreviewComponent CreatePreviewComponent(GameObject battlePreviewGao)
        {
            var previewComponent = battlePreviewGao.AddComponent<Battle.PreviewFlammableComponent>();
            previewComponent.Initialize(this);
            return previewComponent;
        }
    }
}

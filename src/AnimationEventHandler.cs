/*
 * Relays Unity animation events to listeners. Each parameterless method raises its matching
 * Action, if one is subscribed, so other scripts react to animation timing without referencing the
 * Animator.
 */
using System;
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    public System.Action onStartMeleeAttack;
    public System.Action onFinishMeleeAttack;    
    public System.Action onFinishReload;
    public System.Action onFarmerDeath;
    public System.Action onDuckStep;
    public System.Action onFarmerStep;
    /// <summary>
    /// Animation events call methods by name, so renaming these breaks the event silently.
    /// </summary>
    void StartMeleeAttack()
    {
        onStartMeleeAttack?.Invoke();
    }
    void FinishMeleeAttack()
    {
        onFinishMeleeAttack?.Invoke();
    }

    void FinishReloading()
    {
        onFinishReload?.Invoke();
    }

    void FarmerDeath()
    {
        onFarmerDeath?.Invoke();
    }

    void DuckStep()
    {
        onDuckStep?.Invoke();
    }

    void FarmerStep()
    {
        onFarmerStep?.Invoke();
    }
}

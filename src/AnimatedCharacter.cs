/*
 * Maps an animation state onto the Animator's walk flag: Walk sets it true and every other state
 * sets it false.
 */
using UnityEngine;
using UnityEngine.Events;

public enum AnimationState
{
    Idle,
    Walk
}

public class AnimationStateEvent : UnityEvent<AnimationState>
{
}

public class AnimatedCharacter : MonoBehaviour
{
    public Animator animator;

    public void OnAnimationStateChange(AnimationState state)
    {
        animator.SetBool("walk", state == AnimationState.Walk);
    }
}

/*
 * Abstract Interactable base exposing its protected Rigidbody through a read-only property.
 */
using UnityEngine;

public abstract class BaseCharacter : Interactable
{
    public Rigidbody Rigidbody { get => rigidbody; }
    protected Rigidbody rigidbody = null;
    protected string name;

}

using UnityEngine;

public abstract class Interactable : MonoBehaviour
{
    /// <summary>
    /// Walks from the other collider's object up through its parents and reports only the nearest
    /// Interactable found; if none is found, nothing is called.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        for (var t = other.transform; t != null; t = t.parent)
        {
            var interactable = t.GetComponent<Interactable>();
            if (interactable != null)
            {
                OnCollidedWith(interactable);
                return;
            }
        }
    }

    public virtual void OnCollidedWith(Interactable interactable)
    {
    }
}

public abstract class Item : Interactable
{
    /// <summary>
    /// Re-declares the hook as abstract, so every item subclass must handle collisions.
    /// </summary>
    public abstract override void OnCollidedWith(Interactable interactable);
}

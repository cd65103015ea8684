using UnityEngine;

/// <summary>
/// A tree that lumberjacks of its handler chop. It falls after a fixed number of chops.
/// </summary>
public class DamageableTree : MonoBehaviour
{
    public ForestryHandler Handler;
    [SerializeField] private int chopsLeft = 5;

    public void Init(ForestryHandler handler)
    {
        Handler = handler;
    }

    public void TakeDamage()
    {
        chopsLeft--;
        if (chopsLeft > 0)
            return;

        Handler.TreeCount--;
        Handler.UpdateTree();

        // A fallen tree is no target any more. ResetGame adds a fresh DamageableTree when it
        // brings the tree back.
        Destroy(this);
        gameObject.SetActive(false);
    }
}

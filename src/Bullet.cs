using UnityEngine;

public class Bullet : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        LumberJackController lumberJack = other.GetComponent<LumberJackController>();
        if (lumberJack == null)
            return;

        lumberJack.TakeDamage();
        Destroy(gameObject);
    }
}

/*
 * Spins its object at 50 degrees per second about z.
 */
using UnityEngine;

public class Typhoon : MonoBehaviour
{
    private void Update()
    {
        transform.Rotate(0f, 0f, -50f * Time.deltaTime);
    }
}

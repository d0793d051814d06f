/*
 * Spins the object about its back axis at ten degrees per second.
 */
using UnityEngine;

public class UILoadingScreenRotator : MonoBehaviour
{
    private void Update()
    {
        transform.Rotate(Vector3.back, Time.deltaTime * 10f);
    }
}

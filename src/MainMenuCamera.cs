/*
 * Jitters the camera around its start position: each frame it eases back toward it, then takes a
 * random offset scaled by frame time.
 */
using UnityEngine;

public class MainMenuCamera : MonoBehaviour
{
    Vector3 position;

    void Start()
    {
        position = transform.position;
    }

    void Update()
    {
        transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime);
        transform.localPosition += Random.insideUnitSphere * 10 * Time.deltaTime;
    }
}

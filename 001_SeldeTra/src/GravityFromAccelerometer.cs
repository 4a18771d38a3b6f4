/*
 * Each physics step, sets world gravity to the device's measured acceleration multiplied by
 * _scale.
 */
using UnityEngine;

public class GravityFromAccelerometer : MonoBehaviour
{
    [SerializeField] private float _scale = 9.81f;

    private void FixedUpdate()
    {
        Physics.gravity = Input.acceleration*_scale;
    }
}

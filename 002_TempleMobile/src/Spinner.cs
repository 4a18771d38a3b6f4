using UnityEngine;

namespace Temple
{
    /// <summary>
    /// Loading indicator: turns clockwise for as long as it lives.
    /// </summary>
    public class Spinner : MonoBehaviour
    {
        [SerializeField] private float _degreesPerSecond = 360f;

        private void Update()
        {
            transform.Rotate(Vector3.forward, -_degreesPerSecond * Time.deltaTime);
        }
    }
}

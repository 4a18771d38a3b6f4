/*
 * Destroys the parent object of any collider tagged "Wobble" that enters this trigger; such a
 * collider must have a parent.
 */
using UnityEngine;

public class WobbleKillTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Wobble")
        {
            Destroy(other.transform.parent.gameObject);
        }
    }
}

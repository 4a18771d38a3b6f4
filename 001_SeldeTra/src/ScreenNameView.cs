/*
 * Component whose Start and Update callbacks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenNameView : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}

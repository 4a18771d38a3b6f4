/*
 * Each frame sets X and Y scale to the curve's value at Time.time; Z stays 1.
 */
using UnityEngine;

public class LocalScaleOscilator : MonoBehaviour
{
    [SerializeField]
    AnimationCurve _scaleCurve;

    void LateUpdate()
    {
        float curveValue = _scaleCurve.Evaluate(Time.time);
        transform.localScale = new Vector3(curveValue, curveValue, 1f);
    }
}

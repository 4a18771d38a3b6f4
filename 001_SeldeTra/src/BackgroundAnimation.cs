/*
 * Scrolls a raw image's texture by moving its UV rect origin each frame in proportion to elapsed
 * time, with separate horizontal and vertical speeds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundAnimation : MonoBehaviour
{
	[SerializeField] private RawImage _background;
	[SerializeField] private float _horizontalSpeed;
	[SerializeField] private float _verticalSpeed;

	// Update is called once per frame
	void Update ()
	{
		var horizontalValue = Time.time * _horizontalSpeed;
		var verticalValue = Time.time * _verticalSpeed;
		
		_background.uvRect = new Rect( horizontalValue, verticalValue, 1f, 1f);
	}
}

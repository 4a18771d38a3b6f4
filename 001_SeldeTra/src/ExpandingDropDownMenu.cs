/*
 * Toggles a dropdown between its starting height and the preferred height of its laid-out content
 * by tweening the height. Clicking the menu or choosing an item both toggle it, and choosing an
 * item also copies that item's text into the current-selection label.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExpandingDropDownMenu : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] private RectTransform _content;
	[SerializeField] private TMP_Text _currentSelected;

	private float _defaultSize;

	private void Start()
	{
		// The collapsed height is read once in Start from the height set on the content.
		_defaultSize = _content.sizeDelta.y;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		TweenMenu();
	}

	public void SetMenuItem(TMP_Text item)
	{
		_currentSelected.text = item.text;
		TweenMenu();
	}

	private void TweenMenu()
	{
		var height = LayoutUtility.GetPreferredHeight(_content);
		// Heights are rounded before comparing, so small float differences still count as
		// expanded. Example: default 60 and preferred 300. A height of 60 goes to 300, and 300
		// goes back to 60. A height caught mid-tween, such as 180, goes to 300.
		var newHeight = Mathf.Round(_content.sizeDelta.y) == Mathf.Round(height) ? _defaultSize : height;
		// Moves the menu to the end of its parent so the expanded list draws above its siblings.
		transform.SetAsLastSibling();
		_content.DOSizeDelta(new Vector2(_content.sizeDelta.x, newHeight), 0.2f, false);
	}
}

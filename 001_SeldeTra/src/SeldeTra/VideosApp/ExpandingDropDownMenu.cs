/*
 * A drop-down whose content height toggles between the height recorded in Start and its preferred
 * layout height. A click toggles it, and selecting an item copies that item's text into the label
 * and toggles again.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SeldeTra.VideosApp {
  public class ExpandingDropDownMenu : MonoBehaviour, IPointerClickHandler
  {
    [SerializeField] private RectTransform _content;
    [SerializeField] private TMP_Text _currentSelected;

    private float _defaultSize;

    private void Start()
    {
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
      float targetHeight = LayoutUtility.GetPreferredHeight(_content);
      // Equal rounded heights mean the menu is open, so it closes to the default height. With a
      // default of 60 and a preferred height of 300, a click goes from 60 to 300 and the next from
      // 300 to 60.
      float deltaHeight = Mathf.Round(_content.sizeDelta.y) == Mathf.Round(targetHeight) ? _defaultSize : targetHeight;
      // Moves the menu to the end of its siblings so the expanded content draws over them.
      transform.SetAsLastSibling();
      _content.DOSizeDelta(new Vector2(_content.sizeDelta.x, deltaHeight), 0.2f);
    }
  }
}

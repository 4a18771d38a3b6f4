/*
 * Offers the rate window until the hasrated PlayerPrefs key is set; the check runs once in Start,
 * so rating only hides the button on a later Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class RateButton : MonoBehaviour {

    [SerializeField]
    RectTransform _ratePageParent;

    [Inject]
    ModalRateWindow.Factory _modalRateWindowFactory;

    void Start()
    {
        if (PlayerPrefs.GetInt("calvavan.hasrated", 0) == 0)
        {
            GetComponent<Button>().onClick.AddListener(OnRateClick);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void OnRateClick()
    {
        _modalRateWindowFactory.Create(_ratePageParent);
    }
}

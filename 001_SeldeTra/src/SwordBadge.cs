using Common.Content;
using Temple;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A sword's level badge: the shield in the sword's colour, its level and the xp towards the next.
/// </summary>
public class SwordBadge : MonoBehaviour
{
    [SerializeField]
    private Image _shieldImage;

    [SerializeField]
    private TMP_Text _levelText;

    [SerializeField]
    private Image _progressImage;

    public void Init(Sword sword, int xp)
    {
        _shieldImage.color = sword.ShieldColor.ParseHtmlColor(_shieldImage.color);
        _levelText.text = Mathf.FloorToInt(XpUtils.SwordLevelFromXp(xp)).ToString();
        _progressImage.fillAmount = XpUtils.SwordProgressFromXp(xp);
    }
}

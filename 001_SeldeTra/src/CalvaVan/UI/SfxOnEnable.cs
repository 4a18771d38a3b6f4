/*
 * Plays the assigned clip through the injected SoundManager each time the component becomes
 * enabled; nothing plays when no clip is set.
 */
using UnityEngine;
using Zenject;

namespace CalvaVan.UI
{
  public class SfxOnEnable : MonoBehaviour
  {
    [Inject]
    private void Construct(SoundManager soundManager)
    {
      _soundManager = soundManager;
    }

    private SoundManager _soundManager;

    [SoundFile( 5f ), SerializeField]
    private AudioClip _clip;

    void OnEnable()
    {
      if(_clip != null)
      {
        _soundManager.PlaySfx(_clip, 1f);
      }
    }
  }
}

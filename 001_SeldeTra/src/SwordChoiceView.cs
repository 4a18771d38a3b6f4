/*
 * Sword vote view: looks up both swords of a VideoSequenceChoice by id in the sword repository and
 * hands each to its own option. Both options share the same choice object for voting.
 */
using Common.Repositories;
using SeldeTra.VideoPlayerApp;
using UnityEngine;
using Zenject;

/// <summary>
/// A sword voting view
/// </summary>
public class SwordChoiceView : MonoBehaviour
{
	[SerializeField] private SwordChoiceOption _optionA;
	[SerializeField] private SwordChoiceOption _optionB;

	private SwordRepository _swordRepository;

	[Inject]
	private void Construct(SwordRepository swordRepository)
	{
		_swordRepository = swordRepository;
	}

	public void SetChoice(VideoSequenceChoice choice)
	{
		var swordA = _swordRepository.GetSwordById(choice.OptionA.SwordId);
		var swordB = _swordRepository.GetSwordById(choice.OptionB.SwordId);
		_optionA.SetChoice(swordA, choice);
		_optionB.SetChoice(swordB, choice);
	}
}

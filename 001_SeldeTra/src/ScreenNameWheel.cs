/*
 * Screen-name picker made of two scroll wheels of name parts fetched from DaltonService, plus a
 * random four-digit number. When both the names and Start are ready, it attaches itself to both
 * wheels, subscribes to their snap events and jumps each wheel to a random entry. Each snap
 * updates one part, draws a new number and writes the name to both text fields. ConfirmScreenName
 * sends the three parts to PlayerController and hides the top bar's screen name when that call
 * completes.
 */
using System;
using System.Collections.Generic;
using Dalton;
using EnhancedUI.EnhancedScroller;
using GalnoRex.Content;
using CalvaVan.Common.User;
using CalvaVan.HomeOverlay;
using TMPro;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class ScreenNameWheel : MonoBehaviour, IEnhancedScrollerDelegate
{
    private PlayerController _playerController;

    [SerializeField]
    private TopBarView _topBarView;

    [SerializeField]
    private TMP_Text _screenName;
    [SerializeField]
    private TMP_Text _previewNameText;

    [SerializeField]
    private EnhancedScroller _leftEnhancedScroller;
    [SerializeField]
    private EnhancedScroller _rightEnhancedScroller;

    [SerializeField]
    private ScreenNameWheelLetter _leftLetterPrefab;
    [SerializeField]
    private ScreenNameWheelLetter _rightLetterPrefab;

    private string _leftPart;
    private string _rightPart;
    private int _randomNumber;

    private List<string> _rightNames;
    private List<string> _leftNames;

    /// <summary>
    /// -1 is the value for no snap recorded yet; each wheel keeps its own value.
    /// </summary>
    private int _lastSnapIndex = -1;
    private int _lastRightSnapIndex = -1;
    /// <summary>
    /// Set once Start has run, so UpdateNames knows whether to run the setup itself.
    /// </summary>
    private bool _started;

    [Inject]
    private void Construct(PlayerController playerController, DaltonService daltonService)
    {
        _playerController = playerController;
        // Start and JumpToRandom index these lists, so Start waits for them and UpdateNames runs it
        // when they arrive later.
        daltonService.GetAllDisplayNames().Done(UpdateNames);
    }

    private void OnDestroy()
    {
        // A name list that arrives after destruction then does not run Start on this object.
        _started = false;
    }

    private void UpdateNames(NamesVO names)
    {
        // First names fill the left wheel and middle names fill the right wheel.
        _leftNames = names.firstNames;
        _rightNames = names.middleNames;
        if (_started)
        {
            Start();
        }
    }

    private void Start()
    {
        _started = true;
        // Start always marks itself started, so if the names are missing it returns and
        // UpdateNames finishes the setup later.
        if (_leftNames == null || _rightNames == null)
        {
            return;
        }

        _leftEnhancedScroller.Delegate = this;
        _rightEnhancedScroller.Delegate = this;

        _leftEnhancedScroller.ReloadData();
        _rightEnhancedScroller.ReloadData();

        _leftEnhancedScroller.scrollerSnapped += SetName;
        _rightEnhancedScroller.scrollerSnapped += SetName;

        JumpToRandom();
    }

    public void JumpToRandom()
    {
        // Range with int bounds excludes the upper bound, so the index stays inside each list.
        int leftRandom = Random.Range(0, GetNumberOfCells(_leftEnhancedScroller));
        int rightRandom = Random.Range(0, GetNumberOfCells(_rightEnhancedScroller));

        _leftPart = _leftNames[leftRandom];
        _rightPart = _rightNames[rightRandom];
        // Gives 0 to 9998, which the "0000" format pads to four digits, for example 42 becomes
        // "0042".
        _randomNumber = Random.Range(0, 9999);

        _leftEnhancedScroller.JumpToDataIndex(leftRandom, 0.5f, 0.5f, true, EnhancedScroller.TweenType.easeOutBack, 1, null);
        _rightEnhancedScroller.JumpToDataIndex(rightRandom, 0.5f, 0.5f, true, EnhancedScroller.TweenType.easeOutBack, 1, null);

        // Both calls pass cell index 0, so the last snap indices are cleared first and neither
        // call is skipped.
        _lastSnapIndex = -1;
        _lastRightSnapIndex = -1;
        SetName(_leftEnhancedScroller, 0, leftRandom);
        SetName(_rightEnhancedScroller, 0, rightRandom);
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {    
        return GetNames(scroller).Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every entry on both wheels gets the same fixed height of 80.
        return 80;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // The left wheel uses the left prefab; any other scroller gets the right prefab.
        ScreenNameWheelLetter letter = scroller == _leftEnhancedScroller ? _leftLetterPrefab : _rightLetterPrefab;
        ScreenNameWheelLetter item = Instantiate(letter);

        item.Text.text = GetNames(scroller)[dataIndex];

        return item;
    }

    public void ConfirmScreenName()
    {
        // The parts go in the order left, right, number, and the number uses the same four-digit
        // form as the preview.
        _playerController.SetDisplayName(new List<string>
        {
            _leftPart,
            _rightPart,
            _randomNumber.ToString("0000") ,
        }).Done(r =>
        {
            _topBarView.HideScreenName(); 
        });
    }

    private void SetName(EnhancedScroller scroller, int snapCellViewIndex, int snapDataIndex)
    {
        // Filters repeated snap events for the same cell, tracked per wheel.
        if (snapCellViewIndex == (scroller == _leftEnhancedScroller ? _lastSnapIndex : _lastRightSnapIndex))
        {
            return;
        }

        // snapDataIndex indexes the name list of the wheel that snapped.
        string name = GetNames(scroller)[snapDataIndex];
        if (scroller == _leftEnhancedScroller)
        {
            _lastSnapIndex = snapCellViewIndex;
            _leftPart = name;
        }
        else
        {
            _lastRightSnapIndex = snapCellViewIndex;
            _rightPart = name;
        }

        // A snap on either wheel draws a new number, so the number in the preview changes even
        // when only one part changes.
        _randomNumber = Random.Range(0, 9999);
        // Example: left "A", right "B" and number 7 produce "A B 0007".
        _screenName.text = $"{_leftPart} {_rightPart} {_randomNumber:0000}";
        _previewNameText.text = _screenName.text;
    }

    private List<string> GetNames(EnhancedScroller scroller)
    {
        // Any scroller other than the left one gets the right-hand names.
        return scroller == _leftEnhancedScroller ? _leftNames : _rightNames;
    }
}

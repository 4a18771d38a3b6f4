/*
 * Runs an ordered array of pages in one page group as a linear wizard. SetStep shows a page with
 * the in tween, or the immediate one, stores the step and raises StepDidActivate. An index outside
 * the array instead sends the injected main view back to its welcome pages. Next and Back move one
 * step from the stored position, so Back from step 0 or Next from the last page leaves the wizard.
 */
using CalvaVan.UI;
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace Common.Login
{
    public class LoginPageGroupSequence : MonoBehaviour
    {
        [SerializeField]
        private PageGroup _pageGroup;
        [SerializeField]
        private Page[] _pages;
        [SerializeField]
        private PageTweenSettings _immediateTween;
        [SerializeField]
        private PageTweenSettings _pageTweenIn;
        [SerializeField]
        private PageTweenSettings _pageTweenOut;

        /// <summary>
        /// Starts with an empty handler, so SetStep can raise it without a null check.
        /// </summary>
        public event Action<int> StepDidActivate = a => { };

        private LoginMainView _mainView;
        private int _currentStep;
        private float _lastTimePressed;

        [Inject]
        private void Construct(LoginMainView mainView)
        {
            _mainView = mainView;
        }

        private void OnEnable()
        {
            Restart(false);
        }

        public void Restart(bool instant = false)
        {
            SetStep(0, instant);
        }

        public void SetStep(int step)
        {
            SetStep(step, false);
        }

        public void SetStep(int step, bool instant)
        {
            if (step >= 0 && step < _pages.Length)
            {
                _pageGroup.SetCurrentPage(_pages[step], instant ? _immediateTween : _pageTweenIn, _pageTweenOut);
                _currentStep = step;
                StepDidActivate(step);
            }
            else
            {
                _mainView.ShowWelcomePages();
            }
        }

        public void Next()
        {
            // Presses within 0.3 seconds of the last accepted one are dropped; for example, a
            // press at Time.time 5.0 after one at 4.8 does nothing. Back has no such guard.
            if (Time.time - _lastTimePressed <= 0.3f)
            {
                return;
            }
            _lastTimePressed = Time.time;
            SetStep(_currentStep + 1);
        }

        public void Back()
        {
            SetStep(_currentStep - 1);
        }
    }
}

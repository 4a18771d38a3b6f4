/*
 * Steps through an inspector-ordered list of pages inside one PageGroup, keeping the current index
 * and raising StepDidActivate whenever SetStep shows a page. Next and Back move the index by one,
 * and any index outside the list returns to the main view's welcome pages instead.
 */
using CalvaVan.SeldeTra.Login;
using CalvaVan.UI;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.Login
{
    public class LoginPageGroupSequence : MonoBehaviour
    {
        /// <summary>
        /// Starts with a no-op handler so SetStep can raise it without a null check.
        /// </summary>
        public event System.Action<int> StepDidActivate = a => { };
        
        [SerializeField] private PageGroup _pageGroup = null;
        [SerializeField] private Page[] _pages = null;
        [SerializeField] private PageTweenSettings _immediateTween = null;
        [SerializeField] private PageTweenSettings _pageTweenIn = null;
        [SerializeField] private PageTweenSettings _pageTweenOut = null;

        LoginMainView _mainView;
        
        int _currentStep;
        float _lastTimePressed;

        [Inject]
        void Construct(LoginMainView mainView)
        {
            _mainView = mainView;
        }
        
        void OnEnable()
        {
            Restart();
        }

        public void Restart(bool instant = false)
        {
            SetStep(0, instant);
        }

        public void SetStep(int step, bool instant = false)
        {
            // Back from step 0 gives -1, and Next from the last page gives _pages.Length; both
            // fall outside the list and go to the welcome pages.
            if (0 <= step && step < _pages.Length)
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
            // Presses within 0.3 s of the last accepted one are dropped: accepted at 5.0 s, a
            // press at 5.2 s is ignored, one at 5.31 s advances.
            if (Time.time - _lastTimePressed > 0.3f)
            {
                _lastTimePressed = Time.time;
                SetStep(_currentStep + 1);
            }
        }

        public void Back()
        {
            SetStep(_currentStep - 1);
        }
    }
}

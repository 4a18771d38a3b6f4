// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller): a recycling list over a ScrollRect. The delegate gives
// the count, the cell sizes and the cell views; only the cells inside the visible size (all when that size is zero)
// are kept active, laid out end to end along the scroll direction; cells that leave are parked for reuse by id.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex);

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType
        {
            immediate,
            easeOutBack
        }

        private enum ScrollDirectionEnum
        {
            Vertical,
            Horizontal
        }

        public ScrollerSnappedDelegate scrollerSnapped;

        [SerializeField] private ScrollDirectionEnum scrollDirection;

        private readonly List<float> _sizes = new List<float>();
        private readonly List<float> _offsets = new List<float>();
        private readonly Dictionary<int, EnhancedScrollerCellView> _activeCells = new Dictionary<int, EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> _recycled = new List<EnhancedScrollerCellView>();
        private float _position;
        private bool _userMoved;
        private Tween _jump;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        private ScrollRect Rect => GetComponent<ScrollRect>();

        private bool Horizontal => scrollDirection == ScrollDirectionEnum.Horizontal;

        private Transform Container
        {
            get
            {
                ScrollRect rect = Rect;
                return rect != null && rect.content != null ? rect.content : transform;
            }
        }

        private float ViewSize
        {
            get
            {
                var rt = transform as RectTransform;
                return rt == null ? 0f : Horizontal ? rt.rect.width : rt.rect.height;
            }
        }

        private float TotalSize => _offsets.Count == 0 ? 0f : _offsets[_offsets.Count - 1] + _sizes[_sizes.Count - 1];

        public void ReloadData()
        {
            foreach (int index in new List<int>(_activeCells.Keys))
            {
                Recycle(index);
            }
            _sizes.Clear();
            _offsets.Clear();
            int count = Delegate == null ? 0 : Delegate.GetNumberOfCells(this);
            float offset = 0f;
            for (int i = 0; i < count; i++)
            {
                float size = Delegate.GetCellViewSize(this, i);
                _sizes.Add(size);
                _offsets.Add(offset);
                offset += size;
            }
            var content = Container as RectTransform;
            if (content != null && content != transform)
            {
                Vector2 size = content.sizeDelta;
                if (Horizontal)
                {
                    size.x = offset;
                }
                else
                {
                    size.y = offset;
                }
                content.sizeDelta = size;
            }
            SetScrollPosition(0f);
        }

        public EnhancedScrollerCellView GetRecycledCellView(string cellIdentifier)
        {
            for (int i = 0; i < _recycled.Count; i++)
            {
                EnhancedScrollerCellView cell = _recycled[i];
                if (cell != null && cell.cellIdentifier == cellIdentifier)
                {
                    _recycled.RemoveAt(i);
                    return cell;
                }
            }
            return null;
        }

        // Scrolls so that the cell's point at cellOffset (0..1) lies at scrollerOffset (0..1) of the visible size.
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null)
        {
            if (dataIndex < 0 || dataIndex >= _sizes.Count)
            {
                return;
            }
            // The useSpacing argument is never read: cells are laid out end to end with no
            // spacing. The real EnhancedScroller has a spacing setting and uses this flag to
            // decide whether that spacing counts in the jump target.
            float target = _offsets[dataIndex] + _sizes[dataIndex] * cellOffset - ViewSize * scrollerOffset;
            target = Math.Clamp(target, 0f, Math.Max(0f, TotalSize - ViewSize));
            if (_jump != null)
            {
                DOTween.Remove(_jump);
                _jump = null;
            }
            if (tweenType == TweenType.immediate || tweenTime <= 0f)
            {
                SetScrollPosition(target);
                jumpComplete?.Invoke();
                return;
            }
            _jump = DOTween.To(() => _position, SetScrollPosition, target, tweenTime)
                .SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    _jump = null;
                    jumpComplete?.Invoke();
                });
        }

        // A scroll made through the ScrollRect updates the visible cells; when it stops, the cell at the centre snaps.
        private void LateUpdate()
        {
            ScrollRect rect = Rect;
            if (rect == null || rect.content == null || _jump != null || _sizes.Count == 0)
            {
                return;
            }
            Vector2 p = rect.content.anchoredPosition;
            float position = Horizontal ? -p.x : p.y;
            if (Math.Abs(position - _position) > 0.01f)
            {
                _position = position;
                _userMoved = true;
                RefreshVisible();
                return;
            }
            if (_userMoved)
            {
                _userMoved = false;
                // A snap runs whenever a listener is set and the content has stopped moving. The
                // real EnhancedScroller snaps only when its snapping option is on and the scroll
                // velocity falls below its snap threshold.
                if (scrollerSnapped != null)
                {
                    float centre = _position + ViewSize * 0.5f;
                    int index = _offsets.FindLastIndex(o => o <= centre);
                    index = Math.Max(0, index);
                    JumpToDataIndex(index, 0.5f, 0.5f);
                    scrollerSnapped(this, index, index);
                }
            }
        }

        private void SetScrollPosition(float position)
        {
            _position = position;
            ScrollRect rect = Rect;
            if (rect != null && rect.content != null)
            {
                Vector2 p = rect.content.anchoredPosition;
                if (Horizontal)
                {
                    p.x = -position;
                }
                else
                {
                    p.y = position;
                }
                rect.content.anchoredPosition = p;
            }
            RefreshVisible();
        }

        private void RefreshVisible()
        {
            if (Delegate == null)
            {
                return;
            }
            float view = ViewSize;
            var visible = new List<int>();
            for (int i = 0; i < _sizes.Count; i++)
            {
                if (view <= 0f || (_offsets[i] + _sizes[i] > _position && _offsets[i] < _position + view))
                {
                    visible.Add(i);
                }
            }
            foreach (int index in new List<int>(_activeCells.Keys))
            {
                if (!visible.Contains(index))
                {
                    Recycle(index);
                }
            }
            foreach (int index in visible)
            {
                if (!_activeCells.ContainsKey(index))
                {
                    Show(index);
                }
            }
        }

        private void Show(int index)
        {
            // The cell index passed is always the data index, because this stub has no looping.
            // The real EnhancedScroller gives a separate cell index when looping is on.
            EnhancedScrollerCellView cell = Delegate.GetCellView(this, index, index);
            if (cell == null)
            {
                return;
            }
            _recycled.Remove(cell);
            cell.transform.SetParent(Container, false);
            cell.gameObject.SetActive(true);
            var rt = cell.transform as RectTransform;
            if (rt != null)
            {
                Vector2 pos = rt.anchoredPosition;
                Vector2 size = rt.sizeDelta;
                if (Horizontal)
                {
                    pos.x = _offsets[index];
                    size.x = _sizes[index];
                }
                else
                {
                    pos.y = -_offsets[index];
                    size.y = _sizes[index];
                }
                rt.anchoredPosition = pos;
                rt.sizeDelta = size;
            }
            _activeCells[index] = cell;
        }

        private void Recycle(int index)
        {
            EnhancedScrollerCellView cell = _activeCells[index];
            _activeCells.Remove(index);
            if (cell == null)
            {
                return;
            }
            cell.gameObject.SetActive(false);
            _recycled.Add(cell);
        }
    }
}

/*
 * Draws the trunk as an upper and a lower quad whose meeting edge follows the slant of each cut,
 * plus a thin slice quad on each cut face. Restart resets the height and lazily creates the four
 * TreeQuad meshes, which persist across restarts. CutTrunk shortens the tree by the cut size,
 * moves the lower top below the cut centre and lifts the upper part above it, leaving a cutSize
 * gap. BounceTrunk then tweens the upper part down to rest on the lower one and shrinks the
 * slices, which Update redraws every frame.
 */
using UnityEngine;
using SeldeTra.BigBroccoliBashApp;
using System.Collections;
using DG.Tweening;

public class LorviVoTrunk : MonoBehaviour {

    [SerializeField] LorviVoMinigameController _controller;

    [SerializeField, Space(15)] ParticleSystem _broccoliSliceFX;

    [SerializeField] Material _trunkMaterial;
    [SerializeField] Material _sliceMaterial;
    [SerializeField] Material _slicePreviewMaterial;
    [SerializeField] Transform _treeTop;
    [SerializeField, Space(15)] float _treeStartHeight = 1000;
    [SerializeField, Space(15)] Vector2 _trunkUVTiling = new Vector2(1, 4.6f);
    [SerializeField] Vector2 _treeOffset;
    [SerializeField] float _sliceHeightMax = 0.5f;

    private float _treeHeight = 30f;
    private float _treeWidth = 1.455f;
    private float _sliceHeight = 0.5f;
    private float _splitOffset = 0;
    private float _lowerTrunkTop = 3f;
    private float _lowerTrunkBot = 1.75f;

    private Vector2[] _lowerStartUVs = null;

    private TreeQuad _upperTrunk;
    private TreeQuad _lowerTrunk;
    private TreeQuad _upperSlice;
    private TreeQuad _lowerSlice;

    public float TreeHeight { get { return _treeHeight; } }
    public float TreeWidth { get { return _treeWidth; } }
    public Vector2 TreeOffset { get { return _treeOffset; } }
    /// <summary>
    /// The upper part is whatever of _treeHeight the lower part does not take: height 30 with lower
    /// top 3 and bottom 1.75 gives 28.75.
    /// </summary>
    public float UpperTrunkHeight { get { return _treeHeight - (_lowerTrunkTop - _lowerTrunkBot); } }
    public float LowerTrunkHeight { get { return _lowerTrunkTop - _lowerTrunkBot; } }

    void Update() {
        UpdateSlice(_upperSlice);
        UpdateSlice(_lowerSlice);
    }

    public void Restart() {
        // Tweens from a previous round are killed first so they cannot move the rebuilt trunk.
        DOTween.Kill("SplitBounce");
        DOTween.Kill("MrFloaty");

        _treeHeight = _treeStartHeight;
        if (_upperTrunk == null) {
            _upperTrunk = new TreeQuad(_trunkMaterial, "UpperTrunk", transform);
        }
        if (_upperSlice == null) {
            _upperSlice = new TreeQuad(_sliceMaterial, "UpperSlice", _upperTrunk.transform, new Vector3(0, 0, -0.5f));
        }
        _upperSlice.transform.gameObject.SetActive(false);
        if (_lowerTrunk == null) {
            _lowerTrunk = new TreeQuad(_trunkMaterial, "LowerTrunk", transform);
        }
        if (_lowerSlice == null) {
            _lowerSlice = new TreeQuad(_sliceMaterial, "LowerSlice", _lowerTrunk.transform, new Vector3(0, 0, -0.5f));
        }
        _lowerSlice.transform.gameObject.SetActive(false);
        // The upper trunk's origin sits at its top and its vertices reach down by
        // UpperTrunkHeight, so its bottom lands on _lowerTrunkTop.
        _upperTrunk.transform.SetLocalPositionY(_lowerTrunkTop + UpperTrunkHeight);
        _treeTop.parent = _upperTrunk.transform;
        _treeTop.SetLocalPositionY(0);
        UpdateUpperTrunk();
        UpdateLowerTrunk();
        _controller.ObjectManager.Restart();
	}

    public void BounceTrunk() {
        DOTween.Kill("SplitBounce");
        DOTween.Kill("ObjectsSplitBounce");
        Sequence seq = DOTween.Sequence().SetId("SplitBounce");
        // The upper part hops 0.25 up over 0.1 s, then bounces over 0.25 s to its rest height
        // directly on the lower part, closing the gap that CutTrunk left.
        seq.Append(_upperTrunk.transform.DOLocalMoveY(_upperTrunk.transform.localPosition.y + 0.25f, 0.1f, false).SetEase(Ease.OutQuad));
        seq.Append(_upperTrunk.transform.DOLocalMoveY(_lowerTrunkTop + UpperTrunkHeight, 0.25f, false).SetEase(Ease.OutBounce));
        _sliceHeight = _sliceHeightMax;
        DOTween.Kill("MrFloaty");
        // Slices start at _sliceHeightMax and thin to zero over 0.2 s after a 0.15 s delay.
        DOTween.To(() => _sliceHeight, x => _sliceHeight = x, 0f, 0.2f).SetId("MrFloaty").SetDelay(0.15f);
    }

    public IEnumerator CutTrunk(Vector2 start, Vector2 end, float cutSize, float angle, float sliceDelay) {
        float center = (start.y + end.y) / 2;
        // Start and end are the left and right edge points, so _splitOffset is half their height
        // difference. Left y 2 and right y 1 give centre 1.5 and offset 0.5, which raises the left
        // corners and lowers the right ones by 0.5 about the centre.
        _splitOffset = center - end.y;
        _treeHeight -= cutSize;
        // Height is clamped at zero.
        if (_treeHeight < 0) {
            _treeHeight = 0;
        }

        _broccoliSliceFX.transform.eulerAngles = new Vector3(0, 0, angle);
        _broccoliSliceFX.transform.position = new Vector3(0, center, 0);
        _broccoliSliceFX.Play();

        // Subtracting transform.position.y turns the world centre into local space, with half the
        // cut size placed below the centre and half above.
        _lowerTrunkTop = center - cutSize / 2 - transform.position.y;
        if (!_lowerSlice.transform.gameObject.activeSelf) {
            _lowerSlice.transform.gameObject.SetActive(true);
        }
        _lowerSlice.transform.SetLocalPositionY(_lowerTrunkTop);
        UpdateLowerTrunk();

        _upperTrunk.transform.SetLocalPositionY(center + UpperTrunkHeight + cutSize / 2 - transform.position.y);
        if (!_upperSlice.transform.gameObject.activeSelf) {
            _upperSlice.transform.gameObject.SetActive(true);
        }
        _upperSlice.transform.SetLocalPositionY(-UpperTrunkHeight);
        UpdateUpperTrunk();
        // Yields once, so the calling coroutine resumes on the next frame.
        yield return true;
    }

    private void UpdateUpperTrunk() {
        // The upper quad is drawn 10 units tall above its bottom edge, however tall the tree is.
        float upperTopOffsetWorld = -UpperTrunkHeight + 10;
        Vector2 topLeftVertex = new Vector2(-_treeWidth, upperTopOffsetWorld) + _treeOffset;
        Vector2 topRightVertex = new Vector2(_treeWidth, upperTopOffsetWorld) + _treeOffset;
        Vector2 botLeftVertex = new Vector2(-_treeWidth, -UpperTrunkHeight + _splitOffset) + _treeOffset;
        Vector2 botRightVertex = new Vector2(_treeWidth, -UpperTrunkHeight - _splitOffset) + _treeOffset;

        Vector2[] triUVs = new Vector2[4];
        // V coordinates are heights divided by the tiling. topY is wrapped with %, which keeps its
        // sign, and botY is shifted by the same span, so the texture stays aligned while the
        // numbers stay small.
        float topY = (upperTopOffsetWorld) / _trunkUVTiling.y;
        float botY = (-UpperTrunkHeight) / _trunkUVTiling.y;
        float diff = topY - botY;
        topY %= 1;
        botY = topY - diff;
        triUVs[0] = new Vector2(0, topY);
        triUVs[1] = new Vector2(1 / _trunkUVTiling.x, topY);
        // Bottom UVs shift by plus or minus _splitOffset over the tiling, matching the slanted
        // vertices so the texture is not sheared.
        triUVs[2] = new Vector2(0, botY + _splitOffset / _trunkUVTiling.y);
        triUVs[3] = new Vector2(1 / _trunkUVTiling.x, botY - _splitOffset / _trunkUVTiling.y);

        _upperTrunk.UpdateQuad(new Vector3[] {
            topLeftVertex,
            topRightVertex,
            botLeftVertex,
            botRightVertex
        },
            triUVs
        );
    }

    private void UpdateLowerTrunk() {
        Vector2 topLeftVertex = new Vector2(-_treeWidth, _lowerTrunkTop + _splitOffset) + _treeOffset;
        Vector2 topRightVertex = new Vector2(_treeWidth, _lowerTrunkTop - _splitOffset) + _treeOffset;
        Vector2 botLeftVertex = new Vector2(-_treeWidth, _lowerTrunkBot) + _treeOffset;
        Vector2 botRightVertex = new Vector2(_treeWidth, _lowerTrunkBot) + _treeOffset;

        Vector2[] triUVs;
        // After the first call the bottom UVs are cached, and later calls write new top UVs into
        // that same array. The texture therefore stays fixed at the base while the top follows the
        // cut.
        if (_lowerStartUVs != null && _lowerStartUVs.Length == 4) {
            triUVs = _lowerStartUVs;
            // Each top V is its bottom V plus that side's height over the tiling, wrapped with %
            // 1.
            triUVs[0] = triUVs[2] + new Vector2(0, ((LowerTrunkHeight + _splitOffset) / _trunkUVTiling.y) % 1);
            triUVs[1] = triUVs[3] + new Vector2(0, ((LowerTrunkHeight - _splitOffset) / _trunkUVTiling.y) % 1);
        } else {
            triUVs = new Vector2[4];
            // The first layout continues the upper trunk's texture downward from its bottom edge.
            triUVs[0] = new Vector2(0, ((-UpperTrunkHeight + _splitOffset) / _trunkUVTiling.y) % 1);
            triUVs[1] = new Vector2(1 / _trunkUVTiling.x, ((-UpperTrunkHeight - _splitOffset) / _trunkUVTiling.y) % 1);
            triUVs[2] = new Vector2(0, (-UpperTrunkHeight - LowerTrunkHeight) / _trunkUVTiling.y % 1);
            triUVs[3] = new Vector2(1 / _trunkUVTiling.x, (-UpperTrunkHeight - LowerTrunkHeight) / _trunkUVTiling.y % 1);
            _lowerStartUVs = triUVs;
        }

        _lowerTrunk.UpdateQuad(new Vector3[] {
            topLeftVertex,
            topRightVertex,
            botLeftVertex,
            botRightVertex
        },
            triUVs
        );
    }

    private void UpdateSlice(TreeQuad slice) {
        // Slices use the cut's slant with _sliceHeight/2 above and below it, and show the full
        // texture.
        Vector2 topLeftVertex = new Vector2(-_treeWidth, _splitOffset + _sliceHeight / 2) + _treeOffset;
        Vector2 topRightVertex = new Vector2(_treeWidth, -_splitOffset + _sliceHeight / 2) + _treeOffset;
        Vector2 botLeftVertex = new Vector2(-_treeWidth, _splitOffset - _sliceHeight / 2) + _treeOffset;
        Vector2 botRightVertex = new Vector2(_treeWidth, -_splitOffset - _sliceHeight / 2) + _treeOffset;

        Vector2[] triUVs = new Vector2[] {
            new Vector2(0, 1),
            new Vector2(1, 1),
            new Vector2(0, 0),
            new Vector2(1, 0)
        };

        slice.UpdateQuad(new Vector3[] {
            topLeftVertex,
            topRightVertex,
            botLeftVertex,
            botRightVertex
        },
            triUVs
        );
    }

    /// <summary>
    /// Owns a generated GameObject with its own mesh, with shadows, light probes and reflection
    /// probes turned off.
    /// </summary>
    [System.Serializable]
    public class TreeQuad {
        [HideInInspector]
        public Transform transform;
        private GameObject _gameObject;
        private MeshFilter _meshFilter;

        public TreeQuad(Material material, string name = "TreeQuad", Transform parent = null, Vector3 offset = new Vector3()) {
            _gameObject = new GameObject(name);
            transform = _gameObject.transform;
            transform.parent = parent;
            transform.localPosition = offset;
            _meshFilter = _gameObject.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = _gameObject.AddComponent<MeshRenderer>();
            meshRenderer.material = material;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.useLightProbes = false;
            meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        }

        public void UpdateQuad(Vector3[] verts, Vector2[] uvs) {
            // Vertices must come as top-left, top-right, bottom-left, bottom-right. Any count
            // other than 4 is logged and leaves the mesh unchanged.
            if (verts.Length != 4 || uvs.Length != 4) {
                Debug.LogError("<color=red>HEY!</color> Not the right amount of verts/UVs for a quad!");
                return;
            }
            // Two triangles, 0-1-2 and 1-3-2, wound clockwise for a viewer looking along +z.
            int[] tris = new int[] {
                0,
                1,
                2,
                1,
                3,
                2
            };
            _meshFilter.mesh.vertices = verts;
            _meshFilter.mesh.uv = uvs;
            _meshFilter.mesh.triangles = tris;
            // Bounds are recalculated because the vertices move on every call.
            _meshFilter.mesh.RecalculateBounds();
        }
    }
}

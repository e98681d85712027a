/*
 * Draws an HP gauge whose fill eases toward the model's current HP. Each frame StateMain_ reads
 * CurrentHp and MaxHp. It sizes the bar by MaxHp relative to the max-level record's Hp, and moves
 * the shown rate down at 0.5 or up at 0.25 per second, snapping once within 0.01. The shown rate
 * becomes the body's x scale. A new target HP is taken only after the previous animation has
 * reached its target.
 */
namespace Giant.Scene.Runner
{
    using TELSALIA.Foundation;
    using TELSALIA.Process;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// HP ゲージを生成して操作します。
    /// </summary>
    public class HpBar : MonoBehaviour
    {
        #region editable params.

        [SerializeField] private TheModel _model         = null;
        [SerializeField] private Image _barBody          = null;
        [SerializeField] private RectTransform _barRootTransform = null;
        [SerializeField] private RectTransform _barBaseTransform = null;
        [SerializeField] private RectTransform _barBodyTransform = null;

        #endregion

        #region private parameters.

        /// <summary>
        /// While this is false, changes to CurrentHp are ignored until the shown value catches up.
        /// </summary>
        private bool _reached               = false;
        private StateStack _state           = new StateStack();
        /// <summary>
        /// Both values start at -1, so on the first frame the rates are already equal and the frame
        /// snaps to reached with an empty bar. The second frame takes the real HP, which then fills
        /// at 0.25 per second.
        /// </summary>
        private float _renderHp             = -1.0f;
        private float _targetHp             = -1.0f;

        #endregion

        #region accessor.

        /// <summary>Model</summary>
        private TheModel Model { get { return _model; } }

        /// <summary>State Manager</summary>
        private StateStack Sm { get { return _state; } }

        #endregion

        #region MonoBehaviour interfaces

        /// <summary>
        /// OnAwake
        /// </summary>
        private void Awake()
        {
            // These fallbacks use this object's RectTransform and the body image's RectTransform
            // when none were assigned.
            if (_barRootTransform == null) { _barRootTransform = this.GetComponent<RectTransform>(); }
            if (_barBodyTransform == null) { _barBodyTransform = _barBody.GetComponent<RectTransform>(); }
            Sm.Push(StateMain_);
        }

        /// <summary>
        /// OnUpdate
        /// </summary>
        private void Update()
        {
            Sm.Update();
        }

        #endregion

        #region state of machine

        private StateStackResult StateMain_()
        {
            var result = StateStackResult.Yield;

            var dt = Director.DeltaTime;

            var currHp = Model.CurrentHp;
            var maxHp = Model.MaxHp;

            // Approximately avoids retargeting on float noise in CurrentHp.
            if (_reached) {
                if (!Mathf.Approximately(_targetHp, currHp)) {
                    _targetHp = currHp;
                    _reached = false;
                }
            }

            var maxLvRecord = Model.GetMaxLvRecord();
            // For example, MaxHp 300 against a record Hp of 600 gives 0.5, which is capped at 1.
            var maxLvRate = Mathf.Clamp01(maxHp / maxLvRecord.Hp);
            // Rates are scaled by maxLvRate into the max-level bar's units, so the speed constants
            // move the same pixel distance at any bar length.
            var currRate = ((_renderHp / maxHp) * maxLvRate);
            var targetRate = ((_targetHp / maxHp) * maxLvRate);
            // For example, with maxLvRate 0.5 this is 54 + 170 + 6 = 230.
            var barSize = 54 + 340.0f * maxLvRate + 6.0f;

            // 値の調整
            if (currRate > targetRate) {
                // The gauge drains twice as fast as it refills, and the clamps stop it from
                // overshooting the target.
                currRate = Mathf.Clamp(currRate - dt * 0.500f, targetRate, 1.0f);
            }
            else if (currRate < targetRate) {
                currRate = Mathf.Clamp(currRate + dt * 0.250f, 0.0f, targetRate);
            }

            // Snapping within 0.01 lands exactly on the target HP and lets the next change be
            // picked up.
            if (Mathf.Abs(currRate - targetRate) < 0.01f) {
                currRate = targetRate;
                _renderHp = _targetHp;
                _reached = true;
            }
            else {
                // This converts the scaled rate back into HP units for the next frame.
                _renderHp = currRate * maxHp / maxLvRate;
            }

            // The fill is clamped to 0..1, which also covers the initial -1.
            var renderRate = _renderHp / maxHp;
            if (_renderHp <= 0) {
                renderRate = 0;
            }
            else if (_renderHp >= maxHp) {
                renderRate = 1;
            }

            // Only the width varies; the height is fixed at 40.
            _barRootTransform.sizeDelta = new Vector2(barSize, 40);
            _barBaseTransform.anchorMax = Vector3.one;
            _barBodyTransform.anchorMax = Vector3.one;
            // Anchors are pinned to the top right, and the fill shows only through the x scale.
            _barBodyTransform.localScale = new Vector3(renderRate, 1, 1);
            return result;
        }


        #endregion
    }
}

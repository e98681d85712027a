/*
 * Reads touch input once per call to Tick, which should run once per frame because every output is
 * cleared at its start. A touch that begins in the bottom-right area raises a one-frame jump flag.
 * Any other new touch becomes the tracked swipe finger, unless one is already tracked. The tracked
 * finger is dropped when its touch ends, is canceled or disappears. While it is held, its path
 * turns into Down, Left, Right or Expiration in PlayerSwipeId.
 */
namespace Giant.Scene.Runner
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using TELSALIA.Foundation;

    /// <summary>
    /// 入力関連
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        /// <summary>
        /// This is a fraction of screen width; for example, 0.01 on a 1080-pixel-wide screen is
        /// 10.8 pixels.
        /// </summary>
        [SerializeField] private float _swipeDistance = 0.01f;

        /// <summary>
        /// A detected direction stays valid for this many seconds after the swipe was last extended
        /// past the threshold.
        /// </summary>
        [SerializeField] private float _swipeDelay = 0.01f;

        /// <summary>スワイプ状態</summary>
        private bool _swipeEnabled;

        /// <summary>スワイプタイマ</summary>
        private float _swipeTimer;

        /// <summary>スワイプ中にダミーとして利用する</summary>
        private Touch _dummyTouch = default(Touch);

        /// <summary>スワイプ操作用のフィンガーID（<0:未タッチ、>=0:フィンガーID）</summary>
        private int _swipeFingerId = -1;

        /// <summary>スワイプ操作用のフィンガータッチ始点</summary>
        private Vector2 _swipeP0 = Vector3.zero;

        /// <summary>スワイプ操作用のフィンガータッチ先点</summary>
        private Vector2 _swipeP1 = Vector3.zero;

        /// <summary>プレイヤーのスワイプID</summary>
        private PlayerSwipeId _playerSwipeId;

        /// <summary>ジャンプ押した</summary>
        private bool _jumpPressed;

        /// <summary>
        /// スワイプ操作中であるか
        /// </summary>
        private bool IsSwipeTouched {
            get {
                return _swipeFingerId >= 0;
            }
        }

        /// <summary>
        /// スワイプ入力が有効であるか
        /// </summary>
        public bool IsSwiping {
            get {
                return _swipeEnabled;
            }
        }

        /// <summary>
        /// プレイヤーのスワイプID
        /// </summary>
        public PlayerSwipeId PlayerSwipeId {
            get {
                return _playerSwipeId;
            }
        }

        /// <summary>
        /// This is true only for the Tick in which a touch began in the jump area.
        /// </summary>
        public bool IsJumpPressed {
            get {
                return _jumpPressed;
            }
        }

        /// <summary>
        /// スワイプ判定処理を行う
        /// </summary>
        public void Tick(float dt)
        {
            // １フレーム前のスワイプ操作結果をクリアする
            _playerSwipeId = PlayerSwipeId.None;
            // Both outputs are cleared each tick, so they act as one-frame events.
            _jumpPressed = false;

            // スワイプ判定
            if (IsSwipeTouched) {
                // スワイプ切断条件を確認。
                // タッチされた指が存在しなくなったら、切断
                bool cut = false;
                // The finger ID is looked up again because touch indices can shift between frames.
                int idx = FingerIdToIndex_(_swipeFingerId);
                if (idx >= 0) {
                    if (TouchPhaseAt_(idx) == TouchPhase.Ended
                        || TouchPhaseAt_(idx) == TouchPhase.Canceled) {
                        cut = true;
                    }
                }
                else {
                    // If the finger is no longer in the touch list, it was lifted between frames.
                    cut = true;
                }

                if (cut) {
                    // スワイプ切断時
                    _swipeEnabled = false;
                    _swipeFingerId = -1;
                }
            }

            // スワイプ領域以外のタッチ操作を検出
            for (int i = 0; i < TouchCount_(); ++i) {
                var fingerId = FingerIdAt_(i);
                if (fingerId == _swipeFingerId) { // スワイプは無視する
                    continue;
                }

                var phase = TouchPhaseAt_(i);

                if (phase == TouchPhase.Began) {
                    var currScreenPos = TouchPositionAt_(i);
                    var scaledScreenPos = currScreenPos;
                    scaledScreenPos.x /= Screen.width;
                    scaledScreenPos.y /= Screen.height;
                  
                    // The jump area is the bottom 25% of the screen height between 60% of the
                    // width and the right edge. For example, on 1080×1920 a touch at (900, 300)
                    // scales to (0.83, 0.16) and counts as a jump.
                    if (scaledScreenPos.y < 0.25f && (scaledScreenPos.x > 0.6f && scaledScreenPos.x < 1.0f)) {
                        _jumpPressed = true;
                       
                    }
                    else {
                        // Only one swipe finger is tracked; other non-jump touches are ignored
                        // while one is held.
                        if (IsSwipeTouched) { // １つまで
                            continue;
                        }

                        // スワイプ
                        _swipeFingerId = fingerId;
                        // A fresh swipe starts disabled with its timer at zero, and both points at
                        // the touch-down position.
                        _swipeEnabled = false;
                        _swipeTimer = 0.0f;
                        _swipeP0 = TouchPositionAt_(i);

                        _swipeP1 = _swipeP0;
                    }
                }
            }

            // This is -1 when no finger is tracked or the tracked one was dropped above, which
            // skips all swipe logic.
            var touchIndex = FingerIdToIndex_(_swipeFingerId);
            if (touchIndex >= 0) {
                // スワイプ
                var curr = _swipeP1;
                var next = TouchPositionAt_(touchIndex);

                // 指定以上離れていたら暫定 p0 の更新
                var d = Vector3.Magnitude(next - curr);
                // This acts only when this frame's movement reaches the threshold, and each path
                // leaves after a single pass.
                while (d >= Screen.width * _swipeDistance) {
                    // P1 から P2 に向かうベクトルと、P0 から P1 に向かうベクトルが正反対の場合には P0 の更新
                    var ip = Vector2.Dot((_swipeP0 - curr).normalized, (curr - next).normalized);
                    if (ip < -0.5f) {
                        _swipeP0 = next;
                        _swipeP1 = next;
                        break;
                    }

                    // Touch Y grows upward, so below -0.6 means this frame's movement lies within
                    // about 53° of straight down.
                    ip = Vector3.Dot((curr - next).normalized, Vector3.down);

                    // < の値を調整することで、判定タイミングを変えることができます。
                    if (ip < -0.6f) {
                        _swipeP0 = next;
                        _swipeP1 = next;
                        _swipeEnabled = false;
                        _playerSwipeId = PlayerSwipeId.Down;
                       

                        break;
                    }

                    break;
                }

                // P1 follows the finger every frame, whether or not the threshold was reached.
                _swipeP1 = next;

                // 感知距離以上ならスワイプ有効状態にする
                d = Vector3.Magnitude(_swipeP1 - _swipeP0);
                // This measures distance from the origin P0, so every frame the finger stays far
                // enough re-enables the swipe and refreshes the timer.
                if (d >= Screen.width * _swipeDistance) {
                    _swipeEnabled = true;
                    _swipeTimer = _swipeDelay;
                }

                // スワイプ方向を判定する
                if (_swipeEnabled) {
                    // P1 right of P0 gives Right and left of it gives Left; equal X leaves the
                    // result at None.
                    var dx = _swipeP0.x - _swipeP1.x;
                    if (dx < 0.0f) {
                        _playerSwipeId = PlayerSwipeId.Right;
                    }
                    else if (dx > 0.0f) {
                        _playerSwipeId = PlayerSwipeId.Left;
                    }
                }

                // スワイプ方向の有効期限がなければ、無効とする
                if (_swipeTimer <= Mathf.Epsilon) {
                    _playerSwipeId = PlayerSwipeId.Expiration;
                }

                // The timer is decremented after the checks and kept within 0.._swipeDelay.
                _swipeTimer = Mathf.Clamp(_swipeTimer - dt, 0.0f, _swipeDelay);
            }
        }

        /// <summary>タッチ数</summary>
        private int TouchCount_()
        {
            return Input.touchCount;
        }

        /// <summary>指定インデックスのタッチ情報</summary>
        private Touch TouchAt_(int index)
        {
            return Input.GetTouch(index);
        }

        /// <summary>指定インデックスのフィンガーID</summary>
        private int FingerIdAt_(int index)
        {
            return TouchAt_(index).fingerId;
        }

        /// <summary>指定インデックスのタッチフェイズ</summary>
        private TouchPhase TouchPhaseAt_(int index)
        {
            return TouchAt_(index).phase;
        }

        /// <summary>指定インデックスのタッチスクリーン座標</summary>
        private Vector2 TouchPositionAt_(int index)
        {
            return TouchAt_(index).position;
        }

        /// <summary>指定フィンガーIDがどのインデックスで存在しているかを検索する</summary>
        private int FingerIdToIndex_(int fingerId)
        {
            // This is a linear search that returns -1 when the ID is absent, including the
            // untracked value -1.
            for (int i = 0; i < Input.touchCount; ++i) {
                if (Input.GetTouch(i).fingerId == fingerId) {
                    return i;
                }
            }

            return -1;
        }
    }
}

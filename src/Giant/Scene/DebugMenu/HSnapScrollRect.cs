/*
 * Extends ScrollRect to page horizontally between fixed-width pages. Update runs a three-state
 * machine: Idle watches for drags, off-grid positions and page requests; Drag waits for release;
 * Snap eases the content x from X0 to X1 over SnapSeconds. The drag callbacks feed the shared
 * Dragging flag that all three states read. The buttons and ApplyPageChange set RequestPage, which
 * Idle then animates to. Page n sits at anchored x = -n * page width.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Giant.Scene.DebugMenu {
/**
 * スナップ機能付き横スクロール。
 */
public class HSnapScrollRect : ScrollRect {

	#region private enumar

	/// <summary>
	/// Update dispatches on this value; transitions are Idle to Drag or Snap, Drag to Snap, and
	/// Snap to Drag or Idle.
	/// </summary>
	enum State {
		None = 0,
		Idle = 1,
		Drag = 2,
		Snap = 3,
	}

	#endregion
	#region private fields

	/// <summary>
	/// Only the x component is read by the paging math; with the default 1136, page 2 sits at x =
	/// -2272.
	/// </summary>
	[SerializeField]	Vector2 _pageSize = new Vector2(1136, 640);
	[SerializeField]	int _pageCount = 3;
	/// <summary>
	/// Horizontal scroll velocity below which a released drag hands over to the snap tween.
	/// </summary>
	[SerializeField]	float _snapInertia = 800.0f;
	[SerializeField]	float _snapSeconds = 0.1f;

	State _currentState = State.Idle;
	int _currentPage;
	int _requestPage;
	bool _isDragBegan;

	#endregion
	#region property

	bool Dragging { get; set; }
	float DragPosition { get; set; }

	/// <summary>
	/// X0 and X1 are the tween's start and end x, and T is its progress from 0 to 1.
	/// </summary>
	float X0 { get; set; }
	float X1 { get; set; }
	float T { get; set; }

	Vector2 PageSize { get { return _pageSize; } }
	int PageCount { get { return _pageCount; } }
	Vector2 ContentSize { get {
			var v = PageSize;
			v.x *= PageCount;
			return v;
		}
	}
	float SnapInertia { get { return _snapInertia; } }
	float SnapSeconds { get { return _snapSeconds; } }

	State CurrentState { get { return _currentState; } set { _currentState = value; } }
	int CurrentPage { get { return _currentPage; } set { _currentPage = value; } }
	int RequestPage { get { return _requestPage; } set { _requestPage = value; } }

	float CurrentPosition { get {
			return content.anchoredPosition.x;
		}
	}
	/// <summary>
	/// True only when the content is at rest on an exact multiple of the page width; Idle starts a
	/// snap whenever this is false.
	/// </summary>
	bool Snapping { get {
			bool b1 = (Mathf.Abs(velocity.x) < Mathf.Epsilon);
			bool b2 = (Mathf.Approximately(CurrentPosition % PageSize.x, 0));
			return (b1 && b2);
		}
	}

	/**
	 * スナップ目標値。
	 */
	float SnapPosition { get {
			// Rounds the distance to the nearest page and negates it: x = -1800 gives 1800/1136 ≈
			// 1.58, then 2, then -2272, while x = +300 (pulled past the left edge) gives 0.
			var a = Mathf.Abs(CurrentPosition);
			var b = PageSize.x;
			var n = Mathf.RoundToInt(a / b);
			return n * b * -1;
		}
	}

	#endregion
	#region public methods

	public void ApplyPageChange(int value)
	{
        // Requests made during Drag or Snap are dropped; Idle acts on this on a later Update when
        // it differs from CurrentPage.
        if (CurrentState == State.Idle) RequestPage = value;
	}

	#endregion
	#region private methods

	int PositionToPage_(float x)
	{
		return Mathf.RoundToInt(Mathf.Abs(x) / PageSize.x);
	}

	float PageToPosition_(int page)
	{
		return page * PageSize.x * -1;
	}

	#endregion
	#region private refresh methods

	void StateChange_(State value)
	{
		CurrentState = value;
	}

	/**
	 * 値遷移を使うステートへ移行。
	 */
	void StateChangeToSnap_(float x0, float x1)
	{
		X0 = x0;
		X1 = x1;
		T = 0;
		StateChange_(State.Snap);
	}

	/**
	 * 待機ステート
	 */
	void StateIdle_()
	{
		// Drag is checked first, then off-grid correction, so a page request is served only from a
		// resting, aligned position.
		if (Dragging) {
			// ドラッグ検出
			StateChange_(State.Drag);
			return;
		}
		if (Snapping == false) {
			// スナップ検出
			StopMovement();
			StateChangeToSnap_(CurrentPosition, SnapPosition);
			return;
		}
		if (CurrentPage != RequestPage) {
			// アプリケーション要求ページ変更と検出
			CurrentPage = RequestPage;
			StateChangeToSnap_(CurrentPosition, PageToPosition_(RequestPage));
		}
	}

	/**
	 * ドラッグステート
	 */
	void StateDrag_()
	{
		var xMarginMin = 0.1f;
		var xMarginMax = 0.1f;
		var dx = velocity.x;
		// Positive velocity moves content toward page 0; at either edge dx is forced to 0 so the
		// snap starts as soon as the finger lifts. For example, with 3 pages the right edge is 2 *
		// 1136 - 0.1 = 2271.9.
		if (dx > 0) {
			// ドラッグが左(右寄りの座標)に動いている操作
			if (Mathf.Abs(CurrentPosition) < xMarginMin) {
				// 左端到達後はドラッグ抑制
				dx = 0;
			}
		} else if (dx < 0) {
			// ドラッグが右(左寄りの座標)に動いている操作
			if (Mathf.Abs(CurrentPosition) >= ((PageCount-1) * PageSize.x - xMarginMax)) {
				// 右端到達後はドラッグ抑制
				dx = 0;
			}
		}
		// While the finger is down the state stays Drag at any speed.
		if (Dragging == false && Mathf.Abs(dx) < SnapInertia) {
			// ドラッグの慣性がスナップする値まで減衰した
			StopMovement();
			StateChangeToSnap_(CurrentPosition, SnapPosition);
		}
	}

	/**
	 * スナップ移行ステート
	 */
	void StateSnap_()
	{
		// Grabbing the content mid-tween hands control back to Drag.
		if (Dragging) {
			StateChange_(State.Drag);
			return;
		}
		// Called every frame so velocity picked up by ScrollRect cannot fight the Lerp.
		StopMovement();
		// At 0.1 s and 60 fps, T reaches 1 after 6 frames.
		T = Mathf.Clamp01(T + Time.deltaTime / SnapSeconds);
		var v2 = content.anchoredPosition;
		v2.x = Mathf.Lerp(X0, X1, T);
		SetContentAnchoredPosition(v2);
		if (T >= 1) {
			// RequestPage is synced so Idle does not treat the finished snap as a pending change.
			CurrentPage = PositionToPage_(X1);
			RequestPage = CurrentPage;
			StateChange_(State.Idle);
		}
	}

	#endregion
	#region MonoBehaviour methods

	void Update()
	{
		if (CurrentState == State.Idle) {
			StateIdle_();
			return;
		}
		if (CurrentState == State.Drag) {
			StateDrag_();
			return;
		}
		if (CurrentState == State.Snap) {
			StateSnap_();
			return;
		}
	}

	#endregion
	#region Ui callbacks

	/**
	 * ドラッグコールバック。
	 */
	public override void OnInitializePotentialDrag(PointerEventData e)
	{
		base.OnInitializePotentialDrag(e);
		// The position at pointer-down is the reference for the 1-unit drag threshold in OnDrag.
		DragPosition = CurrentPosition;
	}
	/**
	 * ドラッグコールバック。
	 */
	public override void OnBeginDrag(PointerEventData e)
	{
		base.OnBeginDrag(e);
		_isDragBegan = true;
	}
	/**
	 * ドラッグコールバック。
	 */
	public override void OnDrag(PointerEventData e)
	{
		base.OnDrag(e);
		if (Dragging == false) {
			// A tap that moves the content less than 1 unit never enters Drag.
			if (e.dragging && Mathf.Abs(CurrentPosition - DragPosition) >= 1) {
				Dragging = true;
			}
		}
	}
	/**
	 * ドラッグコールバック。
	 */
	public override void OnEndDrag(PointerEventData e)
	{
		base.OnEndDrag(e);
		Dragging = false;
		_isDragBegan = false;
	}

	public void OnNextButtonClicked()
	{
		// Toggles between pages 0 and 1; from page 2 it goes to 0.
		ApplyPageChange(CurrentPage == 0 ? 1 : 0);
	}

	public void OnPage00ButtonClicked()
	{
		if (CurrentPage != 0) ApplyPageChange(0);
	}

	public void OnPage01ButtonClicked()
	{
		if (CurrentPage != 1) ApplyPageChange(1);
	}

	public void OnPage02ButtonClicked()
	{
		if (CurrentPage != 2) ApplyPageChange(2);
	}
	#endregion
}

} // namespace Giant.Scene.DebugMenu {

/*
 * Shows the save data's coin, distance and destruction counters every frame and runs a StateStack.
 * The idle state waits until SetNextScene marks the button id as Transition. It then asks
 * TransitionController to load the stored scene over 0.5 and swaps to a state that only yields.
 * SetButtonId keeps the highest id seen until ResetButtonId clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using TELSALIA.Foundation;
using TELSALIA.Utility;
using TELSALIA.Process;
using TELSALIA.UI;
using TELSALIA.Media;
using Giant.DataModel;
using Giant.MasterData;
using Giant.Enum;
using Giant.Common;

namespace Giant.Scene.DebugMenu {
/**
 * デバッグメニューシーン。
 */
public class SceneDebugMenu : MonoBehaviour {

	[SerializeField]	Toggle _toggleDebug;
	[SerializeField]	Text _labelCoins;
	[SerializeField]	Text _labelTotalDistance;
	[SerializeField]	Text _labelDestructionInGame;
	[SerializeField]	Text _labelTotalDestruction;

	DebugMenuButtonId _buttonId;
	StateStack _state = new StateStack();
	string _nextScene = string.Empty;

	public SaveDataManager SaveDataManager { get { return GameData.SaveDataManager; } }
	StateStack State { get { return _state; } }
	DebugMenuButtonId ButtonId { get { return _buttonId; } }

	#region MonoBehaviour methods
	/**
	 * 初期化。
	 */
	void Start()
	{
		// The toggle is set from GameData.DebugEnabled; nothing here writes it back.
		_toggleDebug.isOn = GameData.DebugEnabled;
		State.Push(StateIdle_);
	}
	/**
	 * 更新。
	 */
	void Update()
	{
		// Debug.
		var sd = GameData.SaveData;
		// N0 adds digit group separators, for example 12345 becomes "12,345" in a comma-grouping
		// culture.
		_labelCoins.text = "コイン\u3000 " + sd.Coins.ToString("N0");
		_labelTotalDistance.text = "累計距離 " + sd.TotalDistance.ToString("N0");
		_labelDestructionInGame.text = "小計破壊 " + sd.DestructionInGame.ToString("N0");
		_labelTotalDestruction.text = "累計破壊 " + sd.TotalDestruction.ToString("N0");
		// State.
		_state.Update();
	}
	#endregion


	#region public fields/methods


	public void SetButtonId(DebugMenuButtonId value)
	{
		// Keeps the highest enum value seen, so a lower id cannot replace a higher one until
		// ResetButtonId.
		if (value > _buttonId) _buttonId = value;
	}
	public void ResetButtonId()
	{
		_buttonId = DebugMenuButtonId.None;
	}
	public void SetNextScene(string value)
	{
		// Sets Transition directly, bypassing the highest-value rule.
		_buttonId = DebugMenuButtonId.Transition;
		_nextScene = value;
	}
	#endregion
	#region private methods
	#endregion


	#region private refresh methods

	StateStackResult StateIdle_()
	{
		var result = StateStackResult.Yield;
		if (State.Phase == 0 && ButtonId == DebugMenuButtonId.Transition) {
			TransitionController.Instance.LoadScene(_nextScene, 0.5f);
			// After the swap the idle state no longer runs, so the load is requested once.
			State.Swap(StateTransition_);
		}
		return result;
	}

	/**
	 * Dummy.
	 */
	StateStackResult StateTransition_()
	{
		// Yields forever, keeping the stack occupied so no further load is issued.
		var result = StateStackResult.Yield;
		return result;
	}

	#endregion
}

} // namespace Giant.Scene.DebugMenu {

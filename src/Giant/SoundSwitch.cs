/*
 * Polls GameData.SoundEnabled every frame, and on each change swaps the button image and passes
 * the new state on to the music and sound managers. The button only flips the setting.
 */
using UnityEngine;
using UnityEngine.UI;
using TELSALIA.Foundation;
using TELSALIA.Media;
using Giant.DataModel;

namespace Giant
{
/// <summary>
/// サウンドスイッチ
/// </summary>
public class SoundSwitch : MonoBehaviour
{
	[SerializeField]
	private Button _button = null;

	[SerializeField]
	private Image _image;
	[SerializeField]
	private Sprite _imageEnabled;
	[SerializeField]
	private Sprite _imageDisabled;

	private bool _lastState = true;

	private void Awake()
	{
		// Starting from the opposite of the current setting makes the first Update apply the image
		// and the manager state.
		_lastState = !GameData.SoundEnabled;
	}

	private void Update()
	{
		bool state = GameData.SoundEnabled;
		if ( state != _lastState )
		{
			// 音をOn・Offのイメージに順次入れ替える
			if ( state )
			{
				_image.sprite = _imageEnabled;
			}
			else
			{
				_image.sprite = _imageDisabled;
			}
			
			// 音を鳴らすものをOn・Offに順次入れ替える
			MusicManager.Instance.Pause( _lastState );
			SoundManager.Instance.Pause( _lastState );
			
			// 記録
			_lastState = state;
		}
	}

	public void OnButtonClicked()
	{
		GameData.SoundEnabled = !GameData.SoundEnabled;
	}

}

} // namespace Giant

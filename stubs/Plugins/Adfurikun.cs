// Stands in for the Adfurikun ad plug-in (movie reward and interstitial ads): plays nothing, reports as the service would.
using System.Collections;
using UnityEngine;

public class AdfurikunMovieRewardUtility : MonoBehaviour
{
	public enum ADF_MovieStatus
	{
		PrepareSuccess,
		StartPlaying,
		FinishedPlaying,
		FailedPlaying,
		AdClose,
	}

	// A full-screen ad pauses the game on a device: here the movie is over within a third of a second.
	const int PlayingFrames = 10;

	GameObject _srcObject;
	bool _initialized;
	int _step;
	int _frames;

	public void setMovieRewardSrcObject(GameObject obj)
	{
		_srcObject = obj;
	}

	public void initializeMovieReward()
	{
		_initialized = true;
	}

	public bool isPreparedMovieReward()
	{
		return _initialized && _step == 0;
	}

	public void playMovieReward()
	{
		Debug.Log("Adfurikun: movie reward ad shown");
		_step = 1;
		_frames = 0;
		Report(ADF_MovieStatus.StartPlaying);
	}

	void Update()
	{
		if (_step == 0) return;
		_frames++;
		if (_step == 1 && _frames >= PlayingFrames) {
			_step = 2;
			Report(ADF_MovieStatus.FinishedPlaying);
		} else if (_step == 2) {
			_step = 0;
			Debug.Log("Adfurikun: movie reward ad closed");
			Report(ADF_MovieStatus.AdClose);
		}
	}

	void Report(ADF_MovieStatus status)
	{
		if (_srcObject == null) return;
		_srcObject.SendMessage("MovieRewardCallback", new ArrayList { (int)status, "StandIn", "" });
	}
}

public class AdfurikunUtility : MonoBehaviour
{
	const int OpenFrames = 15;

	int _frames;

	public bool HasIntersAdOpened { get; private set; }
	public bool HasIntersAdClosed { get; private set; }

	public void showIntersAd(GameObject obj, int index)
	{
		Debug.Log("Adfurikun: interstitial ad " + index + " shown");
		HasIntersAdOpened = true;
		HasIntersAdClosed = false;
		_frames = 0;
	}

	void Update()
	{
		if (!HasIntersAdOpened || HasIntersAdClosed) return;
		if (++_frames >= OpenFrames) {
			HasIntersAdClosed = true;
			Debug.Log("Adfurikun: interstitial ad closed");
		}
	}
}

using UnityEngine;

namespace TELSALIA.Process
{
	// The screen effect that TransitionController drives while a scene changes.
	public interface ITransition
	{
		void SetColor( Color color );
		void SetRatio( float ratio );
		void UpdateMaterial();
	}

	public enum TransitionTiming
	{
		BeforeLoad,
		AfterLoad,
	}
}

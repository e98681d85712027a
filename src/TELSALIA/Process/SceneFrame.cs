/*
 * Scene frame that wraps each base Tick between its model's OnEnterFrame and OnLeaveFrame calls.
 * Model must be set before the Director ticks the frame.
 */
using UnityEngine;
using TELSALIA.Foundation;


namespace TELSALIA.Process
{
	public class SceneFrame< TModel > : SceneFrameBase where TModel : SceneModel
	{
		[SerializeField]
		private TModel _model;
		public TModel Model
		{
			get { return _model; }
			protected set { _model = value; }
		}
		
		public override void Tick()
		{
			Model.OnEnterFrame();
			base.Tick();
			Model.OnLeaveFrame();
		}
	}
}

/*
 * Component that holds an inspector-assigned scene model of type TModel, which other code can read
 * or replace.
 */
using UnityEngine;
using TELSALIA.Foundation;


namespace TELSALIA.Process
{
	public class SceneEvent< TModel > : MonoBehaviour where TModel : SceneModel
	{
		[SerializeField]
		private TModel _model;
		public TModel Model
		{
			get { return _model; }
			set { _model = value; }
		}
	}
}

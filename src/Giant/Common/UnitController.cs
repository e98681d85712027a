/*
 * Wraps one selectable unit model. AttachBody instantiates a body prefab under this object and
 * picks up its GiantBody and Animator; Play, SetMaterial and ResetRotation then act on that body.
 */
using UnityEngine;
using TELSALIA.Process;
using TELSALIA.Utility;

namespace Giant.Common
{
	public class UnitController : MonoBehaviour
	{
		[SerializeField] int _id;
		[SerializeField] GiantBody _body;
		[SerializeField] Animator _animator;
		
		Vector3 _baseRotation = Vector3.zero;
		int _toneFlag = -1;

		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}
		
		public GiantBody Body
		{
			get { return _body; }
		}

		public void Start()
		{
			// When ScenePlayerSelect creates the unit, it sets the body's facing before Start
			// runs, so this captures the per-slot rotation that ResetRotation restores.
			_baseRotation = Body.transform.localEulerAngles;
		}

		public GameObject AttachBody(GameObject prefab)
		{
			var body = Instantiate(prefab);
			_body = body.GetComponent<GiantBody>();
			_animator = body.GetComponent<Animator>();
			// Forgetting the last tone makes the next SetMaterial call apply to the new body even
			// when the flag is the same.
			_toneFlag = -1;
			if (_body == null)
			{
				// Bodies without a GiantBody get one added so that SetMaterial has a target; no
				// Animator is added, so Play needs one on the prefab.
				_body = body.AddComponent<GiantBody>();
			}
			
			body.name = prefab.name;
			body.transform.parent = transform;
			body.transform.localPosition = Vector3.zero;
			body.transform.localEulerAngles = Vector3.zero;
			body.transform.localScale = Vector3.one;
			
			GameHelper.SetLayerToAllGameObjects(body, this.gameObject.layer);
			
			return body;
		}

		// トリガー名を指定してアニメーション開始
		public void Play(string trigger)
		{
			_animator.SetTrigger(trigger);
		}

		// モノクロトーンの適用 (未取得キャラクター用)
		public void SetMaterial(int toneFlag)
		{
			// Skips repeated calls, which ScenePlayerSelect makes every frame.
			if (_toneFlag == toneFlag)
			{
				return;
			}
			_toneFlag = toneFlag;
			_body.SetMaterial(toneFlag);
		}

		public void ResetRotation()
		{
			Body.transform.localEulerAngles = _baseRotation;
		}
	}
}

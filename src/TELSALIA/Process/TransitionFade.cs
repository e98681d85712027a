/*
 * A UI graphic that serves as the screen transition. It swaps between materials indexed by Mode
 * and feeds them a colour, a mask texture and a 0–1 ratio. UpdateMaterial applies any pending mode
 * change first and then pushes the shader values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TELSALIA.Foundation;

namespace TELSALIA.Process
{
	public class TransitionFade : Graphic, ITransition
	{
		#region enumerators
		public enum Mode : int
		{
			Invalid = -1,
			Alpha,
			CutOut,
		}
		#endregion

		#region Fields
		[SerializeField,Header("--- TransitionFade"),Space(10)]
		Mode		_requestMode;

		[SerializeField,Range(0.0f, 1.0f)]
		float		_ratio;

		[SerializeField]
		Texture		_overlayTexture;

		[SerializeField]
		Material[]	_materials;

		Mode		_currentMode = Mode.Invalid;
		#endregion

		#region Public functions
		public void SetColor( Color value )
		{
			color = value;
		}

		public void SetRatio( float value )
		{
			_ratio = value;
		}

		public void SetTexture( Texture value )
		{
			_overlayTexture = value;
		}

		public void UpdateMaterial()
		{
			// Requesting Invalid reverts the request to the current mode. Otherwise Alpha takes
			// _materials[0] and CutOut takes _materials[1].
			if( _currentMode != _requestMode )
			{
				if( _requestMode == Mode.Invalid )
				{
					_requestMode = _currentMode;
				}
				else
				{
					// Changes material
					material = _materials[(int)_requestMode];
				}

				// Keep current mode
				_currentMode = _requestMode;
			}

			// A ratio of 0 disables the graphic, so a fully cleared screen draws nothing and no
			// values are pushed.
			enabled = (_ratio > 0.0f);
			if( enabled )
			{
				material.SetColor( "_Color", color );
				material.SetTexture( "_MaskTex", _overlayTexture );
				material.SetFloat( "_Ratio", _ratio );
			}
		}

		public void SetMode( Mode value )
		{
			_requestMode = value;
		}

		public void SetOverlayTexture( Texture value )
		{
			_overlayTexture = value;
		}
		#endregion
	} // end of class
} // end of namespace

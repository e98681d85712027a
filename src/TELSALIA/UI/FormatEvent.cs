using System;
using UnityEngine;
using UnityEngine.Events;

namespace TELSALIA.UI
{
	/// <summary>
	/// Serializable event that receives the UGuiNumber whose buffer needs formatting.
	/// </summary>
	[Serializable] public class FormatEvent : UnityEvent<UGuiNumber> {}
} // end of namespace

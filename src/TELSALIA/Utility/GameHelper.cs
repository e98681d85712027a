/*
 * Resolves named render layers to layer numbers and bit masks, caching each lookup in a static
 * field that starts at -1. It also applies a tag or layer to a GameObject and all of its
 * descendants. The bulk setters first gather the whole hierarchy depth-first through
 * CollectGameObjects and then write to every entry. The scaffold mask combines the Landform and
 * Platform layers for checks such as IsScaffoldLayer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TELSALIA.Utility
{
	public class GameHelper
	{
		static readonly int _defaultLayer;
		
		public static int DefaultLayer { get { return _defaultLayer; } }
		/// <summary>
		/// A mask is one bit at the layer's position; for example, layer 8 gives 256.
		/// </summary>
		public static int DefaultLayerMask { get { return 1 << DefaultLayer; } }

		//------------------------------------------------

		static int _uiLayer = -1;

		public static int UILayer
		{
			get {
				// NameToLayer returns -1 for a name that is not defined in the project, so the
				// cache then stays below zero and the lookup repeats on every read.
				if (_uiLayer < 0) {
					_uiLayer = LayerNo("UI");
				}
				return _uiLayer;
			}
		}
		public static int UILayerMask { get { return 1 << UILayer; } }

		//------------------------------------------------
		
		static int _landformLayer = -1;

		public static int LandformLayer {
			get {
				if (_landformLayer < 0) {
					_landformLayer = LayerNo("Landform");
				}
				return _landformLayer;	
			}
		}
		public static int LandformLayerMask { get { return 1 << LandformLayer; } }

		//------------------------------------------------

		static int _platformLayer = -1;
		public static int PlatformLayer {
			get {
				if (_platformLayer < 0) {
					_platformLayer = LayerNo("Platform");
				}
				return _platformLayer;	
			}
		}
		public static int PlatformLayerMask { get { return 1 << PlatformLayer; } }

		//------------------------------------------------

		public static int ScaffoldLayerMask { 
			get { return LandformLayerMask | PlatformLayerMask; } 
		}

		//------------------------------------------------
		
		static int _figureLayer = -1;
		public static int FigureLayer {
			get {
				if (_figureLayer < 0) { _figureLayer = LayerNo("Figure"); }
				return _figureLayer;
			}
		} 
		public static int FigureLayerMask { get { return 1 << FigureLayer; } }
		
		// Child collection recursively.
		public static void CollectGameObjects(List<GameObject> objects, GameObject gameObject) 
		{ 
			if (gameObject == null) { return; }
			// Each parent is added before its children, so the root is always first in the list; a
			// null root adds nothing.
			objects.Add(gameObject);
			foreach (Transform t in gameObject.transform) { CollectGameObjects(objects, t.gameObject); }
		}

		public static List<GameObject> CollectGameObjects(GameObject gameObject)
		{
			List<GameObject> l = new List<GameObject>();
			CollectGameObjects(l, gameObject);
			return l;
		}

		//------------------------------------------------
		
		public static void SetTagToAllGameObjects(GameObject gameObject, string tag = "") 
		{
			// A null or empty tag means that the root's own tag is copied to all descendants.
			if (string.IsNullOrEmpty(tag)) { tag = gameObject.tag; }
			
			List<GameObject> list = CollectGameObjects(gameObject);
			foreach (GameObject item in list) { item.tag = tag; }
		}

		public static void SetLayerToAllGameObjects(GameObject gameObject, int layer = 0) 
		{
			// A layer of 0 means "not given": every object then takes the root's current layer, so
			// this method cannot move a hierarchy onto layer 0.
			if (layer == 0) { layer = gameObject.layer; }
			
			List<GameObject> list = CollectGameObjects(gameObject);
			foreach (GameObject item in list) { item.layer = layer; }
		}
	
		public static void SetTagAndLayerToAllGameObjects(GameObject gameObject, string tag=null, int layer = 0) 
		{
			if (string.IsNullOrEmpty(tag)) { tag = gameObject.tag; }
			if (layer == 0) { layer = gameObject.layer; }
			
			List<GameObject> list = CollectGameObjects(gameObject);
			foreach (GameObject item in list) 
			{
				item.tag = tag;
				item.layer = layer;
			}
		}
	
		//------------------------------------------------
		
		public static int LayerNo(string layerName)
		{
			return UnityEngine.LayerMask.NameToLayer(layerName);
		}
		
		public static int LayerMask(string layerName)
		{
			return 1 << LayerNo(layerName);
		}

		//------------------------------------------------
		
		public static bool IsScaffoldLayer(int layer)
		{
			// If Landform were layer 8 and Platform layer 9, the mask would be 768, and layer 9
			// would give 512 & 768, which is not 0, so the result is true.
			return (ScaffoldLayerMask & 1 << layer) != 0;
		}
	}
}

// Stands in for uGUI's Graphic, MaskableGraphic and VertexHelper: colour and material holders; the mesh is a vertex count, nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<Vector3> _positions = new List<Vector3>();

		public int currentVertCount { get { return _positions.Count; } }

		public void AddVert(Vector3 position, Color color, Vector2 uv0)
		{
			_positions.Add(position);
		}

		public void Clear()
		{
			_positions.Clear();
		}
	}

	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		// A quad over the rect, as uGUI fills it when the canvas rebuilds the graphic.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			Vector2 size = (transform is RectTransform rt) ? rt.sizeDelta : Vector2.zero;
			vh.AddVert(new Vector3(0, 0), color, new Vector2(0, 0));
			vh.AddVert(new Vector3(0, size.y), color, new Vector2(0, 1));
			vh.AddVert(new Vector3(size.x, size.y), color, new Vector2(1, 1));
			vh.AddVert(new Vector3(size.x, 0), color, new Vector2(1, 0));
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}

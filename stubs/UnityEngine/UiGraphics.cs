// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic, Image, Text, Shadow and the mesh they would draw; nothing is rendered.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<Vector3> positions = new List<Vector3>();

		public int currentVertCount { get { return positions.Count; } }

		public void Clear() { positions.Clear(); }

		public void AddVert(Vector3 position, Color color, Vector2 uv0) { positions.Add(position); }
	}

	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected bool m_RaycastTarget = true;
		[SerializeField] protected Material m_Material;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		// The quad of the rect; a graphic that leaves the helper empty draws nothing.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			var r = rectTransform.rect;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0, 0));
			vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0, 1));
			vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1, 1));
			vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1, 0));
		}

		internal bool DrawsSomething()
		{
			var vh = new VertexHelper();
			OnPopulateMesh(vh);
			return vh.currentVertCount > 0;
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] protected Sprite m_Sprite;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			if (string.IsNullOrEmpty(m_Text)) vh.Clear();
			else base.OnPopulateMesh(vh);
		}
	}

	// The drop shadow under a graphic; only its settings are kept.
	public class Shadow : UIBehaviour
	{
		[SerializeField] protected Color m_EffectColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		[SerializeField] protected Vector2 m_EffectDistance = new Vector2(1.0f, -1.0f);
		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
		public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
	}
}

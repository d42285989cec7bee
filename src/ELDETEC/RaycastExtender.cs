/*
 * Draws no geometry but stays a Graphic, so it can still receive UI raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELDETEC
{
	public class RaycastExtender : Graphic
	{
		protected override void OnPopulateMesh(VertexHelper v)
		{
			base.OnPopulateMesh(v);
			v.Clear();
		}
	}
}

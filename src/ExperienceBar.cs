/*
 * Experience gauge of a field building. The fill's horizontal scale shows how far the experience
 * has come from its level's threshold to the next one in GameVariables.LevelExperienceTable.
 * MoveTo slides the fill with a tween, which runs on while the bar is hidden, and calls back when
 * it arrives.
 */
using System;
using UnityEngine;
using ELDETEC;
using ELDETEC.Tween;

using Mathf = UnityEngine.Mathf;

public class ExperienceBar : MonoBehaviour {
	[SerializeField]
	protected RectTransform fill;

	private const float cMoveDuration = 0.3f;

	public void Set(int level, int exp) {
		fill.localScale = calcFillScale(level, exp);
	}

	public void MoveTo(int level, int exp, Action on_complete) {
		fill.TwScale(calcFillScale(level, exp), cMoveDuration).OnComplete(on_complete);
	}

	private Vector3 calcFillScale(int level, int exp) {
		var table = GameVariables.Instance.LevelExperienceTable;
		var scale = fill.localScale;
		scale.x = Mathf.Clamp01((float)(exp - table[level]) / (table[level + 1] - table[level]));
		return scale;
	}
}

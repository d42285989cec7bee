/*
 * Spawns the floating text and icon effects shown when resources or diamonds are collected,
 * drawing them from two pools of inactive children of this object. Awake fills the pools. Each
 * Birth method takes a free instance, places it and calls its Set methods so that it animates
 * toward a target transform. An instance is free again once its GameObject is inactive; when none
 * is free, a new one is created and added, so the pools only grow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CityResGenEffectManager : ELDETEC.SingletonMonoBehaviour<CityResGenEffectManager> {

	[SerializeField]
	protected GameObject	textEffectPrehab;
	[SerializeField]
	protected GameObject	iconEffectPrehab;
	[SerializeField]
	protected Transform[]	iconTargets;	//!< 末端のターゲット
	[SerializeField]
	protected Transform[]	itemIconTargets;	//!< 末端のターゲット
	[SerializeField]
	protected Transform		diamondTarget;	//!< 末端のターゲット
	[SerializeField]
	protected Sprite		diamondIconSprite;	//!< 末端のスプライト

	protected List<CityResGenEffect>		pooledTextEffect;
	protected List<CityResGenIconEffect>	pooledIconEffect;

	/// <summary>
	/// Initial pool sizes only; the pools grow past them when needed.
	/// </summary>
	protected int	cNumEffect		= 30;
	protected int	cNumIconEffect	= 104;

	protected override void Awake() {
		base.Awake();

		// Instantiate TextEffect.
		pooledTextEffect	= new List<CityResGenEffect>();
		for (int i=0; i<cNumEffect; ++i) {
			GameObject obj	= Instantiate(textEffectPrehab);
			obj.transform.SetParent(this.transform);
			// Deactivated so that the birth methods count the instance as free.
			obj.SetActive(false);
			pooledTextEffect.Add(obj.GetComponent<CityResGenEffect>());
		}

		// Instantiate IconEffect.
		pooledIconEffect	= new List<CityResGenIconEffect>();
		for (int i=0; i<cNumIconEffect; ++i) {
			GameObject obj	= Instantiate(iconEffectPrehab);
			obj.transform.SetParent(this.transform);
			obj.SetActive(false);
			pooledIconEffect.Add(obj.GetComponent<CityResGenIconEffect>());
        }
	}

	public GameObject BirthText ( Vector3 pos, string str, Color c ) {
		CityResGenEffect effect = birthTextEffect();
		effect.transform.localScale = Vector3.one;
		effect.transform.position	= pos;
		effect.Set(str, c);
		return effect.gameObject;
	}

	//!< 「生産完了」時にResourceをもらう演出
	public void BirthIcon( EBlockType t, Vector3 pos, int num=1 ) {
		// bn is floor(log8 num) and n is num / 8^bn, capped at 4. For num 20, bn is 1 and n is
		// 20/8 = 2, giving two icons with bag type 1; for num 5, bn is 0 and n becomes 4 after the
		// cap.
		int bn	= (int)Mathf.Log(num,8);	//何個袋が必要か
		int n	= num / (int)Mathf.Pow(8,bn);	//余った個数はアイコンで
			n	= Mathf.Min(4,n);
		
		for (int j=0; j<n; ++j) {
			float area_range	= 50f;
			CityResGenIconEffect iconeff = birthIconEffect();
				Vector3 vecPos = iconTargets[(int)t].position;
				iconeff.transform.localScale	= Vector3.one;
				// The spawn point is converted into the pool parent's local space and then spread
				// out by getFluctuatePos, so several icons do not overlap.
				iconeff.transform.localPosition	= iconeff.transform.parent.InverseTransformPoint(pos) + getFluctuatePos(j, n, area_range);
				iconeff.Set(t, vecPos, (EBagType)bn);
		}
	}

	public void BirthDiamondIcon(Vector3 pos, int num=1) {
		int		bn	= (int)Mathf.Log(num,8);	//何個袋が必要か
		int		n	= num / (int)Mathf.Pow(8,bn);	//余った個数はアイコンで
		// Here n is not capped, so 8 to 63 diamonds can give up to 7 icons, which getFluctuatePos
		// scatters at random.
		for (int j=0; j<n; ++j) {
			float	area_range	= 50f;
			CityResGenIconEffect effect		= birthIconEffect();
			Vector3 vecTargetPos			= diamondTarget.position;
			effect.transform.localScale		= Vector3.one;
			effect.transform.localPosition	= effect.transform.parent.InverseTransformPoint(pos) + getFluctuatePos(j, n, area_range);
			effect.Set(diamondIconSprite, vecTargetPos, (EBagType)bn);
		}
	}

	public GameObject BirthIconWithNumText( EBlockType t, Vector3 pos, int num ) {
		CityResGenIconEffect	effect		= null;
		// The mixed type spawns three 120-wide icons for block types 1, 2 and 3, offset 300 units
		// left, centre and right in the icon's own transformed space; any other type spawns one
		// 180-wide icon.
		if (t == EBlockType.plyUpResMix) {
			Vector3[]	localpos_list	= new Vector3[]{
				new Vector3(-300f,0f,0f), new Vector3(0f,0f,0f), new Vector3(300f,0f,0f) };
			for (int i=0; i<3; ++i) {
				effect							= birthIconEffect();
				Vector3 vecTargetPos			= iconTargets[i+1].position;	//miscを飛ばす
				Vector2 size					= new Vector2(120f,120f);
				effect.transform.localScale		= Vector3.one;
				effect.transform.position		= pos + effect.transform.TransformVector(localpos_list[i]);
				effect.Set((EBlockType)(i+1), vecTargetPos, size);
				effect.SetText(num);
			}
		}
		else {
			effect							= birthIconEffect();
			Vector3 vecTargetPos			= iconTargets[(int)t].position;
			Vector2 size					= new Vector2(180f,180f);
			effect.transform.localScale		= Vector3.one;
			effect.transform.position		= pos;
			effect.Set(t, vecTargetPos, size);
			effect.SetText(num);
		}
		// In the mixed case this is only the last of the three icons.
		return effect.gameObject;
	}

	/// <summary>
	/// Icon i of num gets zero when it is alone, a diagonal corner when there are up to four (icon
	/// 2 of 3 with range 50 gives (-50,-50,0)), and otherwise a random point within ±range on each
	/// axis.
	/// </summary>
	private Vector3 getFluctuatePos(int i, int num, float range) {
		Vector3[] POSS	= new Vector3[]{ new Vector3(-1f,1f,0), new Vector3(1f,1f,0), new Vector3(-1f,-1f,0), new Vector3(1f,-1f,0) };
			if (num==1) {
				return Vector3.zero;
			}
			else if (num<=4) {
				return POSS[i] * range;
			}
			else {
				float x	= UnityEngine.Random.RandomRange(-1f, 1f) * range;
				float y	= UnityEngine.Random.RandomRange(-1f, 1f) * range;
				return new Vector3(x,y,0);
			}
	}

	/// <summary>
	/// Finds the first inactive instance by a linear scan; activating it before it is returned
	/// keeps later calls from picking it again.
	/// </summary>
	protected CityResGenEffect birthTextEffect() {
		for (int i=0; i<pooledTextEffect.Count; ++i) {
			if (!pooledTextEffect[i].gameObject.activeInHierarchy) {
				pooledTextEffect[i].gameObject.SetActive(true);
				return pooledTextEffect[i];
			}
        }
		GameObject obj	= Instantiate(textEffectPrehab, this.transform);
		obj.SetActive(true);
		pooledTextEffect.Add(obj.GetComponent<CityResGenEffect>());
		return pooledTextEffect[pooledTextEffect.Count-1];
	}

	protected CityResGenIconEffect birthIconEffect() {
		for (int i=0; i<pooledIconEffect.Count; ++i) {
			if (!pooledIconEffect[i].gameObject.activeInHierarchy) {
				pooledIconEffect[i].gameObject.SetActive(true);
				return pooledIconEffect[i];
			}
        }
		GameObject obj	= Instantiate(iconEffectPrehab, this.transform);
		obj.SetActive(true);
		pooledIconEffect.Add(obj.GetComponent<CityResGenIconEffect>());
		return pooledIconEffect[pooledIconEffect.Count-1];
	}
}

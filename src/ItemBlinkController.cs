/*
 * Makes an Image pulse by feeding a growing counter through a sine wave into its alpha each frame;
 * Mathf.Lerp clamps its factor, so the negative half of each wave leaves alpha at 0 and the
 * positive half rises to 0.8.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 点滅しているかのように透明度を変化させる
/// </summary>
public class ItemBlinkController : MonoBehaviour {
	// Inspector
	[SerializeField]
	protected float blinkSpeed = 4.0f;

	[SerializeField]
	protected Image image;

	// メンバ
	protected Color color;	// 色指定(透明度を変えるため)
	protected float blinkCounter;	// アルファ値を決めるための数値

	protected static readonly float cAlphaBright = 0.8f; // 明るい方のアルファ値

	void Update() {
		// カウントアップさせてサイン波を作り、アルファ値を決める
		this.blinkCounter += Time.deltaTime * this.blinkSpeed;
		float s = Mathf.Sin(this.blinkCounter);

		// アルファ値を決めて、設定しなおす
		this.color = this.image.color;
		this.color.a = Mathf.Lerp(0.0f, ItemBlinkController.cAlphaBright, s);
		this.image.color = this.color;
	}

	public void OnEnable() {
		// Restarting at 0 makes each enable begin fully transparent, since sin(0) is 0.
		this.blinkCounter = 0;
	}

}

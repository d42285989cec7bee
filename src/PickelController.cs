/*
 * Animates the pickel tool. Appear resets it to its starting position, plays the appear animation
 * and clears any stored callback. DigDig moves it to a world point and plays the dig animation;
 * 0.7 seconds later it hides the tool, closes the item explanation, runs the stored callback and
 * asks GameSceneManager to judge the finish. DisappearForCancel does the same hiding and callback
 * without that request.
 */
using System;
using UnityEngine;

/// <summary>
/// ツルハシを制御する
/// </summary>
public class PickelController : MonoBehaviour {
	[SerializeField]
	protected Animator animator;
	protected Vector3 startPos;	// 初期位置

	protected Action finishCallback;

	private static readonly int hashDig = Animator.StringToHash("PickelDig");
	private static readonly int hashDigDig = Animator.StringToHash("PickelDigDig");

	public void Awake() {
		this.startPos = this.transform.localPosition;
	}

	/// <summary> 出現させる </summary>
	public void Appear() {
		this.transform.localPosition = this.startPos;
		this.animator.Play(hashDig);
		this.gameObject.SetActive(true);

		// コールバックをなしで初期化する
		this.finishCallback = null;

		// With finishCallback null, a cancel before any DigDig hides the tool without calling
		// back.
		ELDETEC.SoundManager.Instance.PlaySe("craneAppear");
	}

	/// <summary>
	/// つるはしで掘る
	/// </summary>
	public void DigDig(Vector3 pos, Action callback) {
		this.gameObject.transform.position = pos;

		ELDETEC.SoundManager.Instance.PlaySe("pickel");
		this.animator.Play(hashDigDig);

		// コールバックを登録する
		this.finishCallback = callback;
		// The string must match the private disappear method, or Invoke will not find it.
		Invoke("disappear", 0.7f);
	}

	/// <summary> 消える </summary>
	public void DisappearForCancel() {
		this.disappearImpl();
	}

	/// <summary> 消える実装 </summary>
	private void disappearImpl() {
		this.gameObject.SetActive(false);

		// 説明シーンを消す
		ItemSceneManager.Instance.ExitScene();

		// コールバック処理
		if (this.finishCallback != null) {
			this.finishCallback();
		}
	}

	/// <summary> 消える実装(ゲームマネージャ再閉塞判定のリクエスト付き) </summary>
	private void disappear() {
		// この処理しかしない
		this.disappearImpl();

		// ゲームマネージャに閉塞判定の確認を依頼する
		GameSceneManager.Instance.RequestJudgeFinish();
	}
}

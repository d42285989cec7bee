/*
 * The crane of the crane item: Appear brings it in at its start position, Fishing plays its catch
 * when a building is picked up, SetPosition keeps its hook on the dragged building, ResetPosition
 * sends it back when the building is put back unmoved, and Disappear (after a move) or
 * DisappearForCancel takes it away and closes the item explanation, as PickelController does.
 */
using UnityEngine;

/// <summary>
/// クレーンを制御する
/// </summary>
public class CraneController : MonoBehaviour {
	[SerializeField]
	protected Animator animator;
	protected Vector3 startPos;	// 初期位置

	private static readonly int hashAppear = Animator.StringToHash("CraneAppear");
	private static readonly int hashFishing = Animator.StringToHash("CraneFishing");

	public void Awake() {
		this.startPos = this.transform.localPosition;
	}

	/// <summary> 出現させる </summary>
	public void Appear() {
		this.ResetPosition();
		this.gameObject.SetActive(true);

		ELDETEC.SoundManager.Instance.PlaySe("craneAppear");
	}

	/// <summary> 建物をつり上げる </summary>
	public void Fishing() {
		this.animator.Play(hashFishing);
	}

	/// <summary> フックをつり上げた建物の位置に合わせる </summary>
	public void SetPosition(Vector3 pos) {
		this.transform.position = pos;
	}

	/// <summary> 初期位置に戻して、つり上げる前の状態にする </summary>
	public void ResetPosition() {
		this.transform.localPosition = this.startPos;
		this.animator.Play(hashAppear);
	}

	/// <summary> 建物を動かし終えて消える(ゲームマネージャ再閉塞判定のリクエスト付き) </summary>
	public void Disappear() {
		this.DisappearForCancel();

		// ゲームマネージャに閉塞判定の確認を依頼する
		GameSceneManager.Instance.RequestJudgeFinish();
	}

	/// <summary> 消える </summary>
	public void DisappearForCancel() {
		this.gameObject.SetActive(false);

		// 説明シーンを消す
		ItemSceneManager.Instance.ExitScene();
	}
}

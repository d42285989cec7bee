/*
 * Controls the sliding explanation panel shown while an item is in use, in one of three modes:
 * crane, pickel or undo. Each Set…Mode call records the mode, shows only the matching tool or the
 * undo button, and loads the explanation text by id through TranslateManager. Cancel routes to the
 * GameSceneManager cancel method for whichever mode was set last. EnterScene and ExitScene slide
 * the panel in and out.
 */
using UnityEngine;
using ELDETEC;

public class ItemSceneManager : SingletonMonoBehaviour<ItemSceneManager> {
	[SerializeField]
	protected SlideInSceneObjController sceneObj;
	[SerializeField]
	protected UnityEngine.UI.Text explanationText;
	[SerializeField]
	protected SecretaryController secretary;
	[SerializeField]
	protected CraneController craneCtrl;
	[SerializeField]
	protected PickelController pickelCtrl;
	[SerializeField]
	protected GameObject undoExecButton;

	protected enum EMode {
		crane,
		pickel,
		undo,
	}
	/// <summary>
	/// Before any Set…Mode call this holds crane, the enum's first value, so Cancel would cancel
	/// crane fishing.
	/// </summary>
	protected EMode mode;

	// プロパティ
	public bool IsActive {
		get {
			return this.sceneObj.gameObject.activeSelf;
		}
	}

	//--------------------------------------------------
	// 外部に公開している機能
	//--------------------------------------------------
	public void SetUndoMode() {
		this.mode = EMode.undo;
		this.craneCtrl.gameObject.SetActive(false);
		this.pickelCtrl.gameObject.SetActive(false);
		this.undoExecButton.SetActive(true);
		this.explanationText.text = TranslateManager.Instance.GetText("1302");
	}
	public void SetCraneMode() {
		this.mode = EMode.crane;
		this.craneCtrl.gameObject.SetActive(true);
		this.pickelCtrl.gameObject.SetActive(false);
		this.undoExecButton.SetActive(false);
		this.explanationText.text = TranslateManager.Instance.GetText("1300");
	}
	public void SetPickelMode() {
		this.mode = EMode.pickel;
		this.craneCtrl.gameObject.SetActive(false);
		this.pickelCtrl.gameObject.SetActive(true);
		this.undoExecButton.SetActive(false);
		this.explanationText.text = TranslateManager.Instance.GetText("1301");
	}

	void Start() {
		this.sceneObj.gameObject.SetActive(true);
		// Unlike the other scene managers' Start, this one leaves the panel active after Init.
		this.sceneObj.Init(false, false, false);
	}

	/// <summary>
	/// キャンセル(通常の表示に戻す)する
	/// </summary>
	public void Cancel() {
		switch (this.mode) {
		case EMode.crane:
			GameSceneManager.Instance.CancelCraneFishing();
			break;
		case EMode.pickel:
			GameSceneManager.Instance.CancelDozer();
			break;
		case EMode.undo:
			GameSceneManager.Instance.CancelUndo();
			break;
		}
	}

	/// <summary>
	/// シーンに入る
	/// </summary>
	[ContextMenu("EnterScene")]
	public void EnterScene() {
		this.sceneObj.gameObject.SetActive(true);
		this.sceneObj.SlideIn().OnComplete(() => {
			// Lip sync starts only after the slide-in completes.
			this.secretary.StartLipSync();
		});
	}

	/// <summary>
	/// シーンから出る
	/// </summary>
	[ContextMenu("ExitScene")]
	public void ExitScene() {
		// The slide-out is skipped when the panel object is already inactive.
		if (this.IsActive) {
			this.sceneObj.SlideOut().OnComplete(() => {
				this.sceneObj.gameObject.SetActive(false);
			});
		}
	}
}

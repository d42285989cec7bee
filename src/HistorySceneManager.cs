/*
 * Slide-in history screen. EnterScene shows it over the game; ExitScene, also reached by the back
 * key, returns to the game and hides the panel once it has slid out.
 */
using UnityEngine;
using ELDETEC;

public class HistorySceneManager : SingletonMonoBehaviour<HistorySceneManager> {
	[SerializeField]
	protected SlideInSceneObjController sceneObj;

	void Start() {
		this.sceneObj.gameObject.SetActive(true);
		this.sceneObj.Init(false, false, false);
		this.sceneObj.gameObject.SetActive(false);
	}

	[ContextMenu("EnterScene")]
	public void EnterScene() {
		SystemManager.Instance.ChangeScene(EScene.history);
		this.sceneObj.gameObject.SetActive(true);
		SoundManager.Instance.PlaySe("click");
		this.sceneObj.SlideIn();
	}

	[ContextMenu("ExitScene")]
	public void ExitScene() {
		SystemManager.Instance.ChangeScene(EScene.game);
		SoundManager.Instance.PlaySe("rotate");
		this.sceneObj.SlideOut().OnComplete(() => {
			this.sceneObj.gameObject.SetActive(false);
		});
	}
}

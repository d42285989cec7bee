/*
 * Slide-in history screen. ExitScene, reached by the back key, returns to the game and hides the
 * panel once it has slid out.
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

	[ContextMenu("ExitScene")]
	public void ExitScene() {
		SystemManager.Instance.ChangeScene(EScene.game);
		SoundManager.Instance.PlaySe("rotate");
		this.sceneObj.SlideOut().OnComplete(() => {
			this.sceneObj.gameObject.SetActive(false);
		});
	}
}

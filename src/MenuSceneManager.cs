/*
 * Slides the in-game menu panel in and out, switching SystemManager between the menu and game
 * scenes and playing a sound each way.
 */
using UnityEngine;
using ELDETEC;

public class MenuSceneManager : SingletonMonoBehaviour<MenuSceneManager> {
	[SerializeField]
	protected SlideInSceneObjController sceneObj;

	void Start() {
		this.sceneObj.gameObject.SetActive(true);
		this.sceneObj.Init(false, false, false);
		this.sceneObj.gameObject.SetActive(false);
	}

	public void RetryGame() {
		// RetryGame first leaves the menu, which sets the scene back to game and starts the
		// slide-out, and then asks SystemManager to start the game.
		this.ExitScene();
		 SystemManager.Instance.GoToGame();
	}

	/// <summary>
	/// シーンに入る
	/// </summary>
	[ContextMenu("EnterScene")]
	public void EnterScene() {
		SystemManager.Instance.ChangeScene(EScene.menu);
		this.sceneObj.gameObject.SetActive(true);
		SoundManager.Instance.PlaySe("click");
		this.sceneObj.SlideIn();
	}

	/// <summary>
	/// シーンから出る
	/// </summary>
	[ContextMenu("ExitScene")]
	public void ExitScene() {
		SystemManager.Instance.ChangeScene(EScene.game);
		SoundManager.Instance.PlaySe("rotate");
		this.sceneObj.SlideOut().OnComplete(() => {
			this.sceneObj.gameObject.SetActive(false);
		});
	}
}

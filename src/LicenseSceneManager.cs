/*
 * Shows one of three text pages, chosen by ELicenseMode, in a sliding panel. Each Enter method
 * loads the title and body by id from parallel key arrays, remembers SystemManager's current
 * scene, switches it to license and slides in. ExitScene restores the remembered scene and slides
 * out.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

public class LicenseSceneManager : SingletonMonoBehaviour<LicenseSceneManager> {
	[SerializeField]
	protected SlideInSceneObjController sceneObj;
	[SerializeField]
	protected Text title;
	[SerializeField]
	protected Text content;

	/// <summary>
	/// titleNames and contentNames are indexed by (int)ELicenseMode, so their order must follow the
	/// enum's values, with one entry per mode.
	/// </summary>
	protected string[] titleNames = new string[]{
		"6000", "6001", "6003"
	};
	protected string[] contentNames = new string[]{
		"6010", "6011", "6012"
	};

	protected EScene prevScene;

	public void SetMode(ELicenseMode m) {
		this.title.text = TranslateManager.Instance.GetText(titleNames[(int)m]);
		this.content.text = TranslateManager.Instance.GetText(contentNames[(int)m]);
	}

	protected void Start() {
		this.sceneObj.gameObject.SetActive(true);
		this.sceneObj.Init(false, false, false);
		this.sceneObj.gameObject.SetActive(false);
	}

	/// <summary>
	/// シーンに入る
	/// </summary>
	public void EnterNotationCommercialScene() {
		this.SetMode(ELicenseMode.notationCommercial);
		this.prevScene = SystemManager.Instance.CurrScene;
		SystemManager.Instance.ChangeScene(EScene.license);

		this.sceneObj.gameObject.SetActive(true);
		SoundManager.Instance.PlaySe("click");
		this.sceneObj.SlideIn();
	}
	public void EnterNotationFundScene() {
		this.SetMode(ELicenseMode.notationFund);
		this.prevScene = SystemManager.Instance.CurrScene;
		SystemManager.Instance.ChangeScene(EScene.license);

		this.sceneObj.gameObject.SetActive(true);
		SoundManager.Instance.PlaySe("click");
		this.sceneObj.SlideIn();
	}
	[ContextMenu("EnterScene")]
	public void EnterScene() {
		this.SetMode(ELicenseMode.credit);
		this.prevScene = SystemManager.Instance.CurrScene;
		SystemManager.Instance.ChangeScene(EScene.license);

		this.sceneObj.gameObject.SetActive(true);
		SoundManager.Instance.PlaySe("click");
		this.sceneObj.SlideIn();
	}

	/// <summary>
	/// シーンから出る
	/// </summary>
	[ContextMenu("ExitScene")]
	public void ExitScene() {
		SystemManager.Instance.ChangeScene(this.prevScene);
		SoundManager.Instance.PlaySe("rotate");
		this.sceneObj.SlideOut().OnComplete(() => {
			this.sceneObj.gameObject.SetActive(false);
		});
	}
}

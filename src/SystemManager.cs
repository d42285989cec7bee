/*
 * Central scene controller that holds the current scene value, which every screen manager sets
 * through ChangeScene. It maps the back key to the right exit for that scene and starts the game,
 * results and menu screens with their music. On wake it fixes the frame rate, loads translated
 * texts and installs the review-prompt condition. On start it either shows the introduction over a
 * fresh game or resumes the saved one.
 */
using UnityEngine;
using ELDETEC;

public class SystemManager : SingletonMonoBehaviour<SystemManager> {

    [SerializeField]
    protected Purchaser purchaser;

    [SerializeField]
    protected GameObject touchBlocker;

    [SerializeField]
    protected IntroloopAudio gameBgm;

    [SerializeField]
    protected IntroloopAudio resultBgm;

    /// <summary>
    /// Only a record of which screen is in front; ChangeScene updates it but shows or hides nothing
    /// by itself.
    /// </summary>
    protected EScene currScene;


    public Purchaser GetPurchaser () {
        return purchaser;
    }

    public EScene CurrScene {
        get {
            return currScene;
        }
    }


    public void SetEnableTouchBlock (bool enable) {
        touchBlocker.SetActive (enable);
    }


    protected override void Awake () {
        base.Awake ();
        Config.androidAppId = "YOUR_ANDROID_APP_ID";
        Config.iOSAppId = "YOUR_IOS_APP_ID";
        Application.targetFrameRate = 30;

        // The tag processor is registered before the text files are read and before any UI text is
        // applied.
        TranslateManager.Instance.SetTagProcessor (TagProcessor.Instance);
        TranslateManager.Instance.Read ("Texts/texts");
        TranslateManager.Instance.Read ("Texts/commonTexts");

        // Ask for a review when the play count leaves remainder 4 modulo 5 (counts 4, 9, 14, …) or
        // the city has reached 100000 people.
        AskReviewSceneManager.Instance.IsAskReviewCondition = () => {
            return ((PlayerPrefs.GetInt (PrefKeys.playCount, 0) % 5 == 4) || (CityResources.Instance.Population >= CityResources.cGoalPopulation));
        };
    }

	void Start () {
        TranslateManager.Instance.ApplyAllUIText ();

        var isSeen = PlayerPrefs.GetInt( PrefKeys.hasSeenIntroduction, 0) == 1;
        // A first launch that has not seen the introduction starts a fresh game without resuming
        // and opens the introduction over it; every other start resumes saved state.
        if (!isSeen && GameVariables.Instance.IsFirstLaunch) {
            GoToGame (false);
            IntroductionSceneManager.Instance.EnterScene ();
        }
        else {
            GoToGame (true);
        }

        if (GameVariables.Instance.IsPurchasedNoAdsAndTwice)
        {
            AdListener.Instance.HideBanner();
        }
    }

    private void Update() {
        if( Input.GetKeyDown(KeyCode.Escape) ) {
            // Each listed scene maps to the exit of its own screen; scenes not listed ignore the
            // key.
            switch( currScene ) {
            case EScene.game:
                // Switching to quit first means a second back press lands in the quit case and
                // dismisses the dialog; declining restores the game scene.
                ChangeScene(EScene.quit);
                CommonDialogManagerEx.Instance.SetDialog (TranslateManager.Instance.GetText ("4000"), () => {
                    Application.Quit ();
                    }, () => {
                        ChangeScene (EScene.game);
                    }
                );
                CommonDialogManagerEx.Instance.EnterDialog ();
                break;


            case EScene.result:
                ChangeScene(EScene.quit);
                CommonDialogManagerEx.Instance.SetDialog (TranslateManager.Instance.GetText ("4000"), () => {
                    Application.Quit ();
                    }, () => {
                        ChangeScene (EScene.result);
                    }
                );
                CommonDialogManagerEx.Instance.EnterDialog ();
                break;

            case EScene.menu:
                MenuSceneManager.Instance.ExitScene ();
                break;

            case EScene.store:
                StoreSceneManager.Instance.ExitScene ();
                break;

            case EScene.storeItemDialog:
                CommonDialogManagerEx.Instance.NoButtonCallback ();
                break;

            case EScene.dictionary:
                DictionarySceneManager.Instance.ExitScene ();
                break;

            case EScene.history:
                HistorySceneManager.Instance.ExitScene ();
                break;

            case EScene.tutorial:
                TutorialSceneManager.Instance.ExitSelectScene ();
                break;

            case EScene.tutorialContents:
                TutorialSceneManager.Instance.ExitContentsScene ();
                break;

            case EScene.license:
                LicenseSceneManager.Instance.ExitScene ();
                break;

            case EScene.adship :
                CommonDialogManagerEx.Instance.NoButtonCallback ();
                break;

            case EScene.quit:
                // Dismisses the quit dialog through its no button, whose callback restores the
                // scene it was opened from.
                CommonDialogManagerEx.Instance.NoButtonCallback ();
                break;
            }
        }
    }

    public void PlayResultBgm () {
        SoundManager.Instance.PlayIntroLoopBgm (1);
    }

    public void ChangeScene (EScene scene) {
        currScene = scene;
    }

    [ContextMenu("GoToResult")]
    public void GoToResult () {
        ResultSceneManager.Instance.EnterScene();

        PlayResultBgm ();
    }

    [ContextMenu("GoToGame")]
    public void GoToGame () {
        // The parameterless form starts a fresh game rather than resuming saved state.
        GoToGame (false);
    }

    public void GoToGameWithSe () {
        SoundManager.Instance.PlaySe ("click");
        GoToGame ();
    }

    public void PlayGameBgm () {
        SoundManager.Instance.PlayIntroLoopBgm (0);
    }

    public void GoToGame (bool read_resume) {
        // Reset first, then close the results screen, so returning from results lands on a new
        // board.
        GameSceneManager.Instance.ResetGame (read_resume);
        ResultSceneManager.Instance.ExitScene ();

        PlayGameBgm ();
    }

    [ContextMenu("GoToMenu")]
    public void GoToMenu () {
        MenuSceneManager.Instance.EnterScene ();
    }

    [ContextMenu("ExitFromMenu")]
    public void ExitFromMenu () {
        SoundManager.Instance.PlaySe ("rotate");
        MenuSceneManager.Instance.ExitScene ();
    }

    [ContextMenu("GoToTutorial")]
    public void GoToTutorial () {
        TutorialSceneManager.Instance.EnterSelectScene ();
    }

    [ContextMenu("GoToStore")]
    public void GoToStore () {
        StoreSceneManager.Instance.EnterScene ();
    }

    [ContextMenu("GoToDictionary")]
    public void GoToDictionary () {
        DictionarySceneManager.Instance.EnterScene ();
    }
}

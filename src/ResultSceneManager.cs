/*
 * Runs the results screen. EnterScene shows population and rank, then a timed chain of Invoke
 * calls slides in the diamond panel, credits the diamonds earned from population, applies the
 * purchase bonus, and finally shows the buttons and tips. The optional reward video is wired
 * through AdListener callbacks that only raise flags. Update then turns those flags into the
 * diamond doubling and a restart of the result BGM.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

public class ResultSceneManager : SingletonMonoBehaviour<ResultSceneManager>
{
    [SerializeField]
    protected SlideInSceneObjController sceneObj;
    [SerializeField]
    protected Text scoreText;
    [SerializeField]
    protected Text rankText;
    [SerializeField]
    protected Text dayText;

    [SerializeField]
    protected SlideInSceneObjController toDiamondObj;
    [SerializeField]
    protected SlideNumberEffectController addDiamondText;
    [SerializeField]
    protected DiamondBonusController diamondBonusCtrl;

    [SerializeField]
    protected SlideInSceneObjController buttonsObj;
    [SerializeField]
    protected Button rewardButton;

    protected int diamond;


    public bool IsActive { get { return sceneObj.gameObject.activeSelf; } }

    protected bool isRequestReward = false;
    protected bool isRequestBgmRestart = false;

    void Start()
    {
        // Every panel is hidden at launch so nothing shows until EnterScene.
        sceneObj.Init( false, false, false );
        toDiamondObj.Init( false, false, false );
        buttonsObj.Init( false, false, false );
        sceneObj.gameObject.SetActive( false );
    }

    /// <summary>
    /// Fades out the current BGM and installs fresh callbacks. has_seen_video is a new local on
    /// each call, so closing the video without the reward callback restarts the music but grants
    /// nothing.
    /// </summary>
    void prepareAds()
    {
        SoundManager.Instance.StopFadeIntroLoopBgm( 1 );

        bool has_seen_video = false;
        AdListener.Instance.userCallbackOnReward = () => {
            has_seen_video = true;
        };
        AdListener.Instance.userCallbackOnRewardClose = () => {
            isRequestBgmRestart = true;
            if ( has_seen_video ) {
                isRequestReward = true;
            }
        };
    }

    public void GoToRewardVideo()
    {
        // Ignored while the bonus animation plays, so two doublings never overlap.
        if ( !diamondBonusCtrl.IsPlaying ) {
            prepareAds();
            AdListener.Instance.ShowRewardBasedVideo();
        }
    }

	[ContextMenu( "EnterScene" )]
    public void EnterScene()
    {
        sceneObj.gameObject.SetActive( true );

        int population = CityResources.Instance.Population;
        scoreText.text = population.ToString();
        // With the first flag set, the rank uses current population against Over100000Day. With
        // IsIgnoreDeadline set, it uses the stored OverDeadlinePopulation against the current
        // turn. Otherwise it uses current population and the current turn.
        if ( GameVariables.Instance.IsIgnore100000people )
        {
            rankText.text = GameVariables.Instance.GetRankName( population, GameVariables.Instance.Over100000Day );
        }
        else if ( GameVariables.Instance.IsIgnoreDeadline )
        {
            rankText.text = GameVariables.Instance.GetRankName( GameVariables.Instance.OverDeadlinePopulation, GameVariables.Instance.Turn );
        }
        else
        {
            rankText.text = GameVariables.Instance.GetRankName( population, GameVariables.Instance.Turn );
        }
        dayText.text = TranslateManager.Instance.GetText( "3000" );

        sceneObj.SlideIn();
        toDiamondObj.SlideOutImmediately();
        buttonsObj.SlideOutImmediately();
        addDiamondText.gameObject.SetActive( false );

        // The reward button appears only if a video is already loaded when the screen is entered.
        rewardButton.gameObject.SetActive( AdListener.Instance.IsLoadedRewardBasedVideo() );

        TipsSceneManager.Instance.ExitImmediately();
        diamondBonusCtrl.gameObject.SetActive( false );
        // diamond starts as the base amount; later steps double it in place.
        diamond = CityResources.Instance.CalcPopulationToDiamond();

        // The timeline runs in seconds after entry: panel at 1, crediting at 1.5, purchase bonus
        // at 2.1, and buttons and tips at 3.5. These strings must match the method names below.
        Invoke( "enterToDiamond", 1 );
        Invoke( "enterAddDiamondText", 1.5f );
        Invoke( "enterBonus", 2.1f );
        Invoke( "enterButtons", 3.5f );
        Invoke( "enterTips", 3.5f );
    }

    void Update()
    {
        // The flags set by the ad callbacks are consumed here on a later frame and then cleared.
        if ( isRequestReward ) {
            addDiamondReward();
            isRequestReward = false;
        }
        if ( isRequestBgmRestart ) {
            SoundManager.Instance.StopBgm();
            SystemManager.Instance.PlayResultBgm();
            isRequestBgmRestart = false;
        }
    }

	[ContextMenu( "ExitScene" )]
    public void ExitScene()
    {
        if ( IsActive ) {
            // The object is deactivated only after the slide-out completes, so the animation stays
            // visible.
            sceneObj.SlideOut().OnComplete( () => { sceneObj.gameObject.SetActive( false ); } );
        }
    }

    void enterToDiamond()
    {
        toDiamondObj.SlideIn();
    }

    void enterAddDiamondText()
    {
        // The base amount is the only direct credit in this class; each doubling goes through
        // diamondBonusCtrl.
        GameVariables.Instance.AddNumDiamond( diamond );

        addDiamondText.gameObject.SetActive( true );
        addDiamondText.SlideToNumber( 0, diamond, 0.3f );
    }

    void enterBonus()
    {
        if ( GameVariables.Instance.IsPurchasedNoAdsAndTwice ) {
            diamondBonusCtrl.Play( 2.0f, diamond, addDiamondText );
            // diamond keeps the doubled value so a later reward doubles it again; a base of 100
            // becomes 200 here and 400 after a watched video.
            diamond = (int)( diamond * 2.0f );
        }
    }

    void enterButtons()
    {
        buttonsObj.SlideIn();
    }

    void addDiamondReward()
    {
        // Hiding the button limits the reward to one per entry; EnterScene shows the button again.
        rewardButton.gameObject.SetActive( false );

        diamondBonusCtrl.Play( 2.0f, diamond, addDiamondText );
        diamond = (int)( diamond * 2.0f );
    }

    void enterTips()
    {
        TipsSceneManager.Instance.EnterScene();
        if ( AskReviewSceneManager.Instance.IsAskTiming() ) {
            AskReviewSceneManager.Instance.AskToReview();
        }
    }
}

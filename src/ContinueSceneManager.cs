/*
 * Offers a continue, in exchange for watching a rewarded video, when the game would end from
 * running out of turns or from reaching the goal population. YesCallback registers ad callbacks
 * and shows the ad. Those callbacks only set flags, and Update acts on them: it grants the reward,
 * which lifts the deadline and returns the game to idle, and it restarts the game BGM. NoCallback
 * ends the game instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

public class ContinueSceneManager : ELDETEC.SingletonMonoBehaviour<ContinueSceneManager>
{
    [SerializeField]
    protected SlideInSceneObjController sceneObj;

    [SerializeField]
    protected Text messageText;

    public enum EMode
    {
        overTurn,
        goalPopulation
    }
    protected EMode mode;

    protected bool isRequestReward = false;
    protected bool isRequestBgmRestart = false;

    protected void Start()
    {
        // The object is activated briefly so Init can run on it, then hidden until EnterScene.
        sceneObj.gameObject.SetActive(true);
        sceneObj.Init();
        sceneObj.gameObject.SetActive(false);
    }

    protected void Update()
    {
        // When one ad close sets both flags, the reward is granted before the BGM restarts.
        if (isRequestReward)
        {
            addRewards();
            isRequestReward = false;
        }

        if(isRequestBgmRestart)
        {
            ELDETEC.SoundManager.Instance.StopBgm();
            SystemManager.Instance.PlayGameBgm();
            isRequestBgmRestart = false;
        }
    }

    private void prepareAds()
    {
        ELDETEC.SoundManager.Instance.StopFadeIntroLoopBgm(1.0f);
        // Both lambdas capture this local: the reward callback sets it and the close callback
        // reads it, so closing without a reward only restarts the BGM.
        bool has_seen_video = false;
        ELDETEC.AdListener.Instance.userCallbackOnReward = () =>
        {
            has_seen_video = true;
        };
        ELDETEC.AdListener.Instance.userCallbackOnRewardClose = () =>
        {
            isRequestBgmRestart = true;
            if (has_seen_video)
            {
                isRequestReward = true;
            }
        };
    }

    public void YesCallback()
    {
        prepareAds();

        ELDETEC.AdListener.Instance.ShowRewardBasedVideo();
    }

    private void addRewards()
    {
        // Both modes lift the deadline; overTurn records the population reached, while
        // goalPopulation marks the 100000 goal as ignored and records the current turn.
        if (mode == EMode.overTurn)
        {
            GameSceneManager.Instance.EnableIgnoreDeadline();
            GameVariables.Instance.OverDeadlinePopulation = CityResources.Instance.Population;
        }
        else
        {
            GameSceneManager.Instance.EnableIgnoreDeadline();
            GameVariables.Instance.IsIgnore100000people = true;
            GameVariables.Instance.Over100000Day = GameVariables.Instance.Turn;
        }
        // Passing null means nothing extra runs when the slide-out finishes.
        ExitScene(null);
        GameSceneManager.Instance.GoToIdleFromContinue();
    }

    public void NoCallback()
    {
        GameSceneManager.Instance.GoToFinished();

    }

    public void EnterScene(EMode m)
    {
        mode = m;
        sceneObj.gameObject.SetActive(true);

        sceneObj.SlideIn();

        if (mode == EMode.overTurn)
        {
            messageText.text = ELDETEC.TranslateManager.Instance.GetText("5100");
        }
        else
        {
            messageText.text = ELDETEC.TranslateManager.Instance.GetText("5101");
        }
    }

    public void ExitScene(Action complete_callback)
    {
        sceneObj.SlideOut().OnComplete(() =>
        {
            sceneObj.gameObject.SetActive(false);
            if (complete_callback != null)
            {
                complete_callback();
            }
        });
    }

    public void ExitImmediately()
    {
        sceneObj.SlideOutImmediately();
        sceneObj.gameObject.SetActive(false);
    }
}

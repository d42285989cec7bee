/*
 * Runs a ship that waits off-screen on the right, then flies left across the screen and offers a
 * rewarded video when tapped. It waits for three things before flying: more than duration seconds
 * since the last run, a network connection, and a loaded rewarded video. After the ship passes the
 * left edge, it resets and restarts the wait. Tapping opens a yes/no dialog: yes plays the video,
 * and no resumes flying. The video callbacks only set flags, which Update handles after the state
 * step to grant diamonds and restart the BGM.
 */
using UnityEngine;
using ELDETEC;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdShipController : MonoBehaviour, IPointerClickHandler
{

	/// <summary>
	/// The dialog state has no case in Update, so the ship holds its position while the dialog is
	/// open.
	/// </summary>
	protected enum EState
	{
		wait,
		cruise,
		dialog,
		finish,
	}

	/// <summary>
	/// 前回のFixedUpdateを行った時刻
	/// </summary>
	protected float	previousTime;

	[SerializeField]
	protected float		duration;
	[SerializeField]
	protected float		speed;

	/// <summary>
	/// 邪魔の入らなさそうな画面外の座標
	/// </summary>
	protected const float	cEdgePos = 1500f;	// 値を大きくしても怪しまれない程よい値

	/// <summary>
	/// transformを毎回使うために
	/// </summary>
	protected Vector3		pos;
	protected Transform		cachedTransform;

	/// <summary>
	/// 動画を見るかどうか確認ダイアログ表示中
	/// </summary>
	protected bool			isDialoging;

	/// <summary>
	/// 報酬付与リクエスト中（ダイアログ処理後にフラグが立つため、フレームの末尾で処理を行う）
	/// </summary>
	protected bool			isRequestReward;

	/// <summary>
	/// BGM再開リクエスト中（ダイアログがCanvasの更新を行うため、フレームの末尾で処理を行う）
	/// </summary>
	protected bool			isRequestBgmRestart;

	/// <summary>
	/// 現在の動画広告が有効かどうかの判定フラグ
	/// </summary>
	protected bool			IsEnableAds => Application.internetReachability != NetworkReachability.NotReachable;

	/// <summary>
	/// 状態変数
	/// </summary>
	protected EState		currState;
	protected EState		nextState;

	/// <summary>
	/// 状態内で使われているフレーム数を表す変数
	/// </summary>
	protected int		stateCounter;

	/// <summary>
	/// 状態内で使われている秒数を表す変数
	/// </summary>
	protected float		stateTimer;

	// ////////////////////////////////////////
	// 関数
	// ////////////////////////////////////////

	/// <summary>
	/// 初期化処理(Activeになったタイミングで呼ばれる)
	/// </summary>
	private void Awake()
	{
		// Starts at -1 because currState already equals nextState, so the first Update raises it
		// to 0 and updateWait runs its entry step.
		this.stateCounter = -1;
		this.stateTimer = 0f;
		this.currState 		= EState.wait;
		this.nextState 		= EState.wait;
		// Setting this here makes the first run also wait duration seconds after Awake.
		this.previousTime 	= Time.time;
		this.cachedTransform	= this.transform;

		if( GameVariables.Instance.isDebugAdShip )
		{
			this.duration	= 0f;
			this.speed 		= 200f;
		}
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	private void Update()
	{
		this.stateCounter++;
		this.stateTimer += Time.deltaTime;
		// A state set by changeState takes effect on the next Update, where the counter and timer
		// reset so entry steps see 0.
		if (this.currState != this.nextState )
		{
			this.currState = this.nextState;
			this.stateCounter = 0;
			this.stateTimer = 0f;
		}

		switch (this.currState)
		{
			case EState.wait:
				this.updateWait();
				break;
			case EState.cruise:
				this.updateCruise();
				break;
			case EState.finish:
				this.updateFinish();
				break;
		}

		// Runs after the state step in the same Update, once an ad close callback has set the
		// flag.
		if( this.isRequestReward )
		{
			this.addDiamondReward();
			this.isRequestReward = false;
		}

		if( this.isRequestBgmRestart )
		{
			SoundManager.Instance.StopBgm();
			SystemManager.Instance.PlayGameBgm();
			this.isRequestBgmRestart = false;
		}
	}

	/// <summary>
	/// 状態を遷移する
	/// </summary>
	/// <param name="next_state">次の状態</param>
	private void changeState(EState next_state)
	{
		this.nextState = next_state;
	}

	/// <summary>
	/// 画面遷移するまでの待ち状態
	/// </summary>
	private void updateWait()
	{

		if( this.stateCounter == 0 )
		{
			this.pos = this.cachedTransform.localPosition;
			this.pos.x = cEdgePos;
			this.cachedTransform.localPosition = pos;
		}

		// For example, with duration 60 and previousTime 10, the ship leaves once Time.time passes
		// 70. Even then it needs a connection and a loaded video, and it retries each frame.
		if( Time.time - this.previousTime > this.duration && this.IsEnableAds )
		{
			if( ELDETEC.AdListener.Instance.IsLoadedRewardBasedVideo() )
			{
				this.changeState(EState.cruise);
			}
		}
	}

	/// <summary>
	/// 移動して画面外に出るまでの状態
	/// </summary>
	private void updateCruise()
	{
		// Moves left at speed units per second. At speed 200, crossing from 1500 to -1500 takes
		// just over 15 seconds.
		pos.x += -speed * UnityEngine.Time.deltaTime;
		cachedTransform.localPosition = pos;

		if (pos.x < -cEdgePos)
		{
			this.changeState(EState.finish);
		}
	}

	/// <summary>
	/// 移動中の終了処理
	/// </summary>
	private void updateFinish()
	{
		// Only the entry frame counts, so previousTime marks when the ship finished and restarts
		// the wait interval.
		if (0 == stateCounter)
		{
			previousTime = Time.time;
			this.changeState(EState.wait);
		}
	}

	/// <summary>
	/// 宝箱をタップしたときにダイアログを開く
	/// </summary>
	public virtual void OnPointerClick(PointerEventData event_data)
	{
		// Both dialog outcomes switch the scene back to game.
		SystemManager.Instance.ChangeScene(EScene.adship);

		string message = TranslateManager.Instance.GetText("2200");
		CommonDialogManagerEx.Instance.SetDialog(
			message,
			() => {
				this.showRewardVideo();
			},
			() => {
				this.returnToCruise();
			}
		);
		CommonDialogManagerEx.Instance.EnterDialog();
		// returnToCruise resumes from the same pos because it does not re-enter wait.
		this.changeState(EState.dialog);

		// ダイアログを有効化して広告を見ますか？
		// はい -> 広告を見る
		// いいえ -> 前の処理へ戻す
	}

	/// <summary>
	/// Closeボタンの処理(CommonDialogManagerから呼ばれる)。
	/// </summary>
	private void returnToCruise()
	{
		SystemManager.Instance.ChangeScene(EScene.game);	// ポーズからゲームに戻る
		this.changeState(EState.cruise);
	}

	/// <summary>
	/// ダイヤモンドを贈呈する
	/// 動画視聴後のリクエストを受けてUpdateから呼ばれる
	/// </summary>
	[ContextMenu("Add Diamond Reward")]
	private void addDiamondReward()
	{
		// The reward is a fixed 300 diamonds per completed video.
		GameVariables.Instance.AddNumDiamond(300);
	}

	/// <summary>
	/// 動画の再生を開始する。
	/// 賞品を獲得するまでポーズを掛ける必要はない
	/// </summary>
	private void showRewardVideo()
	{
		SystemManager.Instance.ChangeScene(EScene.game);	// ポーズからゲームに戻る
		SoundManager.Instance.StopFadeIntroLoopBgm(1f);

		// Both callbacks capture this local, so closing the video grants the reward only if the
		// reward callback fired first.
		bool has_seen_video = false;

		AdListener.Instance.userCallbackOnReward = ()	// ネット切れたらコールバックが返ってこず、ポーズが永続するので、再起動で直るようにしておきたい
			=> {
				has_seen_video = true;
			};
		AdListener.Instance.userCallbackOnRewardClose = ()	// ネット切れたらコールバックが返ってこず、ポーズが永続するので、再起動で直るようにしておきたい
			=> {
				this.isRequestBgmRestart = true;
				if (has_seen_video)
				{
					this.isRequestReward = true;
				}
			};
		AdListener.Instance.ShowRewardBasedVideo();
		this.isDialoging = false;
		// The ship is hidden and the wait timer restarts whether or not the video is watched to
		// the end.
		this.changeState(EState.finish);
	}
}

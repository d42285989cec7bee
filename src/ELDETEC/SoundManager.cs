/*
 * Plays sound effects and music through the two AudioSources on its object: the first carries the
 * music, the second the effects. Clips are loaded from Resources by name, effects from Sounds/Se/
 * and music from Sounds/Bgm/. A music track plays its intro once and then its loop part over and
 * over; the music stops at once or fades out over a given time.
 */
using UnityEngine;

namespace ELDETEC
{
	//! サウンド管理クラス
	public class SoundManager : SingletonMonoBehaviour<SoundManager>
	{
		protected enum EState
		{
			stop,
			intro,
			loop,
			fadeOut
		}

		//! PlayIntroLoopBgm の番号順の曲名
		protected static readonly string[] cBgmNames = { "game", "result" };
		protected const float cBgmVolume = 1.0f;

		protected AudioSource bgmSource;
		protected AudioSource seSource;
		protected int bgmIndex;
		protected float fadeDuration;

		protected EState currState = EState.stop;
		protected EState nextState = EState.stop;
		protected int stateCounter;
		protected float stateTimer;

		protected override void Awake()
		{
			base.Awake();
			var sources = GetComponents<AudioSource>();
			bgmSource = sources[0];
			seSource = sources[1];
		}

		private void Update()
		{
			stateCounter++;
			stateTimer += Time.deltaTime;
			if (currState != nextState)
			{
				currState = nextState;
				stateCounter = 0;
				stateTimer = 0;
			}

			switch (currState)
			{
			case EState.intro: updateIntro(); break;
			case EState.fadeOut: updateFadeOut(); break;
			}
		}

		private void changeState(EState next_state)
		{
			nextState = next_state;
		}

		public void PlaySe(string name)
		{
			seSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/Se/" + name));
		}

		//---------------------------------------------------------------
		//! イントロ付きループBGMを再生します (0: ゲーム, 1: リザルト)
		//---------------------------------------------------------------
		public void PlayIntroLoopBgm(int index)
		{
			bgmIndex = index;
			playBgm(cBgmNames[index] + "Intro", false);
			changeState(EState.intro);
		}

		public void StopBgm()
		{
			bgmSource.Stop();
			changeState(EState.stop);
		}

		public void StopFadeIntroLoopBgm(float seconds)
		{
			fadeDuration = seconds;
			changeState(EState.fadeOut);
		}

		private void playBgm(string name, bool loop)
		{
			bgmSource.clip = Resources.Load<AudioClip>("Sounds/Bgm/" + name);
			bgmSource.loop = loop;
			bgmSource.volume = cBgmVolume;
			bgmSource.Play();
		}

		private void updateIntro()
		{
			if (!bgmSource.isPlaying)
			{
				playBgm(cBgmNames[bgmIndex] + "Loop", true);
				changeState(EState.loop);
			}
		}

		private void updateFadeOut()
		{
			if (stateTimer >= fadeDuration)
			{
				StopBgm();
				return;
			}
			bgmSource.volume = cBgmVolume * (1.0f - stateTimer / fadeDuration);
		}
	}
}

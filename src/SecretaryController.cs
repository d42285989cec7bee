/*
 * Animates a secretary portrait by swapping sprites from GameVariables.SecretarySprites. Index 1
 * is the resting face, shown at start and at the end of each animation. StartLipSync plays a short
 * talking loop; when it ends, blink reschedules itself every three to five seconds until the
 * object is disabled or lip sync restarts. Only one animation coroutine runs at a time, tracked in
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

public class SecretaryController : MonoBehaviour 
{
	[SerializeField]
	protected Image image;

	/// <summary>
	/// Frame counter shared by both coroutines; each one resets it to 0 when it starts.
	/// </summary>
	protected int animIndex;

	private Coroutine coroutine;

	private void Start() 
	{
		image.sprite = GameVariables.Instance.SecretarySprites[1];
	}

	private void OnDisable() 
	{
		stopCoroutine();
		// Cancelling the pending Invoke stops the self-rescheduling blink loop; it resumes only
		// after the next lip sync ends.
		CancelInvoke();
	}
	
	private void stopCoroutine() 
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}
	}
	
	public void StartLipSync()
	{
		stopCoroutine();
		CancelInvoke();
		coroutine = StartCoroutine("lipSync");
	}

	private void blink() 
	{
		startBlink();

		float invoke_time = UnityEngine.Random.RandomRange(3f, 5f);
		Invoke("blink", invoke_time);
	}

	private void startBlink() 
	{
		stopCoroutine();
		coroutine = StartCoroutine("blinkCoroutine");
	}

	private IEnumerator lipSync()
	{
		// Alternates sprites 1 and 0 for eight frames of 0.08 seconds each (about 0.64 s), then
		// settles on 1.
		animIndex = 0;
		while (true)
		{
			int image_sprite_index = 0;
			if (animIndex%2 == 0) 
			{
				image_sprite_index = 1;
			}
			else 
			{
				image_sprite_index = 0;
			}
			
			animIndex++;
			if (animIndex > 8) 
			{
				image_sprite_index = 1;
				image.sprite = GameVariables.Instance.SecretarySprites[image_sprite_index];
				break;
			}
			
			image.sprite = GameVariables.Instance.SecretarySprites[image_sprite_index];
			yield return new WaitForSeconds(0.08f);
		}

		coroutine = null;
		// The first blink comes one second after talking stops.
		Invoke("blink", 1);
	}

	private IEnumerator blinkCoroutine()
	{
		// Shows sprites 1, 2, 3, 3, 2 at 0.08 seconds each, then returns to 1.
		animIndex = 0;
		while (true)
		{
			int image_sprite_index = 0;
			switch(animIndex) 
			{
			case 0: image_sprite_index = 1; break;
			case 1: image_sprite_index = 2; break;
			case 2: image_sprite_index = 3; break;
			case 3: image_sprite_index = 3; break;
			case 4: image_sprite_index = 2; break;
			case 5: image_sprite_index = 1; break;
			}
			
			animIndex++;
			if (animIndex > 5) 
			{
				image_sprite_index = 1;
				image.sprite = GameVariables.Instance.SecretarySprites[image_sprite_index];
				break;
			}
			
			image.sprite = GameVariables.Instance.SecretarySprites[image_sprite_index];
			yield return new WaitForSeconds(0.08f);
		}
		
		coroutine = null;
	}
}

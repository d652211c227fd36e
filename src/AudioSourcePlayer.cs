/*
 * Plays sound effects by child object name. PlayWithName finds the child, caches its AudioSource
 * and plays it unless effects are muted. Start registers this instance in game data so other
 * scripts can reach it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioSourcePlayer : MonoBehaviour
{
	Dictionary<string, AudioSource> audioDic = new Dictionary<string, AudioSource>();
	// Use this for initialization
	void Start()
	{
		Helper.GD().audioSourcePlayer = this;
	}

	public void Play(AudioSource source)
	{
		source.Play();
	}


	public AudioSource PlayWithName(string name)
	{
		AudioSource source = null;
		if (!Helper.SV().isMuteSXF)
		{

			// A name with no matching child is not cached, so it is looked up again on every call
			// and null is returned.
			if (!audioDic.ContainsKey(name))
			{
				Transform audioTransform = transform.Find(name);
				if (audioTransform != null)
				{
					source = audioTransform.GetComponent<AudioSource>();
					audioDic[name] = source;
				}
			}
			else
			{
				source = audioDic[name];
			}

			if (source != null)
			{
				// "BlockHole" is played through Play on the source itself; every other sound uses
				// PlayOneShot, so repeated calls overlap.
				if (!string.Equals("BlockHole", name))
				{
					source.PlayOneShot(source.clip);
				}
				else
				{
					Play(source);
				}

			}

		}
		return source;
	}

	public void StopWithName(string name)
	{
		if (audioDic.ContainsKey(name))
		{
			audioDic[name].Stop();
		}
	}
}

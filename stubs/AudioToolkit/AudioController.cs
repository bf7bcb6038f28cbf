// Stands in for the ClockStone Audio Toolkit (AudioController, AudioObject, AudioItem, SingletonMonoBehaviour): keeps what is played and the category volumes, plays nothing.
using System.Collections.Generic;
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	public static bool DoesInstanceExist()
	{
		if (!_instance) _instance = FindObjectOfType<T>();
		return _instance != null;
	}
}

[System.Serializable]
public class AudioItem
{
	public float Volume = 1f;
}

public class AudioController : SingletonMonoBehaviour<AudioController>
{
	static readonly Dictionary<string, float> _categoryVolumes = new Dictionary<string, float>();
	static readonly Dictionary<string, AudioItem> _items = new Dictionary<string, AudioItem>();
	static readonly List<AudioObject> _playing = new List<AudioObject>();
	static AudioObject _music;
	static bool _paused;

	public static AudioObject Play(string audioID)
	{
		return Play(audioID, 1f, 0f, 0f);
	}

	/// <summary>
	/// delay and startTime are ignored and the object exists at once; the Audio Toolkit's Play
	/// waits delay seconds and starts the clip at startTime.
	/// </summary>
	public static AudioObject Play(string audioID, float volume, float delay, float startTime)
	{
		AudioObject obj = new GameObject("AudioObject " + audioID).AddComponent<AudioObject>();
		obj.audioID = audioID;
		obj.volume = volume * GetAudioItem(audioID).Volume;
		_playing.RemoveAll(o => !o);
		_playing.Add(obj);
		return obj;
	}

	public static AudioObject PlayMusic(string audioID, float volume, float delay, float startTime)
	{
		StopMusic();
		return _music = Play(audioID, volume, delay, startTime);
	}

	/// <summary>
	/// fadeOut is ignored and each matching object is destroyed at once, whereas the Audio Toolkit
	/// fades the sound out over fadeOut seconds.
	/// </summary>
	public static void Stop(string audioID, float fadeOut)
	{
		foreach (AudioObject obj in _playing.ToArray())
		{
			if (obj && obj.audioID == audioID) obj.Stop();
		}
	}

	public static bool StopMusic()
	{
		return StopMusic(0f);
	}

	public static bool StopMusic(float fadeOut)
	{
		if (!_music) return false;
		_music.Stop();
		_music = null;
		return true;
	}

	public static bool IsPlaying(string audioID)
	{
		return _playing.Exists(o => o && o.audioID == audioID);
	}

	// No audio data ships here: an item is made with its default settings the first time it is asked for.
	public static AudioItem GetAudioItem(string audioID)
	{
		AudioItem item;
		if (!_items.TryGetValue(audioID ?? string.Empty, out item)) _items[audioID ?? string.Empty] = item = new AudioItem();
		return item;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		_categoryVolumes[name] = volume;
	}

	public static void PauseAll()
	{
		_paused = true;
	}

	public static void UnpauseAll()
	{
		_paused = false;
	}

	internal static void Remove(AudioObject obj)
	{
		_playing.Remove(obj);
	}
}

public class AudioObject : MonoBehaviour
{
	public string audioID;
	public float volume = 1f;
	public float pitch = 1f;

	public static float TransformPitch(float semitones)
	{
		return Mathf.Pow(2f, semitones / 12f);
	}

	public void Stop()
	{
		AudioController.Remove(this);
		Destroy(gameObject);
	}
}

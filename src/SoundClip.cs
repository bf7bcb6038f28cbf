/*
 * Plays one named AudioController entry as either a sound or music, but only while the clip is
 * enabled and a controller instance exists. Each successful play stores the name in
 * LastPlayedSound and keeps the returned AudioObject so that Stop and SetVolume can act on it
 * later.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class SoundClip {

	public bool enabled = true;
	
	[SerializeField] string fullPath;
	[SerializeField] string clipName;
    [System.NonSerialized] AudioObject audioObject;

	[SerializeField] int index = -1;

	public SoundClip() {
	}

	public bool CanPlay { get { return enabled && SingletonMonoBehaviour<AudioController>.DoesInstanceExist (); } }
	
	public string LastPlayedSound { get; private set; }
	public int Index {
		get {
			return index;
		}
	}

	public AudioItem AudioItem {
		get {
			return AudioController.GetAudioItem(clipName);
		}
	}

	public AudioObject AudioObject {
		get {
			return audioObject;
		}
	}

	public string AudioClipName {
		get {
			return clipName;
		}
	}

	public bool IsPlaying {
		get {
			return AudioController.IsPlaying(AudioClipName);
		}
	}

    public AudioObject Play() {
		return Play(1);
	}

    public AudioObject Play(float volume, float delay = 0, float startTime = 0)
    {
        if (CanPlay)
        {
			if (!string.IsNullOrEmpty(clipName)) {
				// The name is stored so Stop can target it later. audioObject is replaced on each
				// play, so only the latest playback gets volume changes.
				audioObject = AudioController.Play(LastPlayedSound = clipName, volume, delay, startTime);
				return audioObject;
			} else {
				// An empty name only logs a warning and returns null. Neither audioObject nor
				// LastPlayedSound changes.
				Debug.LogWarning("SoundClip has empty sound defined! " + this + " " + fullPath);
			}
        }
		return null;
	}

	public AudioObject PlayMusic() {
		return PlayMusic(1);
	}

	public AudioObject PlayMusic(float volume, float delay = 0, float startTime = 0) {
		if (CanPlay) {
			if (!string.IsNullOrEmpty(clipName)) {
				audioObject = AudioController.PlayMusic(LastPlayedSound = clipName, volume, delay, startTime);
				return audioObject;
			} else {
				Debug.LogWarning("SoundClip has empty music defined! " + this + " " + fullPath);
			}
		}
		return null;
	}

	public void Stop() {
		Stop(-1f);
	}

	public void Stop(float fadeOutLength) {
		// Nothing happens unless a play has been recorded since the last Stop. Clearing both
		// fields makes a second Stop a no-op.
		if (!string.IsNullOrEmpty(LastPlayedSound)){
			AudioController.Stop(LastPlayedSound, fadeOutLength);
            audioObject = null;
			LastPlayedSound = null;
		}
	}

	public bool StopMusic() {
        // Only audioObject is cleared here. LastPlayedSound keeps its value, so a later Stop still
        // passes that name to the controller.
        audioObject = null;
		return AudioController.StopMusic();
	}

	public bool StopMusic(float fadeOut) {
        audioObject = null;
		return AudioController.StopMusic (fadeOut);
	}

	public void SetVolume(float volume) {
		SetVolume(volume, 0, DG.Tweening.Ease.Linear);
	}

	public void SetVolume(float volume, float time, DG.Tweening.Ease ease = DG.Tweening.Ease.Linear) {
		if (audioObject != null) {
			// A positive time tweens the volume from its current value to the target with DOTween.
			// Zero or a negative time sets it at once.
			if (time > 0) {
				DG.Tweening.DOTween.To (() => {return audioObject.volume;}, v => {audioObject.volume = v;}, volume, time).SetEase(ease);
			} else {
				audioObject.volume = volume;
			}
		}
	}
}

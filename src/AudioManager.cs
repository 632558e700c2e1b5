/*
 * Plays named clips loaded once from Resources/Sound through one shared manager, with one source
 * for music and one for effects. Instance finds or builds the manager, Awake fills a clip table
 * keyed by clip name, and the play methods look names up there, doing nothing when a name is
 * absent.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {

    private static AudioManager instance;

    public static AudioManager Instance {
        get {
            if (instance == null) {
                // Reuses a manager already in the scene and only creates a new GameObject if none
                // exists, with the music source Awake needs.
                instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
                if (instance == null) {
                    GameObject audioObject = new GameObject("AudioManager");
                    audioObject.AddComponent<AudioSource>();
                    instance = audioObject.AddComponent<AudioManager>();
                }
            }
            return instance;
        }
    }

    private Dictionary<string, AudioClip> _soundDictionary;
    public AudioSource bgAudioSource;
    public AudioSource audioSourceEffect;

    private void Awake() {
        _soundDictionary = new Dictionary<string, AudioClip>();
        // Each clip name under Sound must be unique, because Dictionary.Add throws on a repeated
        // key.
        AudioClip[] audioClipArr = Resources.LoadAll<AudioClip>("Sound");
        AudioSource[] audioSourceArr = GetComponents<AudioSource>();
        // The first AudioSource on the object becomes the music source, and Awake throws if the
        // object has none.
        bgAudioSource = audioSourceArr[0];

        foreach (var item in audioClipArr) {
            _soundDictionary.Add(item.name, item);
        }
    }

    public void PlayBGaudio(string audioName) {
        if (_soundDictionary.ContainsKey(audioName)) {
            bgAudioSource.clip = _soundDictionary[audioName];
            bgAudioSource.Play();
        }
    }
    public void PlayAudioEffect(string audioEffectName) {
        if (_soundDictionary.ContainsKey(audioEffectName)) {
            audioSourceEffect.clip = _soundDictionary[audioEffectName];
            audioSourceEffect.Play();
        }
    }

    /// <summary>
    /// 根据章节播放背景音乐
    /// </summary>
    public void PlayerBGMByChapter() {
        // For chapter 3 the name is "bgm03" and chapter 12 gives "bgm012", which plays only if a
        // clip has that exact name.
        PlayBGaudio("bgm0" + Player.GetInstance().getCurChapterId());
    }
}

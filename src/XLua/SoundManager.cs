/*
 * Plays background music and sound effects chosen by clip name from AudioList. Awake publishes the
 * most recently awakened instance through GetInstance and makes sure an AudioSource exists for
 * looping background music. The PlayerPrefs keys "BgMusic" and "effectMusic" hold mute flags in
 * which 1 means off. Get, LoadAudioClip and LoadAssetBundle form an asynchronous chain that
 * downloads a bundle from GNet.assetFolder, takes a clip out of it and caches it in sounds under
 * "bundle.asset".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
namespace XLua{
    public class SoundManager : MonoBehaviour {
        /// <summary>
        /// Each Awake overwrites this, so GetInstance returns the last instance that woke up.
        /// </summary>
        static SoundManager Instance;
        /// <summary>
        /// One extra AudioSource per effect name, added the first time PlaySoundEff plays that
        /// name.
        /// </summary>
        Dictionary<string,AudioSource> audios = new Dictionary<string,AudioSource>();
        private AudioSource audio;
        /// <summary>
        /// Clip cache keyed by "abName.assetName", filled by Get.
        /// </summary>
        Hashtable sounds = new Hashtable();


        /// <summary>
        /// Name of the background clip now playing; empty after StopBackSound.
        /// </summary>
        string backSoundKey = string.Empty;
        delegate void GetBack(AudioClip clip,string key);
        public List<AudioClip> AudioList = new List<AudioClip>();
        public static SoundManager GetInstance() {
            return Instance;
        }

        void Awake() {
            Instance = this;
            audio = GetComponent<AudioSource>();
            // Volume is set from the saved flag only when the AudioSource is newly added; a
            // missing key reads as 0 and gives full volume.
            if (audio==null)
            {
                audio= gameObject.AddComponent<AudioSource>();
                if (PlayerPrefs.GetInt("BgMusic")== 1) {
                    audio.volume=0;
                }
                else if (PlayerPrefs.GetInt("BgMusic")==0) {   
                    audio.volume=1;
                }
            }
        }


        /// <summary>
        /// 播放背景音樂
        /// </summary>
        /// <param name="assetName">Asset name.</param>
        public void PlayBackSound (string assetName, string abName="Audio"){
            ///关闭背景音乐
            if (assetName=="CloseBgMusic"&&PlayerPrefs.GetInt("BgMusic")==0&&audio.volume==1)
            {
                // "CloseBgMusic" and "OpenBgMusic" act as commands, and each switches only when
                // the saved flag and the current volume agree.
                PlayerPrefs.SetInt("BgMusic",1);
                audio.volume=0;
            }
              ///打开背景音乐
            if (assetName=="OpenBgMusic"&&PlayerPrefs.GetInt("BgMusic")==1&&audio.volume==0)
            {   
                PlayerPrefs.SetInt("BgMusic",0);
                audio.volume=1;
            }   
            // Asking for the track already playing does nothing, so it does not restart from the
            // beginning.
            if (assetName == backSoundKey)return;
            // The first clip with a matching name is used; if none matches, the current music
            // keeps playing and backSoundKey stays unchanged.
            for (int i = 0; i < AudioList.Count; i++)
            {
                if (AudioList[i] != null && AudioList[i].name == assetName)
                {
                    audio.loop = true;
                    audio.clip = AudioList[i];
                    audio.Play();
                    backSoundKey = assetName;
                    break;
                }
            }
        }

        public void StopBackSound() {
            // Clearing the key lets a later PlayBackSound with the same name start that track
            // again.
            backSoundKey = string.Empty;
            audio.Stop();
        }
           /// <summary>
        /// 播放游戏音效
        /// </summary>
        /// <param name="assetName">Asset name.</param>
        public void PlaySound (string assetName, string abName="Audio"){
            ///防止游戏音乐逻辑错误,直接返回
            if (PlayerPrefs.GetInt("effectMusic")==1)
            {
                return;
            }  
            for (int i = 0; i < AudioList.Count; i++)
            {
                if (AudioList[i] != null && AudioList[i].name == assetName)
                {
                     // The effect plays at the camera's position on a temporary source; with no
                     // main camera, nothing plays.
                     if(Camera.main == null) return;
                     AudioSource.PlayClipAtPoint(AudioList[i], Camera.main.transform.position);
                     break;
                }
            }
        }


          /// <summary>
        /// 游戏音效可重复
        /// </summary>
        /// <param name="assetName">Asset name.</param>
        public void PlaySoundEff (string assetName, string abName="Audio"){
             ///防止游戏音乐逻辑错误,直接返回
            if (PlayerPrefs.GetInt("effectMusic")==1)
            {
                return;
            } 
            
            // There is no break, so every clip in AudioList with this name plays, each on the same
            // source for that name.
            for (int i = 0; i < AudioList.Count; i++)
            {
                if (AudioList[i] != null && AudioList[i].name == assetName)
                {
                     if(!audios.ContainsKey(assetName))
                     {
                         audios.Add(assetName,this.gameObject.AddComponent<AudioSource>());
                     }
                     // Stopping first cuts off the previous play of the same name so repeats do
                     // not pile up, while effects with different names can overlap.
                     audios[assetName].Stop();
                     audios[assetName].PlayOneShot(AudioList[i]);
                }
            }
        }

        private void Get(string abName,string assetName, GetBack cb){           
            // For example, abName "Audio" and assetName "click" give the key "Audio.click".
            string key = abName + "." + assetName;
            // A Hashtable returns null for a missing key, so an uncached clip is loaded and
            // cached; a failed load is not cached and is tried again on the next call.
            if (sounds[key] == null) {
                LoadAudioClip(abName,assetName, (Object obj) => {
                    if (obj == null) {
                        Debug.Log("PlayBackSound fail");
                        cb (null,key);
                        return;
                    }                   
                    sounds.Add(key, obj);
                    cb (obj as AudioClip,key);
                });
            } else {
                cb (sounds[key] as AudioClip,key);
            }
        }

        private void LoadAudioClip(string abName, string assetName, System.Action<Object> cb)
        {
            StartCoroutine(LoadAssetBundle(abName, (Object obj) =>
            {
                if (obj == null)
                {
                    Debug.Log("PlayBackSound fail");
                    cb(null);
                    return;
                }
                AssetBundle bundle = obj as AssetBundle;
                AudioClip clip = bundle.LoadAsset<AudioClip>(assetName);
                // Unload(false) frees the bundle but keeps the clip that was already loaded from
                // it.
                bundle.Unload(false);
                cb(clip);
            }));
        }

        IEnumerator LoadAssetBundle(string abName, System.Action<Object> cb)
        {
            // The bundle is read from GNet.assetFolder + "/" + abName + ".ab", and the request is
            // disposed after the callback runs.
            using (var request = UnityWebRequest.Get(GNet.assetFolder + "/" + abName + ".ab"))
            {
                yield return request.SendWebRequest();
                if (request.error != null)
                {
                    Debug.LogError(request.error);
                    // Any request error ends the chain with a null result, which LoadAudioClip and
                    // Get pass on to their callbacks.
                    cb(null);
                }
                else
                {
                    byte[] fileData = request.downloadHandler.data;
                    AssetBundle bundle = AssetBundle.LoadFromMemory(fileData);
                    cb(bundle);
                }
            }
        }   
    }
}

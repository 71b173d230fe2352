// Stand-in for the game engine's (Unity's) audio, camera and saved settings. The audio device is
// not rebuilt: AudioSource keeps its state and logs what would sound. The camera maps world units
// to screen pixels. PlayerPrefs are kept in a file in persistentDataPath.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("AudioSource plays " + (clip == null ? "nothing" : clip.name) + (loop ? " (loop)" : string.Empty) + " at volume " + volume);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            isPlaying = true;
            Debug.Log("AudioSource plays once " + clip.name + " at volume " + volume);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            AudioSource source = new GameObject("One shot audio").AddComponent<AudioSource>();
            source.transform.position = position;
            source.PlayOneShot(clip);
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Object.FindObjectOfType(typeof(Camera)) as Camera; }
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return worldPoint;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 scale = rect.localScale;
            localPoint = new Vector2((screenPoint.x - rect.position.x) / scale.x, (screenPoint.y - rect.position.y) / scale.y);
            return true;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string loadedFrom;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int eq = line.LastIndexOf('=');
                            values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in values)
            {
                lines.Add(kv.Key + "=" + kv.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}

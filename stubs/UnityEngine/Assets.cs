// Stand-in for the Unity engine: assets (Texture, Texture2D, AudioClip, TextAsset) and the Camera and AudioSource components.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int nWidth;
        internal int nHeight;

        public virtual int width { get { return nWidth; } }
        public virtual int height { get { return nHeight; } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            nWidth = width;
            nHeight = height;
        }

        // The size from a PNG's IHDR header; anything else gives the engine's 8x8 placeholder.
        internal static Texture2D fromImage(byte[] arrBytes, string strName)
        {
            Texture2D tex = new Texture2D(8, 8);
            tex.name = strName;
            if (arrBytes != null && arrBytes.Length >= 24 && arrBytes[0] == 0x89 && arrBytes[1] == 'P' && arrBytes[2] == 'N' && arrBytes[3] == 'G')
            {
                tex.nWidth = (arrBytes[16] << 24) | (arrBytes[17] << 16) | (arrBytes[18] << 8) | arrBytes[19];
                tex.nHeight = (arrBytes[20] << 24) | (arrBytes[21] << 16) | (arrBytes[22] << 8) | arrBytes[23];
            }
            return tex;
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip(string strName)
        {
            name = strName;
        }
    }

    public class TextAsset : Object
    {
        byte[] arrBytes;

        internal TextAsset(string strName, byte[] arrData)
        {
            name = strName;
            arrBytes = arrData;
        }

        public byte[] bytes { get { return arrBytes; } }
        public string text { get { return Encoding.UTF8.GetString(arrBytes).TrimStart('\uFEFF'); } }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField]
        float fOrthographicSize = 5f;

        public float orthographicSize
        {
            get { return fOrthographicSize; }
            set { fOrthographicSize = value; }
        }

        // The enabled cameras of active objects, in creation order.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> lstCameras = new List<Camera>();
                foreach (GameObject go in EngineLoop.lstObjects)
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Component comp in go.lstComponents)
                    {
                        Camera cam = comp as Camera;
                        if (cam != null && cam.enabled) lstCameras.Add(cam);
                    }
                }
                return lstCameras.ToArray();
            }
        }
    }

    // No sound here: it keeps what plays.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip kClip;
        [SerializeField]
        bool bLoop;
        bool bPlaying;

        public AudioClip clip
        {
            get { return kClip; }
            set { kClip = value; }
        }

        public bool loop
        {
            get { return bLoop; }
            set { bLoop = value; }
        }

        public bool isPlaying { get { return bPlaying; } }

        /// <summary>
        /// Only sets a flag, and only when a clip is set. No sound plays, and isPlaying stays true
        /// until Stop, unlike Unity, where a clip that does not loop stops playing at its end.
        /// </summary>
        public void Play() { bPlaying = kClip != null; }
        public void Stop() { bPlaying = false; }
        /// <summary>
        /// Does nothing in this stub, while Unity plays the clip once through the source.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }
}

// Stand-in for the OBDAVIA MobileMovieTexture plug-in: opens an .ogv movie, keeps its play clock with Time and gives the materials its frame texture (no decoding: frames stay blank).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using UnityEngine;

namespace OBDAVIA
{
    public class MobileMovieTexture : MonoBehaviour
    {
        /// <summary>The movie file; relative to the StreamingAssets folder unless AbsolutePath.</summary>
        public string Path { get; set; }
        public bool AbsolutePath { get; set; }
        /// <summary>Opens and plays the movie when the component starts.</summary>
        public bool PlayAutomatically { get; set; }
        /// <summary>Seeks land on key frames (the stand-in has no frames: every seek is exact).</summary>
        public bool SeekKeyFrame { get; set; }
        /// <summary>While set, the play position holds.</summary>
        public bool Pause { get; set; }

        readonly List<Material> mMaterials = new List<Material>();
        Texture2D mFrame;
        bool mPlaying;
        double mDuration;
        double mPosition;

        public bool IsPlaying
        {
            get { return mPlaying; }
        }

        /// <summary>Seconds, read from the movie file (the stand-in's movie form is JSON: {"duration": 3.0}); 0 when unknown.</summary>
        public double Duration
        {
            get { return mDuration; }
        }

        /// <summary>Seconds from the start; advances with Time.deltaTime while playing and not paused, looping at Duration.</summary>
        public double PlayPosition
        {
            get { return mPosition; }
            set { mPosition = Math.Max(0.0, mDuration > 0.0 ? Math.Min(value, mDuration) : value); }
        }

        /// <summary>The material shows the movie's frames.</summary>
        public void addTexture(Material material)
        {
            mMaterials.Add(material);
            if (mFrame != null)
            {
                material.mainTexture = mFrame;
            }
        }

        void Start()
        {
            if (PlayAutomatically)
            {
                Open();
            }
        }

        void Open()
        {
            string file = AbsolutePath ? Path : System.IO.Path.Combine(Application.dataPath, "StreamingAssets", Path);
            if (!File.Exists(file))
            {
                Debug.LogError("MobileMovieTexture: could not open " + file);
                return;
            }
            mDuration = ReadDuration(file);
            mPosition = 0.0;
            mFrame = new Texture2D(2, 2);
            foreach (Material material in mMaterials)
            {
                material.mainTexture = mFrame;
            }
            mPlaying = true;
        }

        static double ReadDuration(string file)
        {
            string text = File.ReadAllText(file).Trim();
            if (!text.StartsWith("{"))
            {
                return 0.0;
            }
            try
            {
                IDictionary movie = JsonReader.Deserialize(text) as IDictionary;
                return movie != null && movie.Contains("duration") ? Convert.ToDouble(movie["duration"]) : 0.0;
            }
            catch (System.Text.Json.JsonException)
            {
                return 0.0;
            }
        }

        void Update()
        {
            if (!mPlaying || Pause)
            {
                return;
            }
            mPosition += Time.deltaTime;
            if (mDuration > 0.0 && mPosition >= mDuration)
            {
                mPosition %= mDuration;
            }
        }
    }
}

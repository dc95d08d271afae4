// Stand-in for Unity Standard Assets' Antialiasing image effect (the project's copy with mCallBack): passes the camera's image through and hands the rendered image to mCallBack.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public enum AAMode
    {
        FXAA3Console
    }

    public class Antialiasing : MonoBehaviour
    {
        public delegate void OnRenderCallBack(RenderTexture source);

        public AAMode mode = AAMode.FXAA3Console;
        public float edgeThreshold = 0.2f;
        public float edgeThresholdMin = 0.05f;
        public float edgeSharpness = 4.0f;

        /// <summary>Called with the camera's rendered image each time the effect runs.</summary>
        public OnRenderCallBack mCallBack;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination);
            if (mCallBack != null)
            {
                mCallBack(source);
            }
        }
    }
}

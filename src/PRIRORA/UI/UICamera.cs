/*
 * Camera component that copies a screen region into a texture on request. StartScreenShot stores
 * the rectangle and callback, OnPostRender reads the pixels after the camera renders, and a later
 * Update hands the texture to the callback once. The last one to wake becomes Instance.
 */
using UnityEngine;

namespace PRIRORA.UI
{
    /// <summary>
    /// Encapsulator class for Unity's Camera
    /// Supplements additional functionality, especially for UI
    /// </summary>
    [DisallowMultipleComponent]
    public class UICamera : MonoBehaviour
    {
        private static UICamera s_instance = null;
        public static UICamera Instance
        {
            get { return s_instance; }
        }

        public delegate void OnScreenShotDone(Texture2D texture);

        Texture2D m_screenShot;
        Rect m_screenShotPos = new Rect();
        OnScreenShotDone m_onFinish;

        public Texture2D Screenshot
        {
            get
            {
                return m_screenShot;
            }
        }

        public void StartScreenShot(Rect worldPos, OnScreenShotDone ssDeleg)
        {
            // Clearing the old texture makes Update wait for this capture.
            m_screenShot = null;
            m_screenShotPos = worldPos;
            m_onFinish = ssDeleg;
        }

        void Awake()
        {
            s_instance = this;
        }

        void Update()
        {
            if(m_onFinish != null)
            {
                if(m_screenShot != null)
                {
                    m_onFinish(m_screenShot);
                    m_onFinish = null;
                }
            }
        }

        void OnPostRender()
        {
            // Zero width and height mean no request is pending; resetting to that after capturing
            // limits each request to one read.
            if(m_screenShotPos.height == 0 && m_screenShotPos.width == 0)
            {
                return;
            }

            // Shifts the center by half the screen minus half the region. For example, on an 800
            // by 600 screen, a 200 by 100 region centred at 0,0 ends up spanning x 200 to 400 and
            // y 200 to 300.
            m_screenShotPos.center += new Vector2((Screen.width * 0.5f) - m_screenShotPos.width / 2, (Screen.height * 0.5f) - m_screenShotPos.height / 2);

            Texture2D ss = new Texture2D(Mathf.FloorToInt(m_screenShotPos.width), Mathf.FloorToInt(m_screenShotPos.height), TextureFormat.RGB24, false);
            ss.ReadPixels(m_screenShotPos, 0, 0);
            ss.Apply();

            m_screenShot = ss;
            m_screenShotPos = new Rect();
        }
    }
}

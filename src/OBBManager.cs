/*
 * Scene that, on initialization, records itself as Instance, takes the download UI root from
 * OBBMainManager, and wires that root's ok button so the button's hover delegate fetches the OBB
 * and then starts the level load through OBBMainManager.
 */
using UnityEngine;
using PRIRORA.UI;

public class OBBManager : Scene
{
    #region Inspector Properties
    #endregion

    #region Properties
    private GameObject m_rootObj;

    private Transform m_downloadObjectRoot;
    #endregion

    #region Static Methods
    private static OBBManager s_instance = null;

    public static OBBManager Instance
    {
        get
        {
            return s_instance;
        }
    }

    #endregion

    #region Virtual Methods
    /// <summary>
    /// Instance is set before the null check, so it points here even when a null param stops setup;
    /// m_rootObj then stays null and _HasInitializeScene returns false.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
        s_instance = this;

        if (param == null)
        {
            return;
        }

        m_downloadObjectRoot = OBBMainManager.Instance.m_downloadObjectRoot;

        if (m_downloadObjectRoot != null)
        {
            m_rootObj = m_downloadObjectRoot.gameObject;
            Transform t = m_downloadObjectRoot.transform.FindChild("MIDDLE_CENTER/ok button");
            if (t != null)
            {
                UIButton button = UILib.AddDefaultButton(t, delegate { return; }, true);
                Debug.Log(button);
                // The click delegate passed to AddDefaultButton above is empty, so this hover
                // delegate is where the work is attached; FetchOBB runs before StartLoadLevel.
                button.HoverOverDeleg = delegate {
                    Debug.Log("TEST"); 
                    GooglePlayDownloader.FetchOBB();
                    OBBMainManager.Instance.StartLoadLevel(); 
                };
            }
        }
        
    }

    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
        {
            return false;
        }

        return true;
    }

    protected override void _UnpauseScene()
    {
        Root.SetActive(true);
    }

    protected override void _DisposeScene()
    {
        
    }

    protected override void _UpdateScene(float dt)
    {
        
    }
    #endregion
}

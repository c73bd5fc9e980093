/*
 * A singleton manager for the game. _Initialize publishes the instance, creates the game database,
 * creates the CharacterManager and builds the Cafe. Callers such as the flag-giving screen read
 * the cafe's areas through GetCafe. The update, pause and dispose hooks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using IntList = System.Collections.Generic.List<int>;
using StringList = System.Collections.Generic.List<string>;

public class GameManager : Manager
{
    /// <summary>
    /// Null until _Initialize runs, so static access before that returns null.
    /// </summary>
    private static GameManager m_instance = null;

    private GameDatabase m_database;
    private Cafe m_cafe;

    private float m_currentTime;

    public static GameManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    public GameDatabase GetDatabase
    {
        get
        {
            return m_database;
        }
    }

    public Cafe GetCafe
    {
        get
        {
            return m_cafe;
        }
    }


    public float CurrentTime
    {
        get
        {
            return m_currentTime;
        }
    }

    #region MyParent Functions

    protected override bool _HasInitialized()
    {
        // Reports ready unconditionally, because all of its setup happens inside _Initialize.
        return true;
    }

    protected override void _Initialize(params object[] param)
    {
        m_instance = this;
        m_database = new GameDatabase();
        _InitializeManagers();
        _InitializeCafe();
    }

    protected override void _Update(float dt)
    {
        
    }

    #region Pause/Dispose Implementation
    protected override void _Pause()
    {
       
    }

    protected override void _Unpause()
    {
        
    }

    protected override void _Dispose()
    {
        
    }

    #endregion

    #endregion

    

    private void _InitializeManagers()
    {
        UtilityLib.CreateManager<CharacterManager>(this);
        
    }

    private void _InitializeCafe()
    {
        // The guard keeps an existing cafe, so a second call neither rebuilds nor re-initializes
        // it.
        if (m_cafe == null)
        {
            m_cafe = new Cafe();
            m_cafe.Initialize();
        }
    }

    public void ResetManagers()
    {
        
    }
}

/*
 * Shows the credits screen. It loads and instantiates the credits prefab under the scene root,
 * stretches its background, and fills the prefab's creator with the credits list before calling
 * Finish. Each scene update advances the scroll and leaves the scene once the scroll reports done.
 * While a touch is down, automatic scrolling pauses and the touch's vertical drag moves the scroll
 * instead. The device back button leaves at any time.
 */
using PRIRORA.UI;
using UnityEngine;

public class CreditsScene : Scene
{
	#region Scene Implementations
	protected override void _InitializeScene(params object[] param)
	{
        // If the prefab cannot be loaded the method stops early, and _HasInitializeScene then
        // reports the scene as not initialized.
        m_rootObj = Resources.Load<GameObject>("Prefabs/Credits Root");
        if (m_rootObj == null) return;
        // Replaces the prefab reference with the live clone, which is what the rest of the scene
        // works on.
        m_rootObj = Instantiate(m_rootObj) as GameObject;
        m_rootObj.transform.parent = this.Root.transform;
        m_rootObj.transform.localScale = Main.Instance.AspectScale;
        Transform background = m_rootObj.transform.FindChild("bg");
        UtilityLib.SetLossyScale(background, new Vector3(Screen.width, Screen.height, 1f));
        Transform credits = m_rootObj.transform.FindChild("creator");
        // Without a child named creator nothing is built and m_creditsAnimator stays null, which
        // _HasInitializeScene treats as a failed setup.
        if(credits != null)
        {
            m_creditsAnimator = credits.GetComponent<CreditsCreator>();
            // Initialize must come first because it creates the creator's entry list and resets
            // its line count.
            m_creditsAnimator.Initialize(CreditsCreator.CreditsAnimation.SCROLLING_UP);
            
            #region Original Credits
            #region Credits
            // Each Group reads CreditsCreator.Instance, which the creator's Awake sets, so the
            // clone's creator has to be the one that woke last for the headings to land under it.
            CreditsCreator.Group creditsTitle = new CreditsCreator.Group("Credits", credits);
            m_creditsAnimator.AddGroup(creditsTitle);
            // One blank line between headings; entries stack in exactly the order they are added.
            m_creditsAnimator.AddSpace(1);
            #endregion

            #region Game Producer
            CreditsCreator.Group gameProducer = new CreditsCreator.Group("Game Producer", credits);
            gameProducer.AddMember("Alex Morgan");
            // Members are built here, after every AddMember for the group and before Finish, which
            // needs the group's last member position.
            gameProducer.InitializeMembers();
            m_creditsAnimator.AddGroup(gameProducer);
            m_creditsAnimator.AddSpace(1);
            #endregion
            #region Project Manager
            CreditsCreator.Group projectManager = new CreditsCreator.Group("Project Manager and Lead Developer", credits);
            projectManager.AddMember("Jordan Reyes");
            projectManager.InitializeMembers();
            m_creditsAnimator.AddGroup(projectManager);
            m_creditsAnimator.AddSpace(1);
            #endregion
            #region UI/UX Developer
            CreditsCreator.Group uiUxDev = new CreditsCreator.Group("UI/UX and Database Developer", credits);
            uiUxDev.AddMember("Sam Porter");
            uiUxDev.InitializeMembers();
            m_creditsAnimator.AddGroup(uiUxDev);
            m_creditsAnimator.AddSpace(1);
            #endregion
            #region Gameplay Developer
            CreditsCreator.Group gameplayDev = new CreditsCreator.Group("Gameplay Developer", credits);
            gameplayDev.AddMember("Chris Lowell");
            gameplayDev.InitializeMembers();
            m_creditsAnimator.AddGroup(gameplayDev);
            m_creditsAnimator.AddSpace(1);
            #endregion
            #region Creative Writer
            CreditsCreator.Group creativeWriter = new CreditsCreator.Group("Creative Director and Writer", credits);
            creativeWriter.AddMember("Dana Whitfield");
            creativeWriter.InitializeMembers();
            m_creditsAnimator.AddGroup(creativeWriter);
            m_creditsAnimator.AddSpace(1);
            #endregion
            #region UI/UX Designer
            CreditsCreator.Group uiUxDes = new CreditsCreator.Group("Design Team Lead and UI/UX Designer", credits);
            uiUxDes.AddMember("Morgan Ellis");
            uiUxDes.InitializeMembers();
            m_creditsAnimator.AddGroup(uiUxDes);
            m_creditsAnimator.AddSpace(1);
            #endregion
            #region Lead Character Designer
            CreditsCreator.Group leadCharDes = new CreditsCreator.Group("Lead Character Artist", credits);
            leadCharDes.AddMember("Taylor Brooks");
            leadCharDes.InitializeMembers();
            m_creditsAnimator.AddGroup(leadCharDes);
            m_creditsAnimator.AddSpace(1);
            #endregion
            #region Design Team
            CreditsCreator.Group coreDesTeam = new CreditsCreator.Group("Core Design Team", credits);
            coreDesTeam.AddMember("Riley Hart");
            coreDesTeam.AddMember("Casey Lin");
            coreDesTeam.AddMember("Jamie Stone");
            coreDesTeam.InitializeMembers();
            // No AddSpace follows, so the next heading starts on the line right after this group's
            // last member.
            m_creditsAnimator.AddGroup(coreDesTeam);
            #endregion
            #region Illustrators
            CreditsCreator.Group illustrators = new CreditsCreator.Group("Illustrator", credits);
            illustrators.AddMember("Pixelbird");
            illustrators.AddMember("Avery Quinn");
            illustrators.InitializeMembers();
            m_creditsAnimator.AddGroup(illustrators);
            m_creditsAnimator.AddSpace(1);
            #endregion
            #region Localization
            #region French
            CreditsCreator.Group frLocalization = new CreditsCreator.Group("<France Localization>", credits);
            // The empty member still gets its own text object and its own line, so this group ends
            // one line lower than its single visible name.
            frLocalization.AddMember("Claire Dubois"); frLocalization.AddMember(string.Empty);
            frLocalization.InitializeMembers();
            // The localization groups follow one another with no spacer line until the last of
            // them.
            m_creditsAnimator.AddGroup(frLocalization);
            #endregion
            #region Indonesian
            CreditsCreator.Group idLocalization = new CreditsCreator.Group("<Indonesian Localization>", credits);
            idLocalization.AddMember("Luna"); idLocalization.AddMember("Sari Putri"); idLocalization.AddMember("Mira Kusuma");
            idLocalization.InitializeMembers();
            m_creditsAnimator.AddGroup(idLocalization);
            #endregion
            #region Portuguese
            CreditsCreator.Group ptBRLocalization = new CreditsCreator.Group("<Portuguese Localization>", credits);
            ptBRLocalization.AddMember("Ana Souza"); ptBRLocalization.AddMember("Bruna Lima"); ptBRLocalization.AddMember("Julia Costa");
            ptBRLocalization.InitializeMembers();
            m_creditsAnimator.AddGroup(ptBRLocalization);
            #endregion
            #region Spanish
            CreditsCreator.Group spMXLocalization = new CreditsCreator.Group("<Spanish Localization>", credits);
            spMXLocalization.AddMember("Lucía Gómez"); spMXLocalization.AddMember("Sofía Ruiz"); spMXLocalization.AddMember("Valeria Ortiz");
            spMXLocalization.InitializeMembers();
            m_creditsAnimator.AddGroup(spMXLocalization);
            m_creditsAnimator.AddSpace(1);
            #endregion
            #endregion
            #region Ending
            // This final heading has no members and no spacer after it, so it becomes the
            // creator's last group. The scroll target is computed from it, and the scroll ends
            // when it reaches the top of the screen.
            CreditsCreator.Group ending = new CreditsCreator.Group("Lanbetor Labs 2016", credits);
            m_creditsAnimator.AddGroup(ending);
            #endregion
            #endregion
            // Lays out all entries and fixes the scroll range from the creator's current position,
            // so it must come after the prefab has been placed and scaled.
            m_creditsAnimator.Finish();
        }
	}

	protected override bool _HasInitializeScene()
	{
        // Setup counts as done only when both the clone and its creator component exist.
        if (m_rootObj == null || m_creditsAnimator == null)
        {
            return false;
        }
		return true;
	}

    public override void OnDeviceBackButtonPress()
    {
        _ExitScene();
    }

	protected override void _UpdateScene(float dt)
	{
        // UpdateAnimation returns true once the scroll has finished, which leaves the scene.
        if(m_creditsAnimator != null && m_creditsAnimator.UpdateAnimation(dt))
        {
            _ExitScene();
        }
        // A held touch pauses automatic scrolling and feeds the first touch's vertical movement,
        // as a fraction of screen height, into Pan. For example, a 100 pixel move on a 1000 pixel
        // tall screen shifts the scroll timer by 0.1, one tenth of the whole scroll. Lifting all
        // touches resumes automatic scrolling from wherever the drag left it.
        if(TapHandler.TouchCount > 0)
        {
            m_creditsAnimator.IsPausing(true);
            m_creditsAnimator.Pan(TapHandler.GetTouch(0).deltaPosition.y / Screen.height);
        }else
        {
            m_creditsAnimator.IsPausing(false);
        }
	}

    private void _ExitScene()
    {
        // Exiting is skipped when no scene manager exists.
        if(SceneManager.Instance != null)
        {
            SceneManager.Instance.ExitCurrentScene();
        }
    }
    #endregion
    #region Member Variables
    private GameObject m_rootObj;
    private CreditsCreator m_creditsAnimator;
    #endregion
}

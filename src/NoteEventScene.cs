/*
 * Shows one character's note as typewriter text over a stretched background, then closes itself.
 * _InitializeScene takes the character id from param[0], marks it seen and saves, drops the
 * character from GameParam.s_newNoteList, and calls _OnNextButtonPress twice; _UpdateScene calls
 * the same method on each single-touch release. m_textIndex is the shared step counter: at 0 the
 * note text is shown, and at 1 or more the scene exits and, while s_newNoteList still holds
 * characters, opens another NoteEventScene for the first of them.
 */
using UnityEngine;
using PRIRORA.UI;
using System.Collections.Generic;

public class NoteEventScene : Scene
{
    //PRIVATE VARIABLES.--------------------
    private GameObject m_rootObj;
    private UIText m_text;
    private int m_charIndex;
    private string m_charName = string.Empty;
    /// <summary>
    /// -1 means no text has been set yet; _UpdateScene keeps the head hidden while it is -1.
    /// </summary>
    private int m_textIndex = -1;
    private GameObject m_headObj;

    //PROPERTIES.---------------------------
    //INHERIT METHODS.----------------------
    protected override void _InitializeScene(params object[] param)
    {
        m_rootObj = ResourceLoader.GetResource(PrefabID.NoteEventRoot);

        if (m_rootObj == null || CharacterManager.Instance == null)
        {
            return;
        }

        if(param.Length < 1)
        {
            return;
        }

        int charId = (int)param[0];

        // A second parameter, of any value, marks the menu case, the only case where photo "0" is
        // shown.
        bool isMenu = param.Length == 2;

        if(DataManager.Instance != null)
        {
            DataManager.Instance.SetToSeen(charId);
            DataManager.Instance.SaveToDevice();
        }

        Transform photo = m_rootObj.transform.FindChild("0");
        if(photo != null)
        {
            UtilityLib.SafeSetActive(photo, isMenu);
            if (isMenu)
            {
                SVGImporter.SVGRenderer rend = photo.GetComponent<SVGImporter.SVGRenderer>();
                if (rend != null)
                {
                    // The asset id is the character id offset from NOTE_CHAR_BROCOLI, e.g. id 3
                    // loads NOTE_CHAR_BROCOLI + 3.
                    SVGImporter.SVGAsset asset = ResourceLoader.GetResource(SVGAssetID.NOTE_CHAR_BROCOLI + charId);
                    rend.vectorGraphics = asset;
                }
            }
        }



        //Grab the necessary values...
        Character curChar = CharacterManager.Instance.CharacterList[charId];

        //Get some data...
        m_charName = curChar.CharacterNames[0];
        m_charIndex = curChar.CharacterIndex;

        //remove this character from new note list...
        if(GameParam.s_newNoteList != null && GameParam.s_newNoteList.Contains(curChar))
        {
            if(DatabaseManager.Instance != null && DataManager.Instance != null)
            {
                int state = DataManager.Instance.GetAutoPlayState(curChar.CharacterIndex);
                // An odd auto-play state is doubled only at interest level 2, so 3 becomes 6; an
                // even state is left as it is, so a later visit does not double it again.
                if(curChar.InterestLevel == 2 && state%2 != 0)
                {
                    DataManager.Instance.SetAutoPlayState(curChar.CharacterIndex, state*2);
                }
            }

            // Removing the character here lets the chain at the end of _OnNextButtonPress move on
            // to the next entry instead of reopening this one.
            GameParam.s_newNoteList.Remove(curChar);
        }

        //Add extra transforms...
        Transform bg = m_rootObj.transform.FindChild("MIDDLE_CENTER/bg2");
        UtilityLib.SetLossyScale(bg, new Vector3(Screen.width, Screen.height, 1));
        UILib.AutoPositionOnScreen(m_rootObj);

        //Grab da necessary components...
        m_text = new UIText(m_rootObj.transform.FindChild("MIDDLE_CENTER/text"), UIText.AnimType.TYPE_WRITER);
        m_text.SpeedFactor = 0.5f;

        // If the text is idle, this first call moves to index 0 and sets the note. After the head
        // is set up, the second call skips the typewriter if it is still running; otherwise it
        // moves on to index 1 and closes the scene.
        _OnNextButtonPress();

        Transform photoHead = m_rootObj.transform.FindChild("MIDDLE_CENTER/head");
        if(photoHead != null)
        {
            SVGImporter.SVGRenderer rend = photoHead.GetComponent<SVGImporter.SVGRenderer>();
            if(rend != null)
            {
                rend.vectorGraphics = curChar.GetCharacterFaceSVG();
            }

            m_headObj = photoHead.gameObject;
            m_headObj.SetActive(false);
        }

        _OnNextButtonPress();
    }

    protected override bool _HasInitializeScene()
    {
        if(m_rootObj == null)
        {
            return false;
        }

        return true;
    }

    protected override void _UpdateScene(float dt)
    {
        if(m_text != null)
        {
            m_text.Update(dt);

            if(m_headObj != null)
            {
                // The head only appears once the typewriter has finished and some text has been
                // set.
                m_headObj.SetActive(m_text.IsAnimationDone && m_textIndex > -1);
            }
        }

        //Poll clicks...
        if(TapHandler.TouchCount == 1)
        {
            if(TapHandler.GetTouch(0).phase == TouchPhase.Ended)
            {
                _OnNextButtonPress();
            }
        }
    }

    private void _OnNextButtonPress()
    {
        if (!m_text.IsAnimationDone)
        {
            m_text.SkipAnimation();
            return;
        }

        ++m_textIndex;

        // There is only one page of text, so the press after it ends the scene.
        if (m_textIndex >= 1)
        {
            UIManager.IsActive = false;
            GameParam.WillCloseMenu = true;

            if(SceneManager.Instance != null)
            {
                SceneManager.Instance.ExitCurrentScene();
            }

            //If theres still a list, transition to the next child...
            if(GameParam.s_newNoteList != null && GameParam.s_newNoteList.Count > 0)
            {
                // Passing true as a second parameter puts the next scene in the menu case, so it
                // shows that character's photo.
                SceneManager.Instance.SetCurrentSceneChild<NoteEventScene>(GameParam.s_newNoteList[0].CharacterIndex, true);
            }

            return;
        }

        string charInfo = Translator.TranslateCharacterInfo(Translator.CharInfoType.NOTE, m_charIndex);

        // The note is the translated character info, a blank line, then the first entry of
        // CharacterNames indented by a tab.
        string listOfTexts = string.Concat(charInfo, "\n\n\t", m_charName);

        m_text.SetText(listOfTexts);
    }
}

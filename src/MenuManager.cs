/*
 * Singleton that drives the programming screen's menus. Awake publishes the instance and schedules
 * SetMenus half a second later. Start caches PanelManager, and SetMenus needs that cache. SetMenus
 * recounts the blocks on the panel and updates the moves-left display. openMenu switches tool
 * tabs. PlayButtonAction builds the execution list, serializes it to XML and sends it to Android
 * after a delay. The Open*Menu methods show a parameter popup and hand the chosen BlockData to
 * that popup's singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    public Transform PanelParent;
    public Transform menuParent;
    public Transform objectivePanel;
    public GameObject runPopUp;
    public GameObject ColourPopUp;
    public GameObject ExpSelection;
    public GameObject fillrect;
    public GameObject loopPopup;
    public GameObject patternPopup;
    public GameObject MovePopup;
    public GameObject TurnPopup;

    public leftBlocks leftMoves;
    public menuActivation mMenuActive;

    //-----------------------------------------------
    private static MenuManager _instance;
    private PanelManager m_pnlManager;
    private int objectivePanelSiblingIndex;

    //-----------------------------------------------




    public static MenuManager Instance
    {
        get
        {
            return _instance;
        }
    }



    void Awake()
    {
        _instance = this;

        // The delay lets Start cache m_pnlManager before SetMenus uses it.
        Invoke("SetMenus", 0.5f);
    }
    void Start()
    {

        m_pnlManager = PanelManager.Instance;
        // Stores the objective panel's starting place in the sibling order; PlayButtonAction later
        // moves the panel to index 13.
        objectivePanelSiblingIndex = objectivePanel.GetSiblingIndex();
        print("ObjewctiveP Sibling Number ==" + objectivePanelSiblingIndex);
    }



    /// <summary>
    /// Activates only the child whose index equals type and hides the others. A type outside the
    /// child range hides every panel.
    /// </summary>
    public void openMenu(int type)
    {


        SoundMrg.Instance.playSwithcTab();
        for (int i = 0; i < PanelParent.childCount; i++)
        {
            if (i == type)
            {
                playOnboardingIfExist(i);
                PanelParent.GetChild(i).gameObject.SetActive(true);

            }
            else
                PanelParent.GetChild(i).gameObject.SetActive(false);
        }

    }


    public void DisableMenu(GameObject g)
    {

        for (int i = 0; i < PanelParent.childCount; i++)
        {
            // Every child panel needs a GameToolBox component, or this call fails.
            PanelParent.GetChild(i).GetComponent<GameToolBox>().disablePanel(g);
        }

    }

    /// <summary>
    /// Order matters: execution is initialized, the list is built, then it is written to XML. The
    /// message is the XML followed by the separator "$!$" and the level solution.
    /// </summary>
    public void PlayButtonAction()
    {
        PanelManager.Instance.InitializeExecution();
        ConnectiojnManager.Instance.createExecutionList();
        blockly.BlocklyXmlHelper.writeToXmlImpl(ConnectiojnManager.Instance.mExecution);
        string msg = blockly.BlocklyXmlHelper.XMLstring + "$!$" + LevelManager.Instance.getSolution();
        StartCoroutine(playBtnAction(msg));
        LevelManager.Instance.LevelAttempts++;

        // Raises the objective panel in the sibling order, which changes its draw order while the
        // run popup is shown.
        objectivePanel.SetSiblingIndex(13);
        runPopUp.SetActive(true);
        SoundMrg.Instance.executionStartVocal();
    }


    /// <summary>
    /// Sends the message 2.5 seconds later instead of at once.
    /// </summary>
    IEnumerator playBtnAction(string msg)
    {
        yield return new WaitForSeconds(2.5f);
        AndroidInterface.INSTANCE.sendXMLToAndroid(msg);
    }

    #region Initializing Menus
    /// <summary>
    /// Disables every menu button once count - 1 reaches the level maximum. With a maximum of 5, a
    /// count of 6 disables them and a count of 5 enables them. Only the disabled branch changes the
    /// label colour.
    /// </summary>
    void setNonInteractive(int count)
    {
        int maxBlockCountForLevel = LevelManager.Instance.getMaxBlocks();
        leftMoves.setText(count, maxBlockCountForLevel);
        if (count - 1 >= maxBlockCountForLevel)
        {
            //Disbale all menus
            for (int i = 0; i < menuParent.childCount; i++)
            {
                menuParent.GetChild(i).GetComponent<Button>().interactable = false;
                menuParent.GetChild(i).GetChild(0).GetComponent<Text>().color = new Color32(50, 50, 50, 100);
            }
        }
        else
        {
            for (int i = 0; i < menuParent.childCount; i++)
            {
                menuParent.GetChild(i).GetComponent<Button>().interactable = true;
            }
        }





    }
    #endregion


    #region setmenus
    /// <summary>
    /// Blocks are initialized before counting so the count reflects the panel's current contents.
    /// </summary>
    public void SetMenus()
    {
        m_pnlManager.InitializeBlocks();
        int count = m_pnlManager.getPanelBlockCount();

        mMenuActive.setMenuR();

        int maxBlockCountForLevel = LevelManager.Instance.getMaxBlocks();
        leftMoves.setText(count, maxBlockCountForLevel);
    }
    #endregion




    #region menu Index
    /// <summary>
    /// Each Open*Menu method shows its popup together with the shared fill overlay, then passes the
    /// block to that popup's setter.
    /// </summary>
    public void OpenColourMenu(BlockData bdata)
    {
        ColourPopUp.SetActive(true);
        fillrect.SetActive(true);
        LightColourSet.Instance.setForColour(bdata);
    }
    public void OpenLoopMenu(BlockData bdata)
    {
        loopPopup.SetActive(true);
        fillrect.SetActive(true);
        loopVariableSet.Instance.setLoop(bdata);
    }

    public void OpenExpressionMenu(BlockData bdata)
    {
        ExpSelection.SetActive(true);
        fillrect.SetActive(true);
        setExpression._instance.setForExpression(bdata);
    }
    public void OpenPattern(BlockData bdata)
    {
        patternPopup.SetActive(true);
        fillrect.SetActive(true);
        patternSet.Instance.setBlockForPattern(bdata);
    }


    public void OpenMoveMenu(BlockData bdata)
    {
        MovePopup.SetActive(true);
        fillrect.SetActive(true);
        MoveSet.Instance.SetMoveOrTurn(bdata);
    }

    public void OpenTurnMenu(BlockData bdata)
    {
        TurnPopup.SetActive(true);
        fillrect.SetActive(true);
        TurnSet.Instance.SetMoveOrTurn(bdata);
    }
    #endregion



    /// <summary>
    /// Runs tab-specific onboarding: tab 0 in chapter 1, level 2, and tab 1 in chapter 4, level 1.
    /// </summary>
    private void playOnboardingIfExist( int i)
    {
        int currentChapter = LevelManager.Instance.currentChapter;
        int currentLevel = LevelManager.Instance.currentLevel;
        if (currentChapter == 1 &&  currentLevel == 2)
        {
            if (i == 0)
            {
                OnBoarding._instance.Ch1Lvl2Run();
            }

        }

		if (currentChapter == 4 &&  currentLevel == 1)
		{
			if (i == 1)
			{
				OnBoarding._instance.CH4_run();
			}

		}

    }
}

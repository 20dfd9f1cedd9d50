/*
 * Keeps block links consistent in two places: the prev, next, left and right references on each
 * BlockData, and the connections of each model Block. Snap methods link a pair and play the snap
 * sound, and SnapLower also schedules an onboarding check. Disconnect methods clear links in both
 * directions. MainTainRootBlock rebuilds mRootBlocks from PanelManager's blocks, and
 * createExecutionList restarts mExecution from StartBlock.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectiojnManager : MonoBehaviour
{
    private static ConnectiojnManager _instance;
    public GameObject StartBlock;
    PanelManager pManager;

    public List<Block> mRootBlocks = new List<Block>();
    public List<Block> mExecution = new List<Block>();
    /// <summary>
    /// Once this leaves 0, ShowOnBoardingIfExist shows nothing more, so at most one step appears
    /// per manager.
    /// </summary>
    int onboarding_C = 0;

    /// <summary>
    /// Returns the instance stored by Awake; if none is stored yet, one is created with new and
    /// cached.
    /// </summary>
    public static ConnectiojnManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ConnectiojnManager();
                return _instance;
            }

            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }


    void Start()
    {
        pManager = PanelManager.Instance;
        pManager.InitializeBlocks();
        MainTainRootBlock();
    }

    /// <summary>
    /// Empties the list and adds only the Block behind StartBlock; nothing else is added here.
    /// </summary>
    public void createExecutionList()
    {
        mExecution.Clear();
        mExecution.TrimExcess();
        AddToExecution(StartBlock.GetComponent<BlockData>().mBlock);

    }

    void AddToExecution(Block bl)
    {
        if (!mExecution.Contains(bl))
        {
            mExecution.Add(bl);
        }
    }

    /// <summary>
    /// The first pass flags and adds each block without a prev. The second pass flags as non-root
    /// and removes the Block of each block that has a prev. Because the list starts empty each
    /// call, stale roots drop out.
    /// </summary>
    public void MainTainRootBlock()
    {
        mRootBlocks.Clear();
        mRootBlocks.TrimExcess();
        pManager.InitializeBlocks();
        for (int i = 0; i < pManager.allBlocks.Count; i++)
        {
            if (pManager.allBlocks[i].prev == null)
            {
                Block root = pManager.allBlocks[i].mBlock;
                if (root != null)
                    root.rootBlock = true;
                AddToRootBlock(root);
            }
        }

        for (int i = 0; i < pManager.allBlocks.Count; i++)
        {
            if (pManager.allBlocks[i].prev != null)
            {
                Block nonRoot = pManager.allBlocks[i].mBlock;
                if (nonRoot != null)
                    nonRoot.rootBlock = false;
                RemoveRootBlock(nonRoot);
            }
        }
    }

    /// <summary>
    /// Links b above snap, replacing whatever b's next connection held.
    /// </summary>
    public void SnapUpper(BlockData b, BlockData snap)
    {
        b.next = snap;
        snap.prev = b;
        b.mBlock.mNextConnection.disconnect();
        b.mBlock.connectOrThrow(b.mBlock.getNextConnection(), snap.mBlock);
        SoundMrg.Instance.PlaysnapFX();

    }
    public void SnapHorizontal(BlockData b, BlockData snap)
    {
        // Any existing output connection of snap is dropped before b is connected in its place.
        if (snap.mBlock.getOutputConnection() != null)
        {
            snap.mBlock.getOutputConnection().disconnect();
        }
        snap.mBlock.connectOrThrow(snap.mBlock.getOutputConnection(), b.mBlock);
        SoundMrg.Instance.PlaysnapFX();

    }

    public void snapInternal(BlockData b, BlockData snap)
    {

        // Only repeat blocks are handled. With more than one input group, the block in the last
        // group is removed along with that group and rehung below the last block of b's chain. A
        // new DO statement group holding b is then added. With 2 groups, count is 1, so group 1 is
        // replaced; with 1 group, nothing is removed.
        if (snap.mBlock.mType == "controls_repeat_ext")
        {
            print("Total Input Group" + snap.mBlock.inputGroup.Count);
            int count = snap.mBlock.inputGroup.Count - 1;
            BlockData first = null;
            if (count > 0)
            {
                first = pManager.allBlocks.Find(d => d.mBlock == snap.mBlock.inputGroup[count].blockInputs.nextBlock);
                snap.mBlock.inputGroup.RemoveAt(count);
            }
            if (first)
                SnapLower(first, pManager.getClosestToLast(b));
            Block_Inputs bl = new Block_Inputs("DO", "statement", b.mBlock, null);
            InputGroup bIG = new InputGroup(null, bl);
            snap.mBlock.inputGroup.Add(bIG);
            print("Total Input Group After" + snap.mBlock.inputGroup.Count);
        }
    }

    /// <summary>
    /// Links b below snap in both BlockData and the model, and runs the onboarding check 0.4
    /// seconds later.
    /// </summary>
    public void SnapLower(BlockData b, BlockData snap)
    {
        b.prev = snap;
        snap.next = b;
        Debug.Log("SnapLower " + b.mBlock.mType);
        if (snap.mBlock.getNextConnection() != null)
        {
            snap.mBlock.mNextConnection.disconnect();
        }

        Invoke("ShowOnBoardingIfExist", .4f);

        snap.mBlock.connectOrThrow(snap.mBlock.getNextConnection(), b.mBlock);
        SoundMrg.Instance.PlaysnapFX();
    }

    /// <summary>
    /// Clears all four neighbour links in both directions, but only prev and next also disconnect
    /// the model connections.
    /// </summary>
    public void disConnect(BlockData bdata)
    {
        bdata.isConnected = false;
        Debug.Log("disconnected");
        if (bdata.prev)
        {
            if (bdata.prev.next)
            {
                bdata.prev.next = null;
            }
            bdata.prev = null;
            bdata.mBlock.mPreviousConnection.disconnect();
        }
        if (bdata.next)
        {
            if (bdata.next.prev)
            {
                bdata.next.prev = null;
            }
            bdata.next = null;
            bdata.mBlock.mNextConnection.disconnect();
        }
        if (bdata.right)
        {
            if (bdata.right.left)
            {
                bdata.right.left = null;
            }
            bdata.right = null;

        }
        if (bdata.left)
        {
            if (bdata.left.right)
            {
                bdata.left.right = null;
            }
            bdata.left = null;

        }
    }

    /// <summary>
    /// Cuts only the links above and to the left, so the blocks after bdata stay attached. A loop's
    /// first statement has no prev, so it is instead removed from the loop's input groups.
    /// </summary>
    public void disConnectPrevious(BlockData bdata)
    {
        bdata.isConnected = false;
        if (bdata.isLoopStatement && !bdata.prev)
        {
            bdata.LoopParent.mBlock.inputGroup.RemoveAll(g => g.blockInputs != null && g.blockInputs.nextBlock == bdata.mBlock);
        }
        if (bdata.prev)
        {
            if (bdata.prev.next)
            {
                bdata.prev.next = null;
            }
            bdata.prev = null;
            bdata.mBlock.mPreviousConnection.disconnect();
        }
        if (bdata.left)
        {
            if (bdata.left.right)
            {
                bdata.left.right = null;
            }
            bdata.left = null;

        }
    }
    void AddToRootBlock(Block Root)
    {
        if (!mRootBlocks.Contains(Root))
        {
            mRootBlocks.Add(Root);
        }
    }

    void RemoveRootBlock(Block nonRoot)
    {
        if (mRootBlocks.Contains(nonRoot))
        {
            mRootBlocks.Remove(nonRoot);
        }
    }

    void ShowOnBoardingIfExist()
    {
        int level = LevelManager.Instance.currentLevel;
        int chapt = LevelManager.Instance.currentChapter;
        // Level 1 and level 2 of chapter 1 each have their own step, but the shared counter means
        // only the first qualifying snap shows one.
        if (level == 1 && chapt == 1 && onboarding_C == 0)
        {
            print("First OnBoardig");
            OnBoarding._instance.Ch1Run();
            onboarding_C++;

        }
        if (level == 2 && chapt == 1 && onboarding_C == 0)
        {
            print("Second Onboarding");
            OnBoarding._instance.CH1_Lvl2_2();
            onboarding_C++;
        }
    }
}

/*
 * Lets a code block be dragged over the block panel and snapped onto nearby blocks. On drag start,
 * the block moves to the drag panel and is cut from the block above it. The blocks chained after
 * it through next and right become its children, so the group moves as one. Drag clamps the
 * position and copies it into mBlock. On drag end, trySnap picks the nearest anchor of the closest
 * block and links both blocks through ConnectiojnManager. One frame later, releaseSnapGroup
 * returns the children to the block panel or to their loop. Layout components are off during a
 * drag and come back on 0.05 seconds after it ends.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Block1 : DragHandler
{
    PanelManager m_panelMgr;
    MenuManager m_menuMgr;
    Transform trans;

    /// <summary>
    /// Difference between the block's world position and the pointer's world position at drag
    /// start. Drag adds it back so the block keeps its grab point instead of jumping its pivot to
    /// the pointer.
    /// </summary>
    Vector3 offset;

    BlockData m_BlockData;
    /// <summary>
    /// World distance within which trySnap accepts an anchor; Start sets it to 1.5.
    /// </summary>
    float MinSnapDistance;
    DeleteManager m_delMrg;

    HorizontalLayoutGroup hlg;
    VerticalLayoutGroup vlg;
    ContentSizeFitter csf;

    GameObject bPanel, dPanel;
    /// <summary>
    /// Set by PointerDown and PointerUp. Clicked treats the press as a tap only when the two
    /// positions are identical.
    /// </summary>
    Vector2 PointerStartPos, PointerEndPos;

    /// <summary>
    /// Recursion counter for removeLoopStatement, reset to 0 before each run, which stops after 20
    /// blocks.
    /// </summary>
    int controll;
    /// <summary>
    /// Step counter shared by the whole recursive MakeParent walk. CreateSnapGroup resets it, each
    /// followed link adds one, and the walk stops at 1000.
    /// </summary>
    int ix;

    /// <summary>
    /// Result of getAnchorPoint: the nearest anchor, its distance, and its index in the target's
    /// anchorpoint list. trySnap reads the index as the kind of connection: 0, 1, 2, or 4 for
    /// inside a loop.
    /// </summary>
    public class AnchorData
    {
        public Vector3 anchor;
        public float distance;
        public int anchor_type;
    }

    /// <summary>
    /// The panels are found here because setRectTrans, called from Start, reads them, and Awake
    /// runs before Start.
    /// </summary>
    void Awake()
    {
        bPanel = GameObject.Find("BlockPanel");
        dPanel = GameObject.Find("DragPanel");
    }

    void Start()
    {
        cam = Camera.main;
        trans = transform;

        setRectTrans();

        m_panelMgr = PanelManager.Instance;
        m_menuMgr = MenuManager.Instance;
        m_delMrg = DeleteManager.dmInstance;
        m_BlockData = GetComponent<BlockData>();

        MinSnapDistance = 1.5f;
        getLayoutComps();
        Invoke("enableLayout", 0.05f);
    }

    protected override void PointerDown(PointerEventData ped)
    {
        PointerStartPos = ped.position;
    }

    protected override void PointerUp(PointerEventData ped)
    {
        PointerEndPos = ped.position;
    }

    protected override void DragStart(PointerEventData ped)
    {
        // Layout is switched off even for immovable blocks, and DragEnd re-enables it in every
        // case, so the two calls stay paired.
        disableLayout();
        if (m_BlockData.isMovable)
        {
            trans.SetParent(dragPanel, true);

            m_panelMgr.InitializeBlocks();

            offset = trans.position - cam.ScreenToWorldPoint(ped.position);
            m_menuMgr.DisableMenu(trans.gameObject);
            // A block that was inside a loop is leaving it, so refreshConnection closes the gap in
            // the loop's chain and clears the loop flags.
            if (m_BlockData.isLoopStatement)
            {
                StartCoroutine(refreshConnection());
            }

            // Only the links above and to the left are cut; next and right stay, so
            // CreateSnapGroup can gather the followers.
            ConnectiojnManager.Instance.disConnectPrevious(m_BlockData);

            CreateSnapGroup(m_BlockData, m_BlockData.trans);
            m_delMrg.ShowTrash();
        }
    }

    /// <summary>
    /// Waits for the end of the frame before repositioning the loop's chain, then 0.05 seconds more
    /// before clearing flags. controll is zeroed because removeLoopStatement counts up from it.
    /// </summary>
    IEnumerator refreshConnection()
    {
        yield return new WaitForEndOfFrame();
        updateNextToLoop(m_BlockData.LoopParent);
        yield return new WaitForSeconds(0.05f);
        controll = 0;
        removeLoopStatement(m_BlockData);
    }

    /// <summary>
    /// Walks the next chain from loopBlock, refreshing each block's anchors and placing its
    /// successor on anchor 1, so the chain closes up after a removal. At most 20 moves are made.
    /// </summary>
    void updateNextToLoop(BlockData loopBlock)
    {
        for (int i = 0; loopBlock.next != null && i < 20; loopBlock = loopBlock.next, i++)
        {
            loopBlock.setAnchors();
            loopBlock.next.trans.position = loopBlock.anchorpoint[1];
        }
    }

    protected override void Drag(PointerEventData ped)
    {
        if (m_BlockData.isMovable)
        {
            Vector3 newPos = (cam.ScreenToWorldPoint(ped.position) + offset);

            // x is clamped to the block panel's rect and y to the drag panel's, each scaled by a
            // fixed factor. For example, a block panel rect from -500 to 500 limits x to -6.5
            // through 6.5.
            newPos.x = Mathf.Clamp(newPos.x, BlockPanel.rect.min.x * 0.013f, BlockPanel.rect.max.x * 0.013f);
            newPos.y = Mathf.Clamp(newPos.y, dragPanel.rect.yMin * 0.017f, dragPanel.rect.yMax * 0.017f);

            if (m_BlockData.isDeletable)
            {
                m_delMrg.AnimateTrashCap(trans);
            }

            // Only x and y follow the pointer, and the same x and y go to mBlock so the model
            // stays in step.
            newPos.z = trans.position.z;
            trans.position = newPos;
            m_BlockData.mBlock.setPosition(newPos.x, newPos.y);
        }
    }


    protected override void DragEnd(PointerEventData ped)
    {
        if (m_BlockData.isMovable)
        {
            m_panelMgr.InitializeBlocks();
            m_BlockData.setAnchors();
            if (m_BlockData.isDeletable)
            {
                m_delMrg.checkForDelete(trans, false);
            }

            // close is the nearest block. lastClose is what getClosestToLast returns for this
            // block, and trySnap hangs any displaced follower below it.
            BlockData close = m_panelMgr.getClosestBlock(trans);
            BlockData lastClose = m_panelMgr.getClosestToLast(m_BlockData);
            m_delMrg.trashCanAnimation();
            m_delMrg.HideTrahs();
            trySnap(close, lastClose);
            m_BlockData.mBlock.setPosition(trans.position.x, trans.position.y);
            StartCoroutine(releaseSnapGroup(m_BlockData));
            // Blocks snapped into a loop keep the loop as parent; every other block returns to the
            // block panel.
            if (!m_BlockData.isLoopStatement)
            {
                trans.SetParent(BlockPanel, true);
            }
            m_menuMgr.SetMenus();
        }
        Invoke("enableLayout", 0.05f);
    }

    protected override void Clicked(PointerEventData ped)    {
        if (!m_BlockData.isEditable)
            return;

        // Only a press and release at exactly the same position opens the dropdown; any movement
        // counts as a drag.
        if ((PointerEndPos - PointerStartPos).magnitude == 0)
        {
            // Picks the child dropdown bound to this block, so dropdowns belonging to nested
            // blocks are skipped.
            DropDownGenerator selectedDropdown = GetComponentsInChildren<DropDownGenerator>().FirstOrDefault(d => d.block == m_BlockData);
            if (selectedDropdown != null)
            {
                print("Drop Down Open for " + gameObject.name);
                selectedDropdown.OnClickThis();
            }
        }
    }

    /// <summary>
    /// Refreshes close's anchors, measures the distance from pp to each one, and returns the
    /// nearest. IndexOf returns the first match, so ties go to the lower index: distances [2.0,
    /// 0.4, 0.4] give type 1 at 0.4. An empty anchor list makes Min throw.
    /// </summary>
    public AnchorData getAnchorPoint(BlockData close, Vector3 pp)
    {
        close.setAnchors();
        List<Vector3> anchorlist = close.anchorpoint;
        float[] distanceArray = new float[anchorlist.Count];

        for (int i = 0; i < anchorlist.Count; i++)
        {
            distanceArray[i] = Vector3.Distance(pp, anchorlist[i]);
        }
        int min = System.Array.IndexOf(distanceArray, distanceArray.Min());
        AnchorData returnData = new AnchorData();
        returnData.anchor_type = min;
        returnData.distance = distanceArray[returnData.anchor_type];
        returnData.anchor = anchorlist[min];
        return returnData;
    }

    /// <summary>
    /// Nothing happens unless the nearest anchor is closer than MinSnapDistance. Each branch
    /// returns early, with links untouched, when VSnapPossible or HSnapPossible refuses.
    /// </summary>
    void trySnap(BlockData close, BlockData lastClose)
    {
        // Snap to BlockGrp closest.
        AnchorData ad = getAnchorPoint(close, trans.position);
        Vector3 finalPosition = new Vector3(0, 0, 0);
        AnchorData ad2 = getAnchorPoint(lastClose, close.trans.position);

        if (ad.distance < MinSnapDistance)
        {
            if (ad.anchor_type == 4) // snap INSIDE LOOP
            {
                // The block becomes the loop's first child at sibling index 0, its followers are
                // moved in after it, and the chain is repositioned at the end of the frame.
                m_BlockData.isLoopStatement = true;
                trans.parent = close.trans;
                m_BlockData.LoopParent = close;
                finalPosition = ad.anchor;
                StartCoroutine(waitAndSetNext(close));
                if (m_BlockData.next)
                {
                    fitInLoopBlock(m_BlockData.next, m_BlockData);
                }
                ConnectiojnManager.Instance.snapInternal(m_BlockData, close);
                trans.SetSiblingIndex(0);
            }

            else if (ad.anchor_type == 0)
            {
                bool snap = m_BlockData.VSnapPossible(m_BlockData, close);
                print("ANCHOR TYPE ===== 0");
                if (!snap) { return; }

                // When the target sits inside a loop, the dragged chain joins that same loop
                // directly after it.
                if (close.isLoopStatement)
                {
                    fitInLoopBlock(m_BlockData, close);
                }

                finalPosition = ad.anchor;
                // ad.anchor is anchor 0, so adding anchor 1 minus anchor 0 lands exactly on anchor
                // 1. With anchors (0,2,0) and (0,0,0), the block goes to (0,0,0), the same spot
                // that type 1 uses.
                Vector3 difference = close.anchorpoint[1] - close.anchorpoint[0];
                trans.position = finalPosition + difference;
            }
            else if (ad.anchor_type == 1)
            {
                bool snap = m_BlockData.VSnapPossible(m_BlockData, close);
                if (!snap) { return; }
                if (close.isLoopStatement)
                {
                    fitInLoopBlock(m_BlockData, close);
                }
                finalPosition = ad.anchor;
                trans.position = finalPosition;
            }
            else if (ad.anchor_type == 2)
            {
                bool hSnap = m_BlockData.HSnapPossible(m_BlockData, close);
                if (!hSnap) { return; }
                finalPosition = ad.anchor;
                trans.position = finalPosition;
            }
            if (close.DownConnector)
            {
                if (ad.anchor_type == 0 || ad.anchor_type == 1)
                {
                    // close's old follower is rehung below lastClose. The links are rewired in
                    // BlockData and the model, and its chain is grouped so it moves together. It
                    // is then placed one connector gap lower and released at the end of the frame.
                    if (close.next != null)
                    {
                        close.next.disableLayout();
                        BlockData tt = close.next;
                        tt.prev = lastClose;
                        lastClose.next = tt;
                        tt.disableLayout();
                        tt.mBlock.mPreviousConnection.disconnect();
                        lastClose.mBlock.mNextConnection.disconnect();
                        lastClose.mBlock.connectOrThrow(lastClose.mBlock.mNextConnection, tt.mBlock);
                        createCloseSnap(tt, tt.trans.position);
                        // Example: lastClose anchors at y 3 and 1 give a gap of 2, so the follower
                        // goes 2 units below lastClose.
                        float offsetConnectorDiffernce = lastClose.anchorpoint[0].y - lastClose.anchorpoint[1].y;
                        tt.trans.position = lastClose.trans.position +
                                            new Vector3(0, -offsetConnectorDiffernce, 0);
                        StartCoroutine(releaseSnapGroup(tt));

                    }

                    if (ad.anchor_type == 0 || ad.anchor_type == 1)
                    {
                        // The old follower was captured in tt first, so overwriting close.next
                        // here does not lose it.
                        ConnectiojnManager.Instance.SnapLower(m_BlockData, close);
                    }
                }
            }
            if (ad.anchor_type == 2)
            {
                // An existing right neighbour is detached and shifted one unit right and one down
                // with its chain. It is then released before the new block takes its place.
                if (close.right!=null)
                {
                    close.right.left = null;
                    CreateSnapGroup(close.right, close.right.trans);
                    close.right.trans.position = close.right.trans.position + new Vector3(1, -1, 0);
                    StartCoroutine(releaseSnapGroup(close.right));
                }
                ConnectiojnManager.Instance.SnapHorizontal(m_BlockData, close);
            }
        }
    }

    void createCloseSnap(BlockData bdata, Vector3 offset1)
    {
        CreateSnapGroup(bdata, bdata.trans);
    }

    /// <summary>
    /// Clears the loop flag and loop parent along the next chain, one block per recursive call. It
    /// stops at the chain's end or after 20 blocks.
    /// </summary>
    void removeLoopStatement(BlockData loopstatementGrp)
    {
        if (loopstatementGrp != null && controll < 20)
        {
            loopstatementGrp.isLoopStatement = false;
            loopstatementGrp.LoopParent = null;
            loopstatementGrp = loopstatementGrp.next;
            controll++;
            removeLoopStatement(loopstatementGrp);
        }
    }

    /// <summary>
    /// Moves bdata and up to 19 followers into cl's loop, placing each directly after the previous
    /// sibling so that child order follows chain order. With cl at sibling index 2, the first goes
    /// to 3 and the next to 4. cl must have a LoopParent.
    /// </summary>
    void fitInLoopBlock(BlockData bdata, BlockData cl)
    {
        int siblingIndex = cl.trans.GetSiblingIndex();
        for (int i = 0; bdata != null && i < 20; i++, bdata = bdata.next)
        {
            bdata.isLoopStatement = true;
            bdata.LoopParent = cl.LoopParent;
            bdata.trans.parent = cl.LoopParent.trans;
            bdata.trans.SetSiblingIndex(siblingIndex + 1);
            siblingIndex = bdata.trans.GetSiblingIndex();
        }
        StartCoroutine(waitAndSetNext(cl.LoopParent));
    }

    IEnumerator waitAndSetNext(BlockData loop)
    {
        yield return new WaitForEndOfFrame();
        updateNextToLoop(loop);
    }

    /// <summary>
    /// ix is reset so each walk gets the full 1000-step budget.
    /// </summary>
    void CreateSnapGroup(BlockData bdata, Transform tt)
    {
        ix = 0;
        MakeParent(bdata, tt);
    }

    /// <summary>
    /// Recursively parents bdata, its next chain, and each right neighbour under tt, following next
    /// before right, so moving tt moves the whole group.
    /// </summary>
    public void MakeParent(BlockData bdata, Transform tt)
    {
        BlockData startBlock = bdata;
        bdata.trans.parent = tt;
        if (bdata.next != null && ix < 1000)
        {
            MakeParent(bdata.next, tt);
            bdata.next.trans.parent = tt;
            bdata = bdata.next;
            ix++;
        }
        if (startBlock.right != null && ix < 1000)
        {
            MakeParent(startBlock.right, tt);
            startBlock = startBlock.right;
            ix++;
        }
    }

    /// <summary>
    /// One frame after a drop, every BlockData under b, b included, goes back under its loop if it
    /// is a loop statement, or under the block panel otherwise, and its model position is updated.
    /// The root list is then rebuilt.
    /// </summary>
    IEnumerator releaseSnapGroup(BlockData b)
    {
        yield return new WaitForEndOfFrame();
        BlockData[] childBlocks = b.GetComponentsInChildren<BlockData>();
        for (int i = 0; i < childBlocks.Length; i++)
        {
            if (!childBlocks[i].isLoopStatement)
            {
                Transform temp = childBlocks[i].transform;
                temp.SetParent(BlockPanel, true);
                childBlocks[i].mBlock.setPosition(temp.position.x, temp.position.y);
            }
            if (childBlocks[i].isLoopStatement)
            {
                Transform temp = childBlocks[i].transform;
                Transform loop = childBlocks[i].LoopParent.trans;
                temp.SetParent(loop, true);
                childBlocks[i].mBlock.setPosition(temp.position.x, temp.position.y);
            }
        }
        ConnectiojnManager.Instance.MainTainRootBlock();
    }

    void disableLayout()
    {
        // The layout groups are optional, but the ContentSizeFitter is used without a check, so
        // every block using this needs one.
        if (hlg) { hlg.enabled = false; }
        if (vlg) { vlg.enabled = false; }

        csf.enabled = false;
    }
    void enableLayout()
    {
        if (hlg) { hlg.enabled = true; }
        if (vlg) { vlg.enabled = true; }

        csf.enabled = true;
    }

    void getLayoutComps()
    {
        hlg = GetComponent<HorizontalLayoutGroup>();
        vlg = GetComponent<VerticalLayoutGroup>();
        csf = GetComponent<ContentSizeFitter>();
    }

    void setRectTrans()
    {
        BlockPanel = bPanel.GetComponent<RectTransform>();
        dragPanel = dPanel.GetComponent<RectTransform>();
    }
}

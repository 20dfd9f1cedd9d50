/*
 * Drag behaviour for a loop block. Awake finds the block and drag panels by name. Start caches the
 * managers and turns layout on after 0.01 s. A drag turns layout off, moves the block onto the
 * drag panel, and follows the pointer within clamped bounds while syncing the block model's
 * position. On release the delete check and closest-block queries run, then the block returns to
 * the block panel and layout comes back. Blocks with isMovable false ignore the whole sequence.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoopBlock : DragHandler
{
   

    public Transform loopPoint;

    private PanelManager m_panelMgr;
    private MenuManager m_menuMgr;

    private Transform trans;
    
    private Vector3 offset;
    private BlockData m_BlockData;
    private float MinSnapDistance;
    private DeleteManager m_delMrg;
    
    private VerticalLayoutGroup vlg;
    private ContentSizeFitter csf;
    private GameObject bPanel, dPanel;


    private void Awake()
    {
        bPanel = GameObject.Find("BlockPanel");
        dPanel = GameObject.Find("DragPanel");
        // This depends on GameObjects named "BlockPanel" and "DragPanel". If either is missing,
        // Find gives null and GetComponent throws.
        setRectTrans();
    }

    private void Start()
    {

        cam = Camera.main;
        trans = this.transform;
        m_panelMgr = PanelManager.Instance;
        m_menuMgr = MenuManager.Instance;
        m_delMrg = DeleteManager.dmInstance;
        m_BlockData = GetComponent<BlockData>();
        MinSnapDistance = 1.5f;
        vlg = GetComponent<VerticalLayoutGroup>();
        csf = GetComponent<ContentSizeFitter>();
        Invoke("enableLayout", 0.01f);
        m_BlockData.LoopPoint = loopPoint;
    }


    protected override void DragStart(PointerEventData ped)
    {
        if (!m_BlockData.isMovable)
            return;
        // The layout groups stay off for the whole drag and come back 0.01 s after DragEnd, the
        // same delay Start uses.
        disableLayout();
        trans.SetParent(dragPanel, true);
        m_panelMgr.InitializeBlocks();
        // The offset keeps the grabbed point under the pointer, since each Drag places the block
        // at the pointer's world point plus this offset.
        offset = trans.position - cam.ScreenToWorldPoint(ped.position);
        m_menuMgr.DisableMenu(trans.gameObject);
    }

    protected override void Drag(PointerEventData ped)
    {
        if (m_BlockData.isMovable)
        {
            Vector3 nextPos = cam.ScreenToWorldPoint(ped.position) + offset;
            // The bounds are panel rect values scaled by 0.013 for x and 0.017 for y; a rect.max.x
            // of 500 caps x at 6.5.
            nextPos.x = Mathf.Clamp(nextPos.x, BlockPanel.rect.min.x * 0.013f, BlockPanel.rect.max.x * 0.013f);
            nextPos.y = Mathf.Clamp(nextPos.y, dragPanel.rect.yMin * 0.017f, dragPanel.rect.yMax * 0.017f);
            m_delMrg.AnimateTrashCap(trans);
            // The z value is kept, so only x and y follow the pointer.
            nextPos.z = trans.position.z;
            trans.position = nextPos;
            m_BlockData.mBlock.setPosition(nextPos.x, nextPos.y);
        }
    }

    protected override void DragEnd(PointerEventData ped)
    {
        if (m_BlockData.isMovable)
        {
            m_panelMgr.InitializeBlocks();
            if (m_BlockData.isDeletable)
            {
                m_delMrg.checkForDelete(trans, false);
            }
            BlockData nearBlock = m_panelMgr.getClosestBlock(trans);
            BlockData nearestBlock = m_panelMgr.getClosestToLast(m_BlockData);
            m_delMrg.trashCanAnimation();
            // The model takes the final transform position, which includes any change made by the
            // delete check.
            m_BlockData.mBlock.setPosition(trans.position.x, trans.position.y);

            Invoke("enableLayout", 0.01f);

            trans.SetParent(BlockPanel, true);
        }
    }


    private void disableLayout()
    {
        vlg.enabled = false;
        csf.enabled = false;
    }

    private void enableLayout()
    {
        vlg.enabled = true;
        csf.enabled = true;
    }


    private void setRectTrans()
    {
        BlockPanel = bPanel.GetComponent<RectTransform>();
        dragPanel = dPanel.GetComponent<RectTransform>();
    }
}

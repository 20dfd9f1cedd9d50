/*
 * Deletes dragged blocks by dropping them on a trash can and animates the can's lid as a block
 * nears it. A single instance is published through dmInstance in Awake. Start caches the lid
 * (child 0) and both images. While a block is dragged, AnimateTrashCap tilts the lid by distance;
 * checkForDelete unlinks and destroys a block that is dropped close enough. It then rebuilds the
 * root block and the menus over the following frames. shutTrashCap eases the lid shut afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeleteManager : MonoBehaviour
{

    //-------------------------------------------------------------------------------------------------------

    /*  Singleton DataMember
	 */
    private static DeleteManager _instance;
    /*  Singleton Property
	 */
    public static DeleteManager dmInstance
    {

        get
        {
            return _instance;
        }
    }
    /* PrefabInstanceMethod; executes only once when game-object is initialized
    */
    void Awake()
    {
        _instance = this;

    }
    //-------------------------------------------------------------------------------------------------------
    public Transform blockPanel;
    private Transform trans;
    private Transform cap;
    private float MinimumDeleteDistance;
    float rot;
    Image trash_img, cap_img;


    /// <summary>
    /// Counts how often the delete onboarding has run, so it plays only for the first deletion on
    /// chapter 1, level 3.
    /// </summary>
    int del_Onboarding;

    void Start()
    {
        trans = transform;
        MinimumDeleteDistance = 4.0f;
        cap = trans.GetChild(0);
        trash_img = GetComponent<Image>();
        cap_img = cap.GetComponent<Image>();

    }
    /// <summary>
    /// Lid angle grows as the block gets closer. At distance 0 the factor is 1, giving -110
    /// degrees. At distance 4 it is 1/1.01^60 ≈ 0.55, giving about -60 degrees.
    /// </summary>
    public void AnimateTrashCap(Transform t)
    {
        float distance = Vector3.Distance(trans.position, t.position);
        if (distance <= MinimumDeleteDistance)
        {
            rot = Mathf.Lerp(0.0f, -110.0f, 1.0f / Mathf.Pow(1.01f, distance * 15.0f));
            cap.rotation = Quaternion.Euler(0, 0, rot);

        }
        else
        {
            cap.rotation = Quaternion.Euler(0, 0, 0);
        }
    }

    public void ShowTrash()
    {
        trash_img.enabled = true;
        cap_img.enabled = true;
    }
    public void HideTrahs()
    {
        trash_img.enabled = false;
        cap_img.enabled = false;
    }
    /// <summary>
    /// The flag b forces deletion whatever the distance.
    /// </summary>
    public void checkForDelete(Transform t, bool b=false)
    {
        float distance = Vector3.Distance(trans.position, t.position);
        if (distance < MinimumDeleteDistance || b)
        {
            SoundMrg.Instance.PlayTrashSound();
            // Breaks the block's next link before the object is destroyed, so no neighbour keeps
            // pointing at it.
            t.GetComponent<BlockData>().mBlock.mNextConnection.disconnect();
				Destroy(t.gameObject);

            StartCoroutine(refreshConnections());
            playOnboardingIfExist();
        }
    }
    /// <summary>
    /// Waits for the end of the frame, when the destroyed object is gone, before rebuilding the
    /// root block. It waits one more frame before recounting the menus.
    /// </summary>
    IEnumerator refreshConnections()
    {
        yield return new WaitForEndOfFrame();
        ConnectiojnManager.Instance.MainTainRootBlock();
        yield return new WaitForEndOfFrame();
        MenuManager.Instance.SetMenus();
    }
    public void trashCanAnimation()
    {
        StartCoroutine(shutTrashCap());
    }

    /// <summary>
    /// Eases the lid from its last angle rot back to 0 over 0.4 seconds. If rot is already 0 the
    /// loop never runs.
    /// </summary>
    IEnumerator shutTrashCap()
    {
        float t = 0.0f;
        float rotation = rot;

        while (rotation < 0)
        {
            t += Time.deltaTime;

            rotation = Mathf.Lerp(rot, 0.0f, t*2.5f);
            cap.rotation = Quaternion.Euler(0, 0, rotation);
            yield return null;
        }
    }

    private void playOnboardingIfExist()
    {
        int currentLevel = LevelManager.Instance.currentLevel;
        int currentChapter = LevelManager.Instance.currentChapter;
        if (currentLevel == 3 && currentChapter == 1)
        {
            if (del_Onboarding == 0)
            {
                OnBoarding._instance.Ch1Run();
                OnBoarding._instance.onboarding_message.text = OnBoarding._instance.OnBoardingText[8];
				del_Onboarding++;
            }
        }
    }
}

/*
 * Each time the panel is enabled, it destroys the copies it spawned before and instantiates one
 * copy of each prefab in allPanelBlocks under this transform, tracking them in spawnData.
 * disablePanel takes one copy out of tracking, so a later enable does not destroy it, and then
 * hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelBlockGenerator : MonoBehaviour
{
    private static PanelBlockGenerator _instance;
    public static PanelBlockGenerator Instance { get { return _instance; } }

    public GameObject[] allPanelBlocks;


    public List<GameObject> spawnData;
    
    void Awake()
    {
        _instance = this;
    }

    void OnEnable()
    {
        destroyall();
        for (int i=0;i<allPanelBlocks.Length;i++)
        {
            GameObject spawn = Instantiate(allPanelBlocks[i], transform);
            spawn.transform.localScale = Vector3.one;
            // Each copy gets unit scale and its local position shrunk; a prefab local position of
            // (100, -40) becomes (1.5, -0.6).
            spawn.transform.localPosition *= 0.015f;
            
            spawnData.Add(spawn);
        }
    }

    void destroyall()
    {
        if (spawnData.Count > 0)
        {
            for (int i = 0; i < spawnData.Count; i++)
            {
                Destroy(spawnData[i]);
            }
            spawnData.Clear();
            spawnData.TrimExcess();
        }
    }

    public void disablePanel(GameObject g)
    {
        // A block removed here survives the destroyall call on the next enable.
        spawnData.Remove(g);
        gameObject.SetActive(false);
    }
   
}

/*
 * Animates the loading screen while the world is built. Each 0.6 second tick adds a dot to the
 * heading, and a full cycle shows a new flavour line. A static Hide call, valid only after Start
 * has stored the instance, stops the animation and removes the panel a second later.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI LoadingText;
    [SerializeField]
    private TextMeshProUGUI LoadingSubText;
    /// <summary>
    /// Seconds between dot steps.
    /// </summary>
    private float timeBetweenLoadingTextUpdate = 0.6f;
    private float timeSinceLoadingTextUpdate = 0f;
    private int loadingCycleCount = 0;

    /// <summary>
    /// Static and starting true, so the animation runs until Hide is called.
    /// </summary>
    public static bool Showing = true;

    [SerializeField]
    private GameObject loadingPanel = null;

    /// <summary>
    /// Set in Start, so a Hide call before Start does nothing.
    /// </summary>
    private static Loading _Instance;

    private List<string> loadingSubTextStrings;

    private void Start()
    {
        // The first line is picked but not removed, so it can come up again later.
        LoadingSubText.text = loadingSubTextStrings[Random.Range(0, loadingSubTextStrings.Count)];
        _Instance = this;
    }

    private void Update()
    {
        if (Showing)
        {
            timeSinceLoadingTextUpdate += Time.deltaTime;
            if (timeSinceLoadingTextUpdate >= timeBetweenLoadingTextUpdate)
            {
                // Cycles 0 to 3. For example, a count of 2 gives "BUILDING WORLD..", and 0 gives
                // the bare heading.
                loadingCycleCount = (loadingCycleCount + 1) % 4;
                timeSinceLoadingTextUpdate = 0;
                string loadingText = "BUILDING WORLD";
                for (int i = 0; i < loadingCycleCount; i++)
                {
                    loadingText += ".";
                }
                LoadingText.text = loadingText;

                // Picks and removes a line at each cycle start, so lines do not repeat until the
                // list runs out; then the last one stays.
                if (loadingCycleCount == 0 && loadingSubTextStrings.Count > 0)
                {
                    int subText = Random.Range(0, loadingSubTextStrings.Count);
                    LoadingSubText.text = loadingSubTextStrings[subText];
                    loadingSubTextStrings.RemoveAt(subText);
                }
            }            
        }
        
    }

    /// <summary>
    /// The list is filled in the constructor, so it exists before Start reads it.
    /// </summary>
    public Loading()
    {
        loadingSubTextStrings = new List<string>();
        loadingSubTextStrings.Add("CUTTING OUT CAVES");
        loadingSubTextStrings.Add("LAYING DOWN LAKES");
        loadingSubTextStrings.Add("MOULDING MOUNTAINS");
        loadingSubTextStrings.Add("CRAFTING CLOUDS");
        loadingSubTextStrings.Add("PRANCIFYING PONIES");
        loadingSubTextStrings.Add("GROWING GRASS");
        loadingSubTextStrings.Add("VOXELIZING VISTAS");
        loadingSubTextStrings.Add("MATTIFYING MINES");
        loadingSubTextStrings.Add("COORDINATING COMPASS");
        loadingSubTextStrings.Add("FORMING FAIRIES");
        loadingSubTextStrings.Add("WETTING WATER");
        loadingSubTextStrings.Add("SCULPTING SKY");
        loadingSubTextStrings.Add("RECTIFYING ROCKS");
        loadingSubTextStrings.Add("CONJURING CUBES");
        loadingSubTextStrings.Add("FABRICATING FLOWERS");
        loadingSubTextStrings.Add("SAMPLING SPARKLES");
    }

    public static void Hide()
    {
        if (_Instance != null)
        {
            // Clearing Showing freezes the text at once; the panel stays visible for one more
            // second.
            Showing = false;
            _Instance.StartCoroutine(_Instance.HidePanel());            
        }        
    }

    private IEnumerator HidePanel()
    {
        yield return new WaitForSeconds(1);
        _Instance.loadingPanel.SetActive(false);
        yield break;
    }
}

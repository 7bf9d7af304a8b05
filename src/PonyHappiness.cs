/*
 * Drives a pony happiness display: a fill bar plus one emoji face chosen from the happiness value.
 * In floating mode it sits two units above the pony and faces along the camera's horizontal view.
 * It needs SetPony again before every OnUpdate, since each update clears the pony. In fixed mode
 * the pony stays set until replaced.
 */
using UnityEngine;
using UnityEngine.UI;

public class PonyHappiness : MonoBehaviour
{
    [SerializeField]
    private Image fillBar= null;
    [SerializeField]
    private GameObject[] emojiFaces = null;

    [SerializeField]
    private Transform playerTran = null;

    [SerializeField]
    private bool goAbovePony = true;

    [SerializeField]
    private GameObject happinessMeter = null;

    private float emojiTiers;

    /// <summary>
    /// May be null; OnUpdate checks this before using it.
    /// </summary>
    private AVPonyController ponyController = null;

    void Start()
    {

    }

    public void SetPony(AVPonyController ponyController)
    {
        this.ponyController = ponyController;
    }
    /// <summary>
    /// Set the emoji happiness face and the fill bar.
    /// </summary>
    /// <param name="happiness"></param>
    public void SetHappiness(float happiness)
    {
        // The fill amount is expected in 0 to 1, the same range ChatReceived caps happiness to.
        fillBar.fillAmount = happiness;

        for (int i = 0; i < emojiFaces.Length; i++)
        {
            emojiFaces[i].SetActive(false);
        }

        // Picks face (happiness + 0.1) × (faces − 1), rounded down. With 5 faces, 0.5 gives 2.4,
        // so face 2, and 1.0 gives 4.4, so face 4.
        emojiFaces[(int)((happiness + 0.1f) * (emojiFaces.Length - 1))].SetActive(true);
        if (goAbovePony)
        {
            transform.position = ponyController.transform.position + (Vector3.up * 2);
            // Flattening the camera's forward vector keeps the meter upright while it turns with
            // the view.
            Vector3 dir = Camera.main.transform.forward; dir.y = 0;
            transform.rotation = Quaternion.LookRotation(dir);
        }
    }

    public void OnUpdate(float deltaTime)
    {
        if (goAbovePony)
        {
            if (ponyController != null)
            {
                happinessMeter.SetActive(true);
                SetHappiness(ponyController.pony.Happiness);
            }
            else
            {
                happinessMeter.SetActive(false);
            }

            // In floating mode the pony is cleared each update, so the meter hides unless SetPony
            // is called again before the next OnUpdate.
            ponyController = null;
        }
        else
        {
            if (ponyController != null)
            {
                SetHappiness(ponyController.pony.Happiness);
            }
        }
        
    }

}

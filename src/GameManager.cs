using UnityEngine;

/// <summary>
/// Ends the loading screen, finds the pony in the player's reach, and hands it to the chat and
/// the happiness meters each frame.
/// </summary>
public class GameManager : MonoBehaviour
{
    [SerializeField]
    private PlayerController playerController = null;
    [SerializeField]
    private PonyManager ponyManager = null;
    [SerializeField]
    private PonyChat ponyChat = null;
    [SerializeField]
    private PonyHappiness[] happinessMeters = null;

    private const float ponyReach = 5f;

    private void Start()
    {
        Loading.Hide();
    }

    /// <summary>
    /// The placed pony nearest the player within reach, else null.
    /// </summary>
    public AVPonyController GetTargetPony()
    {
        AVPonyController target = null;
        float nearest = ponyReach;
        foreach (AVPonyController ponyController in ponyManager.Ponies)
        {
            float distance = Vector3.Distance(ponyController.transform.position, playerController.transform.position);
            if (distance <= nearest)
            {
                nearest = distance;
                target = ponyController;
            }
        }
        return target;
    }

    public PlayerController GetPlayerController()
    {
        return playerController;
    }

    private void Update()
    {
        AVPonyController target = GetTargetPony();
        ponyChat.TargetPony = target;
        for (int i = 0; i < happinessMeters.Length; i++)
        {
            if (target != null)
            {
                happinessMeters[i].SetPony(target);
            }
            happinessMeters[i].OnUpdate(Time.deltaTime);
        }
    }
}

using Firebase.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PonyMenu : MonoBehaviour
{
    [SerializeField]
    private GameManager gameManager = null;
    [SerializeField]
    private PonyChat chat = null;

    [SerializeField]
    private GameObject dismountButton = null;

    // The pony that the love video was shown for.
    private AVPonyController lovedPony = null;

    // Use this for initialization
    void Start()
    {
        PluginInterface.MopubAdsInstance.OnVideoWatched += VideoWatched;
    }

    public void MountPony()
    {
        if(gameManager.GetTargetPony() != null)
        {
            if(gameManager.GetTargetPony().pony.CanMount())
            {
                gameManager.GetPlayerController().MountUp(gameManager.GetTargetPony());
                dismountButton.SetActive(true);
            }
        }        
    }

    /// <summary>
    /// Open pony chat screen
    /// </summary>
    public void ToggleChat()
    {
        chat.ToggleChat();
    }

    /// <summary>
    /// Chatting is set first so the pony holds still while the prompt is open, and that pony is
    /// released after either answer.
    /// </summary>
    public void LoveButton()
    {
        //Stop pony to watch ad.
        AVPonyController target = gameManager.GetTargetPony();
        if (target != null)
        {
            target.Chatting = true;
            AVMessageBox.Show("Pony Happiness", "Would you like to watch a video for max pony happiness?", AVMsgBoxType.YES_NO, response => {
                if (response == AVMsgBoxResponse.YES)
                {
                    FirebaseAnalytics.LogEvent("Video Love");
                    lovedPony = target;
                    PluginInterface.MopubAdsInstance.ShowVideo("Love");
                    target.Chatting = false;
                }
                else
                {
                    target.Chatting = false;
                }
            });
        }
    }

    private void VideoWatched(string videoId)
    {
        Debug.Log("VIDEO PONY " + videoId);
        // Fills the pony that the video was shown for, even if the target has changed since.
        if(videoId == "Love")
        {
            lovedPony.pony.Happiness = 1;
        }
    }
}

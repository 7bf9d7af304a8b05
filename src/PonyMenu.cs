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
    /// Chatting is set first so the pony holds still while the prompt is open, and it is released
    /// after either answer.
    /// </summary>
    public void LoveButton()
    {
        //Stop pony to watch ad.
        if (gameManager.GetTargetPony() != null)
        {
            gameManager.GetTargetPony().Chatting = true;
            AVMessageBox.Show("Pony Happiness", "Would you like to watch a video for max pony happiness?", AVMsgBoxType.YES_NO, response => {
                if (response == AVMsgBoxResponse.YES)
                {
                    FirebaseAnalytics.LogEvent("Video Love");
                    PluginInterface.MopubAdsInstance.ShowVideo("Love");
                    gameManager.GetTargetPony().Chatting = false;
                }
                else
                {
                    gameManager.GetTargetPony().Chatting = false;
                }
            });
        }
    }

    private void VideoWatched(string videoId)
    {
        Debug.Log("VIDEO PONY " + videoId);
        // Uses the target pony at the time the video finishes, which may not be the one that was
        // asked about.
        if(videoId == "Love")
        {
            gameManager.GetTargetPony().pony.Happiness = 1;
        }
    }
}

/*
 * Runs the pony chat screen. A submitted line appears as a user bubble, raises the target pony's
 * happiness and starts a coroutine that answers a second later. The answer comes from keyword
 * rules or a random reply. ToggleChat switches between the chat screen and the normal HUD and
 * marks the target pony as chatting.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PonyChat : MonoBehaviour
{
    [SerializeField]
    private GameObject PlayerChatPanelPrefab = null;

    [SerializeField]
    private GameObject PonyChatPanelPrefab = null;

    [SerializeField]
    private Transform chatHolder = null;
    [SerializeField]
    private Scroller scroll = null;
    [SerializeField]
    private GameObject chatScreen = null;

    [SerializeField]
    private GameObject ControlsUI = null;
    [SerializeField]
    private GameObject PonyInteract = null;
    [SerializeField]
    private GameObject Inventory = null;

    [SerializeField]
    public TextMeshProUGUI PonyName;

    /// <summary>
    /// Set by other code before chatting; null means messages get no reply.
    /// </summary>
    [HideInInspector]
    public AVPonyController TargetPony;

    [SerializeField]
    private TMP_InputField inputField = null;


    /// <summary>
    /// The input box is cleared even when the line is empty and dropped.
    /// </summary>
    public void ChatReceived(string text)
    {
        inputField.text = string.Empty;
        if(text == string.Empty)
        {
            return;
        }

        GameObject chat = Instantiate(PlayerChatPanelPrefab, chatHolder, false);
        
        ChatPanel chatPan = chat.GetComponentInChildren<ChatPanel>();
        chatPan.Title.text = "USER";

        chatPan.Text.text = text;
        chat.transform.parent = chatHolder;
        StartCoroutine(PonyReply(text));
        // Scrolling waits for the end of the frame, so the layout already includes the new bubble.
        StartCoroutine(Scroll());
        if(TargetPony != null)
        {
            // Each message adds 0.05, capped at 1. For example, 0.98 becomes 1.
            TargetPony.pony.Happiness = Mathf.Min(TargetPony.pony.Happiness + 0.05f, 1f);
        }
    }

    private IEnumerator Scroll()
    {
        yield return new WaitForEndOfFrame();
        scroll.Scroll();
    }

    private IEnumerator PonyReply(string text)
    {
        // The pony spoken to replies, even if it is no longer the target a second later.
        AVPonyController pony = TargetPony;

        // The default reply, kept when no rule below matches.
        string ponyReply = PonyReplies.RandomReplies[Random.Range(0, PonyReplies.RandomReplies.Length)];

        // Matching is on lowercase substrings, and the first branch that matches wins, so order
        // decides. "hi" matches only as a word, while "no" also matches inside "know".
        text = text.ToLower();

        // The "love" rule excludes "my lovely horse" so that phrase reaches its own later rule. A
        // question about "friendship" is caught before the plain "friend" rule.
        if (text.Contains("wubba"))
        {
            ponyReply = "I too am in great pain";
        }
        else if (text.Contains("cut my life into pieces"))
        {
            ponyReply = "Realises it's their last resort";
        }
        else if (text.Contains("sex") || text.Contains("fuk"))
        {
            ponyReply = "Thinks you should be ashamed of yourself";
        }
        else if (text.Contains("love") && !text.Contains("my lovely horse"))
        {
            ponyReply = "Loves you platonically";
        }
        else if (text.Contains("ponycraft") && text.Contains("?"))
        {
            ponyReply = "It's good. Could be 20% cooler";
        }
        else if (text.Contains("friendship") && text.Contains("?"))
        {
            ponyReply = "It is magic";
        }
        else if (text.Contains("hello") || System.Text.RegularExpressions.Regex.IsMatch(text, @"\bhi\b"))
        {
            ponyReply = "Neighs in greeting";
        }
        else if (text.Contains("race") || text.Contains("run") || text.Contains("gallop"))
        {
            ponyReply = "Neighs in excitement!";
        }
        else if (text.Contains("pat") || text.Contains("pet") || text.Contains("stroke"))
        {
            ponyReply = "Whinnyies re-assuringly";
        }
        else if (text.Contains("hit") || text.Contains("punch") || text.Contains("kick") || text.Contains("slap"))
        {
            ponyReply = "They back away. Why are you being so mean?";
        }
        else if (text.Contains("discord"))
        {
            ponyReply = "Looks around nervously";
        }
        else if (text.Contains("my lovely horse"))
        {
            ponyReply = "Continues running through the fields with their fetlocks blowing in the wind";
        }
        else if (text.Contains("nay") || text.Contains("no") || text.Contains("never"))
        {
            ponyReply = "Looks dissapointed with your response";
        }
        else if (text.Contains("how are you?"))
        {
            ponyReply = "Parades in joy!";
        }
        else if (text.Contains("joke"))
        {
            ponyReply = "Attempts to hoof heartedly mime something";
        }
        else if (text.Contains("friend"))
        {
            ponyReply = "Licks you on your cheek!";
        }
        else if (text.Contains("hate") || text.Contains("dislike"))
        {
            ponyReply = "Steps away nervously...";
        }
        else if (text.Contains("sad") || text.Contains("worried") || text.Contains("concerned"))
        {
            ponyReply = "Nuzzles your hand re-assuringly";
        }
        else if (text.Contains("sugar") || text.Contains("food") || text.Contains("hay") || text.Contains("carrot"))
        {
            ponyReply = "Gets excited for food!";
        }
        else if (text.Contains("dressage"))
        {
            ponyReply = "Breaks out into an elaborate dance routine";
        }
        else if (text.Contains("adventure") || text.Contains("walk") || text.Contains("explore"))
        {
            ponyReply = "Cant wait to explore!";
        }
        else if (text.Contains("sleep") || text.Contains("tired") || text.Contains("bored"))
        {
            ponyReply = "Slowly lowers its head to the ground";
        }
        else if (text.Contains("build") || text.Contains("building") || text.Contains("builder") || text.Contains("craft"))
        {
            ponyReply = "Runs around excitedly at the thought of building things";
        }
        else if (text.Contains("shit") || text.Contains("fuck") || text.Contains("cunt") || text.Contains("bastard") 
            || text.Contains("twat"))
        {
            ponyReply = "Backs away disapprovingly";
        }
        else if(text.Contains("?"))
        {
            // Random.Range(0, 100) gives 0 to 99, so values 0 to 69 give a positive reply 70% of
            // the time.
            int happy = Random.Range(0, 100);
            if(happy < 70)
            {
                ponyReply = PonyReplies.PositiveReplies[Random.Range(0, PonyReplies.PositiveReplies.Length)];
            }
            else
            {
                ponyReply = PonyReplies.NegativeReplies[Random.Range(0, PonyReplies.NegativeReplies.Length)];
            }

            
        }

        yield return new WaitForSeconds(1);

        // No pony was targeted when the message was sent, so none replies.
        if (pony == null)
        {
            yield break;
        }

        GameObject chat = Instantiate(PonyChatPanelPrefab, chatHolder, false);
        ChatPanel chatPan = chat.GetComponentInChildren<ChatPanel>();
        // The name comes from the captured pony, not from the current target.
        chatPan.Title.text = pony.pony.Name.ToUpper();

        chatPan.Text.text = ponyReply;
        chat.transform.parent = chatHolder;

        yield return new WaitForEndOfFrame();
        scroll.Scroll();        
    }

    /// <summary>
    /// The pony-side flags read the screen state before it flips, so opening the chat turns the
    /// pony's camera on and sets Chatting true.
    /// </summary>
    public void ToggleChat()
    {
        if(TargetPony != null)
        {
            TargetPony.RenderTextureCamera.SetActive(!chatScreen.activeSelf);
            PonyName.text = TargetPony.pony.Name.ToUpper();
            TargetPony.Chatting = !chatScreen.activeSelf;
        }
        chatScreen.SetActive(!chatScreen.activeSelf);
        // The HUD panels take the opposite of the new chat state: hidden while chatting, shown
        // after.
        ControlsUI.SetActive(!chatScreen.activeSelf);
        Inventory.SetActive(!chatScreen.activeSelf);
        PonyInteract.SetActive(!chatScreen.activeSelf);
    }
}

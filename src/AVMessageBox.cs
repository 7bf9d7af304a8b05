using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum AVMsgBoxType
{
    YES_NO,
    OK
}

public enum AVMsgBoxResponse
{
    YES,
    NO,
    OK
}

/// <summary>
/// The scene's one dialog. A Show while a dialog is up waits until that one is answered.
/// </summary>
public class AVMessageBox : MonoBehaviour
{
    [SerializeField]
    private GameObject panel = null;
    [SerializeField]
    private Text titleText = null;
    [SerializeField]
    private Text messageText = null;
    [SerializeField]
    private GameObject yesButton = null;
    [SerializeField]
    private GameObject noButton = null;
    [SerializeField]
    private GameObject okButton = null;

    private static AVMessageBox _Instance;

    private System.Action<AVMsgBoxResponse> callback;
    private Queue<System.Action> waiting = new Queue<System.Action>();

    private void Awake()
    {
        _Instance = this;
    }

    public static void Show(string title, string message, AVMsgBoxType type, System.Action<AVMsgBoxResponse> callback)
    {
        if (IsShowingDialog())
        {
            _Instance.waiting.Enqueue(() => _Instance.Open(title, message, type, callback));
        }
        else
        {
            _Instance.Open(title, message, type, callback);
        }
    }

    public static bool IsShowingDialog()
    {
        return _Instance != null && _Instance.panel.activeSelf;
    }

    private void Open(string title, string message, AVMsgBoxType type, System.Action<AVMsgBoxResponse> callback)
    {
        titleText.text = title;
        messageText.text = message;
        yesButton.SetActive(type == AVMsgBoxType.YES_NO);
        noButton.SetActive(type == AVMsgBoxType.YES_NO);
        okButton.SetActive(type == AVMsgBoxType.OK);
        this.callback = callback;
        panel.SetActive(true);
    }

    public void YesPressed()
    {
        Answer(AVMsgBoxResponse.YES);
    }

    public void NoPressed()
    {
        Answer(AVMsgBoxResponse.NO);
    }

    public void OkPressed()
    {
        Answer(AVMsgBoxResponse.OK);
    }

    /// <summary>
    /// The panel closes before the callback runs, so the callback may show the next dialog.
    /// </summary>
    private void Answer(AVMsgBoxResponse response)
    {
        panel.SetActive(false);
        callback(response);
        if (!IsShowingDialog() && waiting.Count > 0)
        {
            waiting.Dequeue()();
        }
    }
}

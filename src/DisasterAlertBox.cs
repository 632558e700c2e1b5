/*
 * Alert window that can show a 3D disaster model rendered into the UI. It calls one callback when
 * the player leaves through either the centre or the close button. The model is only created when
 * a resource name is given, and its RenderImage is released in Dispose.
 */
using FairyGUI;
using Newtonsoft.Json;
using Scripts.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DisasterAlertBox : BaseAnimationWindow
{
    private System.Action callback;
    private string icon;
    private RenderImage renderImage;

    public DisasterAlertBox(string icon, System.Action callback): base("common", "jiesuoxinxintai", true)
    {
        this.icon = icon;
        this.callback = callback;
    }

    protected override void OnInit()
    {
        base.OnInit();

        contentPane.GetChild("buttonCenter").asButton.onClick.Add(() =>
        {
            Hide();
            callback?.Invoke();
        });

        // The close button only adds the callback; hiding is left to the window's own close
        // handling.
        closeButton.onClick.Add(() =>
        {
            callback?.Invoke();
        });

        if (!string.IsNullOrEmpty(icon))
        {
            renderImage = new RenderImage(contentPane.GetChild("holder").asGraph);
            renderImage.SetBackground(contentPane.GetChild("base"));
            renderImage.SetModel(addDisasterShow(icon));
        }
    }

    /// <summary>
    /// Takes the model from the object pool, puts it at a fixed local position at 0.8 scale turned
    /// 120 degrees about Y, and disables any attackBaseController so the display copy does not run
    /// that behaviour.
    /// </summary>
    public GameObject addDisasterShow(string disasterRes)
    {
        Debug.Log("DisasterAlertBox => disaster:" + disasterRes);
        GameObject DisasterObj = PoolManager.GetInstance().getPoolObject(disasterRes);
        DisasterObj.transform.localPosition = new Vector3(0.0f, -1.0f, 5f);
        DisasterObj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        DisasterObj.transform.localRotation = Quaternion.Euler(0, 120, 0);
        if (DisasterObj.GetComponent<attackBaseController>() == null)
        {
            return DisasterObj;
        }
        
        DisasterObj.GetComponent<attackBaseController>().enabled = false;
        return DisasterObj;
    }

    /// <summary>
    /// renderImage stays null when no resource name was given, hence the conditional dispose.
    /// </summary>
    public override void Dispose() {
        renderImage?.Dispose();
        base.Dispose();
    }
}

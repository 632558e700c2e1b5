/*
 * Base window that builds its content pane from a UI package component, pops in and out with a
 * short scale tween, and posts REFRESH_TOUCH_LAYER_Z_ORDER each time it is added to the stage. The
 * added and removed stage handlers swap each other in and out, so only one of them is registered
 * at a time, and overrides must call the base to keep that swap. When autoDispose is set, the
 * window disposes itself at the end of the hide animation.
 */
using FairyGUI;
using UnityEngine;

public class BaseAnimationWindow : Window
{
    private readonly string _packageName;
    private readonly string _componentName;
    private readonly bool _autoDispose;

    public BaseAnimationWindow(string packageName, string componentName = "main", bool autoDispose = false)
    {
        _packageName = packageName;
        _componentName = componentName;
        _autoDispose = autoDispose;
        
        onAddedToStage.Add(AddedToStage);
    }

    protected virtual void AddedToStage(EventContext context)
    {
        onAddedToStage.Remove(AddedToStage);
        onRemovedFromStage.Add(RemovedFromStage);

        NotificationCenter.NotificationManager.Instance.PostNotification(
            NotificationCenter.Notification.REFRESH_TOUCH_LAYER_Z_ORDER);
    }
    
    protected virtual void RemovedFromStage(EventContext context)
    {
        onRemovedFromStage.Remove(RemovedFromStage);
        onAddedToStage.Add(AddedToStage);
    }

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(_packageName, _componentName).asCom;
        Center();
        modal = true;

        // Falls back to a child named buttonClose when no close button is set yet.
        if (closeButton == null)
        {
            closeButton = contentPane.GetChild("buttonClose");
        }
    }

    protected override void OnShown()
    {
        base.OnShown();
    }

    protected override void DoShowAnimation()
    {
        SetScale(0.1f, 0.1f);
        SetPivot(0.5f, 0.5f);
        // Grows from 10% to full size around the centre over 0.1 s; OnShown runs only once the
        // tween completes.
        TweenScale(new Vector2(1, 1), 0.1f).OnComplete(OnShown);
    }

    protected override void DoHideAnimation()
    {
        TweenScale(new Vector2(0.1f, 0.1f), 0.1f).OnComplete(() =>
        {
            HideImmediately();
            if (_autoDispose)
            {
                Dispose();
            }
        });
    }
}

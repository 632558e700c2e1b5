/*
 * Plays the opening animation over a full-screen black layer and posts LOAD_GAME once the
 * animation's first transition finishes. After a one-second delay it fades the layer out over 1.2
 * s.
 */
using System;
using FairyGUI;
using NotificationCenter;
using UnityEngine;

internal class OpeningAnimationController
{
    public OpeningAnimationController(Action onComplete)
    {
        var container = new GComponent();
        container.MakeFullScreen();
        container.Center();
        var shield = new GGraph();
        shield.DrawRect(GRoot.inst.width, GRoot.inst.height, 1, Color.black, Color.black);
        container.AddChild(shield);
        var animeObj = UIPackage.CreateObject("kaichangdonghau", "main").asCom;
        animeObj.GetTransitionAt(0).Play(() =>
        {
            NotificationManager.Instance.PostNotification(Notification.LOAD_GAME, null);
            container.TweenFade(0f, 1.2f).OnComplete(() =>
            {
                // onComplete runs before the layer is removed and disposed.
                onComplete();
                container.RemoveFromParent();
                container.Dispose();
            }).SetDelay(1f);
        });
        animeObj.Center();
        container.AddChild(animeObj);
        GRoot.inst.AddChild(container);
    }
}

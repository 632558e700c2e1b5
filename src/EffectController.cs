/*
 * Static helpers that slide UI objects horizontally over 0.2 s with a linear ease and set their
 * final visibility when the tween ends.
 */
using FairyGUI;

internal class EffectController
{
    public static void TweenComponentX(GObject component, float startX, float endX, bool isShow, System.Action onComplete = null)
    {
        // Hiding an object that is already hidden does nothing. Otherwise the object is made
        // visible so the slide can be seen, and its visibility settles to isShow only on
        // completion.
        if (!component.visible && !isShow) return;
        
        component.visible = true;
        GTween.To(startX, endX, 0.2f).SetTarget(component, TweenPropType.X).SetEase(EaseType.Linear).OnComplete(
            tweener =>
            {
                component.visible = isShow;
                onComplete?.Invoke();
            });
    }
    
    public static void TweenComponentShow(GObject component, bool isLeft = true, bool isShow = false, System.Action onComplete = null)
    {
        // Showing an already visible component does nothing, so it never jumps back off screen;
        // one still sliding out counts as hidden.
        if (component.visible && isShow && !GTween.IsTweening(component, TweenPropType.X)) return;

        // isLeft picks the screen edge. With a 750-wide root and a 200-wide object, showing on the
        // right moves x from 750 to 550, while hiding on the left moves it from 0 to -200.
        float endX;
        if (isShow)
        {
            if (isLeft)
            {
                endX = 0;
                component.x = -component.width;
            }
            else
            {
                endX = GRoot.inst.width - component.width;
                component.x = GRoot.inst.width;
            }
        }
        else
        {
            if (isLeft)
            {
                endX = -component.width;
                component.x = 0;
            }
            else
            {
                endX = GRoot.inst.width;
                component.x = GRoot.inst.width - component.width;
            }
        }

        TweenComponentX(component, component.x, endX, isShow, onComplete);
    }
}

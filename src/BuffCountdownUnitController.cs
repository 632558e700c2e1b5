/*
 * Countdown unit for an active buff that adds a buff icon and slides its container in from, and
 * out to, the right screen edge. The base class calls Enable on construction, when a countdown
 * starts and when it ends, and this override turns those calls into horizontal tweens.
 */
using FairyGUI;
using Scripts.Utils;

internal class BuffCountdownUnitController : CountdownUnitController
{
    protected GLoader icon;
    protected string buffIcon;

    public BuffCountdownUnitController(GComponent component, string buffIcon = "", GGroup group = null, GComponent container = null) :
        base(component)
    {
        icon = component.GetChild("icon").asLoader;
        this.buffIcon = buffIcon;

        if (group != null)
        {
            // Components placed in a group get a fixed x of 516.
            component.x = 516;
            component.group = group;
        }

        if (container != null)
        {
            container.AddChild(component);
        }
    }

    public override void Enable(bool enable)
    {
        base.Enable(enable);

        // base.StartCountdown calls Enable(true) before registering its new timer. A countdown
        // restarted while the previous one still runs therefore skips the slide-in.
        if (enable && timer != null && !timer.isCancelled) return;

        float endX;
        // With a 750-wide root and a 200-wide container, showing moves x from 750 to 550 and
        // hiding moves it from 550 to 750.
        if (enable)
        {
            endX = GRoot.inst.width - container.width;
            container.x = GRoot.inst.width;
        }
        else
        {
            endX = (int) GRoot.inst.width;
            container.x = GRoot.inst.width - container.width;
        }

        EffectController.TweenComponentX(container, container.x, endX, enable);
    }

    public void StartCountdown(int duration, System.Action onComplete = null, string buffIcon = "")
    {
        base.StartCountdown(duration, onComplete);
        // An empty icon name keeps the icon from an earlier call or from the constructor.
        if (!string.IsNullOrEmpty(buffIcon))
        {
            this.buffIcon = buffIcon;
        }

        icon.icon = UIPackage.GetItemURL("zhujiemian", this.buffIcon);
    }
}

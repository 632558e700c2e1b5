/*
 * Runs the new-player tutorial as an ordered list of steps, showing one current step at a time as
 * a FairyGUI arrow, text and highlight mask over a host container. The step list is saved as JSON
 * under "new_guide"; SetContainer loads it, or builds the default steps, and then refreshGuide
 * picks the current step. Game notifications re-run the current step's validator, gameplay code
 * reports progress through CheckCondition or CompleteGuide, and completing a step saves the list
 * and selects the next one. Steps are either auto-activated in list order or shown on request
 * through RefreshGuide, ActivateGuide or a manual refresh.
 */
using Newtonsoft.Json;
using UnityEngine;
using FairyGUI;
using NotificationCenter;
using Scripts.Game;
using Scripts.Utils;
using UnityEngine.Rendering;
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class GuideParameter
{
    public string key;
    public object value;
}

/// <summary>
/// Saved per step; the JsonIgnore fields are rebuilt by load and AttachGuideIndicator rather than
/// read from JSON.
/// </summary>
internal class GuideItem
{
    public int id;
    public string name;
    public GuideCondition condition;
    /// <summary>
    /// Target count for TouchOutput steps, with currentValue counting up toward it.
    /// </summary>
    public int value;
    public int currentValue;
    /// <summary>
    /// Completions still needed; at 0 the next completion finishes the step.
    /// </summary>
    public int completeCount;
    public bool isComplete;
    /// <summary>
    /// Auto steps are chosen by refreshGuide in list order; the others wait for RefreshGuide,
    /// ActivateGuide or a manual refresh.
    /// </summary>
    public bool isAutoActivate;
    /// <summary>
    /// textIndex and arrowIndex select pages of the arrow's "text" and "hand" controllers; text
    /// page 0 also keeps the mask hidden.
    /// </summary>
    public int textIndex;
    public int arrowIndex;
    /// <summary>
    /// Saved offset components that load turns into offset.
    /// </summary>
    public float offsetX;
    public float offsetY;

    [JsonIgnore] public GObject indicator;
    [JsonIgnore] public Vector2 offset;
    /// <summary>
    /// Decides whether the arrow may appear; a null validator always allows it.
    /// </summary>
    [JsonIgnore] public GuideValidator validator;
}


public class GuideManager
{
    private static GuideManager _instance;

    private const string GUIDE_KEY = "new_guide";

    /// <summary>
    /// Set from outside; isShowWorldGuide requires it to be true.
    /// </summary>
    public bool IsCommonCameraPerspective = true;

    /// <summary>
    /// Only this step receives conditions, validation and arrow display; it is null when no open
    /// step is selected.
    /// </summary>
    private GuideItem currentGuide;

    private Controller textController;

    private Controller handController;

    private GComponent container;

    private GComponent arrow;

    private GComponent guideLayer;

    private GComponent guideMask;

    private GObject frame;

    private GObject text;

    private List<GuideItem> guideList = new List<GuideItem>();

    private Dictionary<GuideType, GuideValidator> validators = new Dictionary<GuideType, GuideValidator>();

    public static GuideManager Instance
    {
        get
        {
            return _instance ?? (_instance = new GuideManager());
        }
    }

    public GuideManager()
    {
        // The mask and layer come from the "common" UI package, so that package has to be
        // available when Instance is first read.
        guideMask = UIPackage.CreateObject("common", "guide_frame_mask").asCom;
        guideLayer = UIPackage.CreateObject("common", "guide_layer").asCom;
        guideLayer.enabled = guideLayer.visible = false;

        arrow = guideLayer.GetChild("arrow").asCom;
        arrow.onClick.Add(() =>
        {
            Debug.Log("on touch guide arrow");
        });

        frame = arrow.GetChild("frame");
        frame.onClick.Add(() =>
        {
            Debug.Log("on touch guide frame");
        });

        text = arrow.GetChild("text");
        textController = arrow.GetController("text");
        handController = arrow.GetController("hand");
        
        // Validators map guide types to delegates so load can reattach them to saved steps;
        // DestroyGoldHouse and DefeatSuperHero share one, as do both level-up steps.
        validators[GuideType.ChangeCamera] = isShowCameraGuide;
        validators[GuideType.UpgradeProperty] = isProperty1CanUpgrade;
        validators[GuideType.DestroyGoldHouse] = isShowWorldGuide;
        validators[GuideType.DefeatSuperHero] = isShowWorldGuide;
        validators[GuideType.PlayerLevelUp] = isPlayerCanLevelUp;
        validators[GuideType.PlayerLevelUp2] = isPlayerCanLevelUp;
        

        // Gold, level and section changes all re-check whether the current step's arrow may now
        // appear.
        NotificationManager.Instance.AddObserver(Notification.UPDATE_GOLD, p =>
        {
            ValidateCurrentGuide();
        });

        NotificationManager.Instance.AddObserver(Notification.CAN_UPDATE_LEVEL, p =>
        {
            ValidateCurrentGuide();
        });

        NotificationManager.Instance.AddObserver(Notification.UPDATE_LEVEL, p =>
        {
            ValidateCurrentGuide();
        });

        NotificationManager.Instance.AddObserver(Notification.SWITCH_SECTION, p =>
        {
            hideArrow();
            ValidateCurrentGuide();
        });

        NotificationManager.Instance.AddObserver(Notification.CHAPTER_DESTROYED, p =>
        {
            hideArrow();
        });

        // Switching chapter completes every step, so refreshGuide finds none and leaves the
        // overlay hidden and currentGuide null.
        NotificationManager.Instance.AddObserver(Notification.SWITCH_CHAPTER, p =>
        {
            foreach (GuideItem item in guideList)
            {
                item.isComplete = true;
            }

            refreshGuide();
            save();
        });
    }

    /// <summary>
    /// Must run before any arrow shows: it stores the container that showArrow attaches the layer
    /// to, then loads and selects the current step.
    /// </summary>
    public void SetContainer(GComponent container)
    {
        this.container = container;
        container.visible = guideLayer.visible;

        load();

        container.onClick.Add(() =>
        {
            Debug.Log("on touch guide container");
        });
    }

    public void Enable(bool enalbe)
    {
        guideLayer.visible = guideLayer.enabled = enalbe;
        container.visible = guideLayer.visible;
        // The mask shows only while the layer does and the text controller is off page 0.
        guideMask.visible = guideLayer.visible && textController.selectedIndex != 0;
    }

    public void AttachGuideIndicator(GuideType guide, GObject indicator)
    {
        AttachGuideIndicator((int)guide, indicator, Vector2.zero);
    }

    public void AttachGuideIndicator(GuideType guide, GObject indicator, Vector2 offset)
    {
        AttachGuideIndicator((int)guide, indicator, offset);
    }

    /// <summary>
    /// Binds a UI object to the first step with that id, and the arrow later sits at the object's
    /// xy plus offset. If that step is the current auto step, the arrow is shown right away when
    /// its validator allows.
    /// </summary>
    public void AttachGuideIndicator(int guideId, GObject indicator, Vector2 offset)
    {
        foreach (GuideItem item in guideList)
        {
            if (item.id == guideId)
            {
                item.indicator = indicator;
                item.offset = offset;

                if (currentGuide != null && currentGuide.id == guideId && currentGuide.isAutoActivate)
                {
                    if (currentGuide.validator != null)
                    {
                        if (currentGuide.validator())
                        {
                            showArrow();
                        }
                    }
                    else
                    {
                        showArrow();
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Matches by reference and returns null when no step holds the object.
    /// </summary>
    GuideItem getGuideItemByIndicator(GObject indicator)
    {
        foreach (GuideItem item in guideList)
        {
            if (item.indicator == indicator)
            {
                return item;
            }
        }

        return null;
    }

    public void CheckCondition(GuideCondition condition, int value = 0, bool manualActivate = false)
    {
        Debug.Log("CheckCondition => condition:" + condition);
        //do not handle current guide
        if (currentGuide == null)
        {
            return;
        }

        //only handle current guide
        if (currentGuide.condition != condition)
        {
            return;
        }

        // TouchOutput steps with a target count need that many calls: with value 3 the first two
        // calls raise currentValue to 1 and 2 and return, and the third reaches 3 and completes.
        // Other conditions complete on the first matching call.
        if (currentGuide.value != 0 && condition == GuideCondition.TouchOutput)
        {
            currentGuide.currentValue ++;
            if (currentGuide.currentValue < currentGuide.value)
            {
                return;
            }
        }

        complete(manualActivate);
    }

    public void RefreshGuide(GuideCondition condition)
    {
        Debug.Log("RefreshGuide => condition:"+condition);
        //do not handle current guide
        if (currentGuide == null)
        {
            return;
        }

        //only handle current guide
        if (currentGuide.condition != condition)
        {
            return;
        }

        // Only non-auto steps, such as the world guides, are shown here; auto steps are shown by
        // refreshGuide or validation.
        if (!currentGuide.isAutoActivate)
        {
            Debug.Log("RefreshGuide => id:" + currentGuide.id);
            showArrow();
        }
    }

    void ValidateCurrentGuide()
    {
        if (currentGuide == null)
        {
            return;
        }

        if (currentGuide.isComplete)
        {
            return;
        }

        // A failing validator leaves the arrow as it is and never hides it.
        if (currentGuide.validator != null)
        {
            Debug.LogFormat("ValidateCurrentGuide => id:{0} validator:{1}", currentGuide.id, currentGuide.validator());

            if (currentGuide.validator())
            {
                showArrow();
            }
        }
        else
        {
            // Without a validator the overlay is revealed again, unless the current section is
            // destroyed.
            if (!guideLayer.visible)
            {
                if (Player.GetInstance().isCurrentSectionDestroyed())
                {
                    return;
                }

                guideLayer.visible = guideLayer.enabled = true;
                container.visible = guideLayer.visible;
                guideMask.visible = guideLayer.visible && textController.selectedIndex != 0;
            }
        }
    }

    // 在层级比较低的地方点击激活新手引导提示
    public void ActivateGuide(GuideType id, Vector2 position)
    {
        // Ignored until the four main steps are done. Completed steps are skipped; otherwise the
        // matching step becomes current even if its validator fails, and the given position
        // overrides the indicator position.
        Debug.LogFormat("ActivateGuide => id:{0} position:{1}", id, position);
        if (!IsMainGuideComplete())
        {
            return;
        }

        foreach (GuideItem item in guideList)
        {
            if (item.id == (int)id)
            {
                if (item.isComplete)
                {
                    break;
                }

                currentGuide = item;

                if (currentGuide.validator != null)
                {
                    if (currentGuide.validator())
                    {
                        showArrow(position);
                    }
                }
                else
                {
                    showArrow(position);
                }

                break;
            }
        }
    }

    public void ActivateGuide(GuideType id, GameObject go)
    {
        // The object's world position is converted to local UI coordinates through a wrapper
        // before placement.
        GoWrapper goWrapper = new GoWrapper(go);
        ActivateGuide(id, goWrapper.WorldToLocal(go.transform.position, Vector3.back));
    }

    public void ActivateGuide(GuideType id, Vector3 worldPosition)
    {
        ActivateGuide(id, Scripts.Utils.Util.TransformPositionWorldToUI(worldPosition));
    }

    public void CompleteGuide(int id, bool manualActivate = false)
    {
        Debug.Log("CompleteGuide => id:"+id);
        foreach (GuideItem item in guideList)
        {
            if (item.id == id)
            {
                if (item.isComplete)
                {
                    break;
                }

                // completeCount counts down, and the step completes when it reaches 0.
                // PlayerLevelUp2 starts at 2: the first call leaves 1 and the step open, the
                // second leaves 0 and completes it. A step starting at 0 completes on the first
                // call.
                if (item.completeCount > 0)
                {
                    item.completeCount --;
                }

                if (item.completeCount == 0)
                {
                    item.isComplete = true;
                }

                Debug.Log("CompleteGuide => item:" + item.ParseJson());
                // The event, save and refresh run on every counted call, even when the step stays
                // open, and refreshGuide then reselects the first open auto step.
                sdkManager.Instance.reportCustomGameEvent(YYEventId.Guide, new object[] { item.id });
                save();
                refreshGuide(manualActivate);
                break;
            }
        }
    }

    public void CompleteGuide(GuideType guide)
    {
        CompleteGuide((int)guide);
    }

    public bool IsGuideCompleted(int id)
    {
        foreach (GuideItem item in guideList)
        {
            if (item.id == id)
            {
                return item.isComplete;
            }
        }

        // Unknown ids count as not completed.
        return false;
    }

    public bool IsGuideCompleted(GuideType id)
    {
        return IsGuideCompleted((int)id);
    }

    public bool IsCurrentGuide(int id)
    {
        return currentGuide != null && currentGuide.id == id;
    }

    public bool IsCurrentGuide(GuideType id)
    {
        return IsCurrentGuide((int)id);
    }

    public bool IsMainGuideComplete()
    {
        // These four steps gate ActivateGuide and the world guides' validator.
        return IsGuideCompleted(GuideType.TouchOutput) && IsGuideCompleted(GuideType.UpgradeProperty) && IsGuideCompleted(GuideType.ActivateDoubleGoldBuff) && IsGuideCompleted(GuideType.PlayerLevelUp);
    }

    void showArrow(Vector2 position)
    {
        Debug.Log("GuideManager => showArrow -> positon:" + position);
        showArrow(() =>
        {
            // Runs after indicator placement, so an explicit position wins.
            arrow.xy = position;
        });
    }

    void showArrow(Action callback = null)
    {
        Debug.Log("show guide arrow");
        if (currentGuide == null)
        {
            return;
        }

        // The layer and mask are attached once, on the first show; after that the layer follows
        // the container's size.
        if (guideLayer.parent == null)
        {
            container.AddChild(guideLayer);

            guideMask.onClick.Add(() =>
            {
                Debug.Log("on touch guide mask");
            });

            arrow.AddChild(guideMask);

            guideLayer.SetSize(container.width, container.height);
            guideLayer.AddRelation(container, RelationType.Size);
        }
        
        Debug.Log("show guide arrow id:" + currentGuide.id);
        // The arrow appears after a 0.1 s delay, so the step is checked again when it fires, since
        // it may have been cleared, completed or failed validation meanwhile.
        Timer.Register(0.1f, () =>
        {
            Debug.Log("delay show guide arrow");
            if (currentGuide == null)
            {
                return;
            }

            if (currentGuide.isComplete)
            {
                return;
            }

            if (currentGuide.validator != null && !currentGuide.validator())
            {
                return;
            }
			
            // Controller pages are set before the visibility lines because the mask rule reads the
            // text page.
            handController.selectedIndex = currentGuide.arrowIndex;
            textController.selectedIndex = currentGuide.textIndex;

            guideLayer.visible = guideLayer.enabled = true;
            container.visible = guideLayer.visible;
            guideMask.visible = guideLayer.visible && textController.selectedIndex != 0;

            if (currentGuide.indicator != null)
            {
                Debug.LogFormat("guide offset => offset:{0} indicator:{1}", currentGuide.offset, currentGuide.indicator.xy);
                arrow.xy = currentGuide.indicator.xy + currentGuide.offset;
                
            }

            if (callback != null)
            {
                callback();
            }
            // Clamping runs last, after the arrow has its final position.
            checkFrameBound();
        });
    }

    void checkFrameBound()
    {
        // The frame's bounds are measured in root coordinates to test them against the screen
        // edges.
        Rect rect = frame.TransformRect(new Rect(0.0f, 0.0f, frame.width, frame.height), GRoot.inst);
        float frameX = frame.x;
        float textX = text.x;
        // Frame and text move together by the overflow: a left edge at -20 shifts both 20 right,
        // and with a root 720 wide, a left edge at 650 and width 100, both shift 30 left.
        if (rect.x < 0.0f)
        {
            frame.x = frameX - rect.x;
            text.x = textX - rect.x;
        }
        else if (rect.x + frame.width > GRoot.inst.width)
        {
            frame.x = frameX + GRoot.inst.width - (rect.x + frame.width);
            text.x = textX + GRoot.inst.width - (rect.x + frame.width);
        }

        // The mask is a 4-pixel border around the frame, so it is 8 larger in each dimension and
        // placed 4 up and left.
        guideMask.SetSize(frame.width + 8, frame.height + 8);
        guideMask.x = frame.x - 4;
        guideMask.y = frame.y - 4;
    }

    /// <summary>
    /// Hides the overlay but keeps currentGuide, so later validation can show it again.
    /// </summary>
    void hideArrow()
    {
        guideLayer.visible = guideLayer.enabled = false;
        container.visible = guideLayer.visible;
        guideMask.visible = guideLayer.visible && textController.selectedIndex != 0;
    }

    void refreshGuide(bool manualActivate = false)
    {
        Debug.Log("refreshGuide => manualActivate:" + manualActivate);
        // currentGuide is cleared first, so it stays null when no open step is found.
        currentGuide = null;

        guideLayer.visible = guideLayer.enabled = false;
        container.visible = guideLayer.visible;
        guideMask.visible = guideLayer.visible && textController.selectedIndex != 0;
        
        for (int i = 0; i < guideList.Count; i++)
        {
            GuideItem guideItem = guideList[i];
            // In a manual refresh the first open step of either kind in list order wins, since the
            // auto check below runs in the same iteration. With the default list and its first
            // three steps done, a manual refresh picks DestroyGoldHouse, while a normal one skips
            // to PlayerLevelUp.
            if (manualActivate)
            {
                if (!guideItem.isAutoActivate)
                {
                    if (!guideItem.isComplete)
                    {
                        currentGuide = guideItem;
                        Debug.LogFormat("refreshGuide => manual activate guide:{0}", currentGuide.ParseJson());
                        // The manual step is shown without checking its validator here; the
                        // delayed check in showArrow still applies.
                        showArrow();
                        break;
                    }
                }
            }

            if (guideItem.isAutoActivate)
            {
                if (!guideItem.isComplete)
                {
                    // An auto step becomes current even if its validator fails, so later
                    // notifications can show its arrow once it passes.
                    currentGuide = guideItem;
                    Debug.LogFormat("refreshGuide => auto activate guide:{0}", currentGuide.ParseJson());

                    if (currentGuide.validator != null)
                    {
                        Debug.LogFormat("refreshGuide => validator:{0}", currentGuide.validator());
                        if (currentGuide.validator())
                        {
                            Debug.Log("validator -> true");
                            showArrow();
                        }
                    }
                    else
                    {
                        Debug.Log("validator -> false");
                        showArrow();
                    }

                    break;
                }
            }
        }
    }

    void load()
    {
        string guideItemString = PlayerPrefs.GetString(GUIDE_KEY);
        if (!string.IsNullOrEmpty(guideItemString))
        {
            guideList = JsonConvert.DeserializeObject<List<GuideItem>>(guideItemString);
            foreach (GuideItem guideItem in guideList)
            {
                // Offsets and validators are not read from JSON, so they are rebuilt here; steps
                // whose id has no validator entry get none.
                guideItem.offset = new Vector2(guideItem.offsetX, guideItem.offsetY);
                if (validators.ContainsKey((GuideType)guideItem.id))
                {
                    guideItem.validator = validators[(GuideType)guideItem.id];
                }
            }
        }
        else
        {
            // With no saved data, the default steps in this order set the tutorial sequence; steps
            // left at textIndex 0 show no mask.
            GuideItem guideItem = new GuideItem();
            guideItem.id = (int)GuideType.TouchOutput;
            guideItem.name = "click_gold";
            guideItem.condition = GuideCondition.TouchOutput;
            guideItem.value = 3;
            guideItem.currentValue = 0;
            guideItem.arrowIndex = 1;
            guideItem.textIndex = 1;
            guideItem.isAutoActivate = true;
            guideList.Add(guideItem);

            guideItem = new GuideItem();
            guideItem.id = (int)GuideType.UpgradeProperty;
            guideItem.name = "update_property";
            guideItem.condition = GuideCondition.UpgradeProperty;
            guideItem.textIndex = 2;
            guideItem.isAutoActivate = true;
            guideItem.validator = isProperty1CanUpgrade;
            guideList.Add(guideItem);

            guideItem = new GuideItem();
            guideItem.id = (int)GuideType.ActivateDoubleGoldBuff;
            guideItem.name = "activate_double_gold_buff";
            guideItem.condition = GuideCondition.ActivateDoubleGoldBuff;
            guideItem.textIndex = 3;
            guideItem.isAutoActivate = true;
            guideList.Add(guideItem);

            guideItem = new GuideItem();
            guideItem.id = (int)GuideType.DestroyGoldHouse;
            guideItem.name = "destroy_gold_house";
            guideItem.condition = GuideCondition.DestroyGoldHouse;
            guideItem.arrowIndex = 1;
            guideItem.textIndex = 5;
            guideItem.isAutoActivate = false;
            guideItem.validator = isShowWorldGuide;
            guideList.Add(guideItem);

            guideItem = new GuideItem();
            guideItem.id = (int)GuideType.DefeatSuperHero;
            guideItem.name = "defeat_super_hero";
            guideItem.condition = GuideCondition.DefeatSuperHero;
            guideItem.arrowIndex = 1;
            guideItem.textIndex = 6;
            guideItem.isAutoActivate = false;
            guideItem.validator = isShowWorldGuide;
            guideList.Add(guideItem);

            guideItem = new GuideItem();
            guideItem.id = (int)GuideType.PlayerLevelUp;
            guideItem.name = "player_level_up";
            guideItem.condition = GuideCondition.PlayerLevelUp;
            guideItem.isAutoActivate = true;
            guideItem.validator = isPlayerCanLevelUp;
            guideList.Add(guideItem);

            guideItem = new GuideItem();
            guideItem.id = (int)GuideType.ChangeCamera;
            guideItem.name = "change_camera";
            guideItem.condition = GuideCondition.ChangeCamera;
            guideItem.isAutoActivate = true;
            guideItem.validator = isShowCameraGuide;
            guideList.Add(guideItem);

            guideItem = new GuideItem();
            // Shares the PlayerLevelUp condition but needs two completions.
            guideItem.id = (int)GuideType.PlayerLevelUp2;
            guideItem.name = "player_level_up";
            guideItem.condition = GuideCondition.PlayerLevelUp;
            guideItem.completeCount = 2;
            guideItem.isAutoActivate = true;
            guideItem.validator = isPlayerCanLevelUp;
            guideList.Add(guideItem);
        }

        // Runs after the container is stored, because the step it selects may be shown at once.
        refreshGuide();
    }

    void save()
    {
        Debug.Log("save guide");
        // Saves the whole step list, including currentValue and completeCount.
        PlayerPrefs.SetString(GUIDE_KEY, guideList.ParseJson());
    }

    void complete(bool manualActivate = false)
    {
        // Hides the overlay before CompleteGuide selects and possibly shows the next step.
        guideLayer.visible = guideLayer.enabled = false;
        container.visible = guideLayer.visible;
        guideMask.visible = guideLayer.visible && textController.selectedIndex != 0;

        Debug.Log("complete current guide => id:" + currentGuide.id);
        CompleteGuide(currentGuide.id, manualActivate);
    }

    bool isProperty1CanUpgrade()
    {
        Player.GetInstance().getParameterLevel((int)Parameter.kPointGainGold);
        long costGold = Player.GetInstance().getParameterComsume((int)Parameter.kPointGainGold);
        // A negative cost means no upgrade can be bought.
        if (costGold < 0)
        {
            return false;
        }

        return Player.GetInstance().getGold() >= costGold;
    }

    bool isShowCameraGuide()
    {
        // A missing key reads as 0, so the camera step shows until that key holds another value.
        return PlayerPrefs.GetInt("is_change_camera") == 0;
    }

    bool isShowWorldGuide()
    {
        return IsMainGuideComplete() && IsCommonCameraPerspective;
    }

    bool isPlayerCanLevelUp()
    {
        return Player.GetInstance().getLevelPrize() != -1;
    }
}

/*
 * Drives the main game HUD built with FairyGUI. It scales the root for the screen, binds named
 * buttons and widgets, keeps them in step with the Player singleton through NotificationManager
 * observers, and sends every tapped button through one dispatcher. Start runs either the
 * first-launch opening animation or the normal load, then startGame, which waits 0.1 seconds
 * before calling initializeUIComponent and startTimer and registering the observers, so the
 * handlers run only once the widget fields are filled. The alternating banners (turn card versus
 * turntable, super disaster, disaster preview) run as pairs of looping timers in _timer: each
 * timer's completion pauses itself and resumes its partner. Turn-card phase times are kept in
 * PlayerPrefs so that cycle resumes across launches, and section or chapter changes swap between a
 * playing layout and a cleared layout through onSwitchSection and onSectionDestroyed.
 */
using FairyGUI;
using Newtonsoft.Json;
using NotificationCenter;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Scripts.Utils;
using Debug = UnityEngine.Debug;
/// <summary>
/// MonoBehaviour that sits beside a UIPanel; GetComponent&lt;UIPanel&gt;().ui is the root for every
/// child lookup below.
/// </summary>
public class MainUIView : MonoBehaviour
{
    /// <summary>
    /// Vertical shift that initializeUIComponent applies on screens PlatformManager does not report
    /// as common; startGame lowers it from 50 to 40 on Android before that method reads it.
    /// </summary>
    public static int SCREEN_OFFSET_Y = 50;

    /// <summary>
    /// Windows cached by button name so a later tap reshows the same instance; in the shown
    /// dispatcher only the turntable case stores into it.
    /// </summary>
    private Dictionary<string, GComponent> _viewMap = new Dictionary<string, GComponent>();
    /// <summary>
    /// Upgrade widgets keyed by the int value of PropertyItem from Gold through Epplus, filled from
    /// the "button_p" + index children of the root.
    /// </summary>
    private Dictionary<int, GComponent> _propertyItem = new Dictionary<int, GComponent>();
    /// <summary>
    /// Mask overlays paired with _propertyItem under the same key; a touchable mask takes taps
    /// aimed at a disabled or maxed upgrade item.
    /// </summary>
    private Dictionary<int, GComponent> _propertyBlockItem = new Dictionary<int, GComponent>();
    /// <summary>
    /// Looping timers keyed by countdown role. Entries exist only after startTimer or
    /// startTimerTurnCard has registered them, and onRefreshDisasterPreview checks ContainsKey
    /// before it uses them.
    /// </summary>
    private Dictionary<CountdownType, Timer> _timer = new Dictionary<CountdownType, Timer>();
    private GTextField _level;
    private GButton _buttonDoubleGold;
    private GButton _buttonTurntable;
    private GButton _buttonTurnCard;
    private GButton _buttonPrize;
    private GButton _buttonSuperDisaster;
    private GButton _buttonShop;
    private GButton _buttonTotem;
    private GButton _buttonSection;
    private GButton _buttonSwitchChapter;
    private GButton _buttonChapterDiamond;
    private GButton _buttonAchievement;
    private GProgressBar _levelProgress;
    private GProgressBar _sectionProgress;
    private GImage _prizeCountdownMask;
    private GImage _superDisasterCountdownMask;
    private GObject _achievementBlock;
    /// <summary>
    /// Countdown shown in the icon layer while the double-gold ad buff is active; its Container is
    /// faded in and out around the double gold button.
    /// </summary>
    private CountdownUnitController _countdownDoubleGold;
    /// <summary>
    /// Image-fill countdown for the chapter diamond button, bound to that button's progress image
    /// and countdown text.
    /// </summary>
    private ImageCountdownUnitController _countdownChapterDiamond;
    private Controller _levelUpController;
    private Controller _disasterPreviewController;
    private GComponent _iconLayer;
    private GComponent _turnCardButtonEffect;
    private GComponent _chapterCompleteTips;
    private GComponent _touchLayer;
    private GLoader _disasterPreview;
    private DropSettleEffectController _goldDrop;
    private DropSettleEffectController _diamondDrop;
    private AchievementBarController _achievement;
    private AdornmentBarController _adornmentBar;

    /// <summary>
    /// Countdown widgets for the buff ids created in initializeUIComponent (1 to 3 and 12 to 16);
    /// countdownBuff ignores any id without an entry.
    /// </summary>
    private Dictionary<int, BuffCountdownUnitController> _buffIdCountdown = new Dictionary<int, BuffCountdownUnitController>();

    /// <summary>
    /// Phase lengths in seconds. The turn card stays hidden for TURN_CARD_HIDE_INTERVAL_TIME, then
    /// shown for TURN_CARD_SHOW_INTERVAL_TIME, and so on; the super disaster and disaster preview
    /// pairs below alternate the same way.
    /// </summary>
    private const int TURN_CARD_HIDE_INTERVAL_TIME = 60;
    private const int TURN_CARD_SHOW_INTERVAL_TIME = 60;
    private const int SUPER_DISASTER_HIDE_INTERVAL_TIME = 120;
    private const int SUPER_DISASTER_SHOW_INTERVAL_TIME = 30;
    private const int DISASTER_PREVIEW_HIDE_INTERVAL_TIME = 120;
    private const int DISASTER_PREVIEW_SHOW_INTERVAL_TIME = 15;
    /// <summary>
    /// Seconds between chapter diamond claims, compared with the whole seconds elapsed since a
    /// saved DateTime.
    /// </summary>
    private const int CHAPTER_DIAMOND_REFRESH_CD = 7200;
    /// <summary>
    /// Epplus property level at or above which the disaster progress bar stays hidden.
    /// </summary>
    private const int DISASTER_ACTIVATE_MAX_LEVEL = 15;

    /// <summary>
    /// Turns off multi-touch so one finger drives input and prepares iOS haptics, which OnDestroy
    /// releases. The time zone and UTC ticks are logged because the timestamps saved to PlayerPrefs
    /// elsewhere use local DateTime.Now.
    /// </summary>
    void Awake()
    {
        Debug.Log("MainUIView => Awake");
        Input.multiTouchEnabled = false;

        VibrationManager.iOSInitializeHaptics();

        Debug.LogFormat("TimeZone => local:{0} offset:{1}", TimeZoneInfo.Local.StandardName, TimeZoneInfo.Local.BaseUtcOffset);
        Debug.LogFormat("TimeZone => utcticks:{0}", Scripts.Utils.Util.GetUtcTick(DateTime.Now));
    }

    void OnDestroy()
    {
        VibrationManager.iOSReleaseHaptics();
    }


    void Start()
    {
        Debug.Log("MainUIView => Start");

        Stage.inst.z = -24;

        // Width over height of the root. Below 0.6 the screen counts as tall and only width is
        // matched to the 720 by 1560 design. For example, 720 by 1600 gives 0.45 and MatchWidth,
        // while 1536 by 2048 gives 0.75 and MatchWidthOrHeight.
        float rate = GRoot.inst.width / GRoot.inst.height;
        Debug.LogFormat("screen size:{0} rate:{1}", GRoot.inst.size, rate);

        if (rate < 0.6f)
        {
            GRoot.inst.SetContentScaleFactor(720, 1560, UIContentScaler.ScreenMatchMode.MatchWidth);
            Debug.Log("ScreenMatchMode.MatchWidth");
        }
        else
        {
            GRoot.inst.SetContentScaleFactor(720, 1560, UIContentScaler.ScreenMatchMode.MatchWidthOrHeight);
            Debug.Log("ScreenMatchMode.MatchWidthOrHeight");
        }

        // The mute preference applies both to the camera's AudioSource and to FairyGUI's own UI
        // sounds.
        bool isMute = PlatformManager.Instance.IsMute();
        Camera.main.GetComponent<AudioSource>().mute = isMute;

        if (isMute)
        {
            GRoot.inst.DisableSound();
        }
        else
        {
            GRoot.inst.EnableSound();
        }

        // A zero, which is also the default when the key is absent, means first launch: the
        // opening animation plays and startGame runs from its completion callback. The flag is
        // written right away, so a launch that ends mid-animation skips it next time.
        if (PlayerPrefs.GetInt("is_opening_animation_played") == 0)
        {
            new OpeningAnimationController(() => {
                startGame();
            });
            PlayerPrefs.SetInt("is_opening_animation_played", 1);
        }
        else
        {
            // Returning launches post LOAD_GAME before startGame. Through FairyGUI Timers, with a
            // 30 second interval and one repeat, they report the online event once.
            NotificationManager.Instance.PostNotification(Notification.LOAD_GAME);
            startGame();
            Timers.inst.Add(30, 1, delegate (object o)
            {
                Debug.Log("report online data");
                sdkManager.Instance.reportCustomGameEvent(YYEventId.Online);
            });
        }


    }

    /// <summary>
    /// Posts START_GAME, then defers all UI work by 0.1 seconds through Timer.Register. Inside that
    /// callback the widgets are bound and the timers built before any observer is added, so no
    /// handler below can run against unset fields.
    /// </summary>
    private void startGame()
    {
        NotificationManager.Instance.PostNotification(Notification.START_GAME);
        PrizeManager prizeManager = PrizeManager.Instance;
        SDKWrapper sdkWrapper = SDKWrapper.Instance;

        if (PlatformManager.Instance.Android())
        {
            // Has to run before the deferred initializeUIComponent reads SCREEN_OFFSET_Y.
            SCREEN_OFFSET_Y = 40;
        }



        GetComponent<UIPanel>().ui.GetChild("button_debug").visible = Scripts.Utils.Debug.IsDebugVersion;

        // The nested 4 second timer puts the offline prize prompt 4 seconds after the UI is built.
        Timer.Register(0.1f, new Action(() => {
            initializeUIComponent();
            startTimer();

            Timer.Register(4f, new Action(() =>
            {
                PrizeManager.Instance.ShowPrizeAlertBox(PrizeType.Offline);
            }));

            // The totem red point is rechecked on GOLD and PROPERTY attention changes. The
            // turntable and achievement buttons use custom tags, each with its own TipsManager
            // validator.
            TipsManager.Instance.RegisterRedPoint(_buttonTotem,
                new RedPointAttention[]{
                    RedPointAttention.GOLD,
                    RedPointAttention.PROPERTY
                },
                new AttentionValidator(TipsManager.Instance.IsShowTotemRedPoint));
            TipsManager.Instance.RegisterRedPoint(_buttonTurntable, RedPointCustomTag.TURNTABLE, new AttentionValidator(TipsManager.Instance.IsShowTurntableRedPoint));
            TipsManager.Instance.RegisterRedPoint(_buttonAchievement, RedPointCustomTag.ACHIEVEMENT, new AttentionValidator(TipsManager.Instance.IsShowAchievementRedPoint));

            NotificationManager.Instance.AddObserver(onUpdateGold, Notification.UPDATE_GOLD);
            NotificationManager.Instance.AddObserver(onUpdateDiamond, Notification.UPDATE_DIAMOND);
            NotificationManager.Instance.AddObserver(onUpdateLevel, Notification.UPDATE_LEVEL);
            NotificationManager.Instance.AddObserver(onUpdateExp, Notification.UPDATE_EXP);
            NotificationManager.Instance.AddObserver(onUpdateProperty, Notification.UPDATE_PROPERTY);
            NotificationManager.Instance.AddObserver(onRefreshPrize, Notification.REFRESH_PRIZE);
            NotificationManager.Instance.AddObserver(onRefreshBuff, Notification.REFRESH_BUFF);
            NotificationManager.Instance.AddObserver(onSwitchSection, Notification.SWITCH_SECTION);
            NotificationManager.Instance.AddObserver(onSectionDestroyed, Notification.SHOW_PASS_ANIM);
            NotificationManager.Instance.AddObserver(onRefreshTurnCardButton, Notification.REFRESH_TURN_CARD_STATE);
            NotificationManager.Instance.AddObserver(onRefreshTurntableButton, Notification.REFRESH_RED_POINT_TURNTABLE);
            // The body is a bool that switches the gold and diamond drop-settle effects together.
            NotificationManager.Instance.AddObserver((p) => {
                bool enable = (bool)p.Body;
                _goldDrop.Enable(enable);
                _diamondDrop.Enable(enable);
            }, Notification.ENABLE_MAIN_UI_DROP_SETTLE);

            // A daily reset only re-runs the double gold button refresh.
            NotificationManager.Instance.AddObserver((p) => {
                refreshDoubleGoldButton(false);
            }, Notification.DAILY_RESET);

            // Re-adding the layer at index numChildren moves it to the top of its parent's
            // children. This is skipped while the layer is disabled.
            NotificationManager.Instance.AddObserver((p) => {
                if (_touchLayer.enabled)
                {
                    _touchLayer.parent.AddChildAt(_touchLayer, _touchLayer.parent.numChildren);
                }
            }, Notification.REFRESH_TOUCH_LAYER_Z_ORDER);

            // Reacts only when the upgraded property is Epplus. The bar hides at level
            // DISASTER_ACTIVATE_MAX_LEVEL or above; otherwise it tweens to progress times 100 over
            // 0.8 seconds. When progress is exactly 1, a timer of the same 0.8 seconds snaps the
            // bar back to 0 after the tween, and at level 14 it hides the bar from then on.
            NotificationManager.Instance.AddObserver((p) =>
            {
                if ((int)p.Body == (int)PropertyItem.Epplus)
                {
                    int disasterId = Player.GetInstance().GetCurrentDisasterId();
                    int disasterLevel = Player.GetInstance().getParameterLevel((int)PropertyItem.Epplus);
                    _propertyItem[(int)PropertyItem.Epplus].GetChild("progress").visible = disasterLevel < DISASTER_ACTIVATE_MAX_LEVEL;
                    float disasterProgress = loadConfig.GetInstance().getCurLevelDisasterProgress(disasterId, disasterLevel);
                    Debug.LogFormat("disasterId:{0} disasterLevel:{1} progress:{2}", disasterId, disasterLevel, disasterProgress);
                    if (_propertyItem[(int)PropertyItem.Epplus].GetChild("progress").visible)
                    {
                        _propertyItem[(int)PropertyItem.Epplus].GetChild("progress").asProgress.TweenValue(disasterProgress * 100f, 0.8f);
                    }

                    if (disasterProgress == 1 && _propertyItem[(int)PropertyItem.Epplus].GetChild("progress").visible)
                    {
                        Timer.Register(0.8f, () =>
                        {
                            _propertyItem[(int)PropertyItem.Epplus].GetChild("progress").asProgress.value = 0;
                            if (disasterLevel == DISASTER_ACTIVATE_MAX_LEVEL-1)
                            {
                                _propertyItem[(int)PropertyItem.Epplus].GetChild("progress").visible = false;
                            }
                        });
                    }
                }
            }, Notification.UPGRADE_PROPERTY_LEVEL);

            // Completing every achievement removes the achievement button for the rest of the
            // session.
            NotificationManager.Instance.AddObserver((p) =>
            {
                _buttonAchievement.visible = false;
            }, Notification.COMPLETE_ALL_ACHIEVEMENT);

            // Switching chapter cancels every timer registered through Timer.Register, including
            // all _timer entries. The ENTER_CHAPTER observer below rebuilds them.
            NotificationManager.Instance.AddObserver((p) =>
            {
                Timer.CancelAllRegisteredTimers();
            }, Notification.SWITCH_CHAPTER);

            // The body is the chapter id, and a destroyed chapter gets no timers. Otherwise
            // startTimer rebuilds the banner cycles and RESTART_TIMER is posted for other
            // observers.
            NotificationManager.Instance.AddObserver((p) =>
            {
                if (Player.GetInstance().isChapterDestroyed((int)p.Body))
                {
                    return;
                }
                startTimer();
                NotificationManager.Instance.PostNotification(Notification.RESTART_TIMER);
            }, Notification.ENTER_CHAPTER);

            // Hides the super disaster button and replaces its duration timer with a fresh paused
            // one, so the next showing counts a full 30 seconds from zero. The mask formula 1 -
            // (30 - elapsed) / 30 equals elapsed / 30, which is 0.4 after 12 seconds.
            NotificationManager.Instance.AddObserver((p) => {
                EffectController.TweenComponentShow(_buttonSuperDisaster, false);
                _timer[CountdownType.SuperDisasterDuration].Cancel();
                _timer[CountdownType.SuperDisasterDuration] = Timer.Register(SUPER_DISASTER_SHOW_INTERVAL_TIME,
                    new Action(() =>
                    {
                        _timer[CountdownType.SuperDisasterDuration].Pause();
                        _timer[CountdownType.SuperDisasterVisibleInterval].Resume();
                        EffectController.TweenComponentShow(_buttonSuperDisaster, false);
                    }),
                    new Action<float>((secondsElapsed) => {
                        _superDisasterCountdownMask.fillAmount = 1 - ((float)SUPER_DISASTER_SHOW_INTERVAL_TIME - secondsElapsed) / (float)SUPER_DISASTER_SHOW_INTERVAL_TIME;
                    }),
                    true
                );
                _timer[CountdownType.SuperDisasterDuration].Pause();
            }, Notification.REMOVE_SUPER_DISASTER);

            NotificationManager.Instance.AddObserver((p) => {
                updateSectionProgress();
            }, Notification.UPDATE_HOUSEHP);

            // Uses the AddObserver overload that takes the notification first. A destroyed chapter
            // swaps the section button for the double-gold controls and hides the prize and super
            // disaster buttons.
            NotificationManager.Instance.AddObserver(Notification.CHAPTER_DESTROYED, (p) => {
                // 屏蔽小节区域显示
                _buttonSection.enabled = _buttonSection.visible = false;

                // 显示翻倍的倒计时和按钮
                EffectController.TweenComponentShow(_buttonDoubleGold);
                EffectController.TweenComponentShow(_countdownDoubleGold.Container);

                EffectController.TweenComponentShow(_buttonPrize, false);
                EffectController.TweenComponentShow(_buttonSuperDisaster, false);
            });

            AudioManager.Instance.PlayerBGMByChapter();

        }), null, false, false, null);
    }


    /// <summary>
    /// Takes the ratio of current to total section HP, caps it at 1 and inverts it so the bar fills
    /// as HP drops; a ratio of 0.25 shows 75. The adornment bar is refreshed after the value
    /// changes.
    /// </summary>
    private void updateSectionProgress()
    {
        int sectionId = Player.GetInstance().getCurSectionId();
        float progress = Player.GetInstance().getSectionCurHp(sectionId) / Player.GetInstance().getSectionTotalHp(sectionId);
        Debug.LogFormat("SectionItem => section:{0} isDestroyed:{1} progress:{2}", sectionId, Player.GetInstance().isCurrentChapterDestroyed(), progress);
        if (progress > 1)
        {
            progress = 1;
        }
        progress = 1 - progress;

        _sectionProgress.value = progress * 100;
        _adornmentBar.RefreshView();
    }

    /// <summary>
    /// The turntable shows when its red point is due, but never alongside a visible turn card.
    /// isShow is also passed as isTransition, so showing animates and hiding snaps at once.
    /// </summary>
    private void onRefreshTurntableButton(Notification notification = null)
    {
        bool isShow = TipsManager.Instance.IsShowTurntableRedPoint();
        if (_buttonTurnCard.visible)
        {
            isShow = false;
        }
        transitionShowTurntableButton(isShow, () => {
           
        }, isShow);
    }

    /// <summary>
    /// Applies the computed state without animation. When the turn card ends up visible, both
    /// turn-card timers are rebuilt with the hide timer running (isShow false, isReset true), and
    /// the turntable is hidden at once.
    /// </summary>
    private void onRefreshTurnCardButton(Notification notification = null)
    {
        bool isShow = isTurnCardShow();
        transitionShowTurnCardButton(isShow, () => {
            if (_buttonTurnCard.visible)
            {
                startTimerTurnCard(false, true);
                switchButtonTurnCardAndTurntable(true, false);
            }
        }, false);
    }

    /// <summary>
    /// Keeps the two buttons exclusive: showing the turn card hides the turntable, and otherwise
    /// the turntable follows its red point.
    /// </summary>
    private void switchButtonTurnCardAndTurntable(bool isShowTurnCard, bool isTransition = true)
    {
        if (isShowTurnCard)
        {
            transitionShowTurntableButton(false, null, isTransition);
        }
        else
        {
            transitionShowTurntableButton(TipsManager.Instance.IsShowTurntableRedPoint(), null, isTransition);
        }
    }

    /// <summary>
    /// Without a transition, the state is applied directly and onComplete runs at once. With a
    /// transition, a call whose target already holds, or a show while the effect overlay is visible
    /// mid-animation, returns without running onComplete. Showing hides the turntable first, plays
    /// the effect's first transition forward and only then reveals and enables the real button.
    /// Hiding disables the button at once and plays the effect in reverse.
    /// </summary>
    private void transitionShowTurnCardButton(bool isShow, System.Action onComplete = null, bool isTransition = true)
    {
        if (!isTransition)
        {
            _buttonTurnCard.visible = _buttonTurnCard.touchable = isShow;
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        // A visible effect overlay marks a show animation in progress, so a second show request is
        // dropped.
        if ((isShow && _turnCardButtonEffect.visible) || (isShow && _buttonTurnCard.visible) || (!isShow && !_buttonTurnCard.visible)) {
            return;
        }

        _turnCardButtonEffect.visible = true;
        if (isShow)
        {
            switchButtonTurnCardAndTurntable(true);
            _turnCardButtonEffect.GetChildAt(0).asCom.GetTransitionAt(0).Play(() =>
            {
                _turnCardButtonEffect.visible = false;
                _buttonTurnCard.visible = _buttonTurnCard.touchable = true;
                if (onComplete != null)
                {
                    
                    onComplete();
                }
            });
        }
        else
        {
            _buttonTurnCard.visible = _buttonTurnCard.touchable = false;
            _turnCardButtonEffect.GetChildAt(0).asCom.GetTransitionAt(0).PlayReverse(() =>
            {
                _turnCardButtonEffect.visible = false;
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }

    /// <summary>
    /// Mirrors transitionShowTurnCardButton but animates the button's own transition at index 1.
    /// The button is made visible before either animation so the reverse play can be seen, and it
    /// is only hidden once that reverse finishes.
    /// </summary>
    private void transitionShowTurntableButton(bool isShow, System.Action onComplete = null, bool isTransition = true)
    {
        if (!isTransition)
        {
            _buttonTurntable.visible = _buttonTurntable.touchable = isShow;
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        // A request matching the current visibility returns without calling onComplete.
        if ((_buttonTurntable.visible && isShow) || (!_buttonTurntable.visible && !isShow))
        {
            return;
        }

        _buttonTurntable.visible = _buttonTurntable.touchable = true;
        if (isShow)
        {
            // Re-enters this method through switchButtonTurnCardAndTurntable with the red point
            // state. Because the button was just made visible, the nested call returns early when
            // the red point is set.
            switchButtonTurnCardAndTurntable(false);
            _buttonTurntable.GetTransitionAt(1).Play(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
        else
        {
            _buttonTurntable.GetTransitionAt(1).PlayReverse(() =>
            {
                _buttonTurntable.visible = _buttonTurntable.touchable = false;
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }

    /// <summary>
    /// Switches to the cleared-section layout. A null notification (from onSwitchSection, or from
    /// setup when loading into a destroyed section) restores the regular cleared view and drives
    /// the chapter diamond countdown. A SHOW_PASS_ANIM notification instead shows the completion
    /// tips and the switch-chapter or section button, and hides the upgrade items. Both paths
    /// disable buff widgets, hide the shop, achievement button and icon layer, refresh the upgrade
    /// items and stamp both turn-card times.
    /// </summary>
    private void onSectionDestroyed(Notification notification = null)
    {
        // hidden clickers
        foreach (var c in _buffIdCountdown)
        {
            c.Value.Enable(false);
        }

        EffectController.TweenComponentShow(_countdownDoubleGold.Container);

        _iconLayer.visible = false;

        _buttonShop.enabled = _buttonShop.visible = false;
        _buttonAchievement.visible = false;
        onUpdateProperty();
        // Stamps now as both the last show and the last hide time without changing
        // is_turn_card_show.
        saveLastTurnCardState(true);
        saveLastTurnCardState(false);
        if (notification != null)
        {
            _buttonTotem.enabled = _buttonTotem.visible = false;

            // The switch-chapter button appears when the next chapter is available; otherwise the
            // section button takes its place.
            _buttonSwitchChapter.enabled = _buttonSwitchChapter.visible = Player.GetInstance().getNextChapterStatus();
            _buttonSection.enabled = _buttonSection.visible = !_buttonSwitchChapter.visible;

            // Controller index 1 marks a fully destroyed chapter and 0 a single section; the
            // matching child transition plays below.
            _buttonSwitchChapter.GetController("c1").selectedIndex = Player.GetInstance().isCurrentChapterDestroyed() ? 1 : 0;
            _buttonSwitchChapter.GetTransitionAt(0).Play();

            _chapterCompleteTips.visible = true;
            _chapterCompleteTips.GetController("c1").selectedIndex = Player.GetInstance().isCurrentChapterDestroyed() ? 1 : 0;
            if (Player.GetInstance().isCurrentChapterDestroyed())
            {
                _chapterCompleteTips.GetChild("chapter").asCom.GetTransitionAt(0).Play();
            }
            else
            {
                _chapterCompleteTips.GetChild("section").asCom.GetTransitionAt(0).Play();
            }

            // hidden property blocks
            for (int i=(int)PropertyItem.Gold; i<= (int)PropertyItem.Epplus; ++i)
            {
                _propertyItem[i].visible = false;
                _propertyBlockItem[i].touchable = false;
            }
        }
        else
        {
            // The diamond button appears only once the whole chapter is destroyed.
            _buttonChapterDiamond.enabled = _buttonChapterDiamond.visible = Player.GetInstance().isCurrentChapterDestroyed();

            _buttonTotem.enabled = _buttonTotem.visible = true;
            
            _buttonSwitchChapter.visible = _buttonSwitchChapter.enabled = false;

            _chapterCompleteTips.visible = false;

            for (int i = (int)PropertyItem.Gold; i <= (int)PropertyItem.Epplus; ++i)
            {
                _propertyItem[i].visible = true;
                // A mask takes taps when its item is disabled or at max level.
                _propertyBlockItem[i].touchable = !_propertyItem[i].enabled || _propertyItem[i].GetController("max_level").selectedIndex == 1;
            }

            // The claim time is stored per chapter as a JSON DateTime under the chapter id
            // followed by "_last_gain_chapter_diamond_time".
            string lastGainChapterDiamondTimeKey = Player.GetInstance().getCurChapterId() + "_last_gain_chapter_diamond_time";
            string js = PlayerPrefs.GetString(lastGainChapterDiamondTimeKey);
            Debug.LogFormat("chapterKey:{0} js:{1}", lastGainChapterDiamondTimeKey, js);
            if (js != null && js.Length > 0)
            {
                DateTime lastTime = JsonConvert.DeserializeObject<DateTime>(js);
                // Whole seconds since the last claim. At 7200 or more this collapses to 0, meaning
                // claimable now: the button becomes touchable, the controller shows index 1 and
                // the countdown starts at 0. Otherwise the remainder counts down; for example,
                // 1800 seconds elapsed leaves 5400, and the completion callback unlocks the
                // button.
                int offsetTime = (int)(DateTime.Now - lastTime).TotalSeconds;
                Debug.Log("offsetTime:" + offsetTime);
                if (offsetTime >= CHAPTER_DIAMOND_REFRESH_CD)
                {
                    offsetTime = 0;
                }

                _buttonChapterDiamond.touchable = offsetTime == 0;

                if (offsetTime == 0)
                {
                    _buttonChapterDiamond.GetControllerAt(0).selectedIndex = 1;
                    _countdownChapterDiamond.StartCountdown(0, CHAPTER_DIAMOND_REFRESH_CD);
                }
                else
                {
                    _buttonChapterDiamond.GetControllerAt(0).selectedIndex = 0;
                    _countdownChapterDiamond.StartCountdown(CHAPTER_DIAMOND_REFRESH_CD - offsetTime, CHAPTER_DIAMOND_REFRESH_CD, () => {
                        _buttonChapterDiamond.touchable = true;
                        _buttonChapterDiamond.GetControllerAt(0).selectedIndex = 1;
                    });
                }
            }
            else
            {
                // On the first visit to this chapter, now is recorded as the claim time, so the
                // first diamond is available only after the full 7200 seconds.
                _buttonChapterDiamond.touchable = false;
                PlayerPrefs.SetString(lastGainChapterDiamondTimeKey, JsonConvert.SerializeObject(DateTime.Now));
                _buttonChapterDiamond.GetControllerAt(0).selectedIndex = 0;
                _countdownChapterDiamond.StartCountdown(CHAPTER_DIAMOND_REFRESH_CD, CHAPTER_DIAMOND_REFRESH_CD, () => {
                    _buttonChapterDiamond.touchable = true;
                    _buttonChapterDiamond.GetControllerAt(0).selectedIndex = 1;
                });
            }
        }

        // Re-applies level gating to the shop and totem after their enabled flags changed above.
        refreshLevelLimitButton();   
    }

    /// <summary>
    /// Order matters here: the progress bars update first, then a destroyed section hands off to
    /// onSectionDestroyed(null) and returns. Otherwise both turn-card times are stamped, buff
    /// widgets are reset and the playing layout is restored. Buffs, the disaster preview and
    /// section tips refresh 0.1 seconds later, after the new section's state is in place.
    /// </summary>
    private void onSwitchSection(Notification notification)
    {
        AudioManager.Instance.PlayerBGMByChapter();

        // 更新产灾进度
        updateDisasterProgress();
        updateSectionProgress();

        if (Player.GetInstance().isCurrentSectionDestroyed())
        {
            onSectionDestroyed();
            return;
        }

        saveLastTurnCardState(true);
        saveLastTurnCardState(false);

        Debug.LogFormat("onSwitchSection => chapterId:{0} chapterHp:{1}", Player.GetInstance().getCurChapterId(),
            Player.GetInstance().getChapterCurHp(Player.GetInstance().getCurChapterId()));

        foreach (var c in _buffIdCountdown)
        {
            c.Value.Enable(false);
        }

        EffectController.TweenComponentShow(_countdownDoubleGold.Container);
        // The double gold button is shown only while today's ad views stay under
        // PrizeManager.DOUBLE_GOLD_BY_WATCH_AD_MAX_TIMES.
        EffectController.TweenComponentShow(_buttonDoubleGold, true, Player.GetInstance().getTodayWatchDoubleOutputVideoAdTimes() < PrizeManager.DOUBLE_GOLD_BY_WATCH_AD_MAX_TIMES);
        EffectController.TweenComponentShow(_buttonSuperDisaster, false);
        EffectController.TweenComponentShow(_buttonPrize, false);
        _iconLayer.visible = true;

        _buttonAchievement.visible = true;
        _buttonShop.enabled = _buttonShop.visible = true;
        _buttonTotem.enabled = _buttonTotem.visible = true;
        _buttonSection.enabled = _buttonSection.visible = true;
        _buttonSwitchChapter.enabled = _buttonSwitchChapter.visible = false;
        _buttonChapterDiamond.enabled = _buttonChapterDiamond.visible = false;
        _chapterCompleteTips.visible = false;

        // Runs after the shop and totem were enabled, so level gating can hide them again.
        refreshLevelLimitButton();

        for (int i = (int)PropertyItem.Gold; i <= (int)PropertyItem.Epplus; ++i)
        {
            _propertyItem[i].visible = true;
            _propertyBlockItem[i].touchable = !_propertyItem[i].enabled || _propertyItem[i].GetController("max_level").selectedIndex == 1;
        }

        refreshDoubleGoldButton(false);

        Timer.Register(0.1f, new Action(() => {
            onRefreshBuff();
            onRefreshDisasterPreview();

            // Section tips appear for every section except the first one of the chapter.
            if (!Player.GetInstance().isFirstSection(Player.GetInstance().getCurSectionId()))
            {
                new ChapterSectionTipsView().Show();
            }

        }), null, false, false, null);

        onUpdateProperty();


        // Chapter 1 has no unlock alert. Later chapters show UnlockChapterCoinAlertBox once,
        // guarded by the "unlock_coin_" + chapter id PlayerPrefs flag.
        if (Player.GetInstance().getCurChapterId() == 1)
        {
            return;
        }

        if (PlayerPrefs.GetInt("unlock_coin_" + Player.GetInstance().getCurChapterId()) == 0)
        {
            PlayerPrefs.SetInt("unlock_coin_" + Player.GetInstance().getCurChapterId(), 1);
            new UnlockChapterCoinAlertBox(() => { }).Show();
        }
    }

    /// <summary>
    /// enabled serves as the layout's show flag, and visible also requires level: the shop needs
    /// level 5 or more and the totem level 3 or more. At level 4 the totem can show but the shop
    /// stays hidden.
    /// </summary>
    private void refreshLevelLimitButton()
    {
        _buttonShop.visible = _buttonShop.enabled && !(Player.GetInstance().getLevel() < 5);
        _buttonTotem.visible = _buttonTotem.enabled && !(Player.GetInstance().getLevel() < 3);
    }

    /// <summary>
    /// The bar shows only below level DISASTER_ACTIVATE_MAX_LEVEL - 1, that is 14. A finished stage
    /// (progress 1 or more) displays as 0; otherwise it shows progress times 100, so 0.35 shows 35.
    /// </summary>
    private void updateDisasterProgress()
    {
        int disasterLevel = Player.GetInstance().getParameterLevel((int)PropertyItem.Epplus);
        float progress = loadConfig.GetInstance().getCurLevelDisasterProgress(Player.GetInstance().GetCurrentDisasterId(), disasterLevel);
        _propertyItem[(int)PropertyItem.Epplus].GetChild("progress").visible = disasterLevel < (DISASTER_ACTIVATE_MAX_LEVEL-1);
        _propertyItem[(int)PropertyItem.Epplus].GetChild("progress").asProgress.value = progress >= 1 ? 0 : progress * 100;
    }

    /// <summary>
    /// Stamps now, as a JSON DateTime, as the last show or hide time. With isSaveLast it also
    /// records the phase in is_turn_card_show (1 shown, 0 hidden), which isTurnCardShow and
    /// startTimer read back.
    /// </summary>
    private void saveLastTurnCardState(bool isShow, bool isSaveLast=false)
    {
        if (isShow)
        {
            PlayerPrefs.SetString("last_turn_card_show_time", JsonConvert.SerializeObject(DateTime.Now));
        }
        else
        {
            PlayerPrefs.SetString("last_turn_card_hide_time", JsonConvert.SerializeObject(DateTime.Now));
        }

        if (isSaveLast)
        {
            PlayerPrefs.SetInt("is_turn_card_show", isShow ? 1 : 0);
        }
    }


    /// <summary>
    /// Decides the turn card's initial state from PlayerPrefs. A last_turn_card_time entry younger
    /// than TURN_CARD_HIDE_INTERVAL_TIME forces hidden. With a saved phase, a shown phase still
    /// within its 60 seconds returns true, and a hidden phase lasting 60 seconds or more returns
    /// true. Every other case falls through with the saved phase as the result, or false with no
    /// saved phase, and a visible turntable then forces false.
    /// </summary>
    private bool isTurnCardShow()
    {
        if (PlayerPrefs.HasKey("last_turn_card_time"))
        {
            int offsetTime = (int)(DateTime.Now - JsonConvert.DeserializeObject<DateTime>(PlayerPrefs.GetString("last_turn_card_time"))).TotalSeconds;
            if (offsetTime < TURN_CARD_HIDE_INTERVAL_TIME)
            {
                return false;
            }
        }

        bool isTurnCardShow = false;

        if (PlayerPrefs.HasKey("is_turn_card_show"))
        {
            isTurnCardShow = PlayerPrefs.GetInt("is_turn_card_show") == 1;
            if (isTurnCardShow)
            {
                if ((int)(DateTime.Now - JsonConvert.DeserializeObject<DateTime>(PlayerPrefs.GetString("last_turn_card_show_time"))).TotalSeconds < TURN_CARD_SHOW_INTERVAL_TIME)
                {
                    return true;
                }
            }
            else
            {
                if ((int)(DateTime.Now - JsonConvert.DeserializeObject<DateTime>(PlayerPrefs.GetString("last_turn_card_hide_time"))).TotalSeconds >= TURN_CARD_HIDE_INTERVAL_TIME)
                {
                    return true;
                }
            }
        }

        if (_buttonTurntable.visible)
        {
            isTurnCardShow = false;
        }

        return isTurnCardShow;
    }

    /// <summary>
    /// Rebuilds the looping pair. The hide timer measures the hidden phase: on completion it pauses
    /// itself, resumes the show timer, shows the button and saves the shown phase. The show timer
    /// does the reverse and gives the slot back to the turntable. isShow picks which timer runs
    /// first. isReset cancels the old pair before it is replaced, so with isReset both entries must
    /// already exist.
    /// </summary>
    private void startTimerTurnCard(bool isShow = false, bool isReset=false)
    {
        if (isReset)
        {
            _timer[CountdownType.TurnCardHide].Cancel();
            _timer[CountdownType.TurnCardShow].Cancel();
        }

        _timer[CountdownType.TurnCardHide] = Timer.Register(TURN_CARD_HIDE_INTERVAL_TIME,
            new Action(() =>
            {
                _timer[CountdownType.TurnCardHide].Pause();
                _timer[CountdownType.TurnCardShow].Resume();
                transitionShowTurnCardButton(true, () =>
                {
                    saveLastTurnCardState(true, true);
                });
            }),
            new Action<float>((secondsElapsed) => {
            }),
            true
        );

        _timer[CountdownType.TurnCardShow] = Timer.Register(TURN_CARD_SHOW_INTERVAL_TIME,
            new Action(() =>
            {
                _timer[CountdownType.TurnCardShow].Pause();
                _timer[CountdownType.TurnCardHide].Resume();
                transitionShowTurnCardButton(false, () =>
                {
                    saveLastTurnCardState(false, true);
                    switchButtonTurnCardAndTurntable(false);
                });
            }),
            new Action<float>((secondsElapsed) => {
            }),
            true
        );

        if (isShow)
        {
            _timer[CountdownType.TurnCardHide].Pause();
        }
        else
        {
            _timer[CountdownType.TurnCardShow].Pause();
        }
    }

    /// <summary>
    /// Does nothing while the current section is destroyed. Otherwise it works out how far into the
    /// saved turn-card phase the player is; an expired phase or a missing record counts as a fresh
    /// start and is re-stamped now. It then registers the super disaster and disaster preview
    /// pairs, leaving each duration timer paused. The preview interval timer is also paused until
    /// onRefreshDisasterPreview resumes it.
    /// </summary>
    private void startTimer()
    {
        if (Player.GetInstance().isCurrentSectionDestroyed())
        {
            return;
        }


        int offsetTime = 0;
        bool isTurnCardShow = false;
        if (PlayerPrefs.HasKey("is_turn_card_show"))
        {
            isTurnCardShow = PlayerPrefs.GetInt("is_turn_card_show") == 1;
            if (isTurnCardShow)
            {
                offsetTime = (int)(DateTime.Now - JsonConvert.DeserializeObject<DateTime>(PlayerPrefs.GetString("last_turn_card_show_time"))).TotalSeconds;
                if (offsetTime >= TURN_CARD_SHOW_INTERVAL_TIME)
                {
                    offsetTime = 0;
                }
            }
            else
            {
                offsetTime = (int)(DateTime.Now - JsonConvert.DeserializeObject<DateTime>(PlayerPrefs.GetString("last_turn_card_hide_time"))).TotalSeconds;
                if (offsetTime >= TURN_CARD_HIDE_INTERVAL_TIME)
                {
                    offsetTime = 0;
                }
            }
            if (offsetTime == 0)
            {
                saveLastTurnCardState(isTurnCardShow, true);
            }
        }
        else
        {
            saveLastTurnCardState(isTurnCardShow, true);
        }

        // For example, a shown phase saved 20 seconds ago gives a delay of 60 - 20 = 40 seconds,
        // after which startTimerTurnCard(true) starts with the show timer running. A fresh start
        // uses a delay of 0.
        Debug.LogFormat("startTimer => offsetTime:{0} isTurnCardShow:{1}", offsetTime, isTurnCardShow);

        // Waits out the rest of the saved phase before starting a new cycle.
        Timer.Register(offsetTime == 0 ? 0 : (isTurnCardShow ? TURN_CARD_SHOW_INTERVAL_TIME : TURN_CARD_HIDE_INTERVAL_TIME) - offsetTime, new Action(() =>
        {
            startTimerTurnCard(isTurnCardShow);
        }));

        // After 120 running seconds, the super disaster button is shown, the duration timer
        // resumes and this one pauses.
        _timer[CountdownType.SuperDisasterVisibleInterval] = Timer.Register(SUPER_DISASTER_HIDE_INTERVAL_TIME,
            new Action(() =>
            {
                _timer[CountdownType.SuperDisasterVisibleInterval].Pause();
                _timer[CountdownType.SuperDisasterDuration].Resume();
                
                EffectController.TweenComponentShow(_buttonSuperDisaster, false, true);
            }),
            new Action<float>((secondsElapsed) => { }),
            true
        );

        _timer[CountdownType.SuperDisasterDuration] = Timer.Register(SUPER_DISASTER_SHOW_INTERVAL_TIME,
            new Action(() =>
            {
                _timer[CountdownType.SuperDisasterDuration].Pause();
                _timer[CountdownType.SuperDisasterVisibleInterval].Resume();
                EffectController.TweenComponentShow(_buttonSuperDisaster, false);
            }),
            new Action<float>((secondsElapsed) => {
                // The mask fills from 0 to 1 over the 30 second showing, reaching 0.5 at 15
                // seconds.
                _superDisasterCountdownMask.fillAmount = 1 - ((float)SUPER_DISASTER_SHOW_INTERVAL_TIME - secondsElapsed) / (float)SUPER_DISASTER_SHOW_INTERVAL_TIME;
            }),
            true
        );
        _timer[CountdownType.SuperDisasterDuration].Pause();


        // After 120 running seconds, the preview slides in for 15 seconds; then the duration timer
        // hides it and resumes this one.
        _timer[CountdownType.DisasterPreviewVisibleInterval] = Timer.Register(DISASTER_PREVIEW_HIDE_INTERVAL_TIME,
            new Action(() =>
            {
                _timer[CountdownType.DisasterPreviewVisibleInterval].Pause();
                _timer[CountdownType.DisasterPreviewDuration].Resume();
                EffectController.TweenComponentShow(_disasterPreview, true, true);
            }),
            new Action<float>((secondsElapsed) => {
            }),
            true
        );


        _timer[CountdownType.DisasterPreviewVisibleInterval].Pause();


        _timer[CountdownType.DisasterPreviewDuration] = Timer.Register(DISASTER_PREVIEW_SHOW_INTERVAL_TIME,
            new Action(() =>
            {
                _timer[CountdownType.DisasterPreviewDuration].Pause();
                _timer[CountdownType.DisasterPreviewVisibleInterval].Resume();
                EffectController.TweenComponentShow(_disasterPreview, true);
            }),
            new Action<float>((secondsElapsed) => {
            }),
            true
        );

        _timer[CountdownType.DisasterPreviewDuration].Pause();
    }

    /// <summary>
    /// Binds all widgets from the panel root; it runs once, from startGame's deferred callback.
    /// Later steps depend on the order here: turn-card state needs _buttonTurntable bound,
    /// onSectionDestroyed needs the upgrade items, and the buff-group size handler reads _timer
    /// entries that startTimer creates right after this method.
    /// </summary>
    private void initializeUIComponent()
    {
        GComponent ui = GetComponent<UIPanel>().ui;
        ui.GetChild("button_debug").visible = Scripts.Utils.Debug.IsDebugVersion;

        _iconLayer = ui.GetChild("icon_layer").asCom;
        _iconLayer.onClick.Add(() => {
            Debug.Log("on touch icon layer");
        });


        // Children of the root and of the icon layer are scanned together. Every GButton among
        // them is routed to onTouchButton, and the named ones are cached in fields; a button not
        // named here still reaches onTouchButton.
        foreach (GObject child in (new List<GObject>(ui.GetChildren())).Concat(new List<GObject>((_iconLayer.GetChildren()))).ToList())
        {
            if (child is GButton)
            {
                child.onClick.Add(onTouchButton);

                if (child.name == "button_shuangbeijinbi")
                {
                    _buttonDoubleGold = child.asButton;
                    PrizeManager.Instance.RegisterChapterCoinLoader(_buttonDoubleGold.GetChild("icon").asLoader);
                }
                else if (child.name == "button_prize")
                {
                    _buttonPrize = child.asButton;
                    _prizeCountdownMask = _buttonPrize.GetChild("countdown").asCom.GetChild("mask").asImage;
                }
                else if (child.name == "button_chaojizainan")
                {
                    _buttonSuperDisaster = child.asButton;
                    _superDisasterCountdownMask = _buttonSuperDisaster.GetChild("countdown").asCom.GetChild("mask").asImage;
                }
                else if (child.name == "button_xingyunzhuanpan")
                {
                    _buttonTurntable = child.asButton;
                }
                else if (child.name == "button_dafanpai")
                {
                    _buttonTurnCard = child.asButton;
                }
                else if (child.name == "button_shop")
                {
                    _buttonShop = child.asButton;
                }
                else if (child.name == "button_shenzhituteng")
                {
                    _buttonTotem = child.asButton;
                }
                else if (child.name == "button_shenfazhidi")
                {
                    _buttonSection = child.asButton;
                }
                else if (child.name == "button_present_diamond")
                {
                    _buttonChapterDiamond = child.asButton;
                    _countdownChapterDiamond = new ImageCountdownUnitController(
                        _buttonChapterDiamond.GetChild("progress").asCom.GetChild("progress").asImage,
                        _buttonChapterDiamond.GetChild("countdown").asTextField
                    );
                }
                else if (child.name == "button_achievement")
                {
                    _buttonAchievement = child.asButton;
                }
            }
        }


        // Overlay that plays the turn card's appear animation. Its position is copied from the
        // button 0.1 seconds later, once layout has run.
        _turnCardButtonEffect = UIPackage.CreateObject("dafanpai", "fanpai_ainm").asCom;
        _turnCardButtonEffect.visible = _turnCardButtonEffect.touchable = false;
        Timer.Register(0.1f, (() => {
            _turnCardButtonEffect.position = _buttonTurnCard.position;
        }));
        _iconLayer.AddChild(_turnCardButtonEffect);

        // isShow is also passed as isTransition, so an initially visible turn card animates in and
        // a hidden one is set directly.
        bool isShow = isTurnCardShow();
        transitionShowTurnCardButton(isShow, () => {
            switchButtonTurnCardAndTurntable(isShow);
        }, isShow);


        _disasterPreview = _iconLayer.GetChild("disaster_preview").asLoader;
        // Parked one width to the left of the screen and hidden until its timer slides it in.
        _disasterPreview.x = -_disasterPreview.width;
        _disasterPreview.visible = false;
        // Tapping the preview opens DisasterPreviewAlertBox and hides the preview until the next
        // cycle.
        _disasterPreview.onClick.Add(() =>
        {
            new DisasterPreviewAlertBox().Show();
            _disasterPreview.visible = false;
        });
        _disasterPreviewController = _iconLayer.GetController("disaster_preview");

        _chapterCompleteTips = ui.GetChild("chapter_complete").asCom;
        _chapterCompleteTips.onClick.Add(() =>
        {
            Debug.Log("on touch chapter complete tips");
        });

        _achievementBlock = ui.GetChild("mask_achievement");
        _achievementBlock.touchable = false;

        GComponent frameTop = ui.GetChild("frame_top").asCom;
        frameTop.onClick.Add(() =>
        {
            Debug.Log("on touch top frame");
        });

        _levelUpController = frameTop.GetController("level_up");

        _level = frameTop.GetChild("level").asTextField;
        _levelProgress = frameTop.GetChild("progress_level").asProgress;

        _level.SetVar("level", Player.GetInstance().getLevel().ToString()).FlushVars();
        _levelProgress.value = Player.GetInstance().levelProgress;


        _sectionProgress = frameTop.GetChild("section_progress").asProgress;

        _adornmentBar = new AdornmentBarController(_sectionProgress, frameTop);

        _goldDrop = new DropSettleEffectController(frameTop.GetChild("gold").asCom, DropPrizeType.GOLD);
        _diamondDrop = new DropSettleEffectController(frameTop.GetChild("diamond").asCom, DropPrizeType.DIAMOND);
        PrizeManager.Instance.RegisterChapterCoinLoader(frameTop.GetChild("gold").asCom.GetChild("icon").asLoader);


        _buttonSwitchChapter = ui.GetChild("switch_chapter").asButton;
        _buttonSwitchChapter.onClick.Add(() => {
            // Advances the player to the next chapter, then reuses the SWITCH_SECTION path with
            // the new chapter id as the body.
            Player.GetInstance().skipNextChapter();
            NotificationManager.Instance.PostNotification(Notification.SWITCH_SECTION, Notification.Create(Player.GetInstance().getCurChapterId()));
        });

        frameTop.GetChild("button_setting").onClick.Add(() => {
            new SettingPanel().Show();
        });
     

        frameTop.GetChild("button_upgrade").onClick.Add(() =>
        {
            VibrationManager.TriggerLightImpact();
            PrizeManager.Instance.ShowPrizeAlertBox(PrizeType.LevelUp, () => {
                GuideManager.Instance.CheckCondition(GuideCondition.PlayerLevelUp);
            });
        });


        GuideManager.Instance.SetContainer(ui.GetChild("guide_layer").asCom);

        // On screens not reported as common, the top frame, tips and icon layer move down and the
        // turn card, turntable and effect overlay move up by SCREEN_OFFSET_Y. The prize drop
        // offset and the double-gold guide indicator follow by the same amount.
        if (!PlatformManager.Instance.IsCommonScreen())
        {
            frameTop.y += SCREEN_OFFSET_Y;
            _chapterCompleteTips.y += SCREEN_OFFSET_Y;
            _iconLayer.y += SCREEN_OFFSET_Y;
            _buttonTurnCard.y -= SCREEN_OFFSET_Y;
            _buttonTurntable.y -= SCREEN_OFFSET_Y;
            _turnCardButtonEffect.y -= SCREEN_OFFSET_Y;
            PrizeDropController.OffsetY += SCREEN_OFFSET_Y;
            GuideManager.Instance.AttachGuideIndicator(GuideType.ActivateDoubleGoldBuff, _buttonDoubleGold, new Vector2(0, SCREEN_OFFSET_Y));
        }
        else
        {
            GuideManager.Instance.AttachGuideIndicator(GuideType.ActivateDoubleGoldBuff, _buttonDoubleGold);
        }

        GuideManager.Instance.AttachGuideIndicator(GuideType.TouchOutput, ui.GetChild("guide_indicator"));
        GuideManager.Instance.AttachGuideIndicator(GuideType.TouchDestroyChapter, ui.GetChild("guide_indicator"));
        GuideManager.Instance.AttachGuideIndicator(GuideType.PlayerLevelUp, frameTop.GetChild("button_upgrade"), new Vector2(-80, -90));
        GuideManager.Instance.AttachGuideIndicator(GuideType.PlayerLevelUp2, frameTop.GetChild("button_upgrade"), new Vector2(-80, -90));
        
        GuideManager.Instance.AttachGuideIndicator(GuideType.ChangeCamera, ui.GetChild("button_camera"), new Vector2(-40, 0));

        GObject goldGO = frameTop.GetChild("gold");
        // The gold drop target x is the frame's x minus half its width plus the icon's x; for
        // example, 300 - 160 / 2 + 20 = 240. The Origin fields keep these first values.
        PrizeDropController.GoldOffsetX = (int)(goldGO.x - goldGO.width/2f + goldGO.asCom.GetChild("icon").position.x);
        PrizeDropController.DiamondOffsetX = (int)frameTop.GetChild("diamond").x;
        PrizeDropController.OriginGoldOffsetX = PrizeDropController.GoldOffsetX;
        PrizeDropController.OriginDiamondOffsetX = PrizeDropController.DiamondOffsetX;

        PrizeManager.Instance.RegisterChapterCoinLoader(_iconLayer.GetChild("countdown_gold").asCom.GetChild("icon").asLoader);
        _countdownDoubleGold = new CountdownUnitController(_iconLayer.GetChild("countdown_gold").asCom);
        // Controller index 0 when getLevelPrize returns -1, and 1 otherwise.
        _levelUpController.selectedIndex = Player.GetInstance().getLevelPrize() == -1 ? 0 : 1;

        ui.GetChild("button_debug").onClick.Add(() => {
            new DebugPanel().Show();
        });
      

        ui.GetChild("button_camera").onClick.Add(() =>
        {
            Camera.main.GetComponent<mainController>().changeCamera();
            PlayerPrefs.SetInt("is_change_camera", 1);

            GuideManager.Instance.CompleteGuide(GuideType.ChangeCamera);
            VibrationManager.TriggerLightImpact();
        });


        // One upgrade item and one mask per PropertyItem value. A pooled click effect is scaled by
        // 200, deactivated and attached to each item's effect_holder.
        for (int i = (int)PropertyItem.Gold; i <= (int)PropertyItem.Epplus; ++i)
        {
            _propertyItem[i] = ui.GetChild("button_p" + i).asCom;
            _propertyBlockItem[i] = ui.GetChild("mask_" + i).asCom;

            GameObject effect = PoolManager.GetInstance().getPoolObject("Prefab/Clickup/Clickup");
            effect.transform.localScale = new UnityEngine.Vector3(200, 200, 200);
            effect.SetActive(false);

            _propertyItem[i].GetChild("effect_holder").asGraph.SetNativeObject(new GoWrapper(effect));
        }

        updateDisasterProgress();

        PrizeManager.Instance.RegisterChapterCoinLoader(_propertyItem[(int)PropertyItem.Gold].asCom.GetChild("icon").asLoader);

        GuideManager.Instance.AttachGuideIndicator(GuideType.UpgradeProperty, _propertyItem[(int)PropertyItem.Gold]);

        GGroup groupBuff = _iconLayer.GetChild("buff_group").asGroup;
        groupBuff.lineGap = -20;
        // Taller than 300 pixels, the buff group pauses PrizeManager's timer and the super
        // disaster interval; shorter than 300, both resume; exactly 300 changes nothing.
        groupBuff.onSizeChanged.Add(() => {
            Debug.Log("on buff group size changed => size:" + groupBuff.size);
            if (groupBuff.size.y > 300f)
            {
                PrizeManager.Instance.PauseTimer(true);
                _timer[CountdownType.SuperDisasterVisibleInterval].Pause();
            }
            else if (groupBuff.size.y < 300f)
            {
                PrizeManager.Instance.PauseTimer(false);
                _timer[CountdownType.SuperDisasterVisibleInterval].Resume();
            }
        });

        for (int buffId = 1; buffId <= 3; ++buffId)
        {
            _buffIdCountdown[buffId] = new BuffCountdownUnitController(_iconLayer.GetChild("buff_countdown_" + buffId).asCom, loadConfig.GetInstance().GetBuffConfigItem(buffId).Icon, null);
        }

        for (int buffId = 12; buffId <= 16; ++buffId)
        {
            _buffIdCountdown[buffId] = new BuffCountdownUnitController(_iconLayer.GetChild("buff_countdown_" + buffId).asCom, loadConfig.GetInstance().GetBuffConfigItem(buffId).Icon, null);
        }


        // Loading straight into a destroyed section applies the cleared layout with a null
        // notification.
        if (Player.GetInstance().isCurrentSectionDestroyed())
        {
            onSectionDestroyed();
        }

        onUpdateProperty();

        Timer.Register(0.1f, new Action(() => {
            onRefreshBuff();
            onRefreshDisasterPreview();
        }), null, false, false, null);

        refreshDoubleGoldButton(false);

        updateSectionProgress();


        // Full-screen layer sized with the root and added on top of GRoot; it starts
        // non-touchable.
        _touchLayer = UIPackage.CreateObject("common", "touch_layer").asCom;
        _touchLayer.AddRelation(GRoot.inst, RelationType.Size);
        _touchLayer.MakeFullScreen();
        _touchLayer.Center();
        _touchLayer.onClick.Add(() =>
        {
            Debug.Log("touch on touchLayer");
        });

        _touchLayer.touchable = false;
        GRoot.inst.AddChild(_touchLayer);


        refreshLevelLimitButton();
        TipsManager.Instance.SetTipsLayer(ui.GetChild("tips_layer").asCom);


        // The achievement bar is built 0.1 seconds later, and its callback toggles whether the
        // achievement mask takes taps.
        Timer.Register(0.1f, new Action(() => {
            _achievement = new AchievementBarController(_buttonAchievement, (touchable) =>
            {
                _achievementBlock.touchable = touchable;
            });
        }));
    }

    /// <summary>
    /// Resets the preview to hidden and off-screen with controller index 0. From chapter 4 on it
    /// stays off and its interval timer is paused. Below that, once section progress times the
    /// chapter's section count reaches 3 (for example 0.5 with 6 sections), the controller takes
    /// the chapter id and the interval timer resumes; below 3 the timer is paused.
    /// </summary>
    private void onRefreshDisasterPreview(Notification notification = null)
    {
        _disasterPreview.x = - _disasterPreview.width;
        _disasterPreview.visible = false;
        _disasterPreviewController.selectedIndex = 0;
        // 在本章第四章的时候清除
        if (Player.GetInstance().getCurChapterId() >= 4)
        {
            if (_timer.ContainsKey(CountdownType.DisasterPreviewVisibleInterval))
            {
                _timer[CountdownType.DisasterPreviewVisibleInterval].Pause();
            }
            return;
        }

        // Returns quietly when startTimer has not created the preview timers, for example in a
        // destroyed section.
        if (!_timer.ContainsKey(CountdownType.DisasterPreviewVisibleInterval))
        {
            return;
        }

        float sectionProgress = Player.GetInstance().getSectionProgressInChapter(Player.GetInstance().getCurSectionId());
        int totalSectionCount = Player.GetInstance().getChapterTotalSectionCount(Player.GetInstance().getCurChapterId());
        if (sectionProgress * totalSectionCount >= 3)
        {
            _disasterPreviewController.selectedIndex = Player.GetInstance().getCurChapterId();
            if (_timer[CountdownType.DisasterPreviewVisibleInterval].isPaused)
            {
                _timer[CountdownType.DisasterPreviewVisibleInterval].Resume();
            }
        }
        else
        {
            _disasterPreviewController.selectedIndex = 0;
            if (!_timer[CountdownType.DisasterPreviewVisibleInterval].isPaused)
            {
                _timer[CountdownType.DisasterPreviewVisibleInterval].Pause();
            }
        }
    }

    /// <summary>
    /// When progress reaches 100, the level-up controller is refreshed to show whether a level
    /// prize is available.
    /// </summary>
    private void onUpdateExp(Notification notification)
    {
        _levelProgress.value = Player.GetInstance().levelProgress;

        Debug.Log("player level progress:" + Player.GetInstance().levelProgress);

        if (_levelProgress.value >= 100)
        {
            _levelUpController.selectedIndex = Player.GetInstance().getLevelPrize() == -1 ? 0 : 1;
        }
    }

    /// <summary>
    /// For each property, a positive cost shows its amount with max_level index 0; a cost of 0
    /// means max level, index 1 and a mask that takes taps. An item is enabled only when the cost
    /// is positive and gold covers it, and never in a destroyed chapter. Disabled visible items
    /// hand taps to their mask. The disaster unlock check after the loop runs only when a
    /// notification is passed.
    /// </summary>
    private void onUpdateProperty(Notification notification = null)
    {
        for (int i = (int)PropertyItem.Gold; i <= (int)PropertyItem.Epplus; ++i)
        {
            int level = Player.GetInstance().getParameterLevel(i);
            int consume = Player.GetInstance().getParameterComsume(i);

            _propertyItem[i].GetChild("level").asTextField.text = "LV." + level;
            _propertyItem[i].GetController("max_level").selectedIndex = consume > 0 ? 0 : 1;
            _propertyBlockItem[i].touchable = false;
            if (consume > 0)
            {
                _propertyItem[i].GetChild("consume").asTextField.text = 
                    StringFormat.FormatMoney(consume);
            }
            else
            {
                _propertyBlockItem[i].touchable = _propertyItem[i].visible;
            }

            _propertyItem[i].enabled = consume > 0 && Player.GetInstance().getGold() >= consume;
            if (Player.GetInstance().isCurrentChapterDestroyed())
            {
                _propertyItem[i].enabled = false;
            }

            // The level_up controller is 1 exactly when the item is enabled, because enabling
            // already requires gold to cover the cost.
            _propertyItem[i].GetController("level_up").selectedIndex = _propertyItem[i].enabled && 
                Player.GetInstance().getGold() >= consume ? 1 : 0;

            if (!_propertyItem[i].enabled)
            {
                _propertyBlockItem[i].touchable = _propertyItem[i].visible;
            }
            else if (!GuideManager.Instance.IsGuideCompleted(GuideType.UpgradeProperty) &&
                GuideManager.Instance.IsCurrentGuide(GuideType.UpgradeProperty))
            {
                GuideManager.Instance.RefreshGuide(GuideCondition.UpgradeProperty);
            }
        }

        if (notification == null)
        {
            return;
        }
        int disasterId = Player.GetInstance().GetCurrentDisasterId();
        int disasterLevel = Player.GetInstance().getParameterLevel((int)PropertyItem.Epplus);
        // When the current Epplus stage is complete, the unlock is reported and DisasterAlertBox
        // is shown once. The guard key is "unlock_disaster_" followed directly by the disaster id
        // and level.
        if (loadConfig.GetInstance().getCurLevelDisasterProgress(disasterId, disasterLevel) == 1)
        {
            if (PlayerPrefs.GetInt("unlock_disaster_" + disasterId + disasterLevel) == 1)
            {
                return;
            }

            Dictionary<string, object> unlockDisaster = new Dictionary<string, object>();
            unlockDisaster.Add(disasterId + "", loadConfig.GetInstance().getCurLevelDisasterNextRes(disasterId, disasterLevel));
            sdkManager.Instance.reportGameEvent("unlock_disaster ", unlockDisaster);

            PlayerPrefs.SetInt("unlock_disaster_" + disasterId + disasterLevel, 1);
            new DisasterAlertBox(loadConfig.GetInstance().getCurLevelDisasterNextRes(disasterId, disasterLevel), () => {
                Debug.Log("on DisasterAlertBox callback");
            }).Show();
        }
    }

    /// <summary>
    /// Each tap takes a fresh pooled effect for the tapped item; after 1 second its wrapper is
    /// removed and disposed.
    /// </summary>
    private void showPropertyLevelUpEffect(GComponent gc)
    {
        GameObject effect = PoolManager.GetInstance().getPoolObject("Prefab/Clickup/Clickup");
        effect.transform.localScale = new UnityEngine.Vector3(200, 200, 200);
        GoWrapper wrapper = new GoWrapper(effect);
        gc.GetChild("effect_holder").asGraph.SetNativeObject(wrapper);
        Timer.Register(1f, () => {
            wrapper.RemoveFromParent();
            wrapper.Dispose();
        });
    }

    /// <summary>
    /// Gold changes can make upgrades affordable. Calling without a notification skips the disaster
    /// unlock check.
    /// </summary>
    private void onUpdateGold(Notification notification)
    {
        onUpdateProperty();
    }

    private void onUpdateDiamond(Notification notification)
    {
    }

    private void onUpdateLevel(Notification notification)
    {
        _level.SetVar("level", Player.GetInstance().getLevel().ToString()).FlushVars();
        _levelUpController.selectedIndex = Player.GetInstance().getLevelPrize() == -1 ? 0 : 1;
        _levelProgress.value = Player.GetInstance().levelProgress;

        refreshLevelLimitButton();
    }

    /// <summary>
    /// With a notification, whose body is a BuffItem, the double-gold ad buff refreshes the double
    /// gold button and any other buff restarts its own widget. Without one, every widget in
    /// _buffIdCountdown is refreshed.
    /// </summary>
    private void onRefreshBuff(Notification notification = null)
    {
        if (notification != null)
        {
            BuffItem buff = (BuffItem)notification.Body;

            if (PrizeManager.Instance.IsWatchDoubleGoldVideoAdPrizeBuff(buff.buffId))
            {
                refreshDoubleGoldButton();
            } 
            else
            {
                countdownBuff(buff.buffId);
            }
        }
        else
        {
            foreach (var i in _buffIdCountdown)
            {
                countdownBuff(i.Key);
            }
        }
    }

    private void countdownBuff(int buffId)
    {
        if (!_buffIdCountdown.ContainsKey(buffId))
        {
            return;
        }

        // When the buff itself is not active, its widget is disabled before any fallback is tried.
        BuffItem buff = BuffManager.Instance.GetBuffById(buffId);
        if (buff == null)
        {
            if (_buffIdCountdown.ContainsKey(buffId))
            {
                _buffIdCountdown[buffId].Enable(false);
            }

            BuffConfigItem buffConfig = loadConfig.GetInstance().GetBuffConfigItem(buffId);
            // Duration-addable buffs fall back to the active buff id of the same type and modulus,
            // where 0 means none. The widget is then looked up under the returned id.
            if (buffConfig.IsDurationAddable)
            {
                buffId = BuffManager.Instance.GetDurationAddbleBuffIdByType((BuffType)buffConfig.Type, buffConfig.Modulus);
            }

            if (buffId == 0)
            {
                return;
            }

            buff = BuffManager.Instance.GetBuffById(buffId);
            
        }
        if (buff == null)
        {
            return;
        }

        // A remaining duration of 0 leaves the widget as it is.
        int remainDuration = buff.remainDuration();
        if (remainDuration == 0)
        {
            return;
        }

        _buffIdCountdown[buffId].StartCountdown(remainDuration, () =>
        {
        }, "");
    }

    /// <summary>
    /// Shows the prize button for LOOP_PRIZE_DURATION, with the mask filling as time passes, then
    /// hides it. The body is the prize config id: a GiveGold prize with no buff uses a fixed common
    /// icon, and any other prize uses its buff's icon.
    /// </summary>
    private void onRefreshPrize(Notification notification)
    {
        Debug.Log("onRefreshPrize");
        // 显示礼包入口按钮
        EffectController.TweenComponentShow(_buttonPrize, false, true);
        Timer.Register(PrizeManager.LOOP_PRIZE_DURATION, () => {
            EffectController.TweenComponentShow(_buttonPrize, false);
        }, s => {
            _prizeCountdownMask.fillAmount = 1 - ((float)PrizeManager.LOOP_PRIZE_DURATION - s) / (float)PrizeManager.LOOP_PRIZE_DURATION;
        });

        PrizeConfigItem prizeConfig = loadConfig.GetInstance().GetPrizeConfigItem((int)notification.Body);

        if (prizeConfig.BuffId == 0&&prizeConfig.PrizeId==(int)PrizeType.GiveGold)
        {
            _buttonPrize.GetChild("icon").asLoader.icon = FairyGUI.UIPackage.GetItemURL("common", "jinbizengsong");
        }
        else
        {
            BuffConfigItem buffConfig = loadConfig.GetInstance().GetBuffConfigItem(prizeConfig.BuffId);
            _buttonPrize.GetChild("icon").asLoader.icon = FairyGUI.UIPackage.GetItemURL("common", buffConfig.Icon);
        }
    }

    /// <summary>
    /// Button visibility follows today's ad count against the daily maximum. An active watch-ad
    /// buff with time left shows its countdown; when that ends, the countdown hides, the button
    /// returns and the count is set to 0. With no such buff, the count is set to 0 straight away.
    /// </summary>
    private void refreshDoubleGoldButton(bool isNext = true)
    {
        Debug.Log("refreshDoubleGoldButton => todayWatchDoubleOutputVideoAdTimes:" + Player.GetInstance().getTodayWatchDoubleOutputVideoAdTimes());
        EffectController.TweenComponentShow(_buttonDoubleGold, true, Player.GetInstance().getTodayWatchDoubleOutputVideoAdTimes() < PrizeManager.DOUBLE_GOLD_BY_WATCH_AD_MAX_TIMES);

        BuffItem buff = BuffManager.Instance.GetWatchDoubleGoldVideoAdBuff();
        if (buff != null)
        {
            int remainDuration = buff.remainDuration();
            if (remainDuration > 0)
            {
                EffectController.TweenComponentShow(_countdownDoubleGold.Container, true, true);
                _countdownDoubleGold.StartCountdown(remainDuration, () => {
                    EffectController.TweenComponentShow(_countdownDoubleGold.Container, true, false, () => {
                        EffectController.TweenComponentShow(_buttonDoubleGold, true, true);
                    });
                    Player.GetInstance().setTodayWatchDoubleOutputVideoAdTimes(0);
                });
            }
        }
        else
        {
            Player.GetInstance().setTodayWatchDoubleOutputVideoAdTimes(0);
        }
    }

    /// <summary>
    /// Expects the buff to be active already; without it, only the configs are logged. Otherwise it
    /// adds one to today's count, hides the button once the count reaches the maximum, shows the
    /// countdown for the buff's remaining time and validates the ActivateDoubleGoldBuff
    /// achievement.
    /// </summary>
    private void activateDoubleGoldBuff(int prizeId)
    {
        PrizeConfigItem prizeConfig = loadConfig.GetInstance().GetPrizeConfigItem(prizeId);
        BuffConfigItem buffConfig = loadConfig.GetInstance().GetBuffConfigItem(prizeConfig.BuffId);
        
        BuffItem buff = BuffManager.Instance.GetWatchDoubleGoldVideoAdBuff();
        if (buff == null)
        {
            Debug.LogFormat("activateDoubleGoldBuff => prizeConfig:{0} buffConfig:{1}", Scripts.Utils.Debug.ParseJson(prizeConfig), Scripts.Utils.Debug.ParseJson(buffConfig));
            return;
        }



        Player.GetInstance().setTodayWatchDoubleOutputVideoAdTimes(Player.GetInstance().getTodayWatchDoubleOutputVideoAdTimes() + 1);
        EffectController.TweenComponentShow(_buttonDoubleGold, true, Player.GetInstance().getTodayWatchDoubleOutputVideoAdTimes() < PrizeManager.DOUBLE_GOLD_BY_WATCH_AD_MAX_TIMES);
        EffectController.TweenComponentShow(_countdownDoubleGold.Container, true, true);
        _countdownDoubleGold.StartCountdown(buff.remainDuration(), () =>
        {
            EffectController.TweenComponentShow(_countdownDoubleGold.Container, true, false, () => {
                EffectController.TweenComponentShow(_buttonDoubleGold, true, true, () => {
                });
            });
            Player.GetInstance().setTodayWatchDoubleOutputVideoAdTimes(0);
        });

        Player.GetInstance().Achievement.Validate(AchievementCondition.ActivateDoubleGoldBuff);
    }

    /// <summary>
    /// Every routed tap vibrates, then dispatches by button name. A window cached in _viewMap is
    /// reshown; otherwise the switch handles the name, and a window left in view is shown and
    /// cached.
    /// </summary>
    private void onTouchButton(EventContext context)
    {
        VibrationManager.TriggerLightImpact();

        string buttonName = (context.sender as GButton).name;
        Debug.Log("on touch button => " + buttonName);
        if (_viewMap.ContainsKey(buttonName))
        {
            (_viewMap[buttonName] as Window).Show();
        }
        else
        {
            Window view = null;
            switch (buttonName)
            {
                case "button_shuangbeijinbi":
                {
                    // During the double-gold guide, the buff is activated directly without the
                    // alert. Otherwise PrizeAlertBox handles it, and its callback completes the
                    // guide if needed and activates the buff.
                    int prizeId = PrizeManager.Instance.GetWatchDoubleGoldVideoAdPrizeId(true);

                    if (!GuideManager.Instance.IsGuideCompleted(GuideType.ActivateDoubleGoldBuff) &&
                        GuideManager.Instance.IsCurrentGuide(GuideType.ActivateDoubleGoldBuff))
                    {
                        GuideManager.Instance.CheckCondition(GuideCondition.ActivateDoubleGoldBuff);

                        PrizeConfigItem prizeConfig = loadConfig.GetInstance().GetPrizeConfigItem(prizeId);
                        BuffConfigItem buffConfig = loadConfig.GetInstance().GetBuffConfigItem(prizeConfig.BuffId);
                        BuffManager.Instance.ActivateBuffById(buffConfig.BuffId);
                        activateDoubleGoldBuff(prizeId);
                    }
                    else
                    {
                        PrizeAlertBox prizeAlert = new PrizeAlertBox("", "", "", () =>
                        {
                            if (!GuideManager.Instance.IsGuideCompleted(GuideType.ActivateDoubleGoldBuff))
                            {
                                GuideManager.Instance.CompleteGuide(GuideType.ActivateDoubleGoldBuff);
                            }
                            activateDoubleGoldBuff(prizeId);
                        }, null, null, null, prizeId);
                        prizeAlert.Show();
                    }
                }
                break;

                case "button_shenfazhidi":
                {
                    new SectionPanel().Show();
                }
                break;

                case "button_xingyunzhuanpan":
                {
                    view = new TurntablePanel();
                }
                break;

                case "button_dafanpai":
                {
                    new TurnCardPanel().Show();
                }
                break;

                case "button_shangdizhinu":
                {
                    new AdornmentPanel().Show();
                }
                break;

                case "button_shenzhituteng":
                {
                    new TotemPanel().Show();
                }
                break;


                case "button_prize":
                {
                    // Gaining the loop prize hides the prize button from the completion callback.
                    PrizeManager.Instance.GainLoopPrize(() => {
                        EffectController.TweenComponentShow(_buttonPrize, false);
                    });
                }
                break;

                case "button_chaojizainan":
                {
                    PrizeManager.Instance.ShowPrizeAlertBox(PrizeType.SuperDisaster, () => {
                        EffectController.TweenComponentShow(_buttonSuperDisaster, false);
                    });
                    
                }
                break;

                case "button_present_diamond":
                {

                    // Claiming locks the button and grants diamonds equal to the chapter id capped
                    // at 5, so chapter 3 gives 3 and chapter 8 gives 5. It then stores the claim
                    // time and starts the full 7200 second countdown.
                    _buttonChapterDiamond.touchable = false;
                    _buttonChapterDiamond.GetControllerAt(0).selectedIndex = 0;
                    Player.GetInstance().updateDiamond(Player.GetInstance().getCurChapterId() > 5 ? 5 : Player.GetInstance().getCurChapterId(), true, null);

                    PlayerPrefs.SetString(Player.GetInstance().getCurChapterId() + "_last_gain_chapter_diamond_time", JsonConvert.SerializeObject(DateTime.Now));
                    _countdownChapterDiamond.StartCountdown(CHAPTER_DIAMOND_REFRESH_CD, CHAPTER_DIAMOND_REFRESH_CD, () => {
                        _buttonChapterDiamond.touchable = true;
                        _buttonChapterDiamond.GetControllerAt(0).selectedIndex = 1;
                    });
                }
                break;

                case "button_shop":
                {
                    new ShopPanel().Show();
                }
                break;

                // button_p1, button_p2 and button_p3 upgrade Gold, Flood and Epplus in the current
                // chapter, play the click effect on the tapped item and finish the upgrade guide.
                case "button_p1":
                {
                    Player.GetInstance().upPropertyLevel(Player.GetInstance().getCurChapterId(), (int)PropertyItem.Gold);
                    showPropertyLevelUpEffect(context.sender as GComponent);

                    GuideManager.Instance.CheckCondition(GuideCondition.UpgradeProperty);
                    if (!GuideManager.Instance.IsGuideCompleted(GuideType.UpgradeProperty))
                    {
                        GuideManager.Instance.CompleteGuide(GuideType.UpgradeProperty);
                    }
                }
                break;

                case "button_p2":
                {
                    Player.GetInstance().upPropertyLevel(Player.GetInstance().getCurChapterId(), (int)PropertyItem.Flood);
                    showPropertyLevelUpEffect(context.sender as GComponent);

                    GuideManager.Instance.CheckCondition(GuideCondition.UpgradeProperty);
                    if (!GuideManager.Instance.IsGuideCompleted(GuideType.UpgradeProperty))
                    {
                        GuideManager.Instance.CompleteGuide(GuideType.UpgradeProperty);
                    }
                }
                break;

                case "button_p3":
                {
                    Player.GetInstance().upPropertyLevel(Player.GetInstance().getCurChapterId(), (int)PropertyItem.Epplus);
                    showPropertyLevelUpEffect(context.sender as GComponent);
                    GuideManager.Instance.CheckCondition(GuideCondition.UpgradeProperty);
                    if (!GuideManager.Instance.IsGuideCompleted(GuideType.UpgradeProperty))
                    {
                        GuideManager.Instance.CompleteGuide(GuideType.UpgradeProperty);
                    }
                }
                break;

            }

            // Only the turntable case sets view, so only that panel is cached for reuse.
            if (view != null)
            {
                view.Show();
                _viewMap[buttonName] = view;
            }
        }
    }
}

/*
 * Defines the string event names used as notification keys, and a small message object that pairs
 * a body payload with an optional sender. Instances come from the constructor or the Create
 * factories. Empty builds a fresh instance on every read rather than sharing one. After
 * construction the body can only be read, while the sender can be reassigned through its setter.
 */
using UnityEngine;

namespace NotificationCenter
{
    public class Notification
    {
        /// <summary>
        /// These names are static fields, not const, so they can be reassigned at runtime and
        /// cannot appear where a constant is required, such as switch case labels.
        /// </summary>
        public static string LOAD_GAME = "load_game";
        public static string START_GAME = "start_game";
        public static string UPDATE_GOLD = "update_gold";
        public static string UPDATE_DIAMOND = "update_diamond";
        public static string DELAY_UPDATE_GOLD = "delay_update_gold";
        public static string DELAY_UPDATE_DIAMOND = "delay_update_diamond";
        public static string CAN_UPDATE_LEVEL = "can_update_level";
        public static string UPDATE_LEVEL = "update_level";
        public static string UPDATE_EXP = "update_exp";
        public static string UPDATE_PROPERTY = "update_property";
        public static string UPGRADE_PROPERTY_LEVEL = "upgrade_property_level";
        public static string REFRESH_PRIZE = "refresh_prize";
        public static string REFRESH_BUFF = "refresh_buff";
        public static string ACTIVIATE_SUPER_DISASTER = "activate_super_disaster";
        public static string REMOVE_SUPER_DISASTER = "remove_super_disaster";
        public static string SWITCH_SECTION = "switch_section";
        public static string SWITCH_CHAPTER = "switch_chapter";
        public static string ENTER_CHAPTER = "enter_chapter";
        public static string UPDATE_HOUSEHP = "update_househp";
        public static string RESTART_TIMER = "restart_timer";
        public static string CHAPTER_DESTROYED = "chapter_destroyed";
        public static string SHOW_PASS_ANIM = "show_pass_anim";
        public static string REFRESH_RED_POINT = "refresh_red_point";
        public static string REFRESH_TURN_CARD_STATE = "refresh_turn_card_state";
        public static string REFRESH_RED_POINT_TURNTABLE = "refresh_red_point_turntable";
        public static string SHOW_GOLD_PRIZE = "show_gold_prize";
        public static string CHECK_GUIDE_CONDITION = "check_guide_condition";
        public static string SHOW_PRIZE_ALERT = "show_prize_alert";
        public static string ON_DROP_PRIZE = "on_drop_prize";
        public static string ON_DROP_PRIZE_START = "on_drop_prize_start";
        public static string ON_DROP_PRIZE_END = "on_drop_prize_end";
        public static string ON_MAIN_GUIDE_COMPLETE = "on_main_guide_complete";
        public static string ENABLE_MAIN_UI_DROP_SETTLE = "enable_main_ui_drop_settle";
        public static string ENABLE_TOUCH_LAYER = "enable_touch_layer";
        public static string REFRESH_TOUCH_LAYER_Z_ORDER = "refresh_touch_layer_z_order";
        public static string REFRESH_ACHIEVEMENT = "refresh_achievement";
        public static string COMPLETE_ACHIEVEMENT = "complete_achievement";
        public static string COMPLETE_ALL_ACHIEVEMENT = "complete_all_achievement";
        public static string DAILY_RESET = "daily_reset";
        public static string DESTROY_PERSON = "destroy_person";

        /// <summary>
        /// Set only by the constructor; Body exposes it without a setter.
        /// </summary>
        private object m_body;
        /// <summary>
        /// Defaults to null when no sender is passed, and it can be changed later through Sender.
        /// </summary>
        private object m_sender;

        public Notification(object body, object sender = null)
        {
            this.m_body = body;
            this.m_sender = sender;
        }

        /// <summary>
        /// Settable, so a relay can restamp the sender on a notification it forwards.
        /// </summary>
        public object Sender
        {
            get
            {
                return this.m_sender;
            }
            set
            {
                this.m_sender = value;
            }
        }

        public object Body
        {
            get
            {
                return this.m_body;
            }
        }

        /// <summary>
        /// Builds a new Notification with a null body and sender on each access, so two reads never
        /// return the same reference.
        /// </summary>
        public static Notification Empty
        {
            get
            {
                return new Notification(null, null);
            }
        }

        /// <summary>
        /// C# prefers this overload whenever it fits in normal form. Create(x) sets x as the body,
        /// and Create(a, b) makes b the sender rather than packing both into an array.
        /// </summary>
        public static Notification Create(object body, object sender = null)
        {
            return new Notification(body, sender);
        }

        /// <summary>
        /// This overload is reached with no arguments, with three or more, or with a single
        /// object[]. The array itself becomes the body (empty when there are no arguments), and the
        /// sender is left null.
        /// </summary>
        public static Notification Create(params object[] body)
        {
            return new Notification(body, null);
        }
    }
}

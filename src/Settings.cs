/*
 * Each setting reads one PlayerPrefs key, and an absent key gives the default written in its
 * getter. Every write goes through SetInt, which saves at once. Bools are stored as 1 or 0 and
 * enums as their int values. The ad wait is kept as UTC ticks in a string key and is measured
 * against rewardedAdDelay. The first instance to wake becomes the shared one, and any later
 * instance destroys its own GameObject.
 */
using UnityEngine;

namespace Missiles
{
    /// <summary>
    /// The player's settings, kept in PlayerPrefs; the defaults ship here.
    /// </summary>
    public class Settings : MonoBehaviour
    {
        /// <summary>
        /// The values are stored by their int value, so reordering these members changes what
        /// stored settings mean.
        /// </summary>
        public enum InputTypes
        {
            Touch,
            Buttons,
            Joystick
        }

        /// <summary>
        /// These are PlayerPrefs keys, so renaming one loses the value saved under the old name.
        /// </summary>
        const string SOUND_ENABLED = "soundEnabled";
        const string INPUT_TYPE = "inputType";
        const string SHOW_TUTORIAL = "showTutorial";
        const string LAST_GAME_MODE = "lastGameMode";
        const string PRIVACY_POLICY_ACCEPTED = "privacyPolicyAccepted";
        const string FERN_FLOWER_CLICKED = "fernFlowerClicked";
        const string AD_TIME = "adTime";

        public static Settings instance;

        // Seconds between rewarded ads.
        public float rewardedAdDelay = 60f;

        void Awake ()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        public bool SoundEnabled
        {
            get
            {
                return GetBool(SOUND_ENABLED, true);
            }
        }

        public void ToggleSoundEnabled ()
        {
            SetBool(SOUND_ENABLED, !SoundEnabled);
        }

        /// <summary>
        /// Joystick while a controller is connected, else the stored Touch or Buttons; Joystick is
        /// never stored.
        /// </summary>
        public InputTypes InputType
        {
            get
            {
                // A controller counts as connected only when it reports a non-empty name.
                foreach (string joystickName in Input.GetJoystickNames())
                {
                    if (!string.IsNullOrEmpty(joystickName))
                    {
                        return InputTypes.Joystick;
                    }
                }

                // A stored input type that is absent reads as Touch.
                return (InputTypes)PlayerPrefs.GetInt(INPUT_TYPE, (int)InputTypes.Touch);
            }
            set
            {
                if (value != InputTypes.Joystick)
                {
                    SetInt(INPUT_TYPE, (int)value);
                }
            }
        }

        public bool ExternalControllerEnabled
        {
            get
            {
                // This follows the live controller check, so it changes as soon as a controller
                // connects or disconnects.
                return InputType == InputTypes.Joystick;
            }
        }

        public bool ShowTutorial
        {
            get
            {
                return GetBool(SHOW_TUTORIAL, true);
            }
        }

        public void TutorialShowed ()
        {
            SetBool(SHOW_TUTORIAL, false);
        }

        public GameMode LastGameMode
        {
            get
            {
                // A game mode that is absent reads as Normal.
                return (GameMode)PlayerPrefs.GetInt(LAST_GAME_MODE, (int)GameMode.Normal);
            }
            set
            {
                SetInt(LAST_GAME_MODE, (int)value);
            }
        }

        public bool PrivacyPolicyAccepted
        {
            get
            {
                return GetBool(PRIVACY_POLICY_ACCEPTED, false);
            }
            set
            {
                SetBool(PRIVACY_POLICY_ACCEPTED, value);
            }
        }

        public bool PersonalizeAds
        {
            get
            {
                // This is true exactly when the privacy policy has been accepted.
                return PrivacyPolicyAccepted;
            }
        }

        public bool FernFlowerClicked
        {
            get
            {
                return GetBool(FERN_FLOWER_CLICKED, false);
            }
            set
            {
                SetBool(FERN_FLOWER_CLICKED, value);
            }
        }

        /// <summary>
        /// Stores the real time (UTC ticks), so the wait goes on across launches.
        /// </summary>
        public void SetAdTimeNow ()
        {
            // PlayerPrefs has no long type, so the ticks are stored as a string.
            PlayerPrefs.SetString(AD_TIME, System.DateTime.UtcNow.Ticks.ToString());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Whole seconds left, rounded up; 0 once the wait is over or no ad was watched.
        /// </summary>
        public int GetSecondsToNextAd ()
        {
            // For example, with rewardedAdDelay 60 and 12.3 s since the ad, left is 47.7 and the
            // result is 48.
            System.DateTime adTime = new System.DateTime(long.Parse(PlayerPrefs.GetString(AD_TIME, "0")));
            double left = rewardedAdDelay - (System.DateTime.UtcNow - adTime).TotalSeconds;
            // Max clamps a wait that is already over to 0 before rounding up.
            return (int)System.Math.Ceiling(System.Math.Max(0, left));
        }

        bool GetBool (string key, bool defaultValue)
        {
            // Any stored int other than 1 reads as false.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        void SetBool (string key, bool value)
        {
            SetInt(key, value ? 1 : 0);
        }

        void SetInt (string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            // Saving on every write keeps each change even if the app is killed straight after it.
            PlayerPrefs.Save();
        }
    }
}

using System;
using UnityEngine;

namespace Alvedex {
	public class RatingsManager : MonoBehaviourSingleton<RatingsManager> {
        private RatingConfig m_ratingConfig;

        private int[] SHOW_RATINGS_DAYS_PLAYED = {0, 7};

        /// <summary>
        /// The backward scan in GetClosestPromptingDay relies on this array being in ascending
        /// order.
        /// </summary>
        public RatingsManager() {
            Array.Sort(SHOW_RATINGS_DAYS_PLAYED);
        }

		/// Public methods

        public bool initialized { get; private set; }
		
		/// Managed methods

        private void Awake() {
			// Kept across scene loads so the singleton and its loaded config survive restarts.
			UnityEngine.Object.DontDestroyOnLoad(gameObject);

            Initialize();
        }

		/// Public methods
		
		public void Initialize() {
            // Request config for prompt days
            m_ratingConfig = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<RatingConfig>("config", "ratings", false);
            initialized = true;
        }

        public void RequestRatingFlow(string origin) {
            // A null origin or a missing config means no prompt is shown at all;
            // CanTriggerRatingsFlow reads m_ratingConfig.prereqs, so this check must come first.
            if (origin != null && m_ratingConfig != null) {
                if (CanTriggerRatingsFlow()) {
                    FancyConfirmRatingsDialog ratingsDialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<FancyConfirmRatingsDialog>(true);
                    if (ratingsDialog != null) {
                        // The milestone is recorded before populating the dialog, so a prompt that
                        // is stacked counts as shown even if the player dismisses it.
                        SaveShowedPrompt();
                        ratingsDialog.Populate("RatingsManager", m_ratingConfig);
                    }
                }
            }
        }

        private void SaveShowedPrompt() {
            string key = GetPromptingDayKey();
            PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.Save();
        }

        private bool CanTriggerRatingsFlow() {
            // Any mode other than Standard never prompts.
            if (MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.Default) {
                // Eligibility based on MVT-230 prerequisites:
                // Only allowed to trigger based on days the player has been playing this game (not total playing days across all games)
                // Check if player has rated positively before
                // Check time of day
                if (PrerequisiteHelper.CheckPrerequisites(m_ratingConfig.prereqs) &&
                    PlayerPrefs.GetInt(LocalStorageConstants.RATINGS_HAS_RATED_POSITIVE) <= 0 &&
                    IsTimeForNewPrompt()) {
                    return true;
                }
            }
            return false;
        }

        // Determine the days played from one of the configured times new prompts are allowed
        // End result should be a Player Pref key that represents one of the prompting days
        private bool IsTimeForNewPrompt() {
            // Check time
            string key = GetPromptingDayKey();
            // Prompt value for specific day not set
            if (PlayerPrefs.GetInt(key, 0) == 0) {
                return true;
            }
            return false;
        }

        private string GetPromptingDayKey() {
            return (LocalStorageConstants.RATINGS_PROMPT_BY_DAYS_PLAYED + GetClosestPromptingDay());
        }

        // Get the latest prompting day -- the highest value responding to the daysPlayed config
        private int GetClosestPromptingDay() {

            // Get the days played
            int timeDelta = MonoBehaviourSingleton<TimeManager>.instance.serverTime - MonoBehaviourSingleton<UserManager>.instance.GetTimer("createdAt", true, 0);
            // Integer division truncates, so 172799 seconds since creation counts as one full day;
            // a negative delta floors toward zero and lands on day 0.
            int daysPlayed = Mathf.FloorToInt(timeDelta / 86400);

            // From the latest day from daysPlayed
            for (int i = SHOW_RATINGS_DAYS_PLAYED.Length - 1; i >= 0; i--) {
                if (daysPlayed >= SHOW_RATINGS_DAYS_PLAYED[i]) {
                    return SHOW_RATINGS_DAYS_PLAYED[i];
                }
            }
            return 0;
        }
    }
}

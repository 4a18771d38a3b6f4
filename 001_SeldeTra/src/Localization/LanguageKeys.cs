/*
 * Lists the keys used to look up translated strings, one field per key. Lookups use the string
 * value, not the field name, and several values differ from their field names.
 * LanguageDataRepository's indexer returns the key itself when it is absent, so a key missing from
 * the loaded data shows as this raw text.
 */
namespace Localization
{
    /// <summary>
    /// Sealed but not static, so it can still be instantiated, though every member here is static
    /// or const.
    /// </summary>
    public sealed class LanguageKeys
    {
        /// <summary>
        /// These two are static fields, not consts, so they can't be used where C# requires a
        /// constant, such as a switch case or an attribute argument.
        /// </summary>
        public static string        parent_error_wrong_code                 = "parent_error_wrong_code";
        public static string        parent_enter_validation_code_days_left  = "parent_enter_validation_code_days_left";
        /// <summary>
        /// The field name and the key differ from here on; the daily reward keys carry a
        /// "dailyreward_" prefix.
        /// </summary>
        public const string         big_reward_more_days_label              = "dailyreward_big_reward_days_left";
        public const string         big_reward_one_day_label                = "dailyreward_big_reward_one_day_left";
        public const string         big_reward_ready_label                  = "dailyreward_big_reward_ready";
        /// <summary>
        /// The field says lorvivo, but the lookup uses the key "broccolibash_label_level".
        /// </summary>
        public const string         lorvivo_label_level                  = "broccolibash_label_level";
        /// <summary>
        /// These countdown keys match their field names exactly.
        /// </summary>
        public const string         broccolibash_unlocks_in_zero_days       = "broccolibash_unlocks_in_zero_days";
        public const string         broccolibash_unlocks_in_days            = "broccolibash_unlocks_in_days";
        public const string         broccolibash_unlocks_in_hours           = "broccolibash_unlocks_in_hours";
        public const string         broccolibash_unlocks_in_one_hour        = "broccolibash_unlocks_in_one_hour";
        public const string         broccolibash_unlocks_soon               = "broccolibash_unlocks_soon";
        /// <summary>
        /// Shorter field name for a key with the "forhire_" prefix.
        /// </summary>
        public const string         button_shortenwithcredits_label         = "forhire_button_job_shorten_with_credits";
        /// <summary>
        /// Collect errors and status messages; their keys match their field names.
        /// </summary>
        public const string         collect_error_multiple                  = "collect_error_multiple";
        public const string         collect_error_no_mic                    = "collect_error_no_mic";
        public const string         collect_error_serialize                 = "collect_error_serialize";
        public const string         collect_error_unknown                   = "collect_error_unknown";
        public const string         collect_error_wait                      = "collect_error_wait";
        public const string         collect_your_reward_label               = "forhire_step_collect_reward";
        public const string         collect_pleasewait                      = "collect_pleasewait";
        public const string         collect_still_detecting                 = "collect_still_detecting";
        public const string         error_failed_email                      = "error_failed_email";
        public const string         error_no_internet                       = "error_no_internet";
        /// <summary>
        /// The job keys all carry "forhire_" prefixes that their field names drop.
        /// </summary>
        public const string         job_confirm_stop_label                  = "forhire_description_confirm_stop_job";
        public const string         job_step                                = "forhire_label_job_step";
        public const string         job_task_find                           = "forhire_label_job_task_find";
        public const string         job_task_goto                           = "forhire_label_job_task_goto";
        public const string         job_task_read                           = "forhire_label_job_task_read";
        public const string         job_task_view                           = "forhire_label_job_task_view";
        public const string         job_task_watch                          = "forhire_label_job_task_watch";
        /// <summary>
        /// TopBarView shows this prompt while the player has no display name.
        /// </summary>
        public const string         label_choose_name                       = "nameselect_label_choose_name";
        /// <summary>
        /// The generic keys differ from their field names: loading maps to "generic_label_loading".
        /// </summary>
        public const string         label_loading                           = "generic_label_loading";
        public const string         label_not_unlocked                      = "generic_description_content_locked";
        public const string         reset_passcode_incorrect_username_error = "reset_passcode_incorrect_username_error";
        /// <summary>
        /// The time-left fields look up "broccolibash_" keys.
        /// </summary>
        public const string         time_left_day                           = "broccolibash_label_day_left";
        public const string         time_left_days                          = "broccolibash_label_days_left";
        /// <summary>
        /// From here to the end, every key string equals its field name.
        /// </summary>
        public const string         forhire_header_warriorjob_format        = "forhire_header_warriorjob_format";
        public const string         forhire_header_warriorjob_choose        = "forhire_header_warriorjob_choose";
        public const string         forhire_header_warriorjob_two           = "forhire_header_warriorjob_two";
        public const string         forhire_header_warriorjob_magiswords    = "forhire_header_warriorjob_magiswords";
        public const string         banked_reward_syq                       = "banked_reward_syq";
        public const string         banked_reward_acr                       = "banked_reward_acr";
        public const string         syq_icon_label                          = "syq_icon_label";
        public const string         syq_icon_comingsoon                     = "syq_icon_comingsoon";
    }
}

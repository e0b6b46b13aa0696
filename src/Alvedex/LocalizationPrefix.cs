/*
 * String prefixes, each ending in an underscore, for the localization keys of dialog, alert,
 * confirm and loading text and of resource names.
 */
namespace Alvedex {

    public class LocalizationPrefix {
        public const string DIALOG_TITLE   = "DialogTitle_";
        public const string ALERT_TITLE    = "AlertTitle_";
        public const string ALERT_MESSAGE  = "AlertMessage_";
        public const string CONFIRM_TITLE  = "ConfirmTitle_";
        public const string CONFIRM_MESSAGE= "ConfirmMessage_";
        public const string LOADING_MESSAGE= "LoadingMessage_";
        public const string RESOURCE_NAME  = "ResourceName_";
    }
}

/*
 * Builds one text block from build information and the current user model as readable JSON, each
 * under a localized heading and followed by a newline, and shows it in the label when one is
 * assigned.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

public class StatsDialog : BaseDialog {
    public Text textLabel;

    public void Populate() {
        string statsText = string.Empty;

        statsText += MonoBehaviourSingleton<LocalizationManager>.instance.GetText("StatsDialog_BuildInfoHeading");
        statsText += "\n";
        statsText += UnityCloudBuildManifest.GetInfoText();
        statsText += "\n";

        statsText += MonoBehaviourSingleton<LocalizationManager>.instance.GetText("StatsDialog_UserModel");
        statsText += "\n";
        statsText += JsonUtil.ConvertToJSONStringReadable(MonoBehaviourSingleton<UserManager>.instance.GetUser(true));
        statsText += "\n";

        if(textLabel != null) {
            textLabel.text = statsText;
        }
    }
}

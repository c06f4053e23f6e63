/*
 * Checks that every key the view model reads has non-empty text in Localizer.
 */
using Xunit;

public class LocalizerTests
{
    [Fact]
    public void EveryKeyTheViewModelReadsHasText()
    {
        Localizer prop = new Localizer();
        string[] keys = { "AppTitle", "MSG_MAIN_SUCCESS_CONTENT", "Common.runDefaultApp", "MSG_MAIN_SUCCESS_INSTALLED_CONTENT", "MSG_MAIN_MANUFACTURER_ERROR", "MSG_MAIN_INTERNET_ERROR", "MSG_MAIN_SUPPORT_MODEL_ERROR", "MSG_MAIN_NEWVERSION_ERROR", "MSG_MAIN_FAIL", "MSG_MAIN_PROGRESS_DOWNLOADING", "MSG_MAIN_PROGRESS_MESSAGE_UPDATING" };

        foreach (string key in keys)
        {
            Assert.False(string.IsNullOrEmpty(prop[key]), key);
        }
        // These two texts must contain the literal [MANUFACTURER] token.
        Assert.Contains("[MANUFACTURER]", prop["MSG_MAIN_SUCCESS_CONTENT"]);
        Assert.Contains("[MANUFACTURER]", prop["Common.runDefaultApp"]);
    }
}

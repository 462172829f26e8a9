/*
 * Callback interface for asking the user to review the app.
 */
namespace GalraNix
{
    public interface HighlightsRateUsDelegate {
        void PromptForReview();
    }
}
